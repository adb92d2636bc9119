/*
 * Holds an album's first picture id with a nested Attr object. No property has JsonProperty, so
 * Newtonsoft's default case-insensitive name matching maps the keys.
 */
namespace Recreation.CommonLibrary.Model
{
    /// <summary>
    /// 查询相册首张图片
    /// </summary>
    public class ReturnAlbumInfo
    {
        /// <summary>
        /// 相册的首张图uuid
        /// </summary>
        public long FileId { get; set; }

        /// <summary>
        /// 属性
        /// </summary>
        public Attr Attr { get; set; }
    }

    /// <summary>
    /// Name, Picid and AddTime bind to JSON keys such as "name", "picid" and "addTime".
    /// </summary>
    public class Attr
    {
        public string Name { get; set; }
        public long Picid { get; set; }
        public long AddTime { get; set; }
    }
}

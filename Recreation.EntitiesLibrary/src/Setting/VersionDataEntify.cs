/*
 * Version-check reply: a numeric code and text, with a VersionSubData payload describing the
 * update.
 */
using MemoSpace.Helpers;

namespace Recreation.EntitiesLibrary.Setting
{
    public class VersionDataEntify
    {
        public  int Code { get; set; }
        public  string Des { get; set; }
        public VersionSubData Data { get; set; }


    }

    public class VersionSubData
    {
        public string  UpdateVersion { get; set; }
        public long UpdateSize { get; set; }
        /// <summary>
        /// Has no setter, so it is never read from input; it is recomputed from UpdateSize on each
        /// get.
        /// </summary>
        public string UpdateSizeStr { get { return SizeConversionHelper.ByteConversionGBMBKB(this.UpdateSize); } }
        public string UpdateDetails { get; set; }
        public string UpdatePath    { get; set; }
    }
}

namespace MemoSpace.Model
{
    /// <summary>
    /// 回收站列表中的一项
    /// </summary>
    public class RecycleBinModel
    {
        public int Count { get; set; }

        /// <summary>
        /// 删除时间(毫秒时间戳)
        /// </summary>
        public long Dtime { get; set; }

        public string Mime { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public long Rid { get; set; }

        public long Size { get; set; }

        public string Thumb { get; set; }

        public int Type { get; set; }
    }
}

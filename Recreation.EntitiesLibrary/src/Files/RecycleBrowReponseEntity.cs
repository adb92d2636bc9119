/*
 * Holds the recycle-bin listing reply: Code plus Data, which carries the bin total and a list of
 * RecycleFileEntity entries. RecoverProgressData holds the success and failure counts returned
 * while a restore runs.
 */
using System.Collections.Generic;

namespace Recreation.EntitiesLibrary.Files
{
    /// <summary>
    /// 回收站列表应答
    /// </summary>
    public class RecycleBrowReponseEntity
    {
        public int Code { get; set; }

        public RecycleDataEntity Data { get; set; }
    }

    public class RecycleDataEntity
    {
        /// <summary>
        /// 回收站中的总数
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// Data.Count holds the bin total. Read that field, not Files.Count, to get the total.
        /// </summary>
        public List<RecycleFileEntity> Files { get; set; }
    }

    public class RecycleFileEntity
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

    /// <summary>
    /// 回收站还原进度
    /// </summary>
    public class RecoverProgressData
    {
        /// <summary>
        /// This type is returned by IFileService.GetRecoverProgess for a progress id.
        /// </summary>
        public int ProSuccess { get; set; }

        public int ProFailure { get; set; }
    }
}

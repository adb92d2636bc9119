using Newtonsoft.Json;
using System.Collections.Generic;

namespace Recreation.CommonLibrary.Model
{
    public class ClearBinInfo
    {
        /// <summary>
        /// UserId
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// 0：非清空，1：清空
        /// </summary>
        public int Empty { get; set; }
        /// <summary>
        /// 需要清空的文件id
        /// </summary>
        public List<Membs> Membs { get; set; }
    }

    public class Membs
    {
        /// <summary>
        /// 文件fileid
        /// </summary>
        public long FileId { get; set; }
        /// <summary>
        /// 文件名
        /// </summary>
        public string Name { get; set; }
    }
}

/*
 * Generic reply from a device interface: Code is 0 on success, Des carries text, Data is the typed
 * payload, and the remaining fields carry paging state and an album list.
 */
using Recreation.CommonLibrary.Model;
using System.Collections.Generic;

namespace Recreation.EntitiesLibrary.App
{
    /// <summary>
    /// 设备接口的通用应答
    /// </summary>
    public class HDCResponseMessageEntity<T>
    {
        /// <summary>
        /// 0 为成功
        /// </summary>
        public long Code { get; set; }

        public string Des { get; set; }

        public T Data { get; set; }

        /// <summary>
        /// 分页是否结束(Finish)
        /// </summary>
        public long Finish { get; set; }

        public long Num { get; set; }

        public long MaxRowId { get; set; }

        public List<GetAlbumInfo> Albumlist { get; set; }
    }
}

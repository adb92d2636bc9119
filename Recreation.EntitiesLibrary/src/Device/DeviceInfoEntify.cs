/*
 * Holds the reply shapes for device storage. DeviceInfoEntify carries usage per space plus used
 * and total sizes. FormatDiskEntify wraps Code and Data, whose FormatProcess list holds one
 * FormatState per item.
 */
using System.Collections.Generic;

namespace Recreation.EntitiesLibrary.Device
{
    /// <summary>
    /// 设备存储用量
    /// </summary>
    public class DeviceInfoEntify
    {
        /// <summary>
        /// These per-space figures and UsedSize are independent properties, so nothing here keeps
        /// them consistent.
        /// </summary>
        public long UserUsage { get; set; }

        public long MembersUsage { get; set; }

        public long PublicUsage { get; set; }

        /// <summary>
        /// 已用总量
        /// </summary>
        public long UsedSize { get; set; }

        /// <summary>
        /// 设备总容量
        /// </summary>
        public long TotalSize { get; set; }
    }

    /// <summary>
    /// 磁盘格式化进度应答
    /// </summary>
    public class FormatDiskEntify
    {
        public int Code { get; set; }

        public FormatDiskData Data { get; set; }
    }

    public class FormatDiskData
    {
        /// <summary>
        /// This list is not initialised here, so check it for null before reading FormatState
        /// values.
        /// </summary>
        public List<FormatProcessItem> FormatProcess { get; set; }
    }

    public class FormatProcessItem
    {
        /// <summary>
        /// 8 = 磁盘未就绪
        /// </summary>
        public int FormatState { get; set; }
    }
}

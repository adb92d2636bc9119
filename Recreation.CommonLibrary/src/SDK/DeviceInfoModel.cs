using System.Runtime.InteropServices;

namespace Recreation.CommonLibrary.SDK
{
    /// <summary>
    /// 设备基础信息实体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DeviceBaseInfoEntity
    {
        /// <summary>
        /// 设备SN号
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string sn;
        /// <summary>
        /// 设备型号
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string model;
        /// <summary>
        /// 设备类型
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string devType;
        /// <summary>
        /// 设备制造商
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string manu;
        /// <summary>
        /// 设备MAC号
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string mac;
        /// <summary>
        /// 设备硬件版本号
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string hiv;
        /// <summary>
        /// 设备固件版本号
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string fwv;
        /// <summary>
        /// 所属版本pv
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string hwv;
        //版本号，如0.0.0.1
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string swv;
        //0,ECHONET，1，IHC,2，HL7，9，HOMA，客户的Mesh等
        public int protType;
        /// <summary>
        /// 产品Id
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string prodId;
    }
    /// <summary>
    /// 上报日志文件结构体
    /// </summary>
    public struct HdcUploadLogInfo
    {
        //故障单号
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string faultNumber;
        //故障报修单类型
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
        public string faultType;
        //设备一键诊断的Tag
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string diagnoseTag;
        //诊断的Mac
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string diagnoseMac;
        //Crash操作
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string crashAction;
        //调用者传入的设备Id，可以传空，sdk对其中的mac进行下划线替换
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string deviceId;

        /// <summary>
        /// 2,	报修单类型：0，无关，1，手动；2，无故障；3，唤醒；4，诊断；8，系统
        /// </summary>
        public int logReportType;
    }
}

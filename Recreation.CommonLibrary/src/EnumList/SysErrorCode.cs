namespace Recreation.CommonLibrary.EnumList
{
    /// <summary>
    /// 设备连接信息中的系统错误码
    /// </summary>
    public enum SysErrorCode
    {
        PowerOffCode = 8005,        // 设备已关机
        MemoDiskDataError = 8103,   // 存储数据异常
    }
}

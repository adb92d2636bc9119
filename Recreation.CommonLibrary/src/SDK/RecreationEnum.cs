namespace Recreation.CommonLibrary.SDK
{
    /// <summary>
    /// HDC通讯前置状态
    /// </summary>
    public enum HDCMessageType
    {
        Success = 0, // 接受数据完成
        UNKNOWN = 1000, // 未知类型
        NotData = 1001, // 无返回数据的指令
        NotSN = 1002, // SN缺失指令
        Fail = 1003, // 指令执行失败
    }

    /// <summary>
    /// 服务程序状态码
    /// </summary>
    public enum StartServiceCode
    {
        Signed = 0, // 已签名
        Not = 8011, // 未签名
        Waiting = 8211, // 网络问题
    }
    public enum MessageType
    {
        UNKNOWN = -1,
        LOGOUT = 0,
        LOGIN = 1,
        CANCEL_LOGIN = 2,//取消登录
        START_UP = 3,// 服务启动
        AUTHORIZE_CANCLE = 4, // 用户取消授权码授权
        AUTHORIZE_FAILED = 5, // 授权码授权失败
        REALNAME_FAILED = 6, // 用户没有绑定合经卡
        REALNAME_SUCCESS = 7, // 用户已绑定合经卡
        REALNAME_NOTSUPPORT = 8, //海外帐号不手动进行帐号绑定
        ACCOUNT_LOGIN_REALDY = 9, // 除海外帐号以外，已经登陆成功
        OFFLINE = 10, // 直接操作心跳已失效
        OFF = 11 // 设备在线状态被关闭（指令 off_device）
    };

    //设备角色类型
    public enum RoleType
    {
        None = 0,        // 未知
        Owner,           // 机主
        Admin = Owner,
        Family,          // 成员
    };
    /// <summary>
    /// 设备状态码
    /// </summary>
    public enum DeviceErrorType
    {
        DISK_NOT_READY = 8101, // 没有检测到关键器件
        DISK_FAILURE = 8103, // 关键器件故障
        DISK_HOT = 8001, // 系统重启
        DISK_ALREADY_SHUT_DOWN = 8005, // 系统已经关闭
        DISK_WILL_SHUT_DOWN = 8006, // 系统即将关闭
        DISK_RECOVER = 8105, // 设备恢复正常
    }

    // 硬盘的枚举
    //0 : 正常的
    //1 : 异常的
    //2: 移除或减少
    //3: 增加 ，一个新的硬盘 (不一定是马上具有数据是空余的可用于存储)
    //4: 一个老的硬盘 （重新在线）
    //8: 仅仅是恢复的状态
    public enum DiskEventType
    {
        NORMAL = 0, // 服务启动默认
        ModeDiskEventTypeNoChange = NORMAL,
        DISK_EXCEPTION = 1, // 硬盘异常
        DISK_OUT = 2, // 硬盘移除
        DISK_IN_NEW = 3, // 硬盘新设备插入
        DISK_IN_OLD = 4, // 硬盘旧设备插入
        DISK_Restore = 8, // 硬盘恢复
    }
}

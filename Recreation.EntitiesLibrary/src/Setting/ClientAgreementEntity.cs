namespace Recreation.EntitiesLibrary.Setting
{
    /// <summary>
    /// 用户条款协议实体类
    /// </summary>
    public class ClientAgreementEntity
    {
        /// <summary>
        /// 用户条款协议路径
        /// </summary>
        public string UserAgreementUrl { get; set; }
        /// <summary>
        /// 隐私政策条款路径
        /// </summary>
        public string PrivacyAgreementUrl { get; set; }
        /// <summary>
        /// 签署协议时间
        /// </summary>
        public long ClientSignTime { get; set; }
        /// <summary>
        /// 是否签署协议
        /// </summary>
        public bool IsAgree { get; set; }
    }
}

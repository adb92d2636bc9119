/*
 * Defines tunnel-creation error codes as string constants, so they are compared and passed on as
 * text; each name has its own distinct value.
 */
namespace Recreation.CommonLibrary.P2PCommunication
{
    /// <summary>
    /// 错误编码
    /// </summary>
    public class TunnelCreateErrorCode
    {
        public const string P2P_INVALID_LOCAL_TID = "65732618";

        public const string P2P_EXCHANGE_P2PINFO_ERR = "65732619";

        public const string P2P_INVALID_INPUT_ERR = "65732620";

        public const string TUNNEL_CREATE_CONNECTING = "65732621";

        public const string TUNNEL_CREATE_FAIL = "65732622";

        public const string P2P_GET_PORT_FAIL_ERR = "65732623";

        public const string P2P_NOT_FOUND_PORTS_ERR = "65732624";

        public const string P2P_NOT_SIGNED_USER_GDPR_ERR = "65732625";

        public const string P2P_TUNNEL_NOT_CREATE_FAIL = "65732626";
    }
}

namespace Recreation.CommonLibrary.P2PCommunication
{
    public class KcpCallbackErrorCode
    {
        /// <summary>
        /// 错误，SDK出错无法继续
        /// </summary>
        public const int FAIL = -1;
        /// <summary>
        /// 取消，用户操作导致的动作取消，不影响SDK继续提供服务
        /// </summary>
        public const int CANCEL = 0;
        /// <summary>
        /// 成功
        /// </summary>
        public const int SUCCESS = 1;
        /// <summary>
        /// p2pToken不能为空
        /// </summary>
        public const int P2P_TOKEN_IS_EMPTY = 2;
        /// <summary>
        /// 已知sid不是tunnelCreate返回的
        /// </summary>
        public const int SID_IS_NOT_TUNNEL_CREATE = 3;
        /// <summary>
        /// tunnelCreateResponse为空
        /// </summary>
        public const int TUNNEL_CREATE_RESPONSE_EMPTY = 4;
        /// <summary>
        /// 返回数据缺少 data node
        /// </summary>
        public const int TUNNEL_CREATE_RESPONSE_MISS_DATA_NODE = 5;
        /// <summary>
        /// TunnelCreate 未对应
        /// </summary>
        public const int TUNNEL_CREATE_IS_NOT_CONNECT = 6;
        /// <summary>
        /// Tid 为空
        /// </summary>
        public const int TUNNEL_CREATE_RESPONSE_TID_EMPTY = 7;
    }
}

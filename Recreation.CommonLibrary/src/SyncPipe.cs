/*
 * Message types and commands of the pipes between the app and the sync program. Requests to the
 * sync program carry a message type (PipeRole.UI, or a Constant.ActionType) and a command number;
 * the sync program's pushes to the app carry a CommandStaus.
 */
namespace Recreation.CommonLibrary
{
    /// <summary>
    /// 同步程序推送给应用的命令
    /// </summary>
    public enum CommandStaus
    {
        InitSuccess = 1,
        PauseOrCloseSyncTask = 2,
        GetSyncPathCommand = 3,
        GetSyncPathDataReceived = 4,
        SyncPathStatusDataReceived = 5,
        GetFullSynchronizationStatusCommand = 6,
        GetFullSynchronizationStatusDataReceived = 7,
    }

    /// <summary>
    /// 消息发送方
    /// </summary>
    public enum PipeRole
    {
        UI = 1,
    }

    /// <summary>
    /// 应用发给同步程序的通知命令
    /// </summary>
    public enum OpCode
    {
        NetworkOfflineFromUiToSyncDisk = 13,
        ConfigChanged = 15,
    }

    public class CommandHelper
    {
        /// <summary>
        /// 网络状态通知命令
        /// </summary>
        public enum CommonCmd
        {
            NotifyNetworkOffline = OpCode.NetworkOfflineFromUiToSyncDisk,
            NotifyNetworkOnlineSync = 14,
        }
    }

    public class Constant
    {
        /// <summary>
        /// 消息类型：配置与退出
        /// </summary>
        public enum ActionType
        {
            SetConfig = 2,
            ClientExit = 3,
        }

        /// <summary>
        /// 命令
        /// </summary>
        public enum ModuleName
        {
            Normal = 0,
            Act = 1,
        }
    }
}

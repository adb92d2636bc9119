/*
 * Startup check page states, numbered from zero beginning with UpdatingData.
 */
namespace MemoSpace.ViewModels
{
    /// <summary>
    /// 启动检查页的状态
    /// </summary>
    public enum CheckStatus
    {
        UpdatingData = 0,
        Finished,
        FullSyncFailed,
    }
}

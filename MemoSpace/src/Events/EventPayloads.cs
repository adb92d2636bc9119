/*
 * Payloads of the app's events: menu selection, sorting, the top bar's function states, search
 * keywords, menu refresh, pausing the sync, pipe notices and wizard steps.
 */
global using OperateType = MemoSpace.Events.SelectedMenuOperate;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;

namespace MemoSpace.Events
{
    /// <summary>
    /// 菜单选择方式：Selected 选中并导航，Cache/ClearSelected 只记下选中项（按Id报告导航结果时）
    /// </summary>
    public enum SelectedMenuOperate
    {
        Selected = 0,
        Cache = 1,
        ClearSelected = Cache,
    }

    /// <summary>
    /// 按Id查找菜单时的范围
    /// </summary>
    public enum SelectedMenuType
    {
        Null = 0,
        Normal = Null,
        NormalAlbum = 1,
        SharedAlbum = 2,
    }

    /// <summary>
    /// 选中菜单
    /// </summary>
    public class SelectedMenuEventArgs
    {
        public SelectedMenuEventArgs(MenuType menuType, SelectedMenuOperate operate)
        {
            MenuType = menuType;
            Operate = operate;
        }

        public SelectedMenuEventArgs(string menuId, SelectedMenuType type = SelectedMenuType.Null)
        {
            MenuId = menuId;
            Type = type;
            Operate = SelectedMenuOperate.Cache;
        }

        public MenuType MenuType { get; private set; }

        public string MenuId { get; private set; }

        public SelectedMenuType Type { get; private set; }

        public SelectedMenuOperate Operate { get; private set; }
    }

    public enum SortName
    {
        FileName = 0,
        UpdateTime,
        FileSize,
    }

    public enum SortType
    {
        Ascending = 0,
        Descending,
    }

    /// <summary>
    /// 排序方式
    /// </summary>
    public class SortEventArgs
    {
        public SortEventArgs()
        {
        }

        public SortEventArgs(SortName sortName, SortType sortType)
        {
            SortName = sortName;
            SortType = sortType;
        }

        public SortName SortName { get; set; }

        public SortType SortType { get; set; }
    }

    /// <summary>
    /// 顶栏功能
    /// </summary>
    public enum TopBarFunctionType
    {
        Restore = 0,
        Delete,
        DetailInformation,
        Share,
        Favorites,
        Download,
        DateMode,
        ListMode,
        Upload,
        CreateFolder,
        Sort,
        Separate,
        SearchBox,
        SearchBar,
    }

    /// <summary>
    /// 顶栏功能状态的变化项
    /// </summary>
    public enum StatusChangedType
    {
        All = 0,
        Enable,
        Visible,
    }

    /// <summary>
    /// 顶栏功能状态
    /// </summary>
    public class TopBarFunctionStatus
    {
        public TopBarFunctionType FunctionType { get; set; }

        public StatusChangedType StatusType { get; set; }

        public bool IsEnable { get; set; }

        public bool IsVisible { get; set; }
    }

    /// <summary>
    /// 搜索关键字
    /// </summary>
    public class KeywordChangedEventArgs
    {
        public string Keyword { get; set; }
    }

    /// <summary>
    /// 刷新菜单，MenuId 为新建的菜单
    /// </summary>
    public class MenuRefreshEventArgs
    {
        public string MenuId { get; set; }
    }

    /// <summary>
    /// 暂停同步时长，值为毫秒
    /// </summary>
    public enum PauseTime
    {
        ThirtyMinutes = 30 * 60 * 1000,
        OneHour = 60 * 60 * 1000,
        ThreeHours = 3 * 60 * 60 * 1000,
        TwelveHours = 12 * 60 * 60 * 1000,
    }

    /// <summary>
    /// 传输状态
    /// </summary>
    public enum TransferStatus
    {
        None = 0,
        Transferring,
        Paused,
        Failed,
        Completed,
    }

    /// <summary>
    /// 向导步骤
    /// </summary>
    public enum WizardStepType
    {
        StartSyncDisk = 0,
        EnterSyncDisk,
    }

    /// <summary>
    /// 设置项
    /// </summary>
    public enum SettingFunctionType
    {
        SetPath = 0,
    }

    /// <summary>
    /// 同步程序推送的管道消息
    /// </summary>
    public class IPCData
    {
        public int MsgType { get; set; }

        public CommandStaus Command { get; set; }

        public string Data { get; set; }
    }
}

/*
 * Settings data for the app. It derives from Prism's BindableBase, yet only HasNewAppVersion and
 * HasNewHDCVersion notify bindings; every other property is a plain auto property that raises
 * nothing when changed.
 */
using Prism.Mvvm;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Extend;

namespace Recreation.EntitiesLibrary.Setting
{
    public class SetDataEntify : BindableBase
    {
        public string DefaultPath { get; set; }
        public string AppVersion { get; set; }
        public string HDCVersion { get; set; }
        private bool hasNewAppVersion;
        public bool HasNewAppVersion
        {
            get { return hasNewAppVersion; }
            // SetProperty assigns and raises PropertyChanged only when the new value differs, so
            // setting true twice notifies once.
            set { SetProperty(ref hasNewAppVersion, value); }
        }
        private bool hasNewHDCVersion;

        public bool HasNewHDCVersion
        {
            get { return hasNewHDCVersion; }
            set { SetProperty(ref hasNewHDCVersion, value); }
        }

        public bool IsDefaultPath { get; set; }
        public bool IsAutoDetectUpdate { get; set; }
        // 今速存初始化
        public bool SyncIsInit { get; set; }
        // 今速存开关
        public bool IsOpenSync { get; set; }
        // 设置路径
        public string SyncPath { get; set; }
        //空间自动管理
        public bool SyncIsAutoDiskSpace { get; set; }
        //桌面快速启动 设置确定之后
        public bool SyncIsAutoBoot { get; set; }
        //同步步骤
        public int ThisSyncSteps { get; set; }
        //参与用户体验计划
        public bool IsParticipatePlan { get; set; }



    }
}

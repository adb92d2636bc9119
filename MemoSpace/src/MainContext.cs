/*
 * Keeps shared application state in one lazily created instance reachable through Current. It
 * holds the container and event aggregator that Bootstrapper assigns during startup, plus
 * settings, HDC connection results, device info and full-sync status.
 */
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Recreation.EntitiesLibrary.Device;
using MemoSpace.Model;
using MemoSpace.Views.Transmission;
using System.Collections.ObjectModel;
using Recreation.EntitiesLibrary.Setting;
using Recreation.CommonLibrary.EnumFile;

namespace MemoSpace
{
    /// <summary>
    /// 全局上下文
    /// </summary>
    public class MainContext : BindableBase
    {
        /// <summary>
        /// Backing field for Current; it stays null until the getter first runs.
        /// </summary>
        private static MainContext context;
        private DeviceInfoEntify deviceInfo;

        /// <summary>
        /// 当前全局实例
        /// </summary>
        public static MainContext Current
        {
            get
            {
                // The instance is created on first access, and the same object is returned on
                // every later call.
                if (context == null)
                {
                    context = new MainContext();
                }
                return context;
            }
        }
        /// <summary>
        /// 容器
        /// </summary>
        public IContainerProvider Container { get; set; }

        /// <summary>
        /// 系统配置
        /// </summary>
        public SetDataEntify SetData { get; set; }

        /// <summary>
        /// HDC连接结果集合
        /// </summary>
        public ObservableCollection<HdcDeviceInfo> HDCConnectInfos { get; set; }

        /// <summary>
        /// 发布订阅服务
        /// </summary>
        public IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// Device信息
        /// </summary>
        public DeviceInfoEntify DeviceInfo
        {
            get { return deviceInfo; }
            // Only DeviceInfo raises PropertyChanged; the other properties are plain
            // auto-properties, so replacing them does not notify bindings.
            set { deviceInfo = value; RaisePropertyChanged("DeviceInfo"); }
        }

        /// <summary>
        /// 创建快照任务的状态
        /// </summary>
        public FullSynchronizationStatus FullSyncStatus { get; set; }
   
    }
}

/*
 * Starts the WPF application on Prism with a Unity container. Prism first asks for the container,
 * which is also published through MainContext so code outside dependency injection can resolve
 * from it. It then registers services and navigable views, creates the LoadWindow shell, and runs
 * the startup steps in OnInitialized. Some views are registered twice: once by type name and once
 * under "UC" plus a MenuType value, so menu entries can navigate to them.
 */
using Prism.Ioc;
using Prism.Unity;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.EntitiesLibrary;
using MemoSpace.Helpers;
using MemoSpace.Views;
using System.Windows;
using Recreation.IService;
using Recreation.Service;
using MemoSpace.Views.Files;
using MemoSpace.Views.Transmission;
using MemoSpace.Views.Setting;
using MemoSpace.Views.ExceptionViews;
using MemoSpace.Views.Wizard;

namespace MemoSpace
{
    /// <summary>
    /// 系统启动
    /// </summary>
    public partial class Bootstrapper : PrismBootstrapper
    {
        /// <summary>
        ///  默认启动页面
        /// </summary>
        /// <returns></returns>
        protected override DependencyObject CreateShell()
        {
            // The window is resolved through the container, so its constructor dependencies come
            // from the registrations made in RegisterTypes.
            return Container.Resolve<LoadWindow>();
        }

        /// <summary>
        ///  单例注册
        /// </summary>
        /// <returns></returns>
        protected override IContainerExtension CreateContainerExtension()
        {
            var containerExtension = new UnityContainerExtension();
            // Prism calls this before RegisterTypes. Storing the extension here lets code that is
            // not built by the container resolve through MainContext.Current.Container.
            MainContext.Current.Container = containerExtension;
            return containerExtension;
        }

        /// <summary>
        ///  注册服务和导航视图；菜单按 "UC" + MenuType 导航
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            RegisterServices(containerRegistry);
            RegisterFilesNavigationView(containerRegistry);
            RegisterTransmissionNavigationView(containerRegistry);
            RegisterUpdateNavigationView(containerRegistry);
            containerRegistry.RegisterForNavigation<UCCheckView>();
            containerRegistry.RegisterForNavigation<StartSyncDiskSuccessful>();
            // UCTransferList is also registered by type name in
            // RegisterTransmissionNavigationView. Concatenating a string with an enum uses the
            // member name, so this adds "UCTransmissionHomepage" as a second name; UCUseGuide and
            // UCSetting get the same treatment below.
            containerRegistry.RegisterForNavigation<UCTransferList>("UC" + MenuType.TransmissionHomepage);
            containerRegistry.RegisterForNavigation<UCUseGuide>("UC" + MenuType.LanviRia);
            containerRegistry.RegisterForNavigation<UCSetting>("UC" + MenuType.ModuleSet);
        }

        protected override void OnInitialized()
        {
            SystemLogHelper.WriteLogInfo("on initialized:init");
            // The event aggregator is captured before the IPC server and settings database start,
            // so code running in those steps can already use MainContext.Current.EventAggregator.
            MainContext.Current.EventAggregator = Container.Resolve<Prism.Events.IEventAggregator>();
            App.StartIpcServer();
            SysInitService.Instance.InitThisSettingDB();
            CommonFunHelper.Current.SetAPPRunTyp();
            // The base call comes last because Prism shows the shell window there, so logging,
            // IPC, the settings database and the run type are ready before LoadWindow appears.
            base.OnInitialized();
        }

        /// <summary>
        ///  注册服务
        /// </summary>
        private void RegisterServices(IContainerRegistry container)
        {
            if (container == null) return;
            // Register without a lifetime is transient in Prism, so every service below yields a
            // new instance on each resolve.
            container.Register<IPhotoAlbumService, PhotoAlbumService>();
            container.Register<IMenuService, MenuService>();
            // A factory delegate is used instead of a type mapping; it still creates a new
            // FileService on each resolve.
            container.Register<IFileService>(() => {
                return new FileService();
            });
            container.Register<ISettingService, SettingService>();
            container.Register<ITranDownService, TranDownService>();
            container.Register<ITranUploadService, TranUploadService>();
            container.Register<ISyncService, SyncService>();
            container.Register<IHDCService, HDCService>();
            container.Register<ISysInitService, SysInitService>();
            container.Register<IThisSettingService, ThisSettingService>();
            container.Register<IClientAgreementService, ClientAgreementService>();
            container.Register<IStatusService, StatusService>();
        }

        /// <summary>
        ///  文件管理 - 右侧显示的视图
        /// </summary>
        /// <param name="container"></param>
        private void RegisterFilesNavigationView(IContainerRegistry container)
        {
            if (container == null) return;
            container.RegisterForNavigation<UCRecycleBin>();
            container.RegisterForNavigation<UCPersonalRecycleBinView>();
            container.RegisterForNavigation<UCPublicRecycleBinView>();
        }

        /// <summary>
        ///  传输管理 - 右侧显示的视图
        /// </summary>
        /// <param name="container"></param>
        private void RegisterTransmissionNavigationView(IContainerRegistry container)
        {
            if (container == null) return;
            container.RegisterForNavigation<UCTransferList>();
            container.RegisterForNavigation<UCSetting>();
            container.RegisterForNavigation<UCUseGuide>();
            container.RegisterForNavigation<UCSynchronizing>();
            container.RegisterForNavigation<UCSynchronizationFailed>();
            container.RegisterForNavigation<DeviceOfflineView>();
            container.RegisterForNavigation<ClientAgreementService>();
        }

        /// <summary>
        ///  用于系统主界面右侧显示内容的UC - 版本更新
        /// </summary>
        private void RegisterUpdateNavigationView(IContainerRegistry container)
        {
            container.RegisterForNavigation<AppUpdateInfoView>();
        }
    }
}

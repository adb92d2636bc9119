/*
 * Backs the main window: it caps the maximized size, keeps the maximize and restore buttons in
 * step with the window state, lets the window be dragged by its top 72 units, and hides the window
 * instead of closing it. On Loaded it unhooks itself, shows the tray icon, stores the native
 * window handle and reports it through a shared status service, then subscribes to a navigation
 * event. Window_Closing and BtnClose_Click both hide the window through that stored handle, so
 * before Loaded has run they receive a zero handle.
 */
using MemoSpace.Events;
using MemoSpace.Helpers;
using Recreation.CommonLibrary.SDK;
using Recreation.IService;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace MemoSpace.Views
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 定义需要的变量
        /// </summary>
        private const double CATPION_HEIGHT = 72;
        /// <summary>
        /// Shared by every instance; StatusServiceInstance creates it on first read and returns the
        /// same object afterwards.
        /// </summary>
        private static IStatusService _IStatusService;
        public static IStatusService StatusServiceInstance => _IStatusService ?? (_IStatusService = new Recreation.Service.StatusService());
        /// <summary>
        /// Native handle of this window, zero until SetLoadMainHandle fills it during Loaded.
        /// </summary>
        nint mainWindowHandle = IntPtr.Zero;
        /// <summary>
        /// 构造方法
        /// </summary>
        public MainWindow()
        {
            //初始化组件
            InitializeComponent();
            //APP加载完成后调用一次的注册事件
            Loaded += MainWindow_Loaded;
            //最大化时不超过当前屏幕
            MaxWidth = SystemParameters.MaximizedPrimaryScreenWidth;
            // Both limits are read once here, so later changes to the screen size do not update
            // them.
            MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
        }



        /// <summary>
        /// APP加载完成后调用一次的注册事件方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void MainWindow_Loaded(object sender, RoutedEventArgs args)
        {
            //移除加载完成后的注册事件
            Loaded -= MainWindow_Loaded;
            //在任务栏中显示APP图标
            TrayHelper.Current.Show();

            // Runs in Loaded, after the native window exists, so the interop helper can return a
            // nonzero handle.
            SetLoadMainHandle(); //设置Handle
            //在界面执行完成时执行这个注册的订阅事件
            MainContext.Current.EventAggregator.GetEvent<NavigatedShowWindowEvent>().Subscribe(OnNavigatedShowWindowEvent);
        }

        /// <summary>
        /// 重写 OnStateChanged 事件
        /// </summary>
        /// <param name="eargs"></param>
        protected override void OnStateChanged(EventArgs eargs)
        {
            base.OnStateChanged(eargs);
            // Keeps exactly one of the maximize and restore buttons visible to match the new
            // state.
            if (this.WindowState == WindowState.Maximized)
            {
                this.btnMax.Visibility = Visibility.Collapsed;
                this.btnRestore.Visibility = Visibility.Visible;
            }
            else if (this.WindowState == WindowState.Normal)
            {
                this.btnMax.Visibility = Visibility.Visible;
                this.btnRestore.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Minimized is treated like Normal; the next state change, when the window comes
                // back, sets the buttons again.
                this.btnRestore.Visibility = Visibility.Collapsed;
                this.btnMax.Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// 在界面执行完成时执行这个注册的订阅事件
        /// </summary>
        private void OnNavigatedShowWindowEvent()
        {
            if (this.WindowState == WindowState.Maximized)
            {
                this.btnMax.Visibility = Visibility.Collapsed;
                this.btnRestore.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 在窗口关闭时，隐藏窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void Window_Closing(object sender, CancelEventArgs eventArgs)
        {
            // Hides the window by its stored handle; the window object itself is kept.
            Win32ApiHelper.HideWindowFun(mainWindowHandle, Win32ApiHelper.SW_HIDE);

            // Cancelling here turns every close request, including Alt+F4, into a hide, so the
            // window can be shown again later.
            eventArgs.Cancel = true;

        }

        /// <summary>
        /// 最小化事件按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void BtnMin_Click(object sender, RoutedEventArgs args)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// 最大化事件按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void BtnMax_Click(object sender, RoutedEventArgs args)
        {
            this.WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// 还原事件按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void BtnRestore_Click(object sender, RoutedEventArgs args)
        {

            this.WindowState = WindowState.Normal;
        }

        /// <summary>
        /// 关闭事件按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void BtnClose_Click(object sender, RoutedEventArgs args)
        {
            // Hides directly without raising Closing, which gives the same result as a close
            // request.
            Win32ApiHelper.HideWindowFun(mainWindowHandle, Win32ApiHelper.SW_HIDE);
        }

        /// <summary>
        /// 鼠标左键按下的可触发事件
        /// </summary>
        /// <param name="args"></param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs args)
        {
            //重写父类参数
            base.OnMouseLeftButtonDown(args);
            //获取点击位置
            var t_point = args.GetPosition(this);
            //判断鼠标左键被按下的同时判断鼠标的坐标是否在设置的区域内
            if (args.LeftButton == MouseButtonState.Pressed && t_point.Y <= CATPION_HEIGHT)
            {
                //DragMove有效化窗体的拖拽功能
                DragMove();
            }
        }

        /// <summary>
        /// 设置Handle
        /// </summary>
        private void SetLoadMainHandle()
        {
            // Called from Loaded on the UI thread, so Invoke runs the body at once before
            // returning.
            Application.Current.Dispatcher.Invoke(() =>
            {
                mainWindowHandle = new WindowInteropHelper(this).Handle;
                // Fallback when the helper yields no handle: look up a process through
                // RunningInstance(true) and take a window handle from its id.
                if (mainWindowHandle == IntPtr.Zero)
                {
                    Process current = CommonFunHelper.Current.RunningInstance(true);
                    // If no process is found, mainWindowHandle stays zero and zero is the value reported
                    // below.
                    if (current != null)
                        mainWindowHandle = Win32ApiHelper.GetCurrentWindowHandle(Convert.ToUInt32(current.Id));
                }
                // Reports the handle as a 32-bit unsigned value together with true and 2.
                MainWindow.StatusServiceInstance.UpdateStatus(true, 2, (uint)mainWindowHandle);
            });
        }

    }
}

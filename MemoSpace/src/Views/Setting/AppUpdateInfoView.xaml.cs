/*
 * Update information window: a click handler closes it, and closing clears the static
 * App.UpdateInfoView.
 */
using System;
using System.Windows;

namespace MemoSpace.Views.Setting
{
    /// <summary>
    /// AppUpdateInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class AppUpdateInfoView : Window
    {
        public AppUpdateInfoView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 稍后、取消：执行命令后关闭窗口
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs args)
        {
            Close();
        }

        /// <summary>
        /// 关闭后，不再作为当前的更新窗口
        /// </summary>
        protected override void OnClosed(EventArgs args)
        {
            // The reference check leaves the field unchanged when it already points to a different
            // window.
            if (App.UpdateInfoView == this)
            {
                App.UpdateInfoView = null;
            }
            base.OnClosed(args);
        }
    }
}

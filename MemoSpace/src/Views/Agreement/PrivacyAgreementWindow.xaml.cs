/*
 * Code-behind for a window that sets no data context itself; a hyperlink's navigation request is
 * passed to Process.Start and the event is marked handled.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace MemoSpace.Views.Agreement
{
    /// <summary>
    /// PrivacyAgreementWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PrivacyAgreementWindow : Window
    {
        public PrivacyAgreementWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 在浏览器中打开协议页面
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs args)
        {
            Process.Start(args.Uri.AbsoluteUri);
            args.Handled = true;
        }
    }
}

/*
 * Code-behind for a window whose data context is a PrivacyAgreementWindowViewModel built with
 * false; its hyperlink handler passes the link's absolute URI to Process.Start.
 */
using MemoSpace.ViewModels.Agreement;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace MemoSpace.Views.Agreement
{
    /// <summary>
    /// AgreementChangeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AgreementChangeWindow : Window
    {
        public AgreementChangeWindow()
        {
            InitializeComponent();
            // 变更后的协议同样向隐私服务签署
            DataContext = new PrivacyAgreementWindowViewModel(false);
        }

        /// <summary>
        /// 在浏览器中打开协议页面
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs args)
        {
            Process.Start(args.Uri.AbsoluteUri);
            // Setting Handled stops the routed event from bubbling further up the element tree.
            args.Handled = true;
        }
    }
}

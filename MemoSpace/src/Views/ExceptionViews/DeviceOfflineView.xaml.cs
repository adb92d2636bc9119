/*
 * User control code-behind with no logic of its own; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace MemoSpace.Views.ExceptionViews
{
    /// <summary>
    /// DeviceOfflineView.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceOfflineView : UserControl
    {
        public DeviceOfflineView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Window code-behind that, after loading its XAML, gives two buttons one shared command parameter.
 */
using System.Windows;

namespace MemoSpace.Views.Navigat
{
    /// <summary>
    /// UCListDevice.xaml 的交互逻辑
    /// </summary>
    public partial class UCListDevice : Window
    {
        public UCListDevice()
        {
            InitializeComponent();
            // 命令参数：[0] 设备列表，[1] 本窗口
            object[] parameter = new object[] { lbDevices, this };
            // This must follow InitializeComponent, which creates lbDevices and both buttons.
            btnClose.CommandParameter = parameter;
            btnToggle.CommandParameter = parameter;
        }
    }
}

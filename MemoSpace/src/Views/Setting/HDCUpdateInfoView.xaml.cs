/*
 * Window code-behind whose constructor only loads the XAML markup through InitializeComponent.
 */
using System.Windows;

namespace MemoSpace.Views.Setting
{
    /// <summary>
    /// HDCUpdateInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class HDCUpdateInfoView : Window
    {
        public HDCUpdateInfoView()
        {
            InitializeComponent();
        }
    }
}

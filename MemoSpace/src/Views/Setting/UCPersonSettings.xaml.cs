/*
 * User control code-behind without logic; the constructor only loads the XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace MemoSpace.Views.Setting
{
    /// <summary>
    /// UCPersonSettings.xaml 的交互逻辑
    /// </summary>
    public partial class UCPersonSettings : UserControl
    {
        public UCPersonSettings()
        {
            InitializeComponent();
        }
    }
}

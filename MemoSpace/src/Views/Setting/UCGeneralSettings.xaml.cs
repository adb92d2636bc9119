/*
 * User control code-behind without logic; the constructor only loads the XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace MemoSpace.Views.Setting
{
    /// <summary>
    /// UCGeneralSettings.xaml 的交互逻辑
    /// </summary>
    public partial class UCGeneralSettings : UserControl
    {
        public UCGeneralSettings()
        {
            InitializeComponent();
        }
    }
}

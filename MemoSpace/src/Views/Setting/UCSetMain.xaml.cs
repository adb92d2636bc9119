/*
 * A window whose constructor only loads the layout declared in its XAML.
 */
using System.Windows;

namespace MemoSpace.Views.Setting
{
    /// <summary>
    /// UCSetMain.xaml 的交互逻辑
    /// </summary>
    public partial class UCSetMain : Window
    {
        public UCSetMain()
        {
            InitializeComponent();
        }
    }
}

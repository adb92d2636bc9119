/*
 * User control code-behind; the constructor only loads its XAML content.
 */
using System.Windows.Controls;

namespace MemoSpace.Views.Navigat
{
    /// <summary>
    /// UCMenu.xaml 的交互逻辑
    /// </summary>
    public partial class UCMenu : UserControl
    {
        public UCMenu()
        {
            InitializeComponent();
        }
    }
}

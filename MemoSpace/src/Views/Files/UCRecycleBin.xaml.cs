/*
 * User control code-behind whose constructor only calls InitializeComponent to load its XAML.
 */
using System.Windows.Controls;

namespace MemoSpace.Views.Files
{
    /// <summary>
    /// UCRecycleBin.xaml 的交互逻辑
    /// </summary>
    public partial class UCRecycleBin : UserControl
    {
        public UCRecycleBin()
        {
            InitializeComponent();
        }
    }
}

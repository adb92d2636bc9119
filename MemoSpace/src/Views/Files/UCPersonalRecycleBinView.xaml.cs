/*
 * User control code-behind without handlers or state; the constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace MemoSpace.Views.Files
{
    /// <summary>
    /// UCPersonalRecycleBinView.xaml 的交互逻辑
    /// </summary>
    public partial class UCPersonalRecycleBinView : UserControl
    {
        public UCPersonalRecycleBinView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a view holding a loading box; it only builds the XAML content.
 */
using System.Windows.Controls;


namespace MemoSpace.Views
{
    /// <summary>
    /// UCCheckView.xaml 的交互逻辑
    /// </summary>
    public partial class UCCheckView : UserControl
    {
        public UCCheckView()
        {
            InitializeComponent();
        }
    }
}

/*
 * A user control whose constructor only loads the layout declared in its XAML.
 */
using System.Windows.Controls;

namespace MemoSpace.Views
{
    /// <summary>
    /// UCSetting.xaml 的交互逻辑
    /// </summary>
    public partial class UCSetting : UserControl
    {
        public UCSetting()
        {
            InitializeComponent();
        }
    }
}

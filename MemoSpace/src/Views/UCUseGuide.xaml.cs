/*
 * A user control whose constructor only loads the layout declared in its XAML.
 */
using System.Windows.Controls;

namespace MemoSpace.Views
{
    /// <summary>
    /// UCUseGuide.xaml 的交互逻辑
    /// </summary>
    public partial class UCUseGuide : UserControl
    {
        public UCUseGuide()
        {
            InitializeComponent();
        }
    }
}

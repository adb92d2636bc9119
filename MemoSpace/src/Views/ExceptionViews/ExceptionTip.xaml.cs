/*
 * User control code-behind; the constructor only loads the XAML-defined content via
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace MemoSpace.Views.ExceptionViews
{
    /// <summary>
    /// ExceptionTip.xaml 的交互逻辑
    /// </summary>
    public partial class ExceptionTip : UserControl
    {
        public ExceptionTip()
        {
            InitializeComponent();
        }
    }
}

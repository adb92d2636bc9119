/*
 * A user control with no code of its own; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace MemoSpace.Views.Transmission
{
    /// <summary>
    /// UCSynchronizing.xaml 的交互逻辑
    /// </summary>
    public partial class UCSynchronizing : UserControl
    {
        public UCSynchronizing()
        {
            InitializeComponent();
        }
    }
}

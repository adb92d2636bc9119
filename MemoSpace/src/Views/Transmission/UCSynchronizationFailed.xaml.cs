/*
 * A user control with no logic of its own; its constructor only builds the XAML-declared content.
 */
using System.Windows.Controls;

namespace MemoSpace.Views.Transmission
{
    /// <summary>
    /// UCSynchronizationFailed.xaml 的交互逻辑
    /// </summary>
    public partial class UCSynchronizationFailed : UserControl
    {
        public UCSynchronizationFailed()
        {
            InitializeComponent();
        }
    }
}

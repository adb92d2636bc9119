/*
 * A user control with no behavior of its own; the constructor only builds its XAML-declared
 * content.
 */
using System.Windows.Controls;

namespace MemoSpace.Views.Transmission
{
    /// <summary>
    /// UCTransferList.xaml 的交互逻辑
    /// </summary>
    public partial class UCTransferList : UserControl
    {
        public UCTransferList()
        {
            InitializeComponent();
        }
    }
}

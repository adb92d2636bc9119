/*
 * A user control whose constructor only builds the content declared in its XAML.
 */
using System.Windows.Controls;

namespace MemoSpace.Views.Setting
{
    /// <summary>
    /// UCSetSynFolder.xaml 的交互逻辑
    /// </summary>
    public partial class UCSetSynFolder : UserControl
    {
        public UCSetSynFolder()
        {
            InitializeComponent();
        }
    }
}

/*
 * A user control whose constructor only builds the content declared in its XAML.
 */
using System.Windows.Controls;

namespace MemoSpace.Views.Wizard
{
    /// <summary>
    /// StartSyncDisk.xaml 的交互逻辑
    /// </summary>
    public partial class StartSyncDisk : UserControl
    {
        public StartSyncDisk()
        {
            InitializeComponent();
        }
    }
}

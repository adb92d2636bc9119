/*
 * User control code-behind with no logic; its constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace MemoSpace.Views.Files
{
    /// <summary>
    /// UCPublicRecycleBinView.xaml 的交互逻辑
    /// </summary>
    public partial class UCPublicRecycleBinView : UserControl
    {
        public UCPublicRecycleBinView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Window code-behind; the constructor only loads its XAML content.
 */
using System.Windows;

namespace MemoSpace.Views.OpenSyn
{
    /// <summary>
    /// SynWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SynWindow : Window
    {
        public SynWindow()
        {
            InitializeComponent();
        }
    }
}

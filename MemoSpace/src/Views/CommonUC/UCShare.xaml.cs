/*
 * Window code-behind whose constructor only loads its XAML content through InitializeComponent.
 */
using System.Windows;

namespace MemoSpace.Views.CommonUC
{
    /// <summary>
    /// UCShare.xaml 的交互逻辑
    /// </summary>
    public partial class UCShare : Window
    {
        public UCShare()
        {
            InitializeComponent();
        }
    }
}

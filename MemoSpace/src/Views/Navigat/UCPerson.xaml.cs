/*
 * User control code-behind; the constructor only loads its XAML content.
 */
using System.Windows.Controls;

namespace MemoSpace.Views.Navigat
{
    /// <summary>
    /// UCPerson.xaml 的交互逻辑
    /// </summary>
    public partial class UCPerson : UserControl
    {
        public UCPerson()
        {
            InitializeComponent();
        }
    }
}

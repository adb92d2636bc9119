/*
 * Code-behind deriving from CustomWindow rather than Window; the constructor only loads its XAML.
 */
using Recreation.CustomControlLibrary.Control;

namespace MemoSpace.Views.Setting
{
    /// <summary>
    /// UCHelper.xaml 的交互逻辑
    /// </summary>
    public partial class UCHelper : CustomWindow
    {
        public UCHelper()
        {
            InitializeComponent();
        }
    }
}

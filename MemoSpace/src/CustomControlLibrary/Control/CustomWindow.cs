/*
 * Base of the app's own windows: no system frame, a fixed size, and moved by dragging with the
 * left mouse button anywhere that no child control takes the click. A window deriving from it
 * draws its own close button.
 */
using System.Windows;
using System.Windows.Input;

namespace Recreation.CustomControlLibrary.Control
{
    /// <summary>
    /// 自定义窗口
    /// </summary>
    public class CustomWindow : Window
    {
        public CustomWindow()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DragMove();
        }
    }
}

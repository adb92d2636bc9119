/*
 * A window without buttons that shows a message over a busy indicator while the app does a long
 * job (signing out, stopping the service); it is shown with Show and goes when the app exits.
 */
using System.Windows;
using System.Windows.Controls;

namespace Recreation.CustomControlLibrary.Control
{
    /// <summary>
    /// 加载消息框
    /// </summary>
    public class LoadMessageBox : CustomWindow
    {
        public LoadMessageBox(string message)
        {
            Width = 320;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            StackPanel panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 12) });
            panel.Children.Add(new LoadingBox());
            Content = panel;
        }
    }
}

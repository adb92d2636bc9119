/*
 * The setup's message box: the message, an optional caption and an OK button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MemoSpace_Setup.Control
{
    public enum WpfMessageBoxButtonType
    {
        OK = 0,
    }

    public class WpfMessageBox : Window
    {
        private readonly Button okButton = new Button { Content = "OK", MinWidth = 80, Margin = new Thickness(8), HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true };

        public WpfMessageBox(string message, string caption, WpfMessageBoxButtonType buttonType)
        {
            Title = caption;
            // The window sizes itself to its content, while the panel's MaxWidth of 400 makes a
            // long message wrap instead of widening the window.
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Setting DialogResult closes the box and makes ShowDialog return true, so the box has
            // to be shown modally.
            okButton.Click += (sender, args) => DialogResult = true;
            StackPanel panel = new StackPanel { MaxWidth = 400 };
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(16) });
            panel.Children.Add(okButton);
            Content = panel;
        }

        /// <summary>
        /// Forwards to the OK button's own Foreground, so setting it recolors the button text at
        /// once.
        /// </summary>
        public Brush OKContentForeground
        {
            get { return okButton.Foreground; }
            set { okButton.Foreground = value; }
        }

        /// <summary>
        /// 只有确定按钮，取消按钮的颜色不显示
        /// </summary>
        public Brush CancelContentForeground { get; set; }
    }
}

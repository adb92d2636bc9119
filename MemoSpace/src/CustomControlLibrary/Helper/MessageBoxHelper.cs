/*
 * One-line notices: the message in a modal message box with an OK button.
 */
using Recreation.CustomControlLibrary.Control;

namespace Recreation.CustomControlLibrary.Helper
{
    /// <summary>
    /// 消息框帮助类
    /// </summary>
    public static class MessageBoxHelper
    {
        /// <summary>
        /// Shows the message and returns when the user closes the box.
        /// </summary>
        public static void Show(string message)
        {
            WpfMessageBox messageBox = new WpfMessageBox(message);
            messageBox.ShowDialog();
        }
    }
}

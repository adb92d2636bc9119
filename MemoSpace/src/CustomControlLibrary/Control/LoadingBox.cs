/*
 * A busy indicator: a progress bar that runs without end while it is shown.
 */
using System.Windows.Controls;

namespace Recreation.CustomControlLibrary.Control
{
    /// <summary>
    /// 加载框
    /// </summary>
    public class LoadingBox : ProgressBar
    {
        public LoadingBox()
        {
            IsIndeterminate = true;
            Height = 6;
        }
    }
}

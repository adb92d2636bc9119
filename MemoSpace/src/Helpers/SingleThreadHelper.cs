/*
 * Runs a piece of work on a new background thread of its own, logging what it throws.
 */
using Recreation.CommonLibrary;
using System;
using System.Threading;

namespace MemoSpace.Helpers
{
    public class SingleThreadHelper
    {
        /// <summary>
        /// 在新的后台线程中执行
        /// </summary>
        public void Start(Action action)
        {
            new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    SystemLogHelper.WriteErrorInfo("single thread exception:", ex);
                }
            }) { IsBackground = true }.Start();
        }
    }
}

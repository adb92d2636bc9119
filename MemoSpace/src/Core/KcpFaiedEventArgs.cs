using Recreation.CommonLibrary;
using System;
namespace MemoSpace.Core
{
    /// <summary>
    /// KcpFaiedEventArgs
    /// </summary>
    public class KcpFaiedEventArgs:EventArgs
    {
        /// <summary>
        /// Kcp ErrCode 
        /// </summary>
        public KcpErrCode ErrCode { get; private set; }
        /// <summary>
        /// KcpFaiedEventArgs
        /// </summary>
        /// <param name="errCode"></param>
        public KcpFaiedEventArgs(KcpErrCode errCode)
        {
            ErrCode = errCode;
        }
    }
}

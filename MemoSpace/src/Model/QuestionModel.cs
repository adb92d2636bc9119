/*
 * Form data for the feedback page, plus the text of a message box. In QuestionModel only
 * ConfirmEnable, ShowTip and TipMessage raise PropertyChanged through SetProperty, so bound
 * controls update live just for those three. The question fields are plain properties, and
 * AttachFiles is null until assigned. MessageBoxModel is a plain set of strings, three of them
 * under each of the n and y prefixes, with no change notification.
 */
using Prism.Mvvm;
using System.Collections.Generic;

namespace MemoSpace.Model
{
    /// <summary>
    /// 问题反馈
    /// </summary>
    public class QuestionModel : BindableBase
    {
        private bool confirmEnable;
        private bool showTip;
        private string tipMessage;

        public string Title { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// 发生频率
        /// </summary>
        public int Frequency { get; set; }

        public string Contact { get; set; }

        public string OccurTime { get; set; }

        /// <summary>
        /// 是否上传日志
        /// </summary>
        public bool IsShareLog { get; set; }

        public List<string> AttachFiles { get; set; }

        public bool ConfirmEnable
        {
            get { return confirmEnable; }
            set { SetProperty(ref confirmEnable, value); }
        }

        public bool ShowTip
        {
            get { return showTip; }
            set { SetProperty(ref showTip, value); }
        }

        public string TipMessage
        {
            get { return tipMessage; }
            set { SetProperty(ref tipMessage, value); }
        }
    }

    /// <summary>
    /// 消息框内容
    /// </summary>
    public class MessageBoxModel
    {
        public string title { get; set; }

        public string titlemsg { get; set; }

        public string msg { get; set; }

        public string ncontent { get; set; }

        public string nfcolor { get; set; }

        public string nbcolor { get; set; }

        public string ycontent { get; set; }

        public string yfcolor { get; set; }

        public string ybcolor { get; set; }
    }
}

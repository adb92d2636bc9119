/*
 * Drives a Prism dialog used as a two-button message box. When the dialog service opens it,
 * OnDialogOpened reads a MessageBoxModel passed under the key "UCMessageBox". It copies that
 * model's title, message and sub-title, plus the text and colors of both buttons, into bindable
 * properties. The Yes, No and Close commands each raise RequestClose with a ButtonResult, which is
 * how the dialog service learns the choice and closes the window.
 */
using MemoSpace.Model;
using Prism.Commands;
using Prism.Events;
using Prism.Services.Dialogs;
using System.Windows.Threading; 
using Recreation.CommonLibrary;

namespace MemoSpace.ViewModels.CommonUC
{
    public class UCMessageBoxViewModel : ViewModelBase, IDialogAware
    {
        /// <summary>
        /// Captured from the constructing thread so that later work can be marshalled back onto it.
        /// </summary>
        Dispatcher Dispatcher;
        private string titleMsg;
        public string TitleMsg
        {
            get { return titleMsg; }
            set { SetProperty(ref titleMsg, value); }
        }
        private string msg;

        public string Msg
        {
            get { return msg; }
            set { SetProperty(ref msg, value); }
        }
        private string title;

        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }
        private string ncontent;

        public string NContent
        {
            get { return ncontent; }
            set { SetProperty(ref ncontent, value); }
        }
        private string nfcolor;
        public string NFColor
        {
            get { return nfcolor; }
            set { SetProperty(ref nfcolor, value); }
        }
        private string nbcolor;

        public string NBColor
        {
            get { return nbcolor; }
            set { SetProperty(ref nbcolor, value); }
        }
        private string ycontent;
        public string YContent
        {
            get { return ycontent; }
            set { SetProperty(ref ycontent, value); }
        }
        private string yfcolor;
        public string YFColor
        {
            get { return yfcolor; }
            set { SetProperty(ref yfcolor, value); }
        }
        private string ybcolor;
        public string YBColor
        {
            get { return ybcolor; }
            set { SetProperty(ref ybcolor, value); }
        }
        IEventAggregator ea;
        public DelegateCommand YesCommand { get; private set; }
        public DelegateCommand NoCommand { get; private set; }
        public DelegateCommand CloseCmd { get; private set; }


        /// <summary>
        /// The Prism dialog service listens to this event. Raising it with a result closes the
        /// dialog and hands that result to the opener's callback.
        /// </summary>
        public event System.Action<IDialogResult> RequestClose;

        public UCMessageBoxViewModel(IEventAggregator ea)
        {
            Dispatcher = Dispatcher.CurrentDispatcher;

            this.ea = ea;
            // Each button command only raises RequestClose. Any action tied to the choice happens
            // in whoever opened the dialog.
            this.YesCommand = new DelegateCommand(() =>
           {
               RequestClose?.Invoke(new DialogResult(ButtonResult.Yes));
           });
            this.NoCommand = new DelegateCommand(() =>
            {
                RequestClose?.Invoke(new DialogResult(ButtonResult.No));
            });
            // The close command reports No, exactly like NoCommand, so the opener sees both as the
            // same answer.
            this.CloseCmd = new DelegateCommand(() =>
            {
                RequestClose?.Invoke(new DialogResult(ButtonResult.No));
            });
        }

        /// <summary>
        /// Always true, so the dialog never refuses a close request.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
            ea.GetEvent<PubSubEvent<bool>>().Unsubscribe((model) =>
            {
                if (model) return;
                Dispatcher.Invoke(() =>
                { 
                    RequestClose?.Invoke(new DialogResult(ButtonResult.Yes));   
                });
            });
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            var msg = parameters.GetValue<MessageBoxModel>("UCMessageBox");

            // When no MessageBoxModel comes back, all bound fields keep their current values.
            if (null != msg)
            {
                this.Title = msg.title;
                this.Msg = msg.msg;
                this.TitleMsg = msg.titlemsg;
                this.YContent = msg.ycontent;
                this.YFColor = msg.yfcolor;
                this.YBColor = msg.ybcolor;

                this.NContent = msg.ncontent;
                this.NFColor = msg.nfcolor;
                this.NBColor = msg.nbcolor;
            }
        }
    }
}

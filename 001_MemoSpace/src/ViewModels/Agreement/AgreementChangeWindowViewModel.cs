using Prism.Commands;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Infrastructure;
using System.Windows;

namespace MemoSpace.ViewModels.Agreement
{
    /// <summary>
    /// 隐私声明变更：同意后重新签署并关闭窗口，不同意则退出应用
    /// </summary>
    public class AgreementChangeWindowViewModel : ViewModelBase
    {
        public DelegateCommand<Window> AgreeCommand { get; private set; }

        public DelegateCommand DisagreeCommand { get; private set; }

        public AgreementChangeWindowViewModel()
        {
            ChangeAgreementUrl = string.Format("{0}?code={1}&language={2}&branchid={3}", HttpHelper.ReturnPrivacyAgreementUrl(), "CN", "zh_cn", 0);
            AgreeCommand = new DelegateCommand<Window>(Agree);
            DisagreeCommand = new DelegateCommand(Disagree);
        }

        private void Agree(Window win)
        {
            PrivacyAgreementWindowViewModel.SignAgreement();
            win?.Close();
        }

        private void Disagree()
        {
            SystemHelper.KillPro(string.Empty, "agreement change window:disagree");
        }
    }
}

using Prism.Commands;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Extend;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.CommonLibrary.Model;
using Recreation.EntitiesLibrary.Setting;
using Recreation.ServiceClientLibrary;
using System;
using System.Collections.Generic;
using System.Windows;

namespace MemoSpace.ViewModels.Agreement
{
    /// <summary>
    /// 隐私协议签署：同意后记录签署并关闭窗口，不同意则退出应用
    /// </summary>
    public class PrivacyAgreementWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// 用户协议
        /// </summary>
        private const long UserAgreementType = 930L;

        /// <summary>
        /// 隐私声明
        /// </summary>
        private const long PrivacyStatementType = 10429L;

        /// <summary>
        /// true：启动时的客户端协议，记录在本机；false：登录后的协议，向云端签署
        /// </summary>
        private readonly bool isClient;

        public DelegateCommand<Window> AgreeCommand { get; private set; }

        public DelegateCommand DisagreeCommand { get; private set; }

        public PrivacyAgreementWindowViewModel(bool _isClient)
        {
            isClient = _isClient;
            UserAgreementUrl = string.Format("{0}?code={1}&language={2}&branchid={3}", HttpHelper.ReturnUserAgreementUrl(), "CN", "zh_cn", 0);
            PrivacyStatementUrl = string.Format("{0}?code={1}&language={2}&branchid={3}", HttpHelper.ReturnPrivacyAgreementUrl(), "CN", "zh_cn", 0);
            AgreeCommand = new DelegateCommand<Window>(Agree);
            DisagreeCommand = new DelegateCommand(Disagree);
        }

        private void Agree(Window win)
        {
            if (isClient)
            {
                App.ClientAgreementService.UpdateInfo(new ClientAgreementEntity()
                {
                    UserAgreementUrl = UserAgreementUrl,
                    PrivacyAgreementUrl = PrivacyStatementUrl,
                    ClientSignTime = DateTime.Now.ConvertDateTimeToInt(),
                    IsAgree = true
                });
            }
            else
            {
                SignAgreement();
            }
            win?.Close();
        }

        private void Disagree()
        {
            SystemHelper.KillPro(string.Empty, "privacy agreement window:disagree");
        }

        /// <summary>
        /// 向云端签署用户协议和隐私声明
        /// </summary>
        internal static void SignAgreement()
        {
            long signTime = DateTime.Now.ConvertDateTimeToInt();
            SignAgreementRequest request = new SignAgreementRequest()
            {
                SignInfo = new List<SignatureInfo>()
                {
                    new SignatureInfo() { AgrType = UserAgreementType, Country = "CN", Language = "zh_cn", IsAgree = true, ClientSignTime = signTime },
                    new SignatureInfo() { AgrType = PrivacyStatementType, Country = "CN", Language = "zh_cn", IsAgree = true, ClientSignTime = signTime }
                },
                ClientVersion = App.VersionNumber
            };
            try
            {
                var response = PrivacyService.Instance.PostSignAgreement(request);
                if (response == null || response.ErrorCode != 0)
                {
                    SystemLogHelper.WriteErrorInfo("sign agreement failed:" + response?.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("sign agreement exception:", ex);
            }
        }
    }
}

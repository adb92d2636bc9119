/*
 * View model of the privacy consent dialog. For the app's own agreement (isClientAgreement) the
 * consent is recorded in t_ClientAgreement; for the device connection's agreement it is signed
 * with the privacy service. Agreeing closes the dialog; disagreeing ends the program, which
 * cannot be used without consent.
 */
using Prism.Commands;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Extend;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.CommonLibrary.Model;
using Recreation.EntitiesLibrary.Setting;
using Recreation.Service;
using Recreation.ServiceClientLibrary;
using Recreation.CustomControlLibrary.Helper;
using System;
using System.Collections.Generic;
using System.Windows;

namespace MemoSpace.ViewModels.Agreement
{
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
        /// Set once in the constructor; it decides between recording consent locally and signing it
        /// with the privacy service.
        /// </summary>
        private readonly bool isClientAgreement;

        public DelegateCommand<Window> AgreeCommand { get; private set; }

        public DelegateCommand<Window> DisagreeCommand { get; private set; }

        /// <param name="isClientAgreement">true：应用的协议；false：设备连接的协议</param>
        public PrivacyAgreementWindowViewModel(bool isClientAgreement)
        {
            this.isClientAgreement = isClientAgreement;
            // Both URLs are read once at construction, and these are the values stored with a
            // local consent.
            UserAgreementUrl = HttpHelper.ReturnUserAgreementUrl();
            PrivacyStatementUrl = HttpHelper.ReturnPrivacyAgreementUrl();
            AgreeCommand = new DelegateCommand<Window>(Agree);
            DisagreeCommand = new DelegateCommand<Window>(Disagree);
        }

        private void Agree(Window window)
        {
            // One timestamp is used for every record of this consent.
            long signTime = DateTime.Now.ConvertDateTimeToInt();
            if (isClientAgreement)
            {
                // After the local consent record is saved, the window closes.
                new ClientAgreementService().UpdateInfo(new ClientAgreementEntity
                {
                    UserAgreementUrl = UserAgreementUrl,
                    PrivacyAgreementUrl = PrivacyStatementUrl,
                    ClientSignTime = signTime,
                    IsAgree = true,
                });
            }
            else
            {
                // Signs two agreement types in one request, both for country CN and with the app's
                // version number.
                SignAgreementResponse response = PrivacyService.Instance.PostSignAgreement(new SignAgreementRequest
                {
                    SignInfo = new List<SignatureInfo>
                    {
                        new SignatureInfo { AgrType = UserAgreementType, Country = "CN", IsAgree = true, ClientSignTime = signTime },
                        new SignatureInfo { AgrType = PrivacyStatementType, Country = "CN", IsAgree = true, ClientSignTime = signTime },
                    },
                    ClientVersion = App.VersionNumber,
                });
                // A missing reply or any nonzero ErrorCode shows a try-later message and leaves
                // the dialog open, so the user can press Agree again.
                if (response == null || response.ErrorCode != 0)
                {
                    // If the TryLater resource is missing, the message text passed is null.
                    MessageBoxHelper.Show(Application.Current.TryFindResource("TryLater")?.ToString());
                    return;
                }
            }

            // Closing is null-safe, so a command run without a window parameter still records the
            // consent.
            window?.Close();
        }

        private void Disagree(Window window)
        {
            // The dialog is closed before KillPro is called with an empty first argument and a
            // reason string.
            window?.Close();
            SystemHelper.KillPro(string.Empty, "privacy agreement:disagree");
        }
    }
}

/*
 * Backs the privacy settings page. At construction it builds the user agreement and privacy
 * statement URLs for a fixed region. It opens local or remote agreement documents through the
 * shell and runs the stop-service flow. Document-opening handlers bracket their work with
 * MessageTipShow calls, which set Message, Duration and IsOpen. The HDC agreement is downloaded on
 * a worker thread into the settings folder by GetHdcPrivacyHtm, which checks free space with
 * CheckDiskSpace and copies the response with DownSub before the file is opened. Stopping service
 * closes the windows, marks the user logged out, starts the revocation request without waiting for
 * it, and publishes StopServiceEvent.
 */
using MemoSpace.Model;
using MemoSpace.Properties;
using MemoSpace.Views.Setting;
using Prism.Commands;
using Prism.Regions;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.CommonLibrary.Model;
using Recreation.ServiceClientLibrary;
using Recreation.CustomControlLibrary.Control;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Media;
using MemoSpace.Events;
using Recreation.EntitiesLibrary.App;
using System.Net;
using System.Threading.Tasks;

namespace MemoSpace.ViewModels.Setting
{
    public class UCPrivacyViewModel : ViewModelBase
    {
        /// <summary>
        /// File name of the downloaded HDC agreement; it is written to and later opened from
        /// DBAppSettingPath, so GetHdcPrivacyHtm and HdcOpenAgreementClick must both use this same
        /// name.
        /// </summary>
        private const string HDCOpenAgreement = "copyright.html";
         
        /// <summary>
        /// Backing value for the tip display duration; MessageTipShow overwrites it on every call,
        /// so this initial 3000 only holds until the first tip is shown.
        /// </summary>
        private double duration = 3000;
        public double Duration
        {
            get { return duration; }
            set { duration = value; RaisePropertyChanged(nameof(Duration)); }
        }

        /// <summary>
        /// Takes the hosting window as its parameter because StopService_Click casts it to
        /// UCPrivacy and closes it.
        /// </summary>
        public DelegateCommand<Window> StopServiceCommand { get; private set; }
        public DelegateCommand PersonalInfomationCommand { get; private set; }
        public DelegateCommand AppOpenAgreementCommand { get; private set; }
        public DelegateCommand HdcOpenAgreementCommand { get; private set; }
        /// <summary>
        /// Bundled notice file, resolved under AppRootPath as res/osl.html together with
        /// AppOpenAgreementPath.
        /// </summary>
        private const string AppOpenAgreement = "osl.html";
        private const string AppOpenAgreementPath = "res";
        /// <summary>
        /// Set while an HDC agreement download is in progress, so repeated clicks return early
        /// instead of starting a second download into the same file.
        /// </summary>
        bool isHdcCopyrightReadWait = false;

        public UCPrivacyViewModel()
        {
            StopServiceCommand = new DelegateCommand<Window>(StopService_Click);
            PersonalInfomationCommand = new DelegateCommand(PersonalInfomationClick);
            AppOpenAgreementCommand = new DelegateCommand(AppOpenAgreementClick);
            HdcOpenAgreementCommand = new DelegateCommand(HdcOpenAgreementClick);
            // Fills UserAgreementUrl and PrivacyStatementUrl once; nothing else in this class
            // rebuilds them.
            ShowAgreementContent();
        }
       
        /// <summary>
        /// Sends one withdrawal request with two revocation entries, both for country CN and
        /// language zh_cn, which differ only in AgrType. Because it is async void, callers cannot
        /// await it. A null response, a non-zero ErrorCode or a thrown exception is only logged, so
        /// the caller's flow continues either way.
        /// </summary>
        private async void RevocationAgreement()
        {
            //撤销当前中国区app版本的用户协议，隐私条款
            WithdrawalAgreementRequest request = new WithdrawalAgreementRequest()
            {
                RevokeInfo = new System.Collections.Generic.List<ConsumerAgreementRevokeInformation>()
            };
            ConsumerAgreementRevokeInformation useragreement = new ConsumerAgreementRevokeInformation();
            useragreement.AgrType = 930;
            useragreement.Country = "CN";
            useragreement.Language = "zh_cn";
            request.RevokeInfo.Add(useragreement);
            ConsumerAgreementRevokeInformation privacy = new ConsumerAgreementRevokeInformation();
            privacy.AgrType = 10429;
            privacy.Country = "CN";
            privacy.Language = "zh_cn";
            request.RevokeInfo.Add(privacy);
            try
            {
                var response = await PrivacyService.Instance.PostWithdrawalAgreement(request);
                if (response is null || response.ErrorCode != 0)
                {
                    SystemLogHelper.WriteErrorInfo("revocation agreement" + response?.ErrorMessage);
                }
            }
            catch (System.Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("compare version exception:", ex);
            }
        }

        private void ShowAgreementContent()
        {
            // Produces, for example, <user agreement base>?code=CN&language=zh_cn&branchid=0; the
            // privacy statement URL uses the same query on its own base URL.
            UserAgreementUrl = string.Format("{0}?code={1}&language={2}&branchid={3}", HttpHelper.ReturnUserAgreementUrl(), "CN", "zh_cn", 0);
            PrivacyStatementUrl = string.Format("{0}?code={1}&language={2}&branchid={3}",
                HttpHelper.ReturnPrivacyAgreementUrl(), "CN", "zh_cn", 0);
        }

        /// <summary>
        /// 申请停用后，注销Token
        /// </summary>
        private void StopService_Click(Window win)
        {
            UCPrivacy ucPrivacy = win as UCPrivacy;
            var title = Application.Current.Resources["IsStopService"].ToString();
            var message = Application.Current.Resources["StopServiceTip"].ToString();
            WpfMessageBox mb = new WpfMessageBox(title, message, Resources.TransmitHint, WpfMessageBoxButtonType.OKCancel)
            { OKContentForeground = new SolidColorBrush(Colors.OrangeRed), CancelContentForeground = new SolidColorBrush(Colors.Blue) };
            mb.OKContent = Application.Current.Resources["Stop"]?.ToString();
            mb.CancelContent = Application.Current.Resources["Cancel"]?.ToString();
            // ShowDialog blocks until the user answers; only an explicit Cancel aborts, and any
            // other result goes on to stop the service.
            mb.ShowDialog();
            if (mb.WpfMessageBoxResult == WpfMessageBoxResult.Cancel)
            {
                return;
            }

            // Teardown order: the privacy window, then the main window, then the tray icon are
            // removed before IsUserLogOut is set and a loading box is shown for the exit.
            ucPrivacy.Close();
            Application.Current.MainWindow.Close();
            MemoSpace.Helpers.TrayHelper.Current.Hide();
            CommonContext.Current.IsUserLogOut = true;
            LoadMessageBox loadMessageBox = new LoadMessageBox(Application.Current.FindResource("ExitStopService").ToString());
            loadMessageBox.Show();
            // The revocation call is started but not awaited, so StopServiceEvent is published
            // before the server has answered.
            RevocationAgreement();
            MainContext.Current.EventAggregator.GetEvent<StopServiceEvent>().Publish();
        }


        /// <summary>
        /// Returns true only when the download reported Code 0, the disk check passed and DownSub
        /// ran. Any exception, including one from the first read inside DownSub, is logged and
        /// yields false. The finally block closes the file stream on every path, even though
        /// DownSub also closes it.
        /// </summary>
        private bool GetHdcPrivacyHtm()
        {
            bool success = false;
            FileStream fs = null;
            try
            {
                fs = new FileStream(Path.Combine(CommonContext.CommonPathItem.DBAppSettingPath, HDCOpenAgreement), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                var res = DownHDCService.Instance.HDCDownLoadAgreement();
                WebResponse response = res.Data;
                // ContentLength is compared with the free space of the drive that holds the
                // settings folder; if the check fails, a dialog is shown, the copy is skipped and
                // success stays false.
                if (res.Code == 0 && CheckDiskSpace(response.ContentLength, CommonContext.CommonPathItem.DBAppSettingPath))
                {
                    success = DownSub(fs, response);
                }
            }
            catch (Exception ex)
            {
                success = false;
                SystemLogHelper.WriteErrorInfo("gen down：", ex);
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
            return success;
        }

        /// <summary>
        /// Copies the response body into fs in 1024-byte chunks until Read returns 0. Only reads
        /// after the first one are guarded: a failure there is logged, the loop stops and whatever
        /// was already written stays in the file. The method then closes both streams and returns
        /// true.
        /// </summary>
        private bool DownSub(FileStream fs, WebResponse response)
        {
            Stream stream = response.GetResponseStream();

            byte[] buffer = new byte[1024];
            int readCount = 0;

            readCount = stream.Read(buffer, 0, buffer.Length);
            while (readCount > 0)
            {
                fs.Write(buffer, 0, readCount);
                try
                {
                    readCount = stream.Read(buffer, 0, buffer.Length);
                }
                catch (Exception ex)
                {
                    SystemLogHelper.WriteErrorInfo("down sub>", ex);
                    break;
                }
            }
            stream.Close();
            fs.Close();
            return true;
        }

        /// <summary>
        /// Opens res/osl.html under AppRootPath with its default handler; if that file is absent,
        /// the res folder itself is opened instead. The tip is shown first with duration 0, then
        /// set again with duration 1 once Process.Start returns.
        /// </summary>
        private void AppOpenAgreementClick()
        {
            MessageTipShow(Application.Current.Resources["Mesg_OpenWait"].ToString(), 0);
            var htm = Path.Combine(AppOpenAgreementPath, AppOpenAgreement);
            if (File.Exists(Path.Combine(CommonContext.CommonPathItem.AppRootPath, htm)))
            {
                Process.Start(Path.Combine(CommonContext.CommonPathItem.AppRootPath, htm));
            }
            else
            {
                Process.Start(Path.Combine(CommonContext.CommonPathItem.AppRootPath, AppOpenAgreementPath));
            }
            MessageTipShow(Application.Current.Resources["Mesg_OpenWait"].ToString(), 1);
        }

        /// <summary>
        /// Same flow as AppOpenAgreementClick, but for res/opensource.html, falling back to the res
        /// folder.
        /// </summary>
        private void AppOpenSourceAgreementClick()
        {
            MessageTipShow(Application.Current.Resources["Mesg_OpenWait"].ToString(), 0);
            var htm = Path.Combine(AppOpenAgreementPath, "opensource.html");
            if (File.Exists(Path.Combine(CommonContext.CommonPathItem.AppRootPath, htm)))
            {
                Process.Start(Path.Combine(CommonContext.CommonPathItem.AppRootPath, htm));
            }
            else
            {
                Process.Start(Path.Combine(CommonContext.CommonPathItem.AppRootPath, AppOpenAgreementPath));
            }
            MessageTipShow(Application.Current.Resources["Mesg_OpenWait"].ToString(), 1);
        }

        /// <summary>
        /// Builds the personal information list URL with the same CN, zh_cn and branchid 0 query
        /// plus contenttag=di, and hands it to Process.Start so the shell opens it.
        /// </summary>
        private void PersonalInfomationClick()
        {
            MessageTipShow(Application.Current.Resources["Mesg_OpenWait"].ToString(), 0);
            var url = string.Format("{0}?code={1}&language={2}&branchid={3}&contenttag={4}", HttpHelper.ReturnPersonalListUrl(), "CN", "zh_cn", 0, "di");
            Process.Start(url);
            MessageTipShow(Application.Current.Resources["Mesg_OpenWait"].ToString(), 1);
        }
         


        // 打开hdc隐私声明
        private async void HdcOpenAgreementClick()
        {
            // A click while a previous download is still running does nothing.
            if (isHdcCopyrightReadWait)
            {
                return;
            }
            MessageTipShow(Application.Current.Resources["Mesg_OpenWait"].ToString(), 0);
            // The flag is raised on the calling thread before the worker starts, so a second click
            // that arrives during Task.Run already sees it.
            isHdcCopyrightReadWait = true;
            // Download, disk check and copy run on a thread-pool thread. The file is opened and
            // the second tip shown only if the download succeeded and the file exists; otherwise
            // the first tip is left as it is. The flag is cleared at the end of the worker in both
            // cases.
            await Task.Run(() =>
            {
                if (GetHdcPrivacyHtm() == true)
                {
                    var htm = Path.Combine(CommonContext.CommonPathItem.DBAppSettingPath, HDCOpenAgreement);
                    if (File.Exists(htm))
                    {
                        Process.Start(htm);
                        MessageTipShow(Application.Current.Resources["Mesg_OpenWait"].ToString(), 1);
                    }
                }

                isHdcCopyrightReadWait = false;
            });
        }

        /// <summary>
        /// Null, empty or whitespace messages are ignored and the current tip is left untouched;
        /// otherwise Message and Duration are set before IsOpen is raised.
        /// </summary>
        private void MessageTipShow(string msg, double duration = 3000)
        {
            if (!string.IsNullOrWhiteSpace(msg))
            {
                Message = msg;
                Duration = duration;
                IsOpen = true;
            }
        }
        private bool CheckDiskSpace(long size, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            // Takes the first character of path as the drive, e.g. D for D:\Data. For example,
            // size 5000 against a free space of 4000 shows the warning dialog and returns false;
            // an empty path returns false without any dialog.
            long freeSpace = SystemHelper.GetHardDiskFreeSpace(path.Substring(0, 1));
            if (size > freeSpace)
            {
                string caption = Application.Current.Resources["LoadingTip"] as string;
                string content = Application.Current.Resources["NoDiskSpace"] as string;
                var mb = new WpfMessageBox(string.Empty, content, caption, WpfMessageBoxButtonType.OK)
                {
                    IconType = WpfMessageBoxIconType.Warning,
                    IsShowClose = Visibility.Hidden,
                    OKContent = Application.Current.Resources["Exit"] as string,
                    OKContentForeground = new SolidColorBrush(Colors.Blue)
                };
                mb.ShowDialog();
                return false;
            }
            return true;
        }
    }
}

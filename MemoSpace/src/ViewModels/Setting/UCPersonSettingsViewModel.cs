/*
 * Backs the personal settings page. The nickname is loaded from CommonContext.Current.UserInfo,
 * and the save and avatar commands write straight back to that shared user object. A successful
 * nickname change sets Message and IsOpen so the view can show a confirmation.
 */
using Microsoft.Win32;
using Prism.Commands;
using Recreation.CommonLibrary;
using Recreation.CustomControlLibrary.Control;
using System.Windows;

namespace MemoSpace.ViewModels.Setting
{
    public class UCPersonSettingsViewModel : ViewModelBase
    {
        private string nickName;
        private bool isOpen;
        private string message;
        public string NickName
        {
            get
            {
                return nickName;
            }
            set
            {
                this.nickName = value;
                RaisePropertyChanged("NickName");
            }
        }
        public bool IsOpen
        {
            get
            {
                return isOpen;
            }
            set
            {
                // Uses SetProperty, so change notification is raised only when the value actually
                // changes.
                SetProperty<bool>(ref isOpen, value, "IsOpen");
            }
        }
        public string Message
        {
            get { return message; }
            set { SetProperty<string>(ref message, value); }
        }
        /// <summary>
        /// 保存昵称命令
        /// </summary>
        public DelegateCommand SaveNickNameCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 修改头像命令
        /// </summary>
        public DelegateCommand ChangeUserImgCommand
        {
            get;
            private set;
        }

        public UCPersonSettingsViewModel()
        {
            // 用户名
            NickName = CommonContext.Current.UserInfo.UserName;
            // 保存用户名按钮点击事件
            SaveNickNameCommand = new DelegateCommand(SaveName);
            // 修改头像绑定事件
            ChangeUserImgCommand = new DelegateCommand(ChangeUserImg);
        }
        /// <summary>
        /// 保存昵称
        /// </summary>
        private void SaveName()
        {
            var user = CommonContext.Current.UserInfo.UserName;
            // Only a changed name is written and confirmed; saving an unchanged name shows
            // nothing. Message is set before IsOpen, so the text is already in place when the
            // notice opens.
            if (NickName != user)
            {
                CommonContext.Current.UserInfo.UserName = NickName;
                Message = Application.Current.Resources["SaveSuccess"].ToString();
                IsOpen = true;
              
            }

        }

        private void ChangeUserImg()
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Filter = Application.Current.Resources["PicAndFile"].ToString() + "(*.jpg,*.jpeg,*.gif,*.bmp,*.png)|*.jpg;*.jpeg;*.gif;*.bmp;*.png";
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
               // Stores the path of the picked file itself; the stored value points at the image
               // where the user chose it, and no copy is made here.
               CommonContext.Current.UserInfo.UserImage = openFileDialog.FileName;
            }
        }

       private void OkTips(string tips)
        {
           
            WpfMessageBox messageBox = new WpfMessageBox(tips);
            messageBox.OKContentForeground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF254FF7"));
            messageBox.ShowDialog();
        }
    }
}

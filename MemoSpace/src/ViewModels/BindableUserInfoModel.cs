/*
 * Bindable holder for an account's name, user name, image, id and token; each setter goes through
 * SetProperty, which raises PropertyChanged only when the value actually changes.
 */
using Prism.Mvvm;

namespace MemoSpace.ViewModels
{
    public class BindableUserInfoModel : BindableBase
    {
        private string _account;
        private string _userName;
        private string userImage;
        private string userId;
        private string _token;
       
        public string Account { get => _account; set => SetProperty(ref _account, value); }

        public string UserName { get => _userName; set => SetProperty(ref _userName, value); }

        public string UserImage { get => userImage; set => SetProperty(ref userImage, value); }

        public string UserId { get => userId; set => SetProperty(ref userId, value); }
        public string Token { get => _token; set => SetProperty(ref _token, value); }

    }
}

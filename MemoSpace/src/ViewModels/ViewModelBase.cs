/*
 * Abstract base for view models, holding state that many screens share: the loading flag, a
 * message overlay, legal page links, the download API address and fixed lists of supported picture
 * and video types.
 */
using Microsoft.Win32;
using Prism.Events;
using Prism.Mvvm;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.IService;
using System.Windows;
using static System.Net.Mime.MediaTypeNames;

namespace MemoSpace.ViewModels
{
    public abstract class ViewModelBase : BindableBase
    {
        private const string DownLoad = "download";
        public const string SharedLink = "?ownerName=";
        /// <summary>
        /// Recomputed on every read from the API address for the download endpoint.
        /// </summary>
        public string serverUrl { get { return HttpHelper.GetApiUrl(DownLoad, RequestDataType.API); } }

        private bool isLoading = false;
        /// <summary>
        /// 是否在加载
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return isLoading;
            }
            set
            {
                isLoading = value;
                this.RaisePropertyChanged("IsLoading");
            }
        }

        private bool isOpen = false;
        /// <summary>
        /// 是否要显示遮罩层
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return isOpen;
            }
            set
            {
                isOpen = value;
                this.RaisePropertyChanged("IsOpen");
            }
        }

        private string message;
        /// <summary>
        /// 提示的文字
        /// </summary>
        public string Message { get => message; set => SetProperty(ref message, value); }

        /// <summary>
        /// Sets the text before opening the overlay, so the overlay opens with the new text already
        /// in place.
        /// </summary>
        public void SetMessage(string message)
        {
            Message = message;
            IsOpen = true;
        }

        private string userAgreementUrl;
        /// <summary>
        /// 用户协议
        /// </summary>
        public string UserAgreementUrl
        {
            get { return userAgreementUrl; }
            set { userAgreementUrl = value; this.RaisePropertyChanged("UserAgreementUrl"); }
        }

        private string privacyStatementUrl;
        /// <summary>
        /// 隐私声明
        /// </summary>
        public string PrivacyStatementUrl
        {
            get { return privacyStatementUrl; }
            set { privacyStatementUrl = value; this.RaisePropertyChanged("PrivacyStatementUrl"); }
        }

        private string changeAgreementUrl;
        /// <summary>
        /// 网站修改声明
        /// </summary>
        public string ChangeAgreementUrl
        {
            get { return changeAgreementUrl; }
            set { changeAgreementUrl = value; this.RaisePropertyChanged("ChangeAgreementUrl"); }
        }
        /// <summary>
        /// Picture and video extensions with a leading dot, as Path.GetExtension returns them;
        /// entries such as .quicktime or .x-matroska follow the subtype part of MIME types.
        /// </summary>
        public string[] extens = new string[] { ".bmp", ".jpg",".jpeg", ".png", ".mp4", ".bmp", ".maa", ".webp", ".x-ms-bmp", ".gif", ".heic", ".tiff", ".mpeg", ".quicktime", ".x-msvideo", ".x-matroska", ".3gpp2", ".3gpp", ".x-flv", ".mpeg4-generic", ".webm", ".x-m4v", ".MP2T" };
        /// <summary>
        /// Picture-only extensions, written without the dot.
        /// </summary>
        public string[] fileExtens = new string[] {"bmp", "jpg","jpeg", "png", "gif", "maa", "webp", "x-ms-bmp","heic","tiff" };
        /// <summary>
        /// File dialog filter in the description|patterns format; the patterns after the bar are
        /// what the dialog actually matches.
        /// </summary>
        public string albumUploadFilter = "(*.BMP;*.JPG;*.GIF;*.MP4;*.PNG;*.MAA;*.JPEG;*.WEBP;*.X-MS-BMP;*.HEIC;*.TIFF;*.MP4;*.MPEG;*.QUICKTIME;*.X-MSVIDEO;*.X-MATROSKA;*.3GPP2;*.3GPP;*.X-FLV;*.GENERIC;*.WEBM;*.M4V;*.MP2T)|*.BMP;*.JPG; *.GIF;*.MP4;*.PNG;*.MAA;*.JPEG;*.WEBP;*.X-MS-BMP;*.HEIC;*.TIFF;*.MP4;*.MPEG;*.QUICKTIME;*.X-MSVIDEO;*.X-MATROSKA;*.3GPP2;*.3GPP;*.X-FLV;*.GENERIC;*.WEBM;";
        /// <summary>
        /// Video types without a dot; videoExtens holds the same entries in the same order with a
        /// dot.
        /// </summary>
        public string[] videoType = new string[] { "mp4", "mpeg", "quicktime", "x-msvideo", "x-matroska", "3gpp2", "3gpp", "x-flv", "mpeg4-generic", "webm", "x-m4v", "MP2T" };
        /// <summary>
        /// Full MIME types for pictures, unlike the bare extensions in the other lists.
        /// </summary>
        public string[] pictureType = new string[] { "image/jpg", "image/jpeg", "image/bmp", "image/png", "image/maa", "image/webp", "image/x-ms-bmp", "image/gif", "image/heic", "image/tiff", };
        public string[] videoExtens = new string[] { ".mp4", ".mpeg", ".quicktime", ".x-msvideo", ".x-matroska", ".3gpp2", ".3gpp", ".x-flv", ".mpeg4-generic", ".webm", ".x-m4v", ".MP2T" };
        public string ScrPath = "/picture/row/0001/";

      

    }
}

/*
 * Holds the bindable state of a share dialog: a validity text, a link, a code and the visibility
 * of a copy element. UCContextMenuViewModel.Share creates one for each UCShare window it opens and
 * passes in the url to be shared.
 */
using MemoSpace.Events;
using MemoSpace.Helpers;
using MemoSpace.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CustomControlLibrary.Control;
using Recreation.EntitiesLibrary;
using System.Windows;
using System.Windows.Threading;
using MemoSpace.Views.CommonUC;
using Recreation.EntitiesLibrary.App.dto;

namespace MemoSpace.ViewModels.CommonUC
{
    public class UCShareViewModel : ViewModelBase
    {
        const string EXPIRE_TIME = "7";

        private string validity;
        public string Validity
        {
            get { return validity;}
            set { SetProperty(ref validity, value); }
        }
        private string url;
        public string Url
        {
            get { return url; }
            set { SetProperty(ref url, value); }
        }
        private string code;
        public string Code
        {
            get { return code; }
            set { SetProperty(ref code, value); }
        }
        public string Title { get; }

        /// <summary>
        /// Starts Collapsed, so the copy element stays hidden until CopyBd is set to Visible.
        /// </summary>
        private Visibility copybd = Visibility.Collapsed;

        public Visibility CopyBd
        {
            get { return copybd; }
            set { SetProperty(ref copybd,value); }
        }


        public DelegateCommand CopyUrlCodeCmd { get; private set; }

        public UCShareViewModel(string url)
        {
            
        }
    }
}

/*
 * Backs a context menu with three bindable TreeModel collections and a share command. ShareCmd
 * passes its string parameter to Share, which opens a new UCShare window modally with a
 * UCShareViewModel built from that url.
 */
using MemoSpace.Events;
using MemoSpace.Helpers;
using MemoSpace.Model;
using MemoSpace.Views.Files;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CustomControlLibrary.Control;
using Recreation.EntitiesLibrary;
using Recreation.EntitiesLibrary.App;
using Recreation.EntitiesLibrary.App.dto;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using MemoSpace.Views.CommonUC;

namespace MemoSpace.ViewModels.CommonUC
{
    public class UCContextMenuViewModel : ViewModelBase
    {
        /// <summary>
        /// Only AddLists starts as an empty collection. StaticDatas and LiveDatas stay null until
        /// something assigns them, so bindings to them see null first.
        /// </summary>
        private ObservableCollection<TreeModel> addLists= new ObservableCollection<TreeModel>();

        public ObservableCollection<TreeModel> AddLists
        {
            get { return addLists; }
            set { SetProperty(ref addLists, value);}
        }

        private ObservableCollection<TreeModel> staticDatas;

        public ObservableCollection<TreeModel> StaticDatas
        {
            get { return staticDatas; }
            set { SetProperty(ref staticDatas, value); }
        }

        private ObservableCollection<TreeModel> liveDatas;

        public ObservableCollection<TreeModel> LiveDatas
        {
            get { return liveDatas; }
            set { SetProperty(ref liveDatas, value); }
        }

        Dispatcher Dispatcher;
        IDialogService dialogService;

        #region 命令定义
        public DelegateCommand<string> ShareCmd { get; private set; }
        #endregion

        public UCContextMenuViewModel(IDialogService dialogService)
        { 
            this.dialogService = dialogService;
            // CurrentDispatcher returns the dispatcher of the thread that runs the constructor, so
            // building this on the UI thread captures the UI dispatcher.
            this.Dispatcher = Dispatcher.CurrentDispatcher;
            this.ShareCmd = new DelegateCommand<string>(Share); 
        }

        /// <summary>
        /// ShowDialog blocks the command until the share window closes. Each call builds a new view
        /// and view model, so no share state carries over between calls.
        /// </summary>
        private void Share(string url)
        {
            UCShare uCShare = new UCShare();
            uCShare.DataContext = new UCShareViewModel(url);
            uCShare.ShowDialog();
        }

    }
}

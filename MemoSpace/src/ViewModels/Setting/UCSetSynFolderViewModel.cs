/*
 * Drives the sync-folder visibility dialog. It loads a folder tree through SynFolderHelper, keeps
 * IsAllChecked in line with the check boxes, and loads child folders when a folder is expanded. On
 * confirm it flattens the tree into a SyncRoot list of path and visible entries. That list is
 * serialized to JSON and sent over the MemoSpaceSyncPipe named pipe on a worker thread, after
 * which SyncDiskDirVisibilityCompletedEvent is published. Cancelling publishes the same event
 * without sending anything, and both commands close the window passed as their parameter.
 */
using MemoSpace.Events;
using MemoSpace.Helpers;
using MemoSpace.Model;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.IService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MemoSpace.ViewModels.Setting
{
    public class UCSetSynFolderViewModel : ViewModelBase
    {
        private FileLinkedListNode curPathNode;
        private IEventAggregator ea;
        private ISettingService isettingservice = null;
        private IFileService iFileService = null;
        private SynFolderHelper synFolderHelper;

        public string Title { get; }

        private ObservableCollection<SynFolder> myFolders = new ObservableCollection<SynFolder>();
        private bool isAllChecked;

        public DelegateCommand CloseThisPageCmd { get; private set; }
        public DelegateCommand<object> YesCommand { get; private set; }
        public DelegateCommand<object> NoCommand { get; private set; }

        public DelegateCommand<object> AllChoseCmd { get; private set; }
        public DelegateCommand<object> CheckedCmd { get; private set; }

        public DelegateCommand<SynFolder> ToggleClickCmd { get; set; }
       
        public ObservableCollection<SynFolder> MyFolders
        {
            get => myFolders;
            set { myFolders = value; RaisePropertyChanged(nameof(MyFolders)); }
        }

        public bool IsAllChecked
        {
            get => isAllChecked;
            set { isAllChecked = value; RaisePropertyChanged(nameof(IsAllChecked)); }
        }
        /// <summary>
        /// Collects the entries built by AddSyncRootData; its paths list is created once, in the
        /// constructor.
        /// </summary>
        SyncRoot syncRoot = new SyncRoot();
        public UCSetSynFolderViewModel(IEventAggregator _ea, ISettingService _ISettingService, IFileService _ifileService)
        {
            ea = _ea;
            iFileService = _ifileService;
            isettingservice = _ISettingService;

            syncRoot.paths = new List<PathsItem>();
            curPathNode = new FileLinkedListNode();

            synFolderHelper = new SynFolderHelper(iFileService);

            AllChoseCmd = new DelegateCommand<object>(AllChose);
            CheckedCmd = new DelegateCommand<object>(Checked);
            YesCommand = new DelegateCommand<object>(Comfirm);
            NoCommand = new DelegateCommand<object>(Close);
            ToggleClickCmd = new DelegateCommand<SynFolder>(ToggleClick);
            // Initialize is async void, so the constructor returns before the tree is loaded, and
            // MyFolders stays empty until GetFileData completes.
            Initialize();
           
        }
        /// <summary>
        /// Requires the command parameter to be a Window; otherwise nothing is sent and the dialog
        /// stays open. Every top-level folder and its loaded descendants are added to syncRoot
        /// before the send starts.
        /// </summary>
        private void Comfirm(object obj)
        {
            Window win = obj as Window;
            if (obj == null || win == null)
            {
                return;
            }

            foreach (SynFolder item in MyFolders)
            {
                GetSyncRoot(item);
            }


            // The pipe send and the completion event run on a worker thread, and the window closes
            // right away without waiting for them.
            Task.Factory.StartNew(() =>
            {
                string syncRootJson = JsonConvert.SerializeObject(syncRoot);
                IPCHelper.IPCClientSend("\\\\.\\pipe\\MemoSpaceSyncPipe", (uint)PipeRole.UI, 4, syncRootJson);
                MainContext.Current.EventAggregator.GetEvent<SyncDiskDirVisibilityCompletedEvent>().Publish(true);
            });

            win.Close();

        }
        private void Close(object obj)
        {
            Window win = obj as Window;
            if (obj == null || win == null)
            {
                return;
            }
            MainContext.Current.EventAggregator.GetEvent<SyncDiskDirVisibilityCompletedEvent>().Publish(true);
            win.Close();
        }

        /// <summary>
        /// Walks depth-first, parent before children, so for A with child B the paths appear as A,
        /// then B. Only children already present in Childrens are visited, and a skipped Undefined
        /// node still has its children walked.
        /// </summary>
        void GetSyncRoot(SynFolder synFolder)
        {
            if (synFolder == null)
            {
                return;
            }
            AddSyncRootData(synFolder);
            if (synFolder.Childrens != null && synFolder.Childrens.Count > 0)
            {
                foreach (var item in synFolder.Childrens)
                {
                    GetSyncRoot(item);
                }
            }
        }
        /// <summary>
        /// 添加同步根目录数据。
        /// </summary>
        /// <param name="synFolder"></param>
        void AddSyncRootData(SynFolder synFolder)
        {
            if (synFolder == null || synFolder.DiskType == Recreation.CommonLibrary.EnumFile.DiskSpaceType.Undefined)
            {
                return;
            }
            // Maps the folder's CurDir to the pipe path: every /file/ becomes /, and non-private
            // folders get a /public prefix. For example, /file/docs gives /docs for Private and
            // /public/docs for any other defined type.
            string fullName = synFolder.DiskType == Recreation.CommonLibrary.EnumFile.DiskSpaceType.Private ?
                synFolder.CurDir.Replace("/file/","/") : $"/public{synFolder.CurDir.Replace("/file/", "/")}";
            // visible is 1 for a checked folder and 0 otherwise.
            syncRoot.paths.Add(new PathsItem() { path = fullName, visible = Convert.ToInt32(synFolder.IsChecked) });
        }
       /// <summary>
       /// 获取下层数据
       /// </summary>
       /// <param name="synFolder"></param>
        public void ToggleClick(SynFolder synFolder)
        {
            // Acts only on expansion; collapsing a folder leaves its children as they are.
            if (synFolder == null || !synFolder.IsExpanded)
            {
                return;
            }
            if (synFolder.Childrens != null && synFolder.Childrens.Count > 0)
            {
                foreach (var item in synFolder.Childrens)
                {
                    // Each child starts collapsed and takes the parent's current check state
                    // before its own data is loaded, so expanding again resets any child checks
                    // changed since.
                    item.IsExpanded = false;
                    item.IsChecked = synFolder.IsChecked;
                    synFolderHelper.GetCurDirData(item,true);
                }
            }
        }
        /// <summary>
        /// 判断是否全部选中，如下层有未选中就没有全部选中。
        /// </summary>
        /// <param name="obj"></param>
        public void Checked(object obj)
        {
            // Unchecking any folder clears IsAllChecked at once; checking one triggers a full
            // rescan of the tree.
            if (obj == null || !(obj is SynFolder synFolder))
            {
                return;
            }
            if (!synFolder.IsChecked)
            {
                IsAllChecked = false;
                return;
            }
            IsAllChecked = CheckAllSelected(MyFolders);
        }
        /// <summary>
        /// 初始页面
        /// </summary>
        private async void Initialize()
        {
            // Only top-level folders and their TureChecked values are examined here. An empty
            // result leaves IsAllChecked true, whereas CheckAllSelected returns false for an empty
            // list.
            bool isAllChecked = true;
            MyFolders = await synFolderHelper.GetFileData();
            //判断是否全部选中
            foreach (var item in MyFolders)
            {
                if (!item.TureChecked)
                {
                    isAllChecked = false;
                    break;
                }
            }
            IsAllChecked = isAllChecked;
        }
        /// <summary>
        /// 是否全选
        /// </summary>
        /// <param name="check"></param>
        public void AllChose(object check)
        {
            // Convert.ToBoolean turns a null parameter into false. Only top-level folders are
            // written, and only those whose state differs.
            bool isAllChecked = Convert.ToBoolean(check);
            foreach (SynFolder folder in MyFolders)
            {
                if (folder.IsChecked != isAllChecked)
                {
                    folder.IsChecked = isAllChecked;
                }
            }
        }
        /// <summary>
        /// Returns false for a null or empty list, or as soon as a folder is unchecked. Children
        /// are checked recursively only when their parent is expanded: with A checked and collapsed
        /// over an unchecked child B the result is still true, while expanding A makes it false.
        /// </summary>
        private bool CheckAllSelected(IList<SynFolder> source)
        {
            if (source == null || source.Count == 0)
            {
                return false;
            }
            for (int i = 0; i < source.Count; i++)
            {
                if (!source[i].IsChecked)
                {
                    return false;
                }
                else
                {
                    if (source[i].Childrens != null && source[i].Childrens.Count > 0 && source[i].IsExpanded)
                    {
                        if (!CheckAllSelected(source[i].Childrens))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
    }
}

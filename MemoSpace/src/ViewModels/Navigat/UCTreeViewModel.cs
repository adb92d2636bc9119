/*
 * Builds and maintains the album navigation tree and drives what the main right-hand content
 * region shows. The menu service supplies the tree structure. The normal and shared album groups
 * are filled from album lists fetched through the album service, first on construction and again
 * on refresh or reconnect events. Selecting a node, by binding or through a selection event,
 * navigates the right region to a view named after the node's menu type. Album commands delete or
 * rename albums on the server and then update the local tree, and every lookup walks
 * MenuCollection recursively through the find helpers at the end.
 */
using MemoSpace.Comparers;
using MemoSpace.Events;
using MemoSpace.Model;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Model;
using Recreation.CustomControlLibrary.Control;
using Recreation.CustomControlLibrary.Helper;
using Recreation.EntitiesLibrary.App.dto;
using Recreation.HDCServiceLibrary;
using Recreation.IService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace MemoSpace.ViewModels.Navigat
{
    /// <summary>
    /// View model for the tree navigation control. It holds the menu tree and the current
    /// selection, listens to four aggregator events subscribed in the constructor, and exposes
    /// album commands.
    /// </summary>
    class UCTreeViewModel : ViewModelBase
    {
        private const int Five = 5;

        private IEventAggregator eventAggregator;
        private IRegionManager regionManager;

        private ObservableCollection<TreeModel> menuCollection;
        /// <summary>
        /// The getter creates an empty collection if none exists, so bindings never read null
        /// before Initialize runs. The setter raises change notification because Initialize
        /// replaces the whole collection rather than filling this one.
        /// </summary>
        public ObservableCollection<TreeModel> MenuCollection
        {
            get
            {
                if (menuCollection == null)
                    menuCollection = new ObservableCollection<TreeModel>();
                return menuCollection;
            }
            set
            {
                menuCollection = value;
                RaisePropertyChanged("MenuCollection");
            }
        }

        private TreeModel selectedMenu;
        public TreeModel SelectedMenu
        {
            get { return selectedMenu; }
            // Leaving a node ends any rename in progress on it, so the edit state does not stay on
            // a node that is no longer selected. The new value then triggers navigation even when
            // it is null, which NavigatedTo ignores.
            set
            {
                if (selectedMenu != null && selectedMenu.IsModifyMenuName)
                {
                    selectedMenu.IsModifyMenuName = false;
                }
                selectedMenu = value;
                RaisePropertyChanged("SelectedMenu");
                OnSelectedMenuChanged(value);
            }
        }

        private IMenuService menuService;

        public DelegateCommand<TreeModel> CreateAlbumCmd { get; private set; }
        public DelegateCommand<TreeModel> DeleteAlbumCmd { get; private set; }
        public DelegateCommand<TreeModel> RenameAlbumCmd { get; private set; }
        public DelegateCommand<TreeModel> RecoverAlbumNameCmd { get; private set; }
        public DelegateCommand<object> UpdateAlbumNameCmd { get; private set; }
        public DelegateCommand<DragEventArgs> OnDropCommand { get; private set; }

        /// <summary>
        /// Commands are created before the event subscriptions, and Initialize runs last. Because
        /// Initialize is async void, the constructor returns before the album lists arrive, so
        /// album children are added to the tree later.
        /// </summary>
        public UCTreeViewModel(IEventAggregator _eventAggregator, IRegionManager _regionManager, IMenuService _menuService)
        {
            eventAggregator = _eventAggregator;
            regionManager = _regionManager;
            menuService = _menuService;

            DeleteAlbumCmd = new DelegateCommand<TreeModel>(DeleteAlbum);
            RenameAlbumCmd = new DelegateCommand<TreeModel>(RenameAlbum);
            RecoverAlbumNameCmd = new DelegateCommand<TreeModel>(RecoverAlbumName);
            UpdateAlbumNameCmd = new DelegateCommand<object>(UpdateAlbumName);
            OnDropCommand = new DelegateCommand<DragEventArgs>(OnDrop);

            eventAggregator.GetEvent<SelectedMenuEvent>().Subscribe(OnMenuSelected);
            eventAggregator.GetEvent<DownloadCountChangedEvent>().Subscribe(OnDownloadCountChanged);
            eventAggregator.GetEvent<MenuRefreshEvent>().Subscribe(RefreshMenu);
            eventAggregator.GetEvent<NetworkEvent>().Subscribe(OnNetworkChanged);

            Initialize();
        }

        /// <summary>
        /// Acts only on a reconnect. If the normal album group has no children, a full refresh
        /// reloads both album groups. With nothing selected, the download node is chosen, which
        /// navigates through the setter. Otherwise the current node's view is requested again.
        /// </summary>
        private void OnNetworkChanged(bool isNetworkConnect)
        {
            if(!isNetworkConnect)
            {
                return;
            }
            TreeModel model = null;
            GetMenuByMenuType(MenuCollection, MenuType.NORMAL, ref model);
            if(model!=null&&model.Children.Count==0)
            {
                RefreshMenu(null);
            }
            if(SelectedMenu==null)
            {
                TreeModel downloadMenu = null;
                GetMenuByMenuType(MenuCollection, MenuType.DOWNLOAD, ref downloadMenu);
                if (downloadMenu != null)
                {
                    SelectedMenu= downloadMenu;
                }
            }
            else
            {
                NavigatedTo(SelectedMenu);
            }
        }

        /// <summary>
        /// Rebuilds both album groups from the server, shared first and normal second, clearing
        /// each group's children before refilling it. When args carry a MenuId, the matching new
        /// child becomes the selection. If that id exists in both groups, the normal one wins
        /// because it is selected last. A null list leaves its group untouched.
        /// </summary>
        private async void RefreshMenu(MenuRefreshEventArgs args)
        {
            var list = await AlbumHDCService.Instance.GetAlbumList((int)AlbumDisplayType.SHARED, 0);
            if (list != null && list.Albumlist != null)
            {
                TreeModel parentMenu = null;
                GetMenuByMenuType(MenuCollection, MenuType.SHARED, ref parentMenu);
                if (parentMenu != null && parentMenu.Children != null)
                {
                    parentMenu.Children.Clear();
                }
                ConvertAndAddToMenu(list.Albumlist, parentMenu);

                if (args != null && parentMenu != null)
                {
                    var newAlbum = parentMenu.Children.FirstOrDefault(element => element.Id == args.MenuId);
                    if (newAlbum != null)
                    {
                        this.SelectedMenu = newAlbum;
                    }
                }
            }

            var normalQuest = await AlbumHDCService.Instance.GetAlbumList((int)AlbumDisplayType.NORMAL, 0);
            if (normalQuest != null && normalQuest.Albumlist != null)
            {
                // Albums with AlbumId -1 or AlbumType above 5 are removed before nodes are built.
                // Initialize applies the same filter, so both load paths produce the same set.
                var deletes = normalQuest.Albumlist.Where((ele) => (ele.AlbumId == -1 || ele.AlbumType > 5));
                if (deletes != null && deletes.Count() > 0)
                {
                    normalQuest.Albumlist.RemoveAll(x => deletes.Contains(x));
                }
                TreeModel parentMenu = null;
                GetMenuByMenuType(MenuCollection, MenuType.NORMAL, ref parentMenu);
                if (parentMenu != null)
                {
                    parentMenu.Children.Clear();
                }
                ConvertAndAddToMenu(normalQuest.Albumlist, parentMenu);
                if (args != null && !string.IsNullOrEmpty(args.MenuId) && parentMenu != null)
                {
                    var newAlbum = parentMenu.Children.FirstOrDefault(element => element.Id == args.MenuId);
                    if (newAlbum != null)
                    {
                        this.SelectedMenu = newAlbum;
                    }
                }
            }
        }

        /// <summary>
        /// A null argument clears the selection. With a MenuId, a specific node is looked up and
        /// narrowed by args.Type; without one, the first node of args.MenuType is used. If nothing
        /// matches, model stays null and the selection is cleared.
        /// </summary>
        private void OnMenuSelected(SelectedMenuEventArgs args)
        {
            if (args == null)
            {
                SelectedMenu = null;
                return;
            }
            TreeModel model = null;
            if (!string.IsNullOrEmpty(args.MenuId))
            {
                GetMenuByIdAndType(MenuCollection, args.MenuId, args.Type, ref model);
            }
            else
            {
                GetMenuByMenuType(MenuCollection, args.MenuType, ref model);
            }
            // ClearSelected writes the backing field directly, so the view updates its selection
            // but no navigation happens. Rename state on the previous node is also left as it is.
            if (args.Operate == OperateType.ClearSelected)
            {
                selectedMenu = model;
                RaisePropertyChanged("SelectedMenu");
            }
            else
            {
                this.SelectedMenu = model;
            }
        }

        /// <summary>
        /// Sets DownloadCount on the first DOWNLOAD node. If the tree has no such node, the count
        /// is dropped.
        /// </summary>
        private void OnDownloadCountChanged(int count)
        {
            TreeModel model = null;
            GetMenuByMenuType(MenuCollection, MenuType.DOWNLOAD, ref model);
            if (model != null)
            {
                model.DownloadCount = count;
            }
        }

        /// <summary>
        /// Loads the menu structure synchronously, then fills the normal group and the shared group
        /// in turn. Unlike RefreshMenu, it does not clear children first. ConvertAndAddToMenu's
        /// Except keeps repeated albums from being added twice.
        /// </summary>
        private async void Initialize()
        {
            MenuCollection = menuService.QueryMenus();
            var query = await AlbumHDCService.Instance.GetAlbumList((int)AlbumDisplayType.NORMAL, 0);
            if (query != null && query.Albumlist != null)
            {
                var deletes = query.Albumlist.Where((ele) => (ele.AlbumId == -1 || ele.AlbumType > 5));
                if (deletes != null && deletes.Count() > 0)
                {
                    query.Albumlist.RemoveAll(x => deletes.Contains(x));
                }

                TreeModel menuNormalAlbumGroup = null;
                GetMenuByMenuType(MenuCollection,MenuType.NORMAL, ref menuNormalAlbumGroup);
                ConvertAndAddToMenu(query.Albumlist, menuNormalAlbumGroup);
            }

            var queryShareAlbum = await AlbumHDCService.Instance.GetAlbumList((int)AlbumDisplayType.SHARED, 0);
            if (queryShareAlbum != null && queryShareAlbum.Albumlist != null)
            {
                TreeModel sharedParent = null;
                GetMenuByMenuType(MenuCollection, MenuType.SHARED, ref sharedParent);
                ConvertAndAddToMenu(queryShareAlbum.Albumlist, sharedParent);
            }
        }

        private void OnSelectedMenuChanged(TreeModel model)
        {
            NavigatedTo(model);
        }

        /// <summary>
        /// Only nodes with a parent id navigate, and the node itself is passed under the key
        /// "datas". The view name is "UC" plus the enum name, so MenuType.DOWNLOAD becomes
        /// "UCDOWNLOAD". An exception thrown while requesting navigation is logged and not
        /// rethrown.
        /// </summary>
        private void NavigatedTo(TreeModel model)
        {
            if (model == null || string.IsNullOrEmpty(model.Pid))
            {
                return;
            }

            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("datas", model);

            try
            {
                string path = string.Format("UC{0}", model.MenuType);
                regionManager.RequestNavigate("MainRightContentRegion", path, parameters);
            }
            catch (Exception exception)
            {
                SystemLogHelper.WriteErrorInfo("navigated to view exception：" + exception.Message);
            }
        }

        /// <summary>
        /// Asks for confirmation, then deletes the album on the server. Only on code 0 is the node
        /// removed from the parent found by its Pid. A null or non-zero result shows a failure
        /// message and leaves the tree unchanged.
        /// </summary>
        private async void DeleteAlbum(TreeModel model)
        {
            if (model == null)
            {
                return;
            }

            WpfMessageBox messageBox = new WpfMessageBox(Application.Current.Resources["MessageBox_AlbumDelete"].ToString(),
                                                         WpfMessageBoxButtonType.OKCancel)
            {
                OKContentForeground = new SolidColorBrush(Colors.Red),
                OKContent = Application.Current.Resources["Delete"].ToString(),
                CancelContentForeground = new SolidColorBrush(Colors.Blue),
            };
            messageBox.ShowDialog();
            if (messageBox.WpfMessageBoxResult == WpfMessageBoxResult.OK)
            {
                // Ordinary album nodes, plain or alias, are sent as HODLER_ALBUM, and every other
                // node as COMMON_ALBUM.
                int type = model.MenuType == MenuType.ORDINARY_ALBUM || model.MenuType == MenuType.ORDINARY_ALBUM_ALIAS
                                ? (int)AlbumType.HODLER_ALBUM
                                : (int)AlbumType.COMMON_ALBUM;
                // Id was built from AlbumId in ConvertAndAddToMenu, so it parses back to the same
                // number here.
                GetAlbumInfo albumInfo = new GetAlbumInfo()
                {
                    AlbumId = long.Parse(model.Id),
                    AlbumName = model.Name,
                    AlbumType = type
                };
                var result = await AlbumHDCService.Instance.PostDeleteAlbum(albumInfo);
                if (result != null && result.Code == 0)
                {
                    TreeModel parent = null;
                    GetMenuById(MenuCollection, model.Pid, ref parent);
                    if (parent != null)
                    {
                        parent.Children.Remove(model);
                    }
                }
                else
                {
                    MessageBoxHelper.Show(Application.Current.Resources["DeleteAlbumFailed"] as string);
                }
            }
        }

        /// <summary>
        /// Only switches the node into edit mode. UpdateAlbumName sends the new name, and
        /// RecoverAlbumName leaves edit mode without saving.
        /// </summary>
        private void RenameAlbum(TreeModel model)
        {
            if (model != null)
            {
                model.IsModifyMenuName = true;
            }
        }

        private void RecoverAlbumName(TreeModel model)
        {
            if (model != null)
            {
                model.IsModifyMenuName = false;
            }
        }

        /// <summary>
        /// Expects an object array whose first element is the TreeModel and whose second is the
        /// typed name. A null model, or an empty or unchanged name, only closes edit mode, with no
        /// server call. Names with special characters are refused with a message before anything is
        /// sent.
        /// </summary>
        private async void UpdateAlbumName(object obj)
        {
            if (!(obj is Object[]))
            {
                return;
            }

            Object[] objs = obj as Object[];
            TreeModel model = (TreeModel)objs[0];
            string newName = objs[1]?.ToString();
            if (model == null || string.IsNullOrEmpty(newName) || string.Equals(newName, model.Name))
            {
                if (model != null)
                {
                    model.IsModifyMenuName = false;
                }
                return;
            }
            if (RegexHelper.IsIncludeSpecialCharacters(newName))
            {
                model.IsModifyMenuName = false;
                MessageBoxHelper.Show(Application.Current.Resources["AlbumDoNotSupportSpecialCharacters"] as string);
                return;
            }
            GetAlbumInfo albumInfo = new GetAlbumInfo()
            {
                AlbumId = long.Parse(model.Id),
                AlbumName = newName,
            };
            // On code 0, the local name is updated and editing ends. On any other result, edit
            // mode stays on and a message is shown. Code 30111 uses the AlbumExist resource text
            // instead of the general failure text.
            var result = await AlbumHDCService.Instance.PostAlbumCfg(albumInfo);
            if (result != null && result.Code == 0)
            {
                model.Name = newName;
                model.IsModifyMenuName = false;
            }
            else
            {
                string message = Application.Current.Resources["UpdateAlbumFailed"] as string;
                if (result != null && result.Code == 30111)
                {
                    message = Application.Current.Resources["AlbumExist"] as string;
                }
                MessageBoxHelper.Show(message);
            }
        }

        /// <summary>
        /// Drops whose source is not a TreeList are ignored.
        /// </summary>
        private void OnDrop(DragEventArgs args)
        {
            TreeList tree = args.Source as TreeList;
            if (tree == null)
            {
                return;
            }
            Point point = args.GetPosition(tree);
            Recreation.CustomControlLibrary.Helper.VisualTreeHelper.GetParent<TreeListItem>(System.Windows.Media.VisualTreeHelper.HitTest(tree, point)
                .VisualHit);//hit visual

            if (args.Data.GetDataPresent(typeof(SinglePhotoInfo)))//drag single photo
            {
                args.Data.GetData(typeof(SinglePhotoInfo));
            }
        }

        /// <summary>
        /// Depth-first, pre-order search for the first node whose Id equals id. The caller must
        /// pass menu as null, because a non-null value makes the search return at once. After a
        /// match inside a subtree, the next loop iteration sees menu set and stops, so later
        /// siblings are never visited.
        /// </summary>
        private void GetMenuById(IList<TreeModel> source, string id, ref TreeModel menu)
        {
            if (source == null)
            {
                return;
            }
            foreach (var item in source)
            {
                if (menu != null)
                {
                    return;
                }
                if (string.Equals(id, item.Id))
                {
                    menu = item;
                }

                if (menu == null && item.Children != null && item.Children.Count > 0)
                {
                    GetMenuById(item.Children, id, ref menu);
                }
            }
        }

        /// <summary>
        /// Same walk as GetMenuById but matching on MenuType. For example, with a DOWNLOAD node
        /// under the first root and another under the second root, the one under the first root is
        /// returned.
        /// </summary>
        private void GetMenuByMenuType(IList<TreeModel> source, MenuType type, ref TreeModel menu)
        {
            if (source == null)
            {
                return;
            }
            foreach (var item in source)
            {
                if (menu != null)
                {
                    return;
                }
                if (item.MenuType == type)
                {
                    menu = item;
                }

                if (menu == null && item.Children != null && item.Children.Count > 0)
                {
                    GetMenuByMenuType(item.Children, type, ref menu);
                }
            }
        }

        /// <summary>
        /// Turns album records into child nodes of parentMenu. Under the SHARED group, an album
        /// with a non-empty Birth attribute becomes SHARED_ALIAS_ALBUM, and any other becomes
        /// SHARED_ALBUM. Elsewhere, an AlbumType that is a defined MenuType value maps to that
        /// member, and other values fall back to ORDINARY_ALBUM or ORDINARY_ALBUM_ALIAS by the same
        /// Birth test. A null or empty list, or a null parent, adds nothing.
        /// </summary>
        private void ConvertAndAddToMenu(List<GetAlbumInfo> albumInfos, TreeModel parentMenu)
        {
            if (albumInfos == null || albumInfos.Count == 0 || parentMenu == null)
            {
                return;
            }
            List<TreeModel> newMenus = new List<TreeModel>();

            bool isShared = (parentMenu.MenuType == MenuType.SHARED);
            foreach (var ele in albumInfos)
            {
                MenuType menuType;
                if (isShared)
                {
                    menuType = ele.AlbumAttr == null || string.IsNullOrEmpty(ele.AlbumAttr.Birth) ? MenuType.SHARED_ALBUM : MenuType.SHARED_ALIAS_ALBUM;
                }
                else
                {
                    if (Enum.IsDefined(typeof(MenuType), ele.AlbumType))
                    {
                        Enum.TryParse(ele.AlbumType.ToString(), out menuType);
                    }
                    else
                    {
                        menuType = (ele.AlbumAttr == null || string.IsNullOrEmpty(ele.AlbumAttr.Birth)) ? MenuType.ORDINARY_ALBUM : MenuType.ORDINARY_ALBUM_ALIAS;
                    }
                }
                bool allowContextMenu = true;
                // AlbumType values 1 through 4 get AllowContextMenu false; every other type keeps
                // it true.
                if (ele.AlbumType == 1 || ele.AlbumType == 2 || ele.AlbumType == 4 || ele.AlbumType == 3)
                {
                    allowContextMenu = false;
                }
                var model = new TreeModel()
                {
                    Id = ele.AlbumId.ToString(),
                    Pid = parentMenu.Id,
                    Name = ele.AlbumName,
                    MenuType = menuType,
                    AllowContextMenu = allowContextMenu,
                };
                newMenus.Add(model);
            }
            // Except drops new nodes that TreeModelComparer treats as equal to an existing child.
            // It also collapses duplicates within the new list, so a load without clearing does
            // not double entries.
            var result = newMenus.Except(parentMenu.Children, new TreeModelComparer());
            if (result.Count() > 0)
            {
                parentMenu.Children.AddRange(result);
            }
        }

        /// <summary>
        /// Works like GetMenuById, but an id match is also filtered by type. Null accepts any node,
        /// NormalAlbum accepts only ordinary album nodes, and SharedAlbum accepts only shared album
        /// nodes. A match of the wrong kind does not end the search, so the same id can still be
        /// found later under another group. Any other SelectedMenuType value never matches.
        /// </summary>
        private void GetMenuByIdAndType(IList<TreeModel> source, string id, SelectedMenuType type, ref TreeModel menu)
        {
            if (source == null)
            {
                return;
            }
            foreach (var item in source)
            {
                if (menu != null)
                {
                    return;
                }
                if (string.Equals(id, item.Id))
                {
                    if (type == SelectedMenuType.Null)
                    {
                        menu = item;
                    }
                    else if (type == SelectedMenuType.NormalAlbum)
                    {
                        if (item.MenuType == MenuType.ORDINARY_ALBUM || item.MenuType == MenuType.ORDINARY_ALBUM_ALIAS)
                        {
                            menu = item;
                        }
                    }
                    else if (type == SelectedMenuType.SharedAlbum)
                    {
                        if (item.MenuType == MenuType.SHARED_ALBUM || item.MenuType == MenuType.SHARED_ALIAS_ALBUM)
                        {
                            menu = item;
                        }
                    }
                }
                if (menu == null && item.Children != null && item.Children.Count > 0)
                {
                    GetMenuByIdAndType(item.Children, id, type, ref menu);
                }

            }
        }
    }
}

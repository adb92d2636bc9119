/*
 * Builds four top-level menu entries and keeps the selected entry in step with Prism events, so
 * that each change of selection navigates the right-hand content region. Setting SelectedMenu
 * navigates to a view named "UC" plus the entry's MenuType, passing the entry as a parameter.
 * Three subscribed events drive the state. A download-count event updates the transfer entry's
 * counter. A network event picks a default entry or re-navigates on reconnect. A selected-menu
 * event finds an entry by id or by type. The two lookups walk the menu tree depth-first and stop
 * at the first match, which is returned through a ref parameter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Prism.Commands;
using MemoSpace.Helpers;
using Prism.Events;
using System.Windows;
using Prism.Regions;
using MemoSpace.Views.Navigat;
using MemoSpace.Events;
using Recreation.EntitiesLibrary.App.dto;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary;
using Recreation.IService;
using MemoSpace.Views;
using Prism.Services.Dialogs;

namespace MemoSpace.ViewModels.Navigat
{
    public class UCMenuViewModel : ViewModelBase
    {
        private IEventAggregator eventAggregator;
        private IRegionManager regionManager;
        private ObservableCollection<TreeModel> menuCollection;
        private TreeModel selectedMenu;

        /// <summary>
        /// The getter creates an empty collection on first read, so bindings and the lookups never
        /// see null here.
        /// </summary>
        public ObservableCollection<TreeModel> MenuCollection
        {
            get
            {
                if (menuCollection == null)
                {
                    menuCollection = new ObservableCollection<TreeModel>();
                }
                return menuCollection;
            }
            set
            {
                menuCollection = value;
                RaisePropertyChanged(nameof(MenuCollection));
            }
        }
        /// <summary>
        /// The setter navigates on every assignment, including the same value again; assigning null
        /// only clears the highlight, because OnNavigatedTo returns early on null.
        /// </summary>
        public TreeModel SelectedMenu
        {
            get
            {
                return selectedMenu;
            }
            set
            {
                selectedMenu = value;
                RaisePropertyChanged();
                OnSelectedMenuChanged(value);
            }
        }

        /// <summary>
        /// The events are subscribed before the menus are built, and MenuCollection is assigned
        /// through its setter so the view is notified.
        /// </summary>
        public UCMenuViewModel(IEventAggregator _eventAggregator, IRegionManager _regionManager)
        {
            this.eventAggregator = _eventAggregator;
            this.regionManager = _regionManager;

            eventAggregator.GetEvent<DownloadCountChangedEvent>().Subscribe(OnDownloadCountChanged);
            eventAggregator.GetEvent<NetworkEvent>().Subscribe(OnNetworkChanged);
            eventAggregator.GetEvent<SelectedMenuEvent>().Subscribe(OnMenuSelected);

            MenuCollection = CreateMenus();
        }

        /// <summary>
        /// Each Id is the decimal string of the MenuType's integer value, which is what
        /// GetMenuByIdAndType compares a SelectedMenuEventArgs.MenuId against; entries appear in
        /// the order they are added.
        /// </summary>
        private ObservableCollection<TreeModel> CreateMenus()
        {
            var menus = new ObservableCollection<TreeModel>();
            // 传输列表
            TreeModel transferMenu = new TreeModel { Id = ((int)MenuType.TransmissionHomepage).ToString(), MenuType = MenuType.TransmissionHomepage };
            menus.Add(transferMenu);
            // 首页
            TreeModel homeMenu = new TreeModel { Id = ((int)MenuType.LanviRia).ToString(), MenuType = MenuType.LanviRia };
            menus.Add(homeMenu);
            // 使用帮助
            TreeModel helpMenu = new TreeModel { Id = ((int)MenuType.UCMenuBottomHelp).ToString(), MenuType = MenuType.UCMenuBottomHelp };
            menus.Add(helpMenu);
            // 设置
            TreeModel setMenu = new TreeModel { Id = ((int)MenuType.ModuleSet).ToString(), MenuType = MenuType.ModuleSet };
            menus.Add(setMenu);
            return menus;
        }

        private void OnSelectedMenuChanged(TreeModel selectedMenu)
        {
            OnNavigatedTo(selectedMenu);
        }

        /// <summary>
        /// The view name comes from the enum name, so MenuType.ModuleSet navigates to
        /// "UCModuleSet"; the help entry can be selected but never navigates, and navigation
        /// exceptions are logged, not rethrown.
        /// </summary>
        private void OnNavigatedTo(TreeModel menu)
        {
            if (menu == null)
            {
                return;
            }
            var parameter = new NavigationParameters();
            parameter.Add("datas", menu);
            // 菜单面板左右切换
            try
            {
                if (menu.MenuType == MenuType.UCMenuBottomHelp)
                { 
                    return; 
                }
                string tabMenu = string.Format("UC{0}", menu.MenuType);
                regionManager.RequestNavigate("MainRightContentRegion", tabMenu, parameter);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("navigated to view exception："+ex.Message);
            }
        }

        /// <summary>
        /// The count is written to the transfer entry found by type; if no such entry exists the
        /// event is ignored.
        /// </summary>
        private void OnDownloadCountChanged(int count)
        {
            TreeModel transferMenu = null;
            GetMenuByMenuType(MenuCollection, MenuType.TransmissionHomepage, ref transferMenu);
            if (transferMenu != null)
            {
                transferMenu.DownloadCount = count;
            }
        }

        /// <summary>
        /// Only a reconnect does anything: with no selection it selects the home entry on first
        /// startup or the transfer entry otherwise, and assigning through SelectedMenu triggers
        /// navigation; with a selection it re-navigates so the current view reloads.
        /// </summary>
        private void OnNetworkChanged(bool isNetworkConnect)
        {
            if (!isNetworkConnect)
            {
                return;
            }

            if (SelectedMenu == null)
            {
                TreeModel recentlyMenu = null;
                MenuType menuType = CommonContext.Current.FirstStartup ? MenuType.LanviRia : MenuType.TransmissionHomepage;
                GetMenuByMenuType(MenuCollection, menuType, ref recentlyMenu);
                if (recentlyMenu != null)
                {
                    SelectedMenu = recentlyMenu;
                }
            }
            else
            {
                OnNavigatedTo(SelectedMenu);
            }
        }

        /// <summary>
        /// A null argument clears the selection; a non-empty MenuId takes precedence over MenuType
        /// for the lookup, and a failed lookup leaves menu null, which also clears the selection.
        /// </summary>
        private void OnMenuSelected(SelectedMenuEventArgs args)
        {
            if (args == null)
            {
                SelectedMenu = null;
                return;
            }

            TreeModel menu = null;
            if (!string.IsNullOrEmpty(args.MenuId))
            {
                GetMenuByIdAndType(MenuCollection, args.MenuId, args.Type, ref menu);
            }
            else
            {
                GetMenuByMenuType(MenuCollection, args.MenuType, ref menu);
            }

            // Cache writes the backing field and only raises the change, so the menu highlight
            // moves without navigating; any other operation goes through the setter and navigates.
            if (args.Operate == SelectedMenuOperate.Cache)
            {
                selectedMenu = menu;
                RaisePropertyChanged(nameof(SelectedMenu));
            }
            else
            {
                SelectedMenu = menu;
            }
        }

        /// <summary>
        /// Pre-order depth-first search: the ref parameter doubles as the found flag, so callers
        /// must pass null or the method returns at once, and the first match in tree order wins.
        /// </summary>
        private void GetMenuByMenuType(IList<TreeModel> source, MenuType type, ref TreeModel menu)
        {
            if (source == null)
            {
                return;
            }

            foreach (var temp in source)
            {
                if (menu != null)
                {
                    return;
                }
                if (temp.MenuType == type)
                {
                    menu = temp;
                }

                if (menu == null && temp.Children != null && temp.Children.Count > 0)
                {
                    GetMenuByMenuType(temp.Children, type, ref menu);
                }
            }
        }
        /// <summary>
        /// A matching Id is not enough for album lookups: NormalAlbum accepts only NormalAlbum or
        /// UploadedPictures entries, SharedAlbum accepts only SharedWithMeAlbum or MyShareAlbums
        /// entries, Normal accepts any entry, and any other type never matches.
        /// </summary>
        private void GetMenuByIdAndType(IList<TreeModel> source, string id, SelectedMenuType type, ref TreeModel menu)
        {
            if (source == null)
            {
                return;
            }

            foreach (var temp in source)
            {
                if (menu != null)
                {
                    return;
                }
                if (string.Equals(id, temp.Id))
                {
                    if (type == SelectedMenuType.Normal)
                    {
                        menu = temp;
                    }
                    else if (type == SelectedMenuType.NormalAlbum)
                    {
                        if (temp.MenuType == MenuType.NormalAlbum || temp.MenuType == MenuType.UploadedPictures)
                        {
                            menu = temp;
                        }
                    }
                    else if (type == SelectedMenuType.SharedAlbum)
                    {
                        if (temp.MenuType == MenuType.SharedWithMeAlbum || temp.MenuType == MenuType.MyShareAlbums)
                        {
                            menu = temp;
                        }
                    }
                }

                if (menu == null && temp.Children != null && temp.Children.Count > 0)
                {
                    GetMenuByIdAndType(temp.Children, id, type, ref menu);
                }
            }
        }
    }
}

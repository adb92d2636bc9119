/*
 * One node of the menu tree, built from a t_menu row. Name, IsModifyMenuName and DownloadCount
 * raise change notifications through SetProperty, so bound views refresh when they change. The
 * other properties are plain auto-properties and do not notify. Children holds the nested nodes.
 */
using Prism.Mvvm;
using Recreation.CommonLibrary.EnumFile;
using System;
using System.Collections.ObjectModel;

namespace Recreation.EntitiesLibrary.App.dto
{
    /// <summary>
    /// 菜单树节点(t_menu 的一行)
    /// </summary>
    public class TreeModel : BindableBase
    {
        /// <summary>
        /// Backing fields for the notifying properties. Always assign through the properties,
        /// because writing these fields directly raises no change event.
        /// </summary>
        private string name;
        private bool isModifyMenuName;
        private int downloadCount;

        public string Id { get; set; }

        /// <summary>
        /// 父节点Id，顶层为空
        /// </summary>
        public string Pid { get; set; }

        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        public MenuType MenuType { get; set; }

        public bool AllowAdd { get; set; }

        public bool AllowContextMenu { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// Not created by this class, so it stays null until a caller assigns a collection.
        /// </summary>
        public ObservableCollection<TreeModel> Children { get; set; }

        /// <summary>
        /// 是否在编辑菜单名称
        /// </summary>
        public bool IsModifyMenuName
        {
            get { return isModifyMenuName; }
            set { SetProperty(ref isModifyMenuName, value); }
        }

        /// <summary>
        /// 传输菜单上显示的下载数
        /// </summary>
        public int DownloadCount
        {
            get { return downloadCount; }
            set { SetProperty(ref downloadCount, value); }
        }
    }
}

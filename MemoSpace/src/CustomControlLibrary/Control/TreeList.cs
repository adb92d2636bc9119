/*
 * The navigation tree: a tree view whose item containers, at every level, are TreeListItem, so a
 * hit inside the tree can be traced back to the item that holds it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Recreation.CustomControlLibrary.Control
{
    /// <summary>
    /// 树列表
    /// </summary>
    public class TreeList : TreeView
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeListItem;
        }
    }

    /// <summary>
    /// 树列表项
    /// </summary>
    public class TreeListItem : TreeViewItem
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeListItem;
        }
    }
}

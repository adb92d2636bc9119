/*
 * Reads and changes menu tree nodes. QueryMenus returns a bindable TreeModel collection, while
 * add, update and delete by id report success as a bool.
 */
using Recreation.EntitiesLibrary.App.dto;
using System.Collections.ObjectModel;

namespace Recreation.IService
{
    /// <summary>
    /// MenuService 的接口
    /// </summary>
    public interface IMenuService
    {
        ObservableCollection<TreeModel> QueryMenus();

        bool AddMenu(TreeModel menu);

        bool DeleteMenu(string id);

        bool UpdateMenu(TreeModel model);
    }
}

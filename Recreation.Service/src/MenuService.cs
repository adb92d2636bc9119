/*
 * Stores application menu entries in the SQLite table t_menu and rebuilds them into a tree.
 * QueryMenus loads every row ordered by sort, takes rows with no parent id as roots, and passes
 * both lists to AssembleMenus. AssembleMenus links each node to its children by matching Pid to
 * Id. AddMenu, UpdateMenu and DeleteMenu each run one parameterised statement and return true only
 * when ExecuteSql reports a positive count. The public methods log exceptions and answer false or
 * null instead of throwing.
 */
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.EntitiesLibrary.App;
using Recreation.EntitiesLibrary.App.dto;
using Recreation.IService;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace Recreation.Service
{
    /// <summary>
    /// 菜单服务接口实现类
    /// </summary>
    public class MenuService : IMenuService
    {
        /// <summary>
        /// 查询菜单列表
        /// </summary>
        /// <returns>菜单模型列表</returns>
        public ObservableCollection<TreeModel> QueryMenus()
        {
            ObservableCollection<TreeModel> result = null;
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.Append("select sort, id, pid, name, menuType, allowAdd, allowContextMenu ");
                sql.Append("from t_menu order by sort");

                var menus = SQLiteDBHelper.Query<TreeModel>(sql.ToString());
                // Roots are rows whose Pid is null or empty. Where keeps source order, so roots
                // and children stay in sort order.
                var parents = menus.Where(x => string.IsNullOrEmpty(x.Pid)).ToList();
                // An exception in the query or the assembly is logged and leaves result null.
                result = AssembleMenus(menus, parents);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("query menu exception：" + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// 添加菜单
        /// </summary>
        /// <param name="menu">菜单模型</param>
        /// <returns>执行结果</returns>
        public bool AddMenu(TreeModel menu)
        {
            bool result = false;
            // A null menu, or one without an Id, is rejected before any SQL runs.
            if (string.IsNullOrEmpty(menu?.Id))
            {
                return result;
            }

            try
            {
                StringBuilder sql = new StringBuilder();
                sql.Append("insert into t_menu(");
                sql.Append("id, pid, name, menuType, allowAdd, allowContextMenu, ");
                sql.Append("createTime)");
                sql.Append(" values(");
                // The sort and updateTime columns are not set by this insert.
                sql.Append("@id, @pid, @name, @menuType, @allowAdd, @allowContextMenu, @createTime)");

                var param = new[]
                {
                    new SQLiteParameter("@id", menu.Id),
                    new SQLiteParameter("@pid", menu.Pid),
                    new SQLiteParameter("@name", menu.Name),
                    new SQLiteParameter("@menuType", (int)menu.MenuType),
                    new SQLiteParameter("@allowAdd", menu.AllowAdd),
                    new SQLiteParameter("@allowContextMenu", menu.AllowContextMenu),
                    new SQLiteParameter("@createTime", menu.CreateTime.ToString("yyyy-MM-dd HH:mm:ss")),
                };

                if (SQLiteDBHelper.ExecuteSql(sql.ToString(), param) > 0)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("add menu exception：" + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// 删除菜单
        /// </summary>
        /// <param name="id">菜单id</param>
        /// <returns>执行结果</returns>
        public bool DeleteMenu(string id)
        {
            bool result = false;
            if (string.IsNullOrEmpty(id))
            {
                return result;
            }

            try
            {
                StringBuilder sql = new StringBuilder();
                sql.Append("delete from t_menu ");
                // Removes only the row with this id. Child rows stay in the table, but their
                // non-empty Pid no longer matches any Id, so QueryMenus neither treats them as
                // roots nor reaches them as children.
                sql.Append("where id=@id");

                var param = new[]
                {
                    new SQLiteParameter("@id", id),
                };

                if (SQLiteDBHelper.ExecuteSql(sql.ToString(), param) > 0)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("delete menu exception：" + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// 更新菜单
        /// </summary>
        /// <param name="model">菜单模型</param>
        /// <returns>执行结果</returns>
        public bool UpdateMenu(TreeModel model)
        {
            bool result = false;
            if (string.IsNullOrEmpty(model?.Id))
            {
                return result;
            }

            try
            {
                StringBuilder sql = new StringBuilder();
                sql.Append("update t_menu set ");
                sql.Append("name=@name,");
                sql.Append("updateTime=@updateTime");
                // Only name and updateTime change; pid, menuType, the allow flags and sort keep
                // their stored values.
                sql.Append(" where id=@id");

                var param = new[]
                {
                    new SQLiteParameter("@id", model.Id),
                    new SQLiteParameter("@name", model.Name),
                    new SQLiteParameter("@updateTime", model.UpdateTime.ToString("yyyy-MM-dd HH:mm:ss")),
                };

                if (SQLiteDBHelper.ExecuteSql(sql.ToString(), param) > 0)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("update menu exception：" + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// 组装菜单
        /// </summary>
        /// <param name="source">菜单列表</param>
        /// <param name="parents">父级菜单列表</param>
        /// <returns>菜单树</returns>
        private ObservableCollection<TreeModel> AssembleMenus(IList<TreeModel> source, IList<TreeModel> parents)
        {
            // Null inputs give a null tree rather than an empty collection.
            if (source == null || parents == null)
            {
                return null;
            }

            var result = new ObservableCollection<TreeModel>();
            foreach (var item in parents)
            {
                result.Add(item);
                // Children are searched for in the whole source list at every level, using an
                // ordinal comparison of Pid to Id. Example: rows 1 (no Pid), 2 (Pid 1) and 3 (Pid
                // 2) give root 1 holding 2, which holds 3.
                var children = source.Where(x => string.Equals(x.Pid, item.Id)).ToList();
                // A node without children is not assigned a collection, so its Children keeps
                // whatever value it already had.
                if (children.Count > 0)
                {
                    item.Children = AssembleMenus(source, children);
                }
            }

            return result;
        }
    }
}

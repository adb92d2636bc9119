/*
 * Reads and writes download records in the t_DownInfo table through SQLiteDBHelper. Records are
 * found by their Id column. Inserts add a row, and progress updates rewrite state, size, speed and
 * mtime for that Id. Cancel and restore flip the isDel flag instead of deleting, so
 * GetFtpDatasAsync, which keeps only isDel = 0, hides cancelled rows while they stay restorable.
 * Each async method runs the synchronous helper call inside Task.Run and awaits it within its try,
 * so a failure on the worker thread is logged and turned into null or 0 instead of reaching the
 * caller.
 */
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.EntitiesLibrary.Transmit;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Recreation.Service
{
    public class TranDownService : IService.ITranDownService
    {

        /// <summary>
        /// 判断数据表是否存在
        /// </summary>
        /// <returns></returns>
        public bool ExistsDownTabel()
        {
            try
            {
                // If GetSingle returns null, count.ToString() throws, and the catch turns that
                // into false along with any query error; a table that is present gives a count of
                // 1 and returns true.
                var count = SQLiteDBHelper.GetSingle("select count(0) as rows from  sqlite_master where type='table' and name ='t_DownInfo'");
                if (int.Parse(count.ToString()) > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("exists down table exception:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 获取文件列表数据
        /// </summary>
        /// <returns></returns>
        public async Task<ObservableCollection<TranDownEntify>> GetFtpDatasAsync()
        {
            try
            {
                // Cancelled rows (isDel = 1) are left out, and ascending mtime puts the download
                // updated longest ago first.
                string sql = @"select * from t_DownInfo where isdel = 0 order by mtime";
                // Both the query and the conversion into an ObservableCollection run on a
                // thread-pool thread, so the awaiting caller is not blocked while rows are read.
                return await Task.Run(() =>
                {
                    return (DataSourceHelper.ConvertCollection<TranDownEntify>(
                        SQLiteDBHelper.Query<TranDownEntify>(sql)));
                });
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("get ftp datas async exception:" + ex.Message);
                // On failure callers get null, not an empty collection, so they must check the
                // result before binding or iterating it.
                return null;
            }

        }

        /// <summary>
        /// 插入下载数据
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public async Task<int> InSqlDataAsync(TranDownEntify item)
        {
            try
            {
                // Thirteen parameters bind every column except isDel, which the SQL sets to 0 so
                // the new row shows up in GetFtpDatasAsync at once.
                var parameters = new SQLiteParameter[]{
                    new SQLiteParameter("@Id",item.Id),
                    new SQLiteParameter("@size",item.Size),
                    new SQLiteParameter("@fileName",item.FileName),
                    new SQLiteParameter("@filePath",item.FilePath),
                    new SQLiteParameter("@state",item.State),
                    new SQLiteParameter("@downsize",item.DownSize),
                     new SQLiteParameter("@downSpeedStr",item.DownSpeedStr),
                    new SQLiteParameter("@fileSrcPath",item.FileSrcPath),
                    new SQLiteParameter("@services",item.Services),
                    new SQLiteParameter("@category",item.Category),
                    new SQLiteParameter("@thumb",item.Thumb),
                    new SQLiteParameter("@ctime",item.CTime),
                    new SQLiteParameter("@mtime",item.MTime) };

                // t_DownInfo declares no key on Id, so inserting an item whose Id already exists
                // adds a second row, and later updates by Id change both rows.
                string sql = @"insert into t_DownInfo(Id,size,fileName,filePath,state,downsize,fileSrcPath,ctime,mtime,services,category,thumb,isDel,downSpeedStr) values (@Id,@size,@fileName,@filePath,@state,@downsize,@fileSrcPath,@ctime,@mtime,@services,@category,@thumb,0,@downSpeedStr)";

                return await Task.Run(() =>
                {
                    return SQLiteDBHelper.ExecuteSql(sql, parameters);
                });
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("in sql data async exception:" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// 修改原文件数据
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public async Task<int> DownSizeAsync(TranDownEntify item)
        {
            try
            {
                var parameters = new SQLiteParameter[]{
                    new SQLiteParameter("@Id",item.Id),
                    new SQLiteParameter("@state",item.State),
                    new SQLiteParameter("@downsize",item.DownSize),
                    new SQLiteParameter("@downSpeedStr",item.DownSpeedStr),
                    new SQLiteParameter("@mtime",item.MTime)
                };
                // Matches on Id alone with no isDel filter, so progress is still written to a row
                // after it has been cancelled.
                string sql = @"update t_DownInfo set state = @state,downsize=@downsize,mtime=@mtime,downSpeedStr = @downSpeedStr where Id=@Id";
                return await Task.Run(() =>
                {
                    return SQLiteDBHelper.ExecuteSql(sql, parameters);
                });
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("down size async exception:" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Progress update that leaves downSpeedStr unchanged and skips any row whose state is
        /// already 5, so such a row keeps its state, size and mtime. SQLite column names ignore
        /// case, so State here is the state column.
        /// </summary>
        public async Task<int> DownOnlySizeAsync(TranDownEntify item)
        {
            try
            {
                var parameters = new SQLiteParameter[]{
                    new SQLiteParameter("@Id",item.Id),
                    new SQLiteParameter("@state",item.State),
                    new SQLiteParameter("@downsize",item.DownSize),
                    new SQLiteParameter("@mtime",item.MTime)
                };
                string sql = @"update t_DownInfo set downsize=@downsize,state = @state,mtime=@mtime where Id=@Id and State !=5";
                return await Task.Run(() =>
                {
                    return SQLiteDBHelper.ExecuteSql(sql, parameters);
                });
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("down only size async exception:" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// 取消下载
        /// </summary>
        /// <param name="entify"></param>
        /// <returns></returns>
        public async Task<int> CancelDataAsync(TranDownEntify entify)
        {
            try
            {
                SQLiteParameter[] parameters = new SQLiteParameter[]{
                    new SQLiteParameter("@Id",entify.Id)
                };
                // Cancelling keeps the row in t_DownInfo with isDel = 1, which RestoresDataAsync
                // can set back to 0.
                string sql = @"update t_DownInfo set isDel = 1 where Id =@Id";

                return await Task.Run(() =>
                {
                    return SQLiteDBHelper.ExecuteSql(sql, parameters);
                });
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("cancel data async exception:" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// 批量取消下载
        /// </summary>
        /// <param name="entifys"></param>
        /// <returns></returns>
        public async Task<int> CancelDatasAsync(ObservableCollection<TranDownEntify> entifys)
        {
            try
            {
                string ids = string.Empty;
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                if (entifys != null && entifys.Count > 0)
                {
                    List<string> cons = new List<string>();
                    foreach (var item in entifys)
                    {
                        // Parameter names are numbered from the list's current count, giving @Id0,
                        // @Id1 and so on. For two items the SQL ends with Id in (@Id0,@Id1), and
                        // the Id values are bound, not pasted into the text.
                        string name = "@Id" + parameters.Count;
                        cons.Add(name);
                        parameters.Add(new SQLiteParameter(name, item.Id));
                    }
                    ids = string.Join(",", cons);
                }
                // One UPDATE covers the whole batch, so all listed rows are cancelled by a single
                // statement run through the helper.
                string sql = @"update t_DownInfo set isDel = 1 where Id in (" + ids + ")";
                return await Task.Run(() =>
                {
                    return SQLiteDBHelper.ExecuteSql(sql, parameters.ToArray());
                });
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("cancel datas async exception:" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// 恢复下载
        /// </summary>
        /// <param name="entify"></param>
        /// <returns></returns>
        public async Task<int> RestoresDataAsync(TranDownEntify entify)
        {
            try
            {
                SQLiteParameter[] parameters = new SQLiteParameter[]{
                    new SQLiteParameter("@Id",entify.Id)
                };
                // The isDel=1 condition leaves rows that are already active untouched, so a
                // restore changes only cancelled rows.
                string sql = @"update t_DownInfo set isDel = 0 where isDel=1 and Id =@Id ";

                return await Task.Run(() =>
                {
                    return SQLiteDBHelper.ExecuteSql(sql, parameters);
                });
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("restores data async exception:" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        ///  批量恢复下载
        /// </summary>
        /// <param name="entifys"></param>
        /// <returns></returns>
        public async Task<int> RestoresDatasAsync(ObservableCollection<TranDownEntify> entifys)
        {
            try
            {
                string ids = string.Empty;
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                if (entifys != null && entifys.Count > 0)
                {
                    List<string> cons = new List<string>();
                    foreach (var item in entifys)
                    {
                        // Same numbered-parameter scheme as CancelDatasAsync: each item's Id is
                        // bound to its own @IdN name, and those names are joined into the IN list.
                        string name = "@Id" + parameters.Count;
                        cons.Add(name);
                        parameters.Add(new SQLiteParameter(name, item.Id));
                    }
                    ids = string.Join(",", cons);
                }
                string sql = @"update t_DownInfo set isDel = 0 where isDel=1 and Id in (" + ids + ")";
                return await Task.Run(() =>
                {
                    return SQLiteDBHelper.ExecuteSql(sql, parameters.ToArray());
                });
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("restores datas async exception:" + ex.Message);
                return 0;
            }
        }
    }
}

/*
 * Keeps the upload transfer list in a local SQLite table, t_UploadInfo. It checks for the table
 * and creates it, inserts one row per upload, updates upload progress, and soft-deletes or
 * restores rows by switching isDel between 0 and 1. Every statement goes through SQLiteDBHelper,
 * and all methods except the table check and create run their query on a Task.Run worker so
 * callers can await it. The table must exist before the row methods are used, and rows are matched
 * by their text Id. Each query method catches any exception, logs it through SystemLogHelper, and
 * returns false, null or 0 instead of throwing.
 */
using Newtonsoft.Json;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.EntitiesLibrary.Photo;
using Recreation.EntitiesLibrary.Transmit;
using Recreation.ServiceClientLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Recreation.Service
{
    /// <summary>
    /// 上传传输服务逻辑
    /// </summary>
    public class TranUploadService : IService.ITranUploadService
    {
        public TranUploadService()
        {
        }
        /// <summary>
        /// 上传信息是否存在数据库中
        /// </summary>
        public bool ExistsUploadTabel()
        {
            try
            {
                // Counts the sqlite_master entries of type table named t_UploadInfo, so the count
                // is 0 or 1 and any positive value means the table exists. A null or non-numeric
                // result throws in ToString or int.Parse, lands in the catch and gives false.
                int iRows = int.Parse(SQLiteDBHelper.GetSingle("select count(0) as rows from  sqlite_master where type='table' and name ='t_UploadInfo'").ToString());
                if (iRows <= 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                SystemLogHelper.WriteErrorInfo("exists upload table exception:" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 创建上传数据库表
        /// </summary>
        public bool CreateSqlUploadTable()
        {
            try
            {
                // The isDel column is the soft-delete flag: InSqlDataAsync writes 0, the cancel
                // methods set 1, the restore methods set it back, and GetSqlDatasAsync shows only
                // 0. If the table already exists SQLite raises an error here, which the catch
                // turns into false, so a true result needs the table to be absent first.
                string sql = @"create table 't_UploadInfo'(Id text,
                           fileId INTEGER,
                           size INTEGER,
                           fileName text,
                           filePath text,
                           sessionId text,
                           state int,
                           uploadsize INTEGER,
                           uploadSpeedStr string,
                           fileSrcPath text,
                           ctime INTEGER,
                           mtime INTEGER,
                           isDel boolean,
                           services string,
                           menuType int,
                           albumId INTEGER,
                           addTime INTEGER,
                           albumName text,
                           category string,
                           thumb text)";
                SQLiteDBHelper.ExecuteReader(sql);
                // Success is confirmed by reading sqlite_master again rather than by trusting the
                // DDL call.
                return ExistsUploadTabel();
            }
            catch (Exception e)
            {
                SystemLogHelper.WriteErrorInfo("create sql upload table exception:" + e.Message);
                return false;
            }
        }
        /// <summary>
        /// 获取上传列表 异步
        /// </summary>
        public async Task<ObservableCollection<TranUploadEntify>> GetSqlDatasAsync()
        {
            try
            {
                // Cancelled rows (isDel 1) are hidden but kept in the table; ordering by mtime
                // lists the oldest modified row first.
                string sql = "select * from t_UploadInfo where isdel = 0 order by mtime";
                // An exception inside the Task.Run body is rethrown by await and reaches the catch
                // below, which returns null rather than an empty collection.
                return await Task.Run(() =>
                {
                    return DataSourceHelper.ConvertCollection<TranUploadEntify>(SQLiteDBHelper.Query<TranUploadEntify>(sql));
                });
            }
            catch (Exception e)
            {
                SystemLogHelper.WriteErrorInfo("get datas async exception:" + e.Message);
                return null;
            }
        }
        /// <summary>
        /// 手机上传记录插入到sql异步
        /// </summary>
        public async Task<int> InSqlDataAsync(TranUploadEntify item)
        {
            try
            {
                // Every column except isDel is bound from the entity; the array order does not
                // matter because each value is bound by its parameter name.
                SQLiteParameter[] parameters = {
                                         new SQLiteParameter("@Id",item.Id),
                                         new SQLiteParameter("@fileId",item.FileId),
                                         new SQLiteParameter("@size",item.Size),
                                         new SQLiteParameter("@fileName",item.FileName),
                                         new SQLiteParameter("@filePath",item.FilePath),
                                         new SQLiteParameter("@sessionId",item.SessionId),
                                         new SQLiteParameter("@state",item.State),
                                         new SQLiteParameter("@uploadsize",item.UploadSize),
                                         new SQLiteParameter("@uploadSpeedStr",item.UploadSpeedStr),
                                         new SQLiteParameter("@fileSrcPath",item.FileSrcPath),
                                         new SQLiteParameter("@services",item.Services),
                                         new SQLiteParameter("@thumb",item.Thumb),
                                         new SQLiteParameter("@ctime",item.CTime),
                                         new SQLiteParameter("@menuType",item.MenuType),
                                         new SQLiteParameter("@albumId",item.AlbumId),
                                         new SQLiteParameter("@addTime",item.AddTime),
                                         new SQLiteParameter("@albumName",item.AlbumName),
                                         new SQLiteParameter("@category",item.Category),
                                         new SQLiteParameter("@mtime",item.MTime)
            };
                // isDel is written as a literal 0, so a new row is visible to GetSqlDatasAsync at
                // once. The table declares no key, so inserting the same Id twice gives two rows,
                // and every later update or cancel by that Id hits both.
                string sql = @"insert into t_UploadInfo(Id,fileId,size,fileName,filePath,sessionId,state,uploadsize,fileSrcPath,uploadSpeedStr,ctime,mtime,services,thumb,isDel,menuType,albumId,addTime,albumName,category) values (@Id,@fileId,@size,@fileName,@filePath,@sessionId,@state,@uploadsize,@fileSrcPath,@uploadSpeedStr,@ctime,@mtime,@services,@thumb,0,@menuType,@albumId,@addTime,@albumName,@category)";
                return await Task.Run(() =>
                {
                    return SQLiteDBHelper.ExecuteSql(sql, parameters);
                });

            }
            catch (Exception e)
            {
                SystemLogHelper.WriteErrorInfo("down size async exception:" + e.Message);
                // Failure returns 0, the same value the row methods give when nothing is written.
                return 0;
            }
        }
        #region 上传中的相关方法
        /// <summary>
        /// 上传大小修改，异步
        /// </summary>
        public async Task<int> UploadSizeAsync(TranUploadEntify entify)
        {
            try
            {
                // Binds only the fields this update rewrites; size, names, times other than mtime
                // and the album fields keep their inserted values.
                SQLiteParameter[] parameters = {
                                         new SQLiteParameter("@state",entify.State),
                                         new SQLiteParameter("@uploadsize",entify.UploadSize),
                                         new SQLiteParameter("@fileId",entify.FileId),
                                         new SQLiteParameter("@filePath",entify.FilePath),
                                         new SQLiteParameter("@sessionId",entify.SessionId),
                                         new SQLiteParameter("@mtime",entify.MTime),
                                         new SQLiteParameter("@thumb",entify.Thumb),
                                         new SQLiteParameter("@uploadSpeedStr",entify.UploadSpeedStr),
                                         new SQLiteParameter("@Id",entify.Id)
            };
                // Rewrites state, progress, fileId, filePath, sessionId, mtime, speed text and
                // thumb for the row with this Id. Unlike UploadOnlySizeAsync, this update has no
                // state guard, so it also overwrites a row whose state is 5.
                string sql = @"update t_UploadInfo set state = @state,uploadsize=@uploadsize,fileId=@fileId,filePath=@filePath,sessionId=@sessionId,mtime=@mtime,uploadSpeedStr=@uploadSpeedStr,thumb=@thumb where Id=@Id";
                return await Task.Run(() =>
                {
                    return SQLiteDBHelper.ExecuteSql(sql, parameters);
                });
            }
            catch (Exception e)
            {
                SystemLogHelper.WriteErrorInfo("upload size async exception:" + e.Message);
                return 0;
            }
        }
        /// <summary>
        /// 上传大小修改，异步(不然保存文件路径)
        /// </summary>
        public async Task<int> UploadOnlySizeAsync(TranUploadEntify entify)
        {
            try
            {
                SQLiteParameter[] parameters = {
                                         new SQLiteParameter("@Id",entify.Id),
                                         new SQLiteParameter("@state",entify.State),
                                         new SQLiteParameter("@uploadsize",entify.UploadSize)
            };
                // Lighter progress write that touches only uploadsize and state. A row whose
                // stored state is 5 is skipped, so for such a row the call returns 0 and its state
                // cannot be changed through this method.
                string sql = @"update t_UploadInfo set uploadsize=@uploadsize,state = @state where Id=@Id and State !=5";
                return await Task.Run(() =>
                {
                    return SQLiteDBHelper.ExecuteSql(sql, parameters);
                });
            }
            catch (Exception e)
            {
                SystemLogHelper.WriteErrorInfo("upload only size async exception:" + e.Message);
                return 0;
            }
        }
        /// <summary>
        /// 取消上传 异步
        /// </summary>
        public async Task<int> CancelUpDataAsync(TranUploadEntify entify)
        {
            try
            {
                SQLiteParameter[] parameters = {
                                         new SQLiteParameter("@Id",entify.Id)
            };
                // Soft delete: the row stays with isDel 1, which drops it from GetSqlDatasAsync
                // and lets RestoresUpDataAsync bring it back.
                string sql = @"update t_UploadInfo set isDel = 1 where Id =@Id";
                return await Task.Run(() =>
                {
                    return SQLiteDBHelper.ExecuteSql(sql, parameters);
                });
            }
            catch (Exception e)
            {
                SystemLogHelper.WriteErrorInfo("cancel updata async exception:" + e.Message);
                return 0;
            }
        }
        //取消上传 异步
        public async Task<int> CancelUpDatasAsync(ObservableCollection<TranUploadEntify> entifys)
        {
            try
            {
                string ids = string.Empty;
                List<SQLiteParameter> lparams = new List<SQLiteParameter>();
                if (entifys != null && entifys.Count > 0)
                {
                    List<string> lids = new List<string>();
                    int index = 0;
                    foreach (TranUploadEntify item in entifys)
                    {
                        // Each item gets its own numbered parameter, so three items build the text
                        // "@id0,@id1,@id2" and the Id values themselves never enter the SQL
                        // string.
                        string name = "@id" + index++;
                        lids.Add(name);
                        lparams.Add(new SQLiteParameter(name, item.Id));
                    }
                    ids = string.Join(",", lids);
                }
                // With a null or empty collection, ids stays empty and the statement ends in "in
                // ()". SQLite accepts that and matches no row, so nothing changes.
                string sql = @"update t_UploadInfo set isDel = 1 where Id in (" + ids + ")";
                SQLiteParameter[] parameters = lparams.ToArray();
                return await Task.Run(() =>
                {
                    return SQLiteDBHelper.ExecuteSql(sql, parameters);
                });
            }
            catch (Exception e)
            {
                SystemLogHelper.WriteErrorInfo("cancel updatas async exception:" + e.Message);
                return 0;
            }
        }
        /// <summary>
        /// 恢复取消的上传 异步
        /// </summary>
        public async Task<int> RestoresUpDataAsync(TranUploadEntify entify)
        {
            try
            {
                SQLiteParameter[] parameters = {
                                         new SQLiteParameter("@Id",entify.Id)
            };
                // The isDel=1 guard means restoring a row that is already visible changes nothing.
                string sql = @"update t_UploadInfo set isDel = 0 where isDel=1 and Id =@Id ";
                return await Task.Run(() =>
                {
                    return SQLiteDBHelper.ExecuteSql(sql, parameters);
                });
            }
            catch (Exception e)
            {
                SystemLogHelper.WriteErrorInfo("restores updata async exception:" + e.Message);
                return 0;
            }
        }
        //恢复取消的上传 异步
        public async Task<int> RestoresUpDatasAsync(ObservableCollection<TranUploadEntify> entifys)
        {
            try
            {
                string ids = string.Empty;
                List<SQLiteParameter> lparams = new List<SQLiteParameter>();
                if (entifys != null && entifys.Count > 0)
                {
                    List<string> lids = new List<string>();
                    int index = 0;
                    foreach (TranUploadEntify item in entifys)
                    {
                        // Same numbered-parameter scheme as CancelUpDatasAsync: two items give
                        // "@id0,@id1".
                        string name = "@id" + index++;
                        lids.Add(name);
                        lparams.Add(new SQLiteParameter(name, item.Id));
                    }
                    ids = string.Join(",", lids);
                }
                // Only rows in the list that are currently cancelled are restored; visible rows
                // and unknown ids are left alone, and empty input gives "in ()", which matches
                // nothing.
                string sql = @"update t_UploadInfo set isDel = 0 where isDel=1 and Id in (" + ids + ")";
                SQLiteParameter[] parameters = lparams.ToArray();
                return await Task.Run(() =>
                {
                    return SQLiteDBHelper.ExecuteSql(sql, parameters);
                });
            }
            catch (Exception e)
            {
                SystemLogHelper.WriteErrorInfo("restores updatas async exception:" + e.Message);
                return 0;
            }
        }
        #endregion
    }
}

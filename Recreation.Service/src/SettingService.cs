/*
 * Reads and writes the application's settings in the SQLite table t_SystemSettingConfig through
 * SQLiteDBHelper. The read runs on the caller's thread and returns null on any exception. Each
 * write binds named parameters from a SetDataEntify or a path, runs the statement on a thread-pool
 * task, and returns the helper's result, or logs and returns 0 when an exception is thrown. The
 * updates have no WHERE clause, so each one changes every row and changes nothing while the table
 * is empty. The insert adds a new row with all twelve setting columns.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.EntitiesLibrary;
using Recreation.EntitiesLibrary.Setting;
using Recreation.IService;

namespace Recreation.Service
{
    public class SettingService : ISettingService
    {
        #region Get 获取Set数据
        /// <summary>
        /// 获取配置数据信息
        /// </summary>
        public SetDataEntify GetSetDatasAsync()
        {
            try
            {
                const string sqlSelect = @"select * from t_SystemSettingConfig";
                // The query selects every row and column, and the helper maps the result into a
                // single SetDataEntify, so column names must match the entity's properties for the
                // mapping.
                return SQLiteDBHelper.QueryEntity<SetDataEntify>(sqlSelect);
            }
            catch (Exception)
            {
                // Unlike the write methods, this failure is not logged, so callers must treat null
                // as "settings could not be read".
                return null;
            }                    
        }

        #endregion

        #region Update 更新
        /// <summary>
        /// 根据指定同步路径
        /// </summary>
        public async Task<int> UpdateBySyncPathAsync(string syncPath)
        {
            try
            {
                SQLiteParameter[] parameters = {
                    new SQLiteParameter("@syncPath",syncPath)
                };
                const string sql = @"update t_SystemSettingConfig set syncPath=@syncPath";
                // The call is awaited inside the try, so an exception thrown by ExecuteSql on the
                // worker thread is rethrown here and reaches the catch below.
                return await Task.Run(() =>
                {
                    return SQLiteDBHelper.ExecuteSql(sql, parameters);
                });
            }
            catch (Exception ex)
            {
                // Logs the whole exception, including its stack trace, not just its message.
                SystemLogHelper.WriteErrorInfo($"update by sync path exception:{ex}");
                // A return of 0 marks failure; callers only see the count or 0, never the
                // exception.
                return 0;
            }
        }

        /// <summary>
        /// 跟新同步是否已经启动初始化
        /// </summary>
        public async Task<int> UpdateBySyncInitAsync(SetDataEntify item)
        {
            try
            {
                // Only these three sync flags are bound; the other columns keep their stored
                // values.
                SQLiteParameter[] parameters = {
                    new SQLiteParameter("@IsOpenSync",item.IsOpenSync),
                    new SQLiteParameter("@SyncIsInit",item.SyncIsInit),
                    new SQLiteParameter("@syncIsAutoBoot",item.SyncIsAutoBoot)
                };
                // With no WHERE clause, all rows in the table get the same three values.
                const string sql = @"update t_SystemSettingConfig set IsOpenSync=@IsOpenSync,
                               SyncIsInit=@SyncIsInit,syncIsAutoBoot=@syncIsAutoBoot";
                return await Task.Run(() =>
                {
                    return SQLiteDBHelper.ExecuteSql(sql, parameters);
                });
            }
            catch (Exception ex)
            {
                // Logs the full exception text, as the path update does.
                SystemLogHelper.WriteErrorInfo($"update by sync init exception:{ex}");
                return 0;
            }
        }

        /// <summary>
        /// 跟新数据
        /// </summary>
        public async Task<int> UpdateSetDataAsync(SetDataEntify item)
        {
            try
            {
                // Every settings column is bound from the item, so a property left at its default
                // in the item overwrites the stored value.
                SQLiteParameter[] parameters = {
                    new SQLiteParameter("@defaultPath",item.DefaultPath),
                    new SQLiteParameter("@appVersion",item.AppVersion),
                    new SQLiteParameter("@hdcVersion",item.HDCVersion),
                    new SQLiteParameter("@hasNewAppVersion",item.HasNewAppVersion),
                    new SQLiteParameter("@hasNewHDCVersion",item.HasNewHDCVersion),
                    new SQLiteParameter("@isDefaultPath",item.IsDefaultPath),
                    new SQLiteParameter("@isAutoDetectUpdate",item.IsAutoDetectUpdate),
                    new SQLiteParameter("@syncIsInit",item.SyncIsInit),
                    new SQLiteParameter("@isOpenSync",item.IsOpenSync),
                    new SQLiteParameter("@syncPath",item.SyncPath),
                    new SQLiteParameter("@syncIsAutoDiskSpace",item.SyncIsAutoDiskSpace),
                    new SQLiteParameter("@syncIsAutoBoot",item.SyncIsAutoBoot)
                };
                // Sets all twelve columns of every row at once; it does not insert a row if the
                // table is empty.
                const string sql = @"update t_SystemSettingConfig set defaultPath = @defaultPath,appVersion=@appVersion,hdcVersion=@hdcVersion,hasNewAppVersion=@hasNewAppVersion,hasNewHDCVersion=@hasNewHDCVersion,isDefaultPath=@isDefaultPath,isAutoDetectUpdate=@isAutoDetectUpdate,syncIsInit=@syncIsInit,isOpenSync=@isOpenSync,syncPath=@syncPath,syncIsAutoDiskSpace=@syncIsAutoDiskSpace,syncIsAutoBoot=@syncIsAutoBoot";
                return await Task.Run(() =>
                {
                    return SQLiteDBHelper.ExecuteSql(sql, parameters);
                });
            }
            catch (Exception ex)
            {
                // Only the exception message is logged here, so the stack trace is lost.
                SystemLogHelper.WriteErrorInfo("update set data async exception:"+ex.Message);
                return 0;
            }
        }
        #endregion

        #region Add 添加数据
        /// <summary>
        /// sql初始化
        /// </summary>
        public async Task<int> InSetSqlDataAsync(SetDataEntify item)
        {
            try
            {
                // Same twelve parameters as the update, so an item read, changed and written back
                // keeps all columns in step.
                SQLiteParameter[] parameters = {
                    new SQLiteParameter("@defaultPath",item.DefaultPath),
                    new SQLiteParameter("@appVersion",item.AppVersion),
                    new SQLiteParameter("@hdcVersion",item.HDCVersion),
                    new SQLiteParameter("@hasNewAppVersion",item.HasNewAppVersion),
                    new SQLiteParameter("@hasNewHDCVersion",item.HasNewHDCVersion),
                    new SQLiteParameter("@isDefaultPath",item.IsDefaultPath),
                    new SQLiteParameter("@isAutoDetectUpdate",item.IsAutoDetectUpdate),
                    new SQLiteParameter("@syncIsInit",item.SyncIsInit),
                    new SQLiteParameter("@isOpenSync",item.IsOpenSync),
                    new SQLiteParameter("@syncPath",item.SyncPath),
                    new SQLiteParameter("@syncIsAutoDiskSpace",item.SyncIsAutoDiskSpace),
                    new SQLiteParameter("@syncIsAutoBoot",item.SyncIsAutoBoot)
                };             
                // The column list and value list are in the same order, and each value names a
                // parameter bound above; adding a column means changing all three lists together.
                const string sql = @"insert into t_SystemSettingConfig(defaultPath,appVersion,hdcVersion,hasNewAppVersion,
                    hasNewHDCVersion,isDefaultPath,isAutoDetectUpdate,
                    syncIsInit,isOpenSync,syncPath,syncIsAutoDiskSpace,
                    syncIsAutoBoot)values(@defaultPath,@appVersion,@hdcVersion,@hasNewAppVersion,@hasNewHDCVersion,
                    @isDefaultPath,@isAutoDetectUpdate,@syncIsInit,@isOpenSync,@syncPath,@syncIsAutoDiskSpace,
                    @syncIsAutoBoot)";
                // The expression-bodied lambda behaves the same as the block lambdas in the update
                // methods.
                return await Task.Run(()=>
                    SQLiteDBHelper.ExecuteSql(sql, parameters));
            }
            catch (Exception ex)
            {
                // As in the full update, only the message is logged and 0 is returned.
                SystemLogHelper.WriteErrorInfo("inset sql data async exception:"+ex.Message);
                return 0;
            }
        }
        #endregion
    }
}

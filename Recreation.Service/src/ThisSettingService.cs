/*
 * Stores per-account device settings in t_SettingConfig, where rows are looked up by account Name
 * and DeviceSN and IsStart marks the account's active device. UpdateInfo is the write path. A Name
 * and DeviceSN pair that already exists goes to StartHDCSetting, which updates it and, when it is
 * being started, clears IsStart on the account's other rows. A new pair clears IsStart on all of
 * the account's rows and is then inserted as active. Readers log through SystemLogHelper and
 * return null on any exception, while both Delete overloads let exceptions reach the caller.
 */
namespace Recreation.Service
{
    using Recreation.CommonLibrary.Infrastructure;
    using Recreation.CommonLibrary.Model;
    using Recreation.EntitiesLibrary.Setting;
    using Recreation.IService;
    using System.Collections.Generic;
    using System;
    using Recreation.CommonLibrary;
    using Recreation.CommonLibrary.Extend;

    public class ThisSettingService : IThisSettingService
    {
        /// <summary>
        /// 获取设备信息
        /// </summary>
        /// <returns></returns>
        public List<ThisSettingServiceEntify> GetDatas(string account)
        {
            try
            {
                // Returns only the account's rows with IsStart=1, newest CreateTime first. On
                // failure, the log records the full exception text rather than just its message.
                return SQLiteDbHelperThis.Query<ThisSettingServiceEntify>(@"select * from t_SettingConfig where IsStart=1 AND Name=
                                @Account order by CreateTime desc", new SQLiteParameter("@Account", account));
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("get datas exception:" + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 设备信息
        /// </summary>
        /// <param name="sn"></param>
        /// <returns></returns>
        public ThisSettingServiceEntify GetInfo(string account, string sn)
        {
            try
            {
                // Matches on both account and device serial, whatever the row's IsStart value.
                return SQLiteDbHelperThis.QueryEntity<ThisSettingServiceEntify>(@"select * from t_SettingConfig where Name= @Account and DeviceSN=@DeviceSN",
                    new SQLiteParameter("@Account", account), new SQLiteParameter("@DeviceSN", sn));
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("get info exception:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 设备信息
        /// </summary>
        /// <returns></returns>
        public ThisSettingServiceEntify GetInfo(string account)
        {
            try
            {
                // Fetches the account's row flagged active by IsStart=1.
                return SQLiteDbHelperThis.QueryEntity<ThisSettingServiceEntify>(@"select * from t_SettingConfig where Name= @Account and IsStart=1", new SQLiteParameter("@Account", account));
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("get info exception:" + ex.Message);
                return null;
            }
        }

        public ThisSettingServiceEntify GetInfoByDevId(string devId)
        {
            try
            {
                // Looks up by DevId alone, across all accounts.
                return SQLiteDbHelperThis.QueryEntity<ThisSettingServiceEntify>(@"select * from t_SettingConfig where DevId= @DevId", new SQLiteParameter("@DevId", devId));
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("get info exception:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 添加设备信息
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int UpdateInfo(ThisSettingServiceEntify item)
        {
            // result is assigned only in the catch block, because every successful path returns
            // directly.
            int result;
            try
            {
                //验证设置信息是不是存在
                var details = SQLiteDbHelperThis.QueryEntity<ThisSettingServiceEntify>("SELECT * FROM t_SettingConfig WHERE Name = @Account AND DeviceSN=@DeviceSN",
                    new SQLiteParameter("@Account", item.Name), new SQLiteParameter("@DeviceSN", item.DeviceSN));
                // A row counts as existing only when one is found and its Name is not empty.
                if (details != null && !string.IsNullOrEmpty(details.Name))
                {
                    return this.StartHDCSetting(item);
                }

                // The new row is always inserted with IsStart=1, and item.SyncDoor is bound to the
                // @Key placeholder.
                string addSql = @"insert into t_SettingConfig(IsStart,DeviceStatus,DevId,Status,DeviceSN,FilePath,Name,SyncDoor,CreateTime) values (1,@DeviceStatus,@DevId,@Status,@DeviceSN,@FilePath,@Account,@Key,@CreateTime)";

                //重置
                SQLiteDbHelperThis.ExecuteSql("UPDATE t_SettingConfig SET IsStart= 0 WHERE Name=@Account", new SQLiteParameter("@Account", item.Name));
                //添加
                var sqlParams = new SQLiteParameter[] {
                     new SQLiteParameter("@DeviceStatus",item.DeviceStatus),
                     new SQLiteParameter("@DevId",item.DevId),
                     new SQLiteParameter("@Status",item.Status),
                     new SQLiteParameter("@DeviceSN",item.DeviceSN),
                     new SQLiteParameter("@FilePath",item.FilePath),
                     new SQLiteParameter("@Account",item.Name),
                     new SQLiteParameter("@Key",item.SyncDoor),
                     new SQLiteParameter("@CreateTime",DateTime.Now.ConvertDateTimeToInt())
                };
                // The reset runs before this insert, so the inserted row ends up as the account's
                // only row with IsStart=1.
                return SQLiteDbHelperThis.ExecuteSql(addSql, sqlParams);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("start hdc exception:" + ex.Message);
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Updates DevId, IsStart and FilePath on the row for this account and serial, and returns
        /// the ExecuteSql count for that UPDATE. Any exception is logged and turned into 0.
        /// </summary>
        private int StartHDCSetting(ThisSettingServiceEntify item)
        {
            try
            {
                //设置
                var sqlParams = new SQLiteParameter[] {
                    new SQLiteParameter("@DevId",item.DevId),
                    new SQLiteParameter("@DeviceSN",item.DeviceSN),
                    new SQLiteParameter("@IsStart",item.IsStart),
                    new SQLiteParameter("@FilePath",item.FilePath),
                    new SQLiteParameter("@Account",item.Name)
                };
                var updateCount = SQLiteDbHelperThis.ExecuteSql(@"UPDATE t_SettingConfig SET DevId=@DevId,IsStart=@IsStart,FilePath=@FilePath
                                WHERE DeviceSN=@DeviceSN AND Name=@Account", sqlParams);
                // Only when a row was updated and the device is being started does this set
                // IsStart to false (!item.IsStart) on the account's rows with other serials. That
                // leaves the started device as the account's single active row. Stopping a device
                // leaves the other rows untouched.
                if (updateCount > 0 && item.IsStart)
                {
                    sqlParams = new SQLiteParameter[] {
                        new SQLiteParameter("@DeviceSN",item.DeviceSN),
                        new SQLiteParameter("@Account",item.Name),
                        new SQLiteParameter("@IsStart",!item.IsStart)
                    };
                    SQLiteDbHelperThis.ExecuteSql(@"UPDATE t_SettingConfig SET IsStart= @IsStart
                                   WHERE DeviceSN !=@DeviceSN AND Name=@Account", sqlParams);
                }
                return updateCount;
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("start hdc setting exception:" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// 删除信息
        /// </summary>
        /// <returns></returns>
        public bool Delete(string devId)
        {
            var deleteSql = "DELETE FROM t_SettingConfig WHERE devid=@devid";
            var sqlParams = new SQLiteParameter[] {
              new SQLiteParameter("@devid",devId)
             };
            // Returns true when ExecuteSql reports more than zero. There is no try/catch here, so
            // database errors propagate to the caller.
            return SQLiteDbHelperThis.ExecuteSql(deleteSql, sqlParams) > 0;
        }

        /// <summary>
        /// 删除账号删除device
        /// </summary>
        /// <param name="sn"></param>
        /// <returns></returns>
        public bool Delete(string sn, string name)
        {
            // Removes only the row for this serial under this account, so the same serial under
            // another account remains.
            var deleteSql = "DELETE FROM t_SettingConfig WHERE DeviceSN=@DeviceSN and Name=@name";
            var sqlParams = new SQLiteParameter[] {
                new SQLiteParameter("@DeviceSN",sn),
                new SQLiteParameter("@name",name)
            };
            return SQLiteDbHelperThis.ExecuteSql(deleteSql, sqlParams) > 0;
        }
    }
}

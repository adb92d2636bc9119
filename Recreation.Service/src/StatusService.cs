/*
 * Keeps a device status record (start flag, process handle and view type) in a t_StatusConfig
 * table reached through SQLiteDbHelperThis. Both public methods first create the table if it is
 * missing, so callers need no setup call. Both catch every exception and return null or 0 instead.
 */
namespace Recreation.Service
{
    using Recreation.CommonLibrary;
    using Recreation.CommonLibrary.Infrastructure;
    using Recreation.CommonLibrary.Model;
    using Recreation.EntitiesLibrary.Setting;
    using Recreation.IService;

    /// <summary>
    /// 添加设备状态服务
    /// </summary>
    public class StatusService : IStatusService
    {
        /// <summary>
        /// Counts the sqlite_master entries named t_StatusConfig, and a null or zero count means
        /// the table is absent. The create statement adds four columns, including IsInstallHmsCore,
        /// which this class never writes.
        /// </summary>
        private void VerifyThisTabelIsNotExists()
        {
            object exists = SQLiteDbHelperThis
                .GetSingle("select count(0) as rows from  sqlite_master where type='table' and name ='t_StatusConfig'");
            if (exists == null || exists.ToInt() == 0)
            {
                SQLiteDbHelperThis.ExecuteReader(@"create table 't_StatusConfig'
                    (IsStart boolean,ProHwnd INTEGER,ViewType INTEGER,IsInstallHmsCore boolean)");
            }
        }

        /// <summary> 查询记录 </summary>
        public StatusConfigEntify GetInfo()
        {
            try
            {
                this.VerifyThisTabelIsNotExists();
                // Reads the status row through QueryEntity. Any failure, including one during
                // table creation, makes GetInfo return null.
                var result = SQLiteDbHelperThis
                    .QueryEntity<StatusConfigEntify>("select * from t_StatusConfig");
                return result;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 更新状态
        /// </summary>
        /// <returns></returns>
        public int UpdateStatus(bool status, int type = 0, uint proHwnd = 0)
        {
            try
            {
                this.VerifyThisTabelIsNotExists();
                // Whether any row exists decides between update and insert, so a table that starts
                // empty gets exactly one row from the insert.
                var result = SQLiteDbHelperThis
                    .QueryList("SELECT * FROM t_StatusConfig");
                var sqlParams = new SQLiteParameter[] {
                    new SQLiteParameter("@IsStart",status),
                    new SQLiteParameter("@ProHwnd",proHwnd),
                    new SQLiteParameter("@type",type)
               };
                if (result != null && result.Count > 0)
                {
                    // The UPDATE has no WHERE clause, so every row in the table takes the new
                    // IsStart, ProHwnd and ViewType.
                    return SQLiteDbHelperThis.ExecuteSql("UPDATE t_StatusConfig SET IsStart= @IsStart,ProHwnd=@ProHwnd,ViewType=@type", sqlParams);
                }
                else
                {
                    return SQLiteDbHelperThis.ExecuteSql("insert into t_StatusConfig(IsStart,ProHwnd,ViewType) values(@IsStart,@ProHwnd,@type)", sqlParams);
                }
            }
            catch
            {
                return 0;
            }
        }
    }
}

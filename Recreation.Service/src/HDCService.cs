/*
 * Keeps a local SQLite list of device records keyed by serial number, with an IsStart flag marking
 * the started device. AddHDCAsync either restarts a known device through StartHDC, or clears every
 * flag and inserts the new record. StartHDC flags one device and, on success, clears all others,
 * leaving it the only started one. GetStartInfo reads the flagged row, GetInfo looks one up by
 * DevId and GetDatas lists them newest first. The database methods log exceptions and return 0 or
 * null instead of throwing.
 */
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Extend;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.EntitiesLibrary.Setting;
using Recreation.IService;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Recreation.Service
{
    public class HDCService : IHDCService
    {
        /// <summary>
        /// 添加hdc
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int AddHDCAsync(HDCDataEntify item)
        {
            try
            {
                //存储hdc数据到数据库
                var info = SQLiteDBHelper.QueryEntity<HDCDataEntify>("select * from t_HDCData where DeviceSN=?", item.DeviceSN);
                if (info != null && !string.IsNullOrEmpty(info.DeviceSN))
                {
                    return StartHDC(item.DeviceSN);
                }
                //先把其他hdc设置为未启动
                SQLiteDBHelper.ExecuteSql("UPDATE t_HDCData SET IsStart=0");
                SQLiteParameter[] pt =
                {
                    new SQLiteParameter("@IsStart", item.IsStart),
                    new SQLiteParameter("@DevId", item.DevId),
                    new SQLiteParameter("@Status", item.Status),
                    new SQLiteParameter("@DeviceSN", item.DeviceSN),
                    new SQLiteParameter("@CreateTime", DateTime.Now.ConvertDateTimeToInt()),
                };
                return SQLiteDBHelper.ExecuteSql("insert into t_HDCData(IsStart,DevId,Status,DeviceSN,CreateTime) values (@IsStart,@DevId,@Status,@DeviceSN,@CreateTime)", pt);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("start hdc exception:" + ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// 删除hdc
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public async Task<int> DeleteAsync(HDCDataEntify item)
        {
            return await Task.Run(() =>
            {
                return 0;
            });
        }
        /// <summary>
        /// 查询hdc列表
        /// </summary>
        /// <returns></returns>
        public List<HDCDataEntify> GetDatas()
        {
            try
            {
                return SQLiteDBHelper.Query<HDCDataEntify>("select * from t_HDCData order by CreateTime desc");
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("get datas exception:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 获取对象
        /// </summary>
        /// <param name="devId"></param>
        /// <returns></returns>
        public HDCDataEntify GetInfo(string devId)
        {
            try
            {
                return SQLiteDBHelper.QueryEntity<HDCDataEntify>("select * from t_HDCData where DevId=?", devId);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("get info exception:" + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// 获取开始实体对象
        /// </summary>
        /// <returns></returns>
        public HDCDataEntify GetStartInfo()
        {
            try
            {
                return SQLiteDBHelper.QueryEntity<HDCDataEntify>("select * from t_HDCData where IsStart = true");
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("get start info exception:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 启动hdc
        /// </summary>
        /// <param name="deviceSN"></param>
        /// <param name="isStart"></param>
        /// <returns></returns>
        public int StartHDC(string deviceSN, bool isStart = true)
        {
            try
            {
                SQLiteParameter[] pt =
                {
                    new SQLiteParameter("@DeviceSN", deviceSN),
                    new SQLiteParameter("@IsStart", isStart),
                };
                // Sets the flag only on rows with this serial; updateFlag is the count ExecuteSql
                // reports for this statement.
                var updateFlag = SQLiteDBHelper.ExecuteSql("UPDATE t_HDCData SET IsStart= @IsStart where DeviceSN=@deviceSN", pt);
                // Only a successful start clears the other devices. Example: rows A, B and C with
                // A started; StartHDC("B") sets B, gets a positive count, then clears A and C.
                // StartHDC("B", false) clears B alone and leaves A and C unchanged.
                if (updateFlag > 0 && isStart)
                {
                    SQLiteParameter[] pt1 =
                    {
                        new SQLiteParameter("@deviceSN", deviceSN),
                        new SQLiteParameter("@IsStart", !isStart),
                    };
                    SQLiteDBHelper.ExecuteSql("UPDATE t_HDCData SET IsStart= @IsStart where DeviceSN !=@deviceSN", pt1);
                }
                // The count from the first update is returned; the second update's result is not
                // used.
                return updateFlag;
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("start hdc exception:" + ex.Message);
                return 0;
            }
        }
    }
}

/*
 * Stores two kinds of client consent in a local SQLite database. One is a client agreement record
 * holding agreement links, a sign time and an agree flag; the other is a per-user agree flag for
 * the client improvement programme. Each table has a Create method that checks sqlite_master and
 * creates the table only when it is absent, so those calls must run before the read and write
 * methods use the tables. Writes first read the current row, and whether it exists decides between
 * UPDATE and INSERT.
 */
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.EntitiesLibrary.Setting;
using Recreation.IService;
using System;
using System.Collections.Generic;

namespace Recreation.Service
{
    public class ClientAgreementService : IClientAgreementService
    {
        private const string ClientAgreement = "t_ClientAgreement";

        /// <summary>
        /// 获取客户协议数据
        /// </summary>
        /// <returns>客户协议数据</returns>
        public ClientAgreementEntity GetInfo()
        {
            try
            {
                // Any exception is logged with its message only, and the method falls through to
                // return null.
                return SQLiteDbHelperThis.QueryEntity<ClientAgreementEntity>("select *from t_ClientAgreement");
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("client agreement entity error:" + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// 添加客户协议数据
        /// </summary>
        /// <param name="entity">插入数据</param>
        /// <returns></returns>
        public int UpdateInfo(ClientAgreementEntity entity)
        {
            try
            {
                // A null entity writes nothing and reports 0, the same value returned after a
                // caught exception.
                if (entity == null)
                {
                    return 0;
                }

                var oldInfo = SQLiteDbHelperThis.QueryEntity<ClientAgreementEntity>("select *from t_ClientAgreement");

                var parmList = new[]
                {
                new SQLiteParameter("@UserAgreementUrl",entity.UserAgreementUrl),
                new SQLiteParameter("@PrivacyAgreementUrl",entity.PrivacyAgreementUrl),
                new SQLiteParameter("@ClientSignTime",entity.ClientSignTime),
                new SQLiteParameter("@IsAgree",entity.IsAgree),
                };

                string strsql = "";

                // The stored row counts only if its ClientSignTime is non-zero, so a row holding 0
                // is handled like a missing one and the INSERT branch runs. When the UPDATE runs,
                // it has no WHERE clause and rewrites every row in the table.
                if (oldInfo != null && oldInfo.ClientSignTime != 0)
                {
                    strsql = @"UPDATE t_ClientAgreement SET UserAgreementUrl =@UserAgreementUrl,
                                   PrivacyAgreementUrl=@PrivacyAgreementUrl,ClientSignTime=@ClientSignTime,
                                   IsAgree=@IsAgree";
                }
                else
                {
                    strsql = @"INSERT INTO t_ClientAgreement(UserAgreementUrl,PrivacyAgreementUrl,
                                 ClientSignTime,IsAgree)Values(@UserAgreementUrl,@PrivacyAgreementUrl,
                                 @ClientSignTime,@IsAgree)";
                };

                // Returns what ExecuteSql reports for the chosen statement; on exception the full
                // exception text is logged and 0 is returned.
                return SQLiteDbHelperThis.ExecuteSql(strsql, parmList);

            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("update info error:" + ex.ToString());
            }

            return 0;
        }
        /// <summary>
        /// 创建客户协议表
        /// </summary>
        public void CreateTableForClientArgeement()
        {
            // The table is created only when the count converts to 0, and a null result from
            // GetSingle leaves the database unchanged. There is no exception handling here, so
            // errors reach the caller.
            var result = SQLiteDbHelperThis.GetSingle("select count(0) as rows from  sqlite_master where type='table' and name ='t_ClientAgreement'");

            if (result != null && StringHelper.ToInt(result) == 0)
            {
                SQLiteDbHelperThis.ExecuteReader(@"CREATE TABLE t_ClientAgreement (
                        UserAgreementUrl    TEXT,
                        PrivacyAgreementUrl TEXT,
                        ClientSignTime      INTEGER,
                        IsAgree             BOOLEAN)");
            }
        }

        #region 客户改进计划

        private const string ClientImprovement = "t_client_improvement";

        public bool ClientImprovementResult(string userId)
        {
            // Matches this user's rows whose IsAgree is stored as 1, the value
            // SignClientImprovement writes for true.
            string sql = $"select * from '{ClientImprovement}' where UserId = @UserId and IsAgree = 1";
            SQLiteParameter[] pt =
            {
                new SQLiteParameter("@UserId", userId),
            };
            var result = SQLiteDbHelperThis.Query<Dictionary<string, string>>(sql, pt);
            // Any matching row means the user agreed; no row means the user declined or never
            // signed.
            if (result.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void SignClientImprovement(string userId, bool isAgree)
        {
            string sql = $"select * from '{ClientImprovement}' where UserId = @UserId";
            SQLiteParameter[] pt =
            {
                new SQLiteParameter("@UserId", userId),
            };
            var result = SQLiteDbHelperThis.Query<Dictionary<string, string>>(sql, pt);
            // Keeps one row per user: an existing row for userId has its IsAgree overwritten,
            // otherwise a new row is inserted.
            if (result.Count > 0)
            {
                sql = $"UPDATE '{ClientImprovement}' SET IsAgree=@IsAgree WHERE UserId=@UserId";
            }
            else
            {
                sql = $"INSERT INTO '{ClientImprovement}' (UserId, IsAgree) Values(@UserId, @IsAgree)";
            }

            SQLiteParameter[] pt2 =
            {
                new SQLiteParameter("@UserId", userId),
                new SQLiteParameter("@IsAgree", isAgree ? 1 : 0),
            };
            SQLiteDbHelperThis.ExecuteSql(sql, pt2);
        }

        public void CreateTableForClientImprovement()
        {
            var result = SQLiteDbHelperThis.GetSingle($"select count(0) as rows from  sqlite_master where type='table' and name ='{ClientImprovement}'");
            if (result != null && StringHelper.ToInt(result) == 0)
            {
                SQLiteDbHelperThis.ExecuteReader($@"CREATE TABLE {ClientImprovement} (
                        UserId      TEXT,
                        IsAgree     BOOLEAN)");
            }
        }
        #endregion
    }
}

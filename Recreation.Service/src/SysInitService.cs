/*
 * Creates the application's SQLite tables on demand, each only when a lookup in sqlite_master
 * finds it missing. InitThisSettingDB builds the status and setting tables through
 * SQLiteDbHelperThis. InitBusinessDB builds the album, asset, transfer, menu, counter and settings
 * tables through SQLiteDBHelper, and hands its SQL list to the menu step. Each create is paired
 * with an existence check that uses the same helper, so the check looks where the create writes.
 * Seed rows are written only in the branch that creates their table, so later start-ups leave
 * stored values alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.CommonLibrary;

namespace Recreation.Service
{
    public class SysInitService : IService.ISysInitService
    {
        /// <summary>
        /// Holds the instance handed out by Instance; it stays null until the first read of that
        /// property.
        /// </summary>
        private static SysInitService _instance;

        public static SysInitService Instance
        {
            get
            {

                // The first read finds the field null and builds a new service, which is then
                // stored; later reads find the stored object, so every caller after the first gets
                // that same instance.
                var instance = _instance == null ? (new SysInitService()) : _instance;
                _instance = instance;
                return instance;
            }
        }

        #region 初始数据库

        /// <summary>
        /// 初始化本地数据
        /// </summary>
        public void InitThisSettingDB()
        {
            // The status table is created before the setting table, so an exception in the first
            // step skips the second; the error is only logged, never rethrown, so callers cannot
            // tell from this method whether the tables exist.
            try
            {

                Createt_StatusDB();
                Createt_SettingDB();
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("init setting db exception:" + ex.Message);
            }
        }

        /// <summary>
        /// 初始化业务数据
        /// </summary>
        /// <param name="sqls"></param>
        public void InitBusinessDB(List<string> sqls)
        {
            // The steps run in this order inside one try, so if one create throws, every table
            // after it in the list is skipped for this call and the error is only logged. Each
            // step checks for its table first, so calling again later redoes only the missing
            // ones.
            try
            {           
                //相册信息
                Createt_t_Album();
                //相册自动备份管理
                Createt_t_AlbumBackup();
                //图库
                Createt_t_AllAsset();
                //下载管理
                Createt_t_DownInfo();
                //V2.0 hdcdata
                Createt_t_HDCData();
                //增量Rowid
                Createt_t_IncConfig();
                //V2.0 菜单
                Createt_t_menu(sqls);
                //业务中的设置 V.30
                Createt_t_SystemSettingConfig();
                //上传管理
                Createt_t_UploadInfo();
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("init business db exception:" + ex.Message);
            }
        }

        #region 创建表

        /// <summary>
        /// 创建设备状态表
        /// </summary>
        private void Createt_StatusDB()
        {
            // The existence check goes through SQLiteDbHelperThis, the same helper that runs the
            // create below, so the test looks where the table is written.
            if (!VerifyThisTabelExists("t_StatusConfig"))
            {
                // The create runs only when the table is missing, so an existing table keeps its
                // old columns and rows; columns added to this text later never reach a table that
                // already exists.
                SQLiteDbHelperThis.ExecuteReader(@"create table 't_StatusConfig'
                    (IsStart boolean,ProHwnd INTEGER,ViewType INTEGER,IsInstallHmsCore boolean)");
            }
        }

        /// <summary>
        /// 创建设置信息表
        /// </summary>
        private void Createt_SettingDB()
        {
            if (!VerifyThisTabelExists("t_SettingConfig"))
            {
                SQLiteDbHelperThis.ExecuteReader(@"create table 't_SettingConfig'(
                        IsStart boolean,
                        DevId text,
                        DeviceSN text,
                        DeviceStatus text,
                        Status text,
                        FilePath text,
                        Name text,
                        SyncDoor text,
                        CreateTime INTEGER)");
            }
        }

        /// <summary>
        /// 创建HDC数据表
        /// </summary>
        private void Createt_t_HDCData()
        {
            // Business tables are checked through VerifyTabelExists, which queries SQLiteDBHelper,
            // the helper that also runs this create.
            if (!VerifyTabelExists("t_HDCData"))
            {
                SQLiteDBHelper.ExecuteReader(@"create table 't_HDCData'(
                            IsStart boolean,
                            DevId text,
                            DeviceSN text,
                            Status text,
                            CreateTime INTEGER)");
            }
        }

        /// <summary>
        /// 创建业务设置表
        /// </summary>
        public void Createt_t_SystemSettingConfig()
        {
            // The default row is inserted only right after the create, so the table starts with
            // exactly one row and later start-ups add none. It holds '0' for both version strings,
            // 1 for isAutoDetectUpdate and isDefaultPath, and 0 for the other flags. defaultPath
            // comes from SystemHelper.CreateDefaultDownPath() as a bound parameter.
            if (!VerifyTabelExists("t_SystemSettingConfig"))
            {
                SQLiteDBHelper.ExecuteReader(@"create table 't_SystemSettingConfig'(defaultPath text,
                           appVersion text,
                           hdcVersion text,
                           hasNewAppVersion boolean,
                           hasNewHDCVersion boolean,
                           isAutoDetectUpdate boolean,
                           isDefaultPath boolean,
                           syncIsInit boolean,
                           isOpenSync boolean,
                           syncPath text,
                           syncIsAutoDiskSpace boolean,
                           syncIsAutoBoot boolean)");
                //新增默认值
                SQLiteDBHelper.ExecuteSql(@"INSERT INTO t_SystemSettingConfig (defaultPath, appVersion, hdcVersion,
                        hasNewAppVersion,hasNewHDCVersion, isAutoDetectUpdate, isDefaultPath, syncIsInit,
                        isOpenSync,syncPath, syncIsAutoDiskSpace, syncIsAutoBoot) VALUES
                    (@defaultPath, '0', '0', 0, 0, 1, 1, 0,0, '', 0, 0);",
                    new SQLiteParameter[] { new SQLiteParameter("@defaultPath", SystemHelper.CreateDefaultDownPath()) });

            }
        }

        /// <summary>
        /// 创建相册表
        /// </summary>
        public void Createt_t_Album()
        {
            if (!VerifyTabelExists("t_Album"))
            {
                // The primary key is the pair (albumId, albumType), so one albumId may be stored
                // once for each albumType, and SQLite rejects a second row with the same pair.
                SQLiteDBHelper.ExecuteReader(@"CREATE TABLE t_Album (albumId INTEGER,
                            albumName TEXT,albumType INT,num INTEGER,albumAttr TEXT,coverInfo  TEXT,
                            thumbFilePath TEXT,createTime  INTEGER,coverid TEXT,lastRowId INTEGER,
                            lastCreTime INTEGER,attr TEXT,fileId TEXT,isOwner int,
	                        Primary Key (albumId,albumType));");
            }
        }

        /// <summary>
        /// 创建相册自动备份表
        /// </summary>
        public void Createt_t_AlbumBackup()
        {
            if (!VerifyTabelExists("t_AlbumBackup"))
            {
                // taskID is an AUTOINCREMENT primary key, so SQLite assigns each backup task a new
                // id and does not hand out the id of a deleted row again.
                SQLiteDBHelper.ExecuteReader(@"CREATE TABLE t_AlbumBackup (
                    taskID          INTEGER PRIMARY KEY AUTOINCREMENT,
                    localIdentifier TEXT,
                    assetHash       INTEGER,
                    operationType   INTEGER,
                    createTime      DOUBLE,
                    albumState      INTEGER,
                    fileName        TEXT,
                    totalLength     INTEGER,
                    currentLength   INTEGER,
                    lastStateTime   DOUBLE,
                    remotPath       TEXT,
                    orientation     INTEGER,
                    ctime           INTEGER,
                    mtime           INTEGER,
                    sourceAlbum     INTEGER,
                    fileId          INTEGER
                );");
            }
        }

        /// <summary>
        /// 图库
        /// </summary>
        public void Createt_t_AllAsset()
        {
            if (!VerifyTabelExists("t_AllAsset"))
            {
                // assetID is generated by SQLite; localIdentifier, fileId and filehash carry no
                // uniqueness rule, so the table itself does not stop the same asset from being
                // stored twice.
                SQLiteDBHelper.ExecuteReader(@"CREATE TABLE t_AllAsset (
                        assetID         INTEGER PRIMARY KEY AUTOINCREMENT,
                        localIdentifier TEXT,
                        hidden          INTEGER,
                        type            INTEGER,
                        fileName        TEXT,
                        duration        INTEGER,
                        size            INTEGER,
                        orientation     INTEGER,
                        createTime      INTEGER,
                        dateModified    INTEGER,
                        favorite        INTEGER,
                        width           INTEGER,
                        height          INTEGER,
                        fileId          INTEGER,
                        filehash        TEXT,
                        sourceAlbum     INTEGER,
                        mediaType       INTEGER,
                        mimeType        TEXT,
                        comment         TEXT,
                        thumbFilePath   TEXT,
                        hdcFilePath     TEXT,
                        lcdFilePath     TEXT,
                        fileSrcPath     TEXT,
                        recycleFlag     INTEGER,
                        day             INTEGER,
                        month           INTEGER,
                        ownerName       TEXT,
                        country         TEXT,
                        province        TEXT,
                        city            TEXT,
                        district        TEXT,
                        township        TEXT );");
            }
        }

        /// <summary>
        /// 下载
        /// </summary>
        public void Createt_t_DownInfo()
        {
            if (!VerifyTabelExists("t_DownInfo"))
            {
                // No column is declared as a key, so rows are matched by Id only in the queries
                // that use this table. isDel marks rows as cancelled instead of removing them.
                SQLiteDBHelper.ExecuteReader(@"create table 't_DownInfo'(Id text,
                           size INTEGER,
                           fileName text,
                           filePath text,
                           state int,
                           downsize INTEGER,
                           downSpeedStr string,
                           fileSrcPath text,
                           ctime INTEGER,
                           mtime INTEGER,
                           isDel boolean,
                           services string,
                           category string,
                           thumb text)");
            }
        }

        /// <summary>
        /// 创建增量Insert Rowid  表
        /// </summary>
        public void Createt_t_IncConfig()
        {
            if (!VerifyTabelExists("t_IncConfig"))
            {
                // The command text carries both the create and a seed row named 'RowId' with value
                // 0. It runs only when the table is missing, so the counter starts at zero once
                // and keeps its stored value on later runs.
                SQLiteDBHelper.ExecuteReader(@"create table t_IncConfig(Name text, RowId integer);
                        INSERT INTO t_IncConfig(Name, rowId)VALUES('RowId',0);");
            }
        }

        /// <summary>
        /// 创建菜单表
        /// </summary>
        /// <param name="sqls"></param>
        public void Createt_t_menu(List<string> sqls)
        {
            // The caller's sqls run only in the branch that creates the table, so the menu seeds
            // are written once and an existing menu table never receives them again.
            if (!VerifyTabelExists("t_menu"))
            {
                // id is the primary key, so the caller's seed statements must not repeat an id;
                // allowAdd and allowContextMenu default to false when an insert leaves them out.
                SQLiteDBHelper.ExecuteReader(@"CREATE TABLE t_menu (
                        id   VARCHAR PRIMARY KEY UNIQUE NOT NULL,
                        pid              VARCHAR,
                        name             VARCHAR (50) NOT NULL,
                        menuType         INT          NOT NULL,
                        allowAdd         BOOLEAN      DEFAULT (false),
                        allowContextMenu BOOLEAN      DEFAULT (false),
                        sort             INT
                        );");
                //新增默认值
                SQLiteDBHelper.ExecuteSqlTran(sqls);
            }
        }

        /// <summary>
        /// 上传
        /// </summary>
        public void Createt_t_UploadInfo()
        {
            if (!VerifyTabelExists("t_UploadInfo"))
            {
                // Shaped like t_DownInfo, with an isDel flag and no key, plus albumId, albumName,
                // menuType and sessionId columns that tie each upload to its target.
                SQLiteDBHelper.ExecuteReader(@"create table 't_UploadInfo'(Id text,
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
                           thumb text)");
            }
        }

        #endregion

        /// <summary>
        /// 删除表
        /// </summary>
        public void DeleteTable()
        {
            // DROP TABLE has no IF EXISTS and there is no try here, so a missing table sends the
            // error to the caller; if the first drop fails, the second is not run. After both
            // drops, InitThisSettingDB recreates the two tables empty.
            SQLiteDbHelperThis.ExecuteReader("DROP TABLE t_SettingConfig");
            SQLiteDbHelperThis.ExecuteReader("DROP TABLE t_StatusConfig");
        }
        /// <summary>
        /// 本地配置表是否存在
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private bool VerifyThisTabelExists(string tableName)
        {
            // Counts sqlite_master entries of type table with exactly this name. A present table
            // gives a count of 1 and returns true; a null result or a count of 0 returns false.
            var count = SQLiteDbHelperThis.GetSingle("select count(0) as rows from  sqlite_master where type='table' and name ='" + tableName + "'");
            if (count != null && StringHelper.ToInt(count) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 业务表是否存在
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>

        private bool VerifyTabelExists(string tableName)
        {
            // Same test as VerifyThisTabelExists but run through SQLiteDBHelper, for the tables
            // built by InitBusinessDB.
            var count = SQLiteDBHelper.GetSingle("select count(0) as rows from  sqlite_master where type='table' and name ='" + tableName + "'");
            if (count != null && StringHelper.ToInt(count) > 0)
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}

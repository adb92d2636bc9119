/*
 * Wraps one SQLite connection opened through direct calls into the native sqlite3 library, with a
 * key applied right after opening. The constructor opens the file and registers the instance in
 * DBPool, whose Release later closes every registered connection. The key for each mark is
 * generated once, kept DPAPI-protected in a memo file beside the database, and cached in the
 * instance; Clean deletes both files and Recovery reopens with a fresh key. Queries bind every
 * argument as UTF-16 text and return rows as string dictionaries, which Query<T> maps onto object
 * properties by upper-cased name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Recreation.CommonLibrary.Infrastructure
{
    /// <summary>
    /// SQLite数据库管理
    /// Sqlite3帮助类
    /// </summary>
    public class DBHelper
    {
        /// <summary>
        /// Takes the path as a pointer to a NUL-terminated UTF-16 string, which is why Open passes
        /// memory from Marshal.StringToCoTaskMemUni rather than a managed string.
        /// </summary>
        [DllImport("sqlite3.dll", EntryPoint = "sqlite3_open16", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Sqlite3Open16(IntPtr filename, out IntPtr db);

        /// <summary>
        /// Applies the key to an already opened connection; Open decides Available from this call's
        /// return code, not from the open call's.
        /// </summary>
        [DllImport("sqlite3.dll", EntryPoint = "sqlite3_key", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Sqlite3Key(IntPtr db, string pKey, int nKey);

        [DllImport("sqlite3.dll", EntryPoint = "sqlite3_close", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Sqlite3Close(IntPtr db);

        /// <summary>
        /// An sqlLen of -1 makes SQLite read the SQL up to its terminating NUL; pzTail is passed as
        /// a null pointer, so only the first statement in the text is compiled and the rest is not
        /// reported.
        /// </summary>
        [DllImport("sqlite3.dll", EntryPoint = "sqlite3_prepare_v2", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Sqlite3PrepareV2(IntPtr db, [MarshalAs(UnmanagedType.LPUTF8Str)] string sql, int sqlLen, out IntPtr ppStmpt, IntPtr pzTail);

        [DllImport("sqlite3.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_step")]
        private static extern int Sqlite3Step(IntPtr stmHandle);

        [DllImport("sqlite3.dll", EntryPoint = "sqlite3_reset", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Sqlite3Reset(IntPtr stmHandle);

        [DllImport("sqlite3.dll", EntryPoint = "sqlite3_finalize", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Sqlite3Finalize(IntPtr stmHandle);

        /// <summary>
        /// The callback is declared as an int so callers pass 0 for no callback; the message
        /// argument is passed as null, so failures show only through the return code.
        /// </summary>
        [DllImport("sqlite3.dll", EntryPoint = "sqlite3_exec", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Sqlite3Exec(IntPtr db, [MarshalAs(UnmanagedType.LPUTF8Str)] string sql, int funcPtr, IntPtr funcParam, string msg);

        [DllImport("sqlite3.dll", EntryPoint = "sqlite3_bind_int", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Sqlite3BindInt(IntPtr stmHandle, int clmIndex, int value);

        [DllImport("sqlite3.dll", EntryPoint = "sqlite3_bind_double", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Sqlite3BindDouble(IntPtr stmHandle, int clmIndex, double value);

        /// <summary>
        /// valueLen is a byte count, not a character count, and the last argument is the destructor
        /// flag that tells SQLite how to treat the buffer.
        /// </summary>
        [DllImport("sqlite3.dll", EntryPoint = "sqlite3_bind_text16", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Sqlite3BindText16(IntPtr stmHandle, int clmIndex, IntPtr value, int valueLen, IntPtr funcParam);

        /// <summary>
        /// Returns a pointer into SQLite-owned memory that stays valid only until the statement
        /// steps again or is finalized, so ColumnText copies it into a managed string at once.
        /// </summary>
        [DllImport("sqlite3.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_column_text16")]
        private static extern IntPtr Sqlite3ColumnText16(IntPtr stmHandle, int iCol);

        [DllImport("sqlite3.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_column_count")]
        private static extern int Sqlite3ColumnCount(IntPtr stmHandle);

        [DllImport("sqlite3.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqlite3_column_name16")]
        private static extern IntPtr Sqlite3ColumnName16(IntPtr stmHandle, int iCol);

        //数据库对象
        private IntPtr db;

        /// <summary>
        /// Result codes of the SQLite C API compared against native return values: 0 success, 26
        /// the file is not a database, 100 a row is ready, 101 the statement has finished.
        /// </summary>
        const int SQLITE_OK = 0;

        const int SQLITE_NOTADB = 26;

        const int SQLITE_ROW = 100;

        const int SQLITE_DONE = 101;
        /// <summary>
        /// 有无数据库
        /// </summary>
        public bool Available { get; set; }

        /// <summary>
        ///  构造函数
        /// </summary>
        /// <param name="dbPath">数据库文件</param>
        public DBHelper(string dbPath, string mark)
        {
            // Fields are set first because Open and GetKey read dbPath and mark.
            this.dbPath = dbPath;
            this.mark = mark;
            SystemLogHelper.WriteLogInfo("db helper " + mark + " init.");
            // Only the parent directory is created here; the database file itself is created by
            // SQLite when Open runs.
            if (!File.Exists(dbPath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(dbPath));
            }
            // An exception from Open is logged and swallowed, so the instance is still built with
            // Available left false; callers must check Available or call Open again.
            try
            {
                Open();
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("db helper open failed : " + ex.Message);
            }
            // Registered even when opening failed, so DBPool.Release closes it along with the
            // others.
            DBPool.AddDB(this);
        }

        /// <summary>
        /// Returns at once when already available; otherwise it opens the file, fetches or creates
        /// the key for mark, and sets Available from the key call alone, since the open call's
        /// state is overwritten before it is checked.
        /// </summary>
        public bool Open()
        {
            // memoLock is static, so this check is serialized with GetKey across every instance,
            // but the open and key calls below run outside the lock.
            lock (memoLock)
            {
                if (Available)
                    return Available;
            }
            int state = Sqlite3Open16(Marshal.StringToCoTaskMemUni(dbPath), out db);
            string key = string.Empty;
            try
            {
                // If GetKey throws, key keeps its initial value and the key call below still runs
                // with it.
                key = GetKey(mark);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("db helper get key failed -> " + ex.Message);
            }
            // The length passed is the UTF-8 byte count of the key string.
            state = Sqlite3Key(db, key, Encoding.UTF8.GetByteCount(key));
            Available = (state == SQLITE_OK);
            SystemLogHelper.WriteLogInfo("db helper open->" + state);
            return Available;
        }

        /// <summary>
        /// 执行SQL
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public bool Exec(string sql)
        {

            // sqlite3_exec can run several semicolon-separated statements and discards any rows;
            // the result is true only for SQLITE_OK.
            if (!Available) return false;
            int execResult = Sqlite3Exec(db, sql, 0, IntPtr.Zero, null);
            SystemLogHelper.WriteLogInfo("db helper exec => " + execResult);
            return execResult == SQLITE_OK;
        }

        /// <summary>
        /// Runs every statement in one transaction and stops at the first failure. Example: with
        /// three statements where the second fails, the third is skipped, rollback is issued, and
        /// false is returned even though the rollback itself succeeded.
        /// </summary>
        public bool BatchExec(IList<string> sqls)
        {
            if (sqls == null || sqls.Count == 0 || !Available)
                return false;

            Sqlite3Exec(db, "begin;", 0, IntPtr.Zero, null);
            bool succeeded = true;
            foreach (string sql in sqls)
            {
                if (Sqlite3Exec(db, sql + ";", 0, IntPtr.Zero, null) != SQLITE_OK)
                {
                    succeeded = false;
                    break;
                }
            }
            string cmd = succeeded ? "commit;" : "rollback;";
            // True needs every statement and the final commit to succeed; a failed commit returns
            // false even when all statements ran.
            return Sqlite3Exec(db, cmd, 0, IntPtr.Zero, null) == SQLITE_OK && succeeded;
        }

        /// <summary>
        /// 批量执行SQL
        /// </summary>
        /// <param name="sqls"></param>
        /// <param name="argsList"></param>
        /// <returns></returns>
        public bool BatchExec(IList<string> sqls, IList<string[]> argsList)
        {
            // Each statement is paired with the argument array at the same index, so both lists
            // must have equal length; a mismatch returns false before the transaction starts.
            if (sqls == null || sqls.Count == 0 || argsList == null || sqls.Count != argsList.Count || !Available)
                return false;

            Sqlite3Exec(db, "begin;", 0, IntPtr.Zero, null);

            IntPtr stmHandle = IntPtr.Zero;
            bool succeeded = true;
            for (int i = 0; i < sqls.Count; i++)
            {
                // Finalizes the previous iteration's statement before preparing the next; on the
                // first pass the handle is IntPtr.Zero, which sqlite3_finalize treats as a no-op.
                Sqlite3Finalize(stmHandle);
                stmHandle = SqlPrepare(sqls[i], argsList[i]);
                if (stmHandle == IntPtr.Zero)
                {
                    succeeded = false;
                    break;
                }
                // Each statement must finish in a single step; a statement that yields a row
                // (SQLITE_ROW) counts as a failure and triggers rollback.
                if (SQLITE_DONE != Sqlite3Step(stmHandle))
                {
                    succeeded = false;
                    break;
                }
            }

            // Finalizes the last statement, or the one that failed, before the commit or rollback
            // runs.
            Sqlite3Finalize(stmHandle);

            string cmd = succeeded ? "commit;" : "rollback;";
            return Sqlite3Exec(db, cmd, 0, IntPtr.Zero, null) == SQLITE_OK && succeeded;
        }
        /// <summary>
        /// 执行带返回结果查询的SQL
        /// </summary>
        /// <returns></returns>
        public List<Dictionary<string, string>> Query(string sql, string[] args)
        {
            // Every path returns this list, which stays empty when sql is null, the helper is
            // unavailable or preparation fails, so callers cannot tell those cases from a query
            // with no rows.
            List<Dictionary<string, string>> objs = new List<Dictionary<string, string>>();
            if (sql == null || !Available)
            {
                return objs;
            }
            IntPtr stmHandle = SqlPrepare(sql, args);
            if (stmHandle != IntPtr.Zero)
            {
                while (SQLITE_ROW == Sqlite3Step(stmHandle))
                {
                    int clmCount = Sqlite3ColumnCount(stmHandle);
                    Dictionary<string, string> row = new Dictionary<string, string>();
                    for (int j = 0; j < clmCount; j++)
                    {
                        string name = ColumnNameText(stmHandle, j);
                        // A SQL NULL column yields a null pointer, which PtrToStringUni turns into
                        // a null string.
                        string value = ColumnText(stmHandle, j);
                        // Each value is stored under both the upper-cased name and the name as
                        // returned: column "Name" gives keys "NAME" and "Name", while for "ID"
                        // both writes hit one key. A later column with the same name overwrites an
                        // earlier one. DictionaryToObject relies on the upper-cased key.
                        row[name.ToUpper()] = value;
                        row[name] = value;
                    }
                    objs.Add(row);
                }
            }
            else
            {
                SystemLogHelper.WriteLogInfo("db helper prepare failed");
                return objs;
            }
            Sqlite3Finalize(stmHandle);
            return objs;
        }

        /// <summary>
        /// 查询（返回对象）
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public object QueryObject(string sql, string[] args)
        {

            // Returns the first column of the first row as a string, or null when there is no row;
            // further rows are not read.
            object value = null;
            IntPtr stmHandle = SqlPrepare(sql, args);
            if (SQLITE_ROW == Sqlite3Step(stmHandle))
            {
                value = ColumnText(stmHandle, 0);
            }
            Sqlite3Finalize(stmHandle);
            return value;
        }

        /// <summary>
        /// 编译SQL并执行添加，修改，删除操作
        /// 返回 True/False 
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public bool InsertOrUpdate(string sql, string[] args)
        {

            if (!Available) return false;
            if (sql == null)
            {
                return false;
            }

            IntPtr stmHandle = SqlPrepare(sql, args);
            if (stmHandle == IntPtr.Zero)
                return false;
            // Steps once; only SQLITE_DONE counts as success. SQLITE_NOTADB clears Available, so
            // later calls return false until Open succeeds again.
            int state = Sqlite3Step(stmHandle);
            if (state == SQLITE_NOTADB)
                Available = false;
            SystemLogHelper.WriteLogInfo("db helper exec => " + state);

            Sqlite3Finalize(stmHandle);
            return state == SQLITE_DONE;
        }

        /// <summary>
        /// Maps each row dictionary to a new T through DictionaryToObject, giving one element per
        /// row and an empty list whenever Query returns empty.
        /// </summary>
        public List<T> Query<T>(string sql, string[] args)
        {
            List<Dictionary<string, string>> dicList = Query(sql, args);
            List<T> ts = new List<T>();
            foreach (Dictionary<string, string> dic in dicList)
            {
                ts.Add(DictionaryToObject<T>(dic));
            }
            return ts;
        }
        /// <summary>
        /// 关闭数据库
        /// </summary>
        public bool Close()
        {
            // Available is cleared first, so other methods stop using the handle even when
            // sqlite3_close refuses, for example with SQLITE_BUSY while statements remain
            // unfinalized; that case returns false.
            Available = false;
            int state = Sqlite3Close(db);
            return state == SQLITE_OK;
        }

        /// <summary>
        /// 清除数据库
        /// </summary>
        public void Clean()
        {
            // Deletes the database and the memo file holding the keys for every mark in that
            // directory. Clean alone leaves markKey cached, so a later Open reuses the old key;
            // Recovery clears it. Any failure, such as a file still in use, is only logged.
            try
            {
                Close();
                File.Delete(dbPath);
                File.Delete(string.Format("{0}\\{1}", Path.GetDirectoryName(dbPath), MemoName));
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("db helper clean failed : " + ex.Message);
            }
        }

        /// <summary>
        /// 检查数据库状态
        /// </summary>
        public bool Check()
        {
            // Probes the connection by reading sqlite_master; only SQLITE_NOTADB clears Available,
            // and any other error code leaves it as it was.
            if (Available)
            {
                int state = Sqlite3Exec(db, "select name from sqlite_master", 0, IntPtr.Zero, null);
                if (state == SQLITE_NOTADB)
                    Available = false;
            }
            return Available;
        }

        /// <summary>
        /// 恢复可用状态
        /// </summary>
        public bool Recovery()
        {
            // Order matters: Clean closes and deletes the files, clearing markKey makes GetKey
            // generate and store a new key, and Open then creates a new empty database with that
            // key.
            Clean();
            markKey = null;
            Open();
            return Available;
        }


        /*****************  Private  ****************/
        private string ColumnText(IntPtr pStmt, int iCol)
        {
            return Marshal.PtrToStringUni(Sqlite3ColumnText16(pStmt, iCol));
        }

        private string ColumnNameText(IntPtr pStmt, int iCol)
        {
            return Marshal.PtrToStringUni(Sqlite3ColumnName16(pStmt, iCol));
        }

        /// <summary>
        /// 使用参数执行带结果的sql查询
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private IntPtr SqlPrepare(string sql, string[] args)
        {
            // Returns IntPtr.Zero for null sql; on a prepare error it returns the handle SQLite
            // wrote, which SQLite sets to null when it fails.
            IntPtr pzTail = new IntPtr(0);
            IntPtr stmHandle = IntPtr.Zero;
            if (sql == null)
            {
                return stmHandle;
            }
            int state = Sqlite3PrepareV2(db, sql, -1, out stmHandle, pzTail);
            if (state != SQLITE_OK)
            {
                SystemLogHelper.WriteLogInfo("db helper prepare res -> " + state);
                return stmHandle;
            }
            // Every argument is bound as text at 1-based position i + 1, so "?" placeholders fill
            // in order: args {"5", "bob"} bind "5" to the first and "bob" to the second. Numbers
            // arrive as text, and SQLite's column affinity decides how they are stored or
            // compared.
            if (args != null)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    // A null argument passes a null pointer with length 0, which SQLite binds as
                    // SQL NULL; FreeCoTaskMem on IntPtr.Zero does nothing.
                    IntPtr value = args[i] == null ? IntPtr.Zero : Marshal.StringToCoTaskMemUni(args[i]);
                    //SQLITE_TRANSIENT: sqlite keeps its own copy, so ours is freed at once
                    state = Sqlite3BindText16(stmHandle, i + 1, value, args[i] == null ? 0 : Encoding.Unicode.GetByteCount(args[i]), new IntPtr(-1));
                    Marshal.FreeCoTaskMem(value);
                }
            }
            return stmHandle;
        }

        /// <summary>
        /// Returns the cached key; otherwise it reads the DPAPI-protected value under section
        /// "Sign", entry mark, in the memo file beside the database. If that is absent, it
        /// generates a random key of MARK_KEY_LEN, stores it protected and caches it. The static
        /// lock serializes memo reads and writes across instances, since several marks can share
        /// one file.
        /// </summary>
        private string GetKey(string mark)
        {
            lock (memoLock)
            {
                if (markKey != null)
                    return markKey;
                string memoPath = string.Format("{0}\\{1}", Path.GetDirectoryName(dbPath), MemoName);
                string writeValue = string.Empty;
                if (File.Exists(memoPath))
                {
                    writeValue = WindowsAPIHelper.ReadIniString("Sign", mark, memoPath);
                    if (writeValue != null)
                    {
                        markKey = DPAPIHelper.Decrypt(writeValue);
                        return markKey;
                    }
                }
                markKey = DPAPIHelper.RandomBase64String(MARK_KEY_LEN);
                writeValue = DPAPIHelper.Encrypt(markKey);
                WindowsAPIHelper.WriteIniString("Sign", mark, writeValue, memoPath);
                return markKey;
            }
        }

        /// <summary>
        /// Creates T through its parameterless constructor and sets each public property whose
        /// upper-cased name is a key in the row. Int32 and Int64 values go through
        /// StringHelper.ToInt64, enums use their numeric value and strings are set as is. A bool is
        /// true only for the text "1", so "true" gives false. Other types, including nullable ones,
        /// are logged and left unset.
        /// </summary>
        private T DictionaryToObject<T>(Dictionary<string, string> item)
        {
            T t = Activator.CreateInstance<T>();
            PropertyInfo[] propertyInfo = t.GetType().GetProperties();
            foreach (PropertyInfo info in propertyInfo)
            {
                string key = info.Name.ToUpper();
                if (item.ContainsKey(key))
                {
                    // Failures are caught per property, so one bad value leaves only that property
                    // at its default. For example, a number above Int32.MaxValue for an int
                    // property throws in Convert.ChangeType and is caught here.
                    try
                    {
                        if (info.PropertyType == typeof(Int64) || info.PropertyType == typeof(Int32))
                        {
                            info.SetValue(t, Convert.ChangeType(StringHelper.ToInt64(item[key]), info.PropertyType));
                        }
                        else if (info.PropertyType.IsEnum)
                        {
                            info.SetValue(t, Enum.ToObject(info.PropertyType, StringHelper.ToInt64(item[key])));
                        }
                        else if (info.PropertyType == typeof(string))
                        {
                            info.SetValue(t, item[key]);
                        }
                        else if (info.PropertyType == typeof(bool))
                        {
                            info.SetValue(t, "1".Equals(item[key]));
                        }
                        else
                        {
                            SystemLogHelper.WriteLogInfo("db helper invalid type " + info.PropertyType);
                        }
                    }
                    catch (Exception)
                    {
                        SystemLogHelper.WriteLogInfo("db helper property convert failed.");
                    }

                }
            }
            return t;
        }

        /// <summary>
        /// Static, so one lock covers every instance; it guards the Available check in Open and the
        /// shared memo file in GetKey.
        /// </summary>
        private static object memoLock = new object();
        /// <summary>
        /// File name of the key memo, placed in the database's directory.
        /// </summary>
        public const string MemoName = "memo.pk";

        //标记长度
        private const int MARK_KEY_LEN = 64;
        /// <summary>
        /// 数据库密钥
        /// </summary>
        private string markKey;

        private string dbPath;

        private string mark;
    }

    /// <summary>
    /// Process-wide list of helpers, so all connections can be closed together at shutdown.
    /// </summary>
    public class DBPool
    {
        static object objLock = new object();
        private static List<DBHelper> dbList = new List<DBHelper>();
        public static void AddDB(DBHelper db)
        {
            if (db == null)
                return;
            lock (objLock)
            {
                dbList.Add(db);
            }
        }
        public static void RemoveDB(DBHelper db)
        {
            if (db == null)
                return;
            lock (objLock)
            {
                dbList.Remove(db);
            }
        }

        /// <summary>
        /// Closes each helper from a snapshot taken under the lock, then empties the list.
        /// </summary>
        public static void Release()
        {
            foreach (DBHelper db in DBPool.GetDBList())
            {
                db.Close();
            }
            dbList.Clear();
        }

        /// <summary>
        /// Returns a copy, so callers can iterate while others add or remove entries.
        /// </summary>
        public static DBHelper[] GetDBList()
        {
            lock (objLock)
            {
                return dbList.ToArray();
            }
        }
    }

    public class SQLiteParameter
    {
        public string ParameterName { get; set; }
        public object Value { get; set; }
        public SQLiteParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }
    }
}

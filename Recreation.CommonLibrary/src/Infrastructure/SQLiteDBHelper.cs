/*
 * Static access to the two local databases over DBHelper: SQLiteDBHelper for the business
 * database of the current account and device (in SystemSetting.FileDefaultPath), SQLiteDbHelperThis
 * for MemoManage.db in DBAppSettingPath. A database is opened on first use and again when its path
 * changes or the pool was released. Parameters are bound by position as text: "@name" parameters
 * in the order SQLite numbers them (first appearance of each spelling), each given the value of the
 * parameter of that name without regard to case or to the leading @; "?" parameters in the order
 * given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Recreation.CommonLibrary.Infrastructure
{
    /// <summary>
    /// 业务库所在目录
    /// </summary>
    public static class SystemSetting
    {
        /// <summary>
        /// 当前帐号和设备的业务库目录
        /// </summary>
        public static string FileDefaultPath { get; set; }
    }

    /// <summary>
    /// 业务库
    /// </summary>
    public sealed class SQLiteDBHelper : SQLiteStore<SQLiteDBHelper>
    {
        /// <summary>
        /// FileDefaultPath must be set before first use, since Path.Combine throws on null.
        /// Pointing it at another folder makes Db open that folder's MemoSpace.db on the next call.
        /// </summary>
        protected override string DbPath => Path.Combine(SystemSetting.FileDefaultPath, "MemoSpace.db");

        protected override string Mark => "MemoSpace";
    }

    /// <summary>
    /// 本机库 MemoManage.db
    /// </summary>
    public sealed class SQLiteDbHelperThis : SQLiteStore<SQLiteDbHelperThis>
    {
        protected override string DbPath => Path.Combine(CommonContext.CommonPathItem.DBAppSettingPath, "MemoManage.db");

        protected override string Mark => "MemoManage";
    }

    /// <summary>
    /// 一个数据库的静态访问
    /// </summary>
    public abstract class SQLiteStore<TSelf> where TSelf : SQLiteStore<TSelf>, new()
    {
        /// <summary>
        /// Each closed generic type, such as SQLiteStore&lt;SQLiteDBHelper&gt;, has its own copy of
        /// these static fields, so the two databases keep separate locks, connections and paths.
        /// This instance only serves to read DbPath and Mark.
        /// </summary>
        private static readonly TSelf location = new TSelf();

        private static readonly object dbLock = new object();

        /// <summary>
        /// The current DBHelper and the path it was opened for. Both are read and replaced only
        /// through Db, which every caller reaches inside dbLock.
        /// </summary>
        private static DBHelper db;

        private static string openedPath;

        protected abstract string DbPath { get; }

        protected abstract string Mark { get; }

        #region execute

        /// <summary>
        /// 执行一条语句，返回受影响的行数
        /// </summary>
        public static int ExecuteSql(string sql, params SQLiteParameter[] parameters)
        {
            lock (dbLock)
            {
                DBHelper helper = Db();
                if (!helper.InsertOrUpdate(sql, BindNamed(sql, parameters)))
                {
                    return 0;
                }

                // changes() counts the rows changed by the most recent statement on this
                // connection. It is read inside the same lock, so no other statement can run in
                // between. A failed statement gives 0.
                return StringHelper.ToInt32(Convert.ToString(helper.QueryObject("select changes()", null)));
            }
        }

        /// <summary>
        /// 执行不带参数的一条或多条语句
        /// </summary>
        public static bool ExecuteReader(string sql)
        {
            lock (dbLock)
            {
                // Nothing is bound; the result only says whether execution succeeded, not how many
                // rows changed.
                return Db().Exec(sql);
            }
        }

        /// <summary>
        /// 在一个事务中执行多条语句
        /// </summary>
        public static bool ExecuteSqlTran(List<string> sqls)
        {
            lock (dbLock)
            {
                return Db().BatchExec(sqls);
            }
        }

        /// <summary>
        /// 在一个事务中执行多条带参数的语句(键为SQL，值为 SQLiteParameter[])
        /// </summary>
        public static bool ExecuteSqlTran(List<Hashtable> sqls)
        {
            List<string> statements = new List<string>();
            List<string[]> argsList = new List<string[]>();
            foreach (Hashtable table in sqls)
            {
                foreach (DictionaryEntry entry in table)
                {
                    // Each Hashtable entry becomes one statement. Hashtable enumeration order is
                    // not defined, so statements that must run in a given order belong in separate
                    // Hashtables. A value that isn't a SQLiteParameter[] means the statement has
                    // no parameters.
                    statements.Add((string)entry.Key);
                    argsList.Add(BindNamed((string)entry.Key, entry.Value as SQLiteParameter[]));
                }
            }

            // The binding above needs no database, so only the batch itself runs under the lock.
            lock (dbLock)
            {
                return Db().BatchExec(statements, argsList);
            }
        }

        #endregion

        #region query

        /// <summary>
        /// 第一行第一列
        /// </summary>
        public static object GetSingle(string sql)
        {
            return QueryObject(sql);
        }

        public static object QueryObject(string sql)
        {
            lock (dbLock)
            {
                return Db().QueryObject(sql, null);
            }
        }

        /// <summary>
        /// 查询为实体列表；T 为 Dictionary&lt;string, string&gt; 时返回各行的列值
        /// </summary>
        public static List<T> Query<T>(string sql, params SQLiteParameter[] parameters)
        {
            string[] args = BindNamed(sql, parameters);
            lock (dbLock)
            {
                // For dictionary rows the untyped Query supplies column-to-text maps; any other T
                // goes to the typed mapper.
                if (typeof(T) == typeof(Dictionary<string, string>))
                {
                    return Db().Query(sql, args).Cast<T>().ToList();
                }

                return Db().Query<T>(sql, args);
            }
        }

        /// <summary>
        /// 各行的列值
        /// </summary>
        public static List<Dictionary<string, string>> QueryList(string sql)
        {
            return Query<Dictionary<string, string>>(sql);
        }

        /// <summary>
        /// 第一行为实体，"?" 参数按顺序绑定
        /// </summary>
        public static T QueryEntity<T>(string sql, params object[] values)
        {
            // Each value is converted by ToText and bound in the given order to the "?" markers; a
            // null values array means no arguments.
            string[] args = values == null ? null : values.Select(ToText).ToArray();
            lock (dbLock)
            {
                return Db().Query<T>(sql, args).FirstOrDefault();
            }
        }

        /// <summary>
        /// 第一行为实体，"@name" 参数按名称绑定
        /// </summary>
        public static T QueryEntity<T>(string sql, params SQLiteParameter[] parameters)
        {
            return Query<T>(sql, parameters).FirstOrDefault();
        }

        #endregion

        private static DBHelper Db()
        {
            string path = location.DbPath;
            // The database is reopened when nothing is open, when DbPath now points elsewhere, or
            // when DBPool no longer lists this helper.
            if (db == null || openedPath != path || !DBPool.GetDBList().Contains(db))
            {
                db = new DBHelper(path, location.Mark);
                openedPath = path;
            }

            return db;
        }

        /// <summary>
        /// 按SQL中参数首次出现的顺序排列参数值
        /// </summary>
        private static string[] BindNamed(string sql, SQLiteParameter[] parameters)
        {
            // No parameters means no arguments at all, even if the SQL names some.
            if (parameters == null || parameters.Length == 0)
            {
                return null;
            }

            List<string> names = new List<string>();
            // Tracks whether the scan is inside a '...' or "..." literal, so text such as 'a@b' is
            // not taken as a parameter. A doubled quote closes and reopens the literal, which
            // leaves the state correct.
            char quote = '\0';
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (quote != '\0')
                {
                    quote = c == quote ? '\0' : quote;
                }
                else if (c == '\'' || c == '"')
                {
                    quote = c;
                }
                else if ((c == '@' || c == ':' || c == '$') && i + 1 < sql.Length && IsNameChar(sql[i + 1]))
                {
                    // A marker @, : or $ followed by a letter, digit or underscore starts a name.
                    // The inner loop reads the whole name, and the i-- after it lets the for
                    // loop's i++ resume at the character after the name.
                    int start = ++i;
                    while (i < sql.Length && IsNameChar(sql[i]))
                    {
                        i++;
                    }

                    string name = sql.Substring(start, i - start);
                    // Duplicates are dropped by exact spelling, so a name used twice takes only
                    // one position.
                    if (!names.Contains(name))
                    {
                        names.Add(name);
                    }

                    i--;
                }
            }

            // Example: "update t set a=@A where id=@id or b=@A" with parameters @id=5 and @a="x"
            // gives the names A and id and the arguments "x" and "5". A name with no matching
            // parameter gets null.
            return names.Select(name => ToText(parameters.FirstOrDefault(p => string.Equals(p.ParameterName.TrimStart('@', ':', '$'), name, StringComparison.OrdinalIgnoreCase))?.Value)).ToArray();
        }

        private static bool IsNameChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }

        private static string ToText(object value)
        {
            // null and DBNull both become null, and a bool becomes "1" or "0".
            if (value == null || value is DBNull)
            {
                return null;
            }

            if (value is bool)
            {
                return (bool)value ? "1" : "0";
            }

            // Enums are converted to their number, e.g. a member with value 2 gives "2", not its
            // name.
            if (value is Enum)
            {
                return Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture);
            }

            // The invariant culture keeps numbers independent of the machine's culture, e.g. 1.5
            // gives "1.5" even where the decimal separator is a comma.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}

/*
 * Maps ADO.NET DataTable rows and object collections onto objects of a given type by reflection,
 * matching column names to public property names without regard to case. Each row becomes a new
 * instance created with Activator, so target types need a public parameterless constructor. The
 * DataSet entry points return an empty collection for null or empty input, while the
 * DataTable-level helpers return null for a table with no rows. Values pass through unchanged
 * apart from DBNull, which becomes null, and some integer columns, which are rewritten through
 * StringHelper. A second group copies properties between object collections by name and type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Recreation.CommonLibrary.Infrastructure
{
    /// <summary>
    /// 数据转换帮助类
    /// </summary>
    public class DataSourceHelper
    {
        #region DataTable To T
        /// <summary>
        /// 转换通用对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataSet"></param>
        /// <returns></returns>
        public static T DataSetToModel<T>(DataSet dataSet, int tableIndex = 0)
        {
            // Fills a single model: every row writes into the same instance, so with several rows
            // the last row's values win, and an empty table leaves the model at its defaults.
            T model = Activator.CreateInstance<T>();
            if (dataSet == null
                || dataSet.Tables.Count <= 0
                || tableIndex < 0)
                return model;

            DataTable dt = dataSet.Tables[tableIndex];

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                PropertyInfo[] propertyInfo = model.GetType().GetProperties();

                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    SetData<T>(propertyInfo, dt, i, j, model);
                }
            }

            return model;
        }

        /// <summary>
        /// Finds the property named like the column, ignoring case, and stops at the first match.
        /// DBNull sets null, which reflection turns into the type's default for a value-type
        /// property; a long value goes through StringHelper.ToInt32, so the property must accept an
        /// int.
        /// </summary>
        private static void SetData<T>(PropertyInfo[] propertyInfo, DataTable dt, int rowIndex, int columnIndex, T model)
        {
            if (propertyInfo == null || dt == null || rowIndex < 0 || columnIndex < 0 || model == null)
                return;

            foreach (PropertyInfo p in propertyInfo)
            {
                if (dt.Columns[columnIndex].ColumnName.ToUpper().Equals(p.Name.ToUpper()))
                {
                    if (dt.Rows[rowIndex][columnIndex] != DBNull.Value)
                    {
                        if (dt.Rows[rowIndex][columnIndex].GetType() == typeof(long))
                            p.SetValue(model, StringHelper.ToInt32(dt.Rows[rowIndex][columnIndex] + ""), null);
                        else
                            p.SetValue(model, dt.Rows[rowIndex][columnIndex], null);
                    }
                    else
                        p.SetValue(model, null, null);
                    break;
                }
            }
        }

        /// <summary>
        /// Uses only the first table; the row-count check makes the result an empty list rather
        /// than the null that DataSetToListEx returns for an empty table.
        /// </summary>
        public static List<T> DataSetToList<T>(DataSet dataSet)
        {
            List<T> list = new List<T>();
            if (dataSet == null
                || dataSet.Tables == null
                || dataSet.Tables.Count <= 0)
                return list;
            DataTable dt = dataSet.Tables[0];
            if (dt == null || dt.Rows.Count == 0)
                return list;
            list = DataSetToListEx<T>(dt, (data, info) =>
            {
                return data.ColumnName.ToUpper().Equals(info.Name.ToUpper());
            });

            return list;
        }
        /// <summary>
        /// Same checks as DataSetToList, but rows go through SetDataToObject, which converts long
        /// values with the ToInt64 string extension and has no separate int case.
        /// </summary>
        public static List<T> DataSetToObject<T>(DataSet dataSet)
        {
            List<T> list = new List<T>();
            if (dataSet == null
                || dataSet.Tables == null
                || dataSet.Tables.Count <= 0)
                return list;
            DataTable dt = dataSet.Tables[0];
            if (dt == null || dt.Rows.Count == 0)
                return list;
            list = DataSetToObject<T>(dt, (data, info) =>
            {
                return data.ColumnName.ToUpper().Equals(info.Name.ToUpper());
            });

            return list;
        }
        /// <summary>
        /// Builds one new T per row, in row order, and returns null rather than an empty list when
        /// the table has no rows.
        /// </summary>
        private static List<T> DataSetToObject<T>(DataTable tb, Func<DataColumn, PropertyInfo, bool> ColumnProperty)
        {
            if (tb == null || tb.Rows.Count <= 0)
                return null;

            DataTable dt = tb;
            List<T> objs = new List<T>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                T item = Activator.CreateInstance<T>();

                PropertyInfo[] propertyInfo = item.GetType().GetProperties();

                SetDataToObject(dt, propertyInfo, ColumnProperty, i, item);

                objs.Add(item);
            }
            return objs;
        }

        /// <summary>
        /// 转换对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dt"></param>
        /// <param name="propertyInfo"></param>
        /// <param name="columnProperty"></param>
        /// <param name="rowIndex"></param>
        /// <param name="tData"></param>
        private static void SetDataToObject<T>(DataTable dt, PropertyInfo[] propertyInfo, Func<DataColumn, PropertyInfo, bool> columnProperty, int rowIndex, T tData)
        {
            if (dt == null || propertyInfo == null || columnProperty == null || rowIndex < 0 || tData == null)
                return;

            // Every column is tested against every property with no break, so a column sets each
            // property the predicate accepts. A value whose runtime type does not fit its property
            // makes SetValue throw, and the exception is not caught here, so it reaches the
            // caller.
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                foreach (var p in propertyInfo)
                {
                    if (columnProperty(dt.Columns[i], p))
                    {
                        if (dt.Rows[rowIndex][i] == DBNull.Value)
                            p.SetValue(tData, null, null);
                        else if (dt.Rows[rowIndex][i].GetType() == typeof(long))
                            p.SetValue(tData, dt.Rows[rowIndex][i].ToString().ToInt64(), null);
                        else
                            p.SetValue(tData, dt.Rows[rowIndex][i], null);
                    }
                }
            }
        }

        /// <summary>
        /// Same row loop as the private DataSetToObject, but values go through SetDataToList.
        /// </summary>
        private static List<T> DataSetToListEx<T>(DataTable tb, Func<DataColumn, PropertyInfo, bool> ColumnProperty)
        {
            if (tb == null || tb.Rows.Count <= 0)
                return null;
            DataTable dt = tb;
            List<T> objs = new List<T>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                T item = Activator.CreateInstance<T>();
                PropertyInfo[] propertyInfo = item.GetType().GetProperties();
                SetDataToList(dt, propertyInfo, ColumnProperty, i, item);
                objs.Add(item);
            }
            return objs;
        }

        private static void SetDataToList<T>(DataTable dt, PropertyInfo[] propertyInfo, Func<DataColumn, PropertyInfo, bool> columnProperty, int rowIndex, T tData)
        {
            if (dt == null || propertyInfo == null || columnProperty == null || rowIndex < 0 || tData == null)
                return;

            for (int i = 0; i < dt.Columns.Count; i++)
            {
                foreach (var p in propertyInfo)
                {
                    if (columnProperty(dt.Columns[i], p))
                    {
                        // Unlike SetDataToObject, int values pass through StringHelper.ToInt32 as
                        // well as long values through ToInt64. A long 7 becomes "7" and then
                        // ToInt64("7"), so the matching property must accept a long.
                        if (dt.Rows[rowIndex][i] == DBNull.Value)
                            p.SetValue(tData, null, null);
                        else if (dt.Rows[rowIndex][i].GetType() == typeof(long))
                            p.SetValue(tData, StringHelper.ToInt64(dt.Rows[rowIndex][i] + ""), null);
                        else if (dt.Rows[rowIndex][i].GetType() == typeof(int))
                            p.SetValue(tData, StringHelper.ToInt32(dt.Rows[rowIndex][i] + ""), null);
                        else
                            p.SetValue(tData, dt.Rows[rowIndex][i], null);
                    }
                }
            }
        }
        #endregion

        #region Dataset To List

        /// <summary>
        /// ObservableCollection form of DataSetToList for a chosen table; tableIndex must be less
        /// than Tables.Count, since only negative values are rejected.
        /// </summary>
        public static ObservableCollection<T> DataSetToList<T>(DataSet dataSet, int tableIndex)
        {
            ObservableCollection<T> list = new ObservableCollection<T>();
            if (dataSet == null
                || dataSet.Tables == null
                || dataSet.Tables.Count <= 0
                || tableIndex < 0)
                return list;
            DataTable dt = dataSet.Tables[tableIndex];
            if (dt == null || dt.Rows.Count == 0)
                return list;
            list = DataSetToList<T>(dt, (data, info) =>
            {
                return data.ColumnName.ToUpper().Equals(info.Name.ToUpper());
            });

            return list;
        }

        /// <summary>
        /// DataTable 转换 List
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tb"></param>
        /// <returns></returns>
        public static ObservableCollection<T> DataSetToList<T>(DataTable tb, Func<DataColumn, PropertyInfo, bool> columnProperty)
        {
            // Returns null for an empty table, which is why the DataSet overload checks the row
            // count first and hands back an empty collection instead.
            if (tb == null || tb.Rows.Count <= 0)
                return null;
            DataTable dt = tb;
            ObservableCollection<T> objs = new ObservableCollection<T>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                T item = Activator.CreateInstance<T>();
                //得到实体类的 所有属性
                PropertyInfo[] propertyInfo = item.GetType().GetProperties();
                //为 T 赋值
                SetDataToList(dt, propertyInfo, columnProperty, i, item);
                objs.Add(item);
            }
            return objs;
        }

        #endregion 

        /// <summary>
        /// Copies each source item into a new T2 by exact property name, using only target
        /// properties that are writable and whose type can hold the source type. An int source Id
        /// copies into an object Id but not into a long Id. Target properties with no match keep
        /// their defaults.
        /// </summary>
        public static ObservableCollection<T2> CopyToList<T1, T2>(ObservableCollection<T1> source)
        {
            ObservableCollection<T2> list = new ObservableCollection<T2>();

            if (source == null || source.Count == 0)
                return list;

            T2 target = default(T2);
            // Property metadata is read once from the static types T1 and T2, not from each item's
            // runtime type.
            PropertyInfo[] targetPropertyInfo = typeof(T2).GetProperties();
            PropertyInfo[] sourcePropertyInfo = typeof(T1).GetProperties();

            foreach (T1 data in source)
            {
                target = Activator.CreateInstance<T2>();

                for (int i = 0; i < targetPropertyInfo.Length; i++)
                {
                    PropertyInfo sourceProperty = sourcePropertyInfo.FirstOrDefault(p => p.Name == targetPropertyInfo[i].Name);
                    if (sourceProperty != null && targetPropertyInfo[i].CanWrite && targetPropertyInfo[i].PropertyType.IsAssignableFrom(sourceProperty.PropertyType))
                        targetPropertyInfo[i].SetValue(target, sourceProperty.GetValue(data, null), null);
                }

                list.Add(target);
            }

            return list;
        }

        #region Convert To List

        /// <summary>
        /// 集合型数据转换
        /// </summary>
        /// <typeparam name="T">目标类型</typeparam>
        /// <typeparam name="A">集合数据集合类型</typeparam>
        /// <param name="listValue">具有集合数据的集合</param>
        /// <returns>返回集合类型的T</returns>
        public static ObservableCollection<T> SetListValueByListT<T, A>(ObservableCollection<A> listValue)
        {
            // Builds targets column by column: for each property of the first item that T has with
            // the same name and exact type, the values of all items are gathered, and the i-th
            // target gets the i-th value of each. Example: three items with Name (string) and Age
            // (int), and a T with Name (string) and Age (long), give three targets with only Name
            // set. With no matching property, the result is empty.
            ObservableCollection<T> list = new ObservableCollection<T>();

            if (listValue == null || listValue.ToList().Count == 0)
                return list;


            //创建一个目标类型
            T tvalue = Activator.CreateInstance<T>();
            //获取目标类型的所有属性
            PropertyInfo[] listT_info = tvalue.GetType().GetProperties();

            //得到目标类的数据结构,即名称及类型
            Dictionary<string, Type> typeInfo = listT_info.ToDictionary(i => i.Name, i => i.PropertyType);
            List<Type> listType = listT_info.Select(i => i.GetType()).ToList();

            //创建一个数据存储的集合与目标集合的字段名称及类型对应
            Dictionary<string, ObservableCollection<object>> dic;


            //遍历集合并获取特定的集合数据类型
            A item = listValue.First();
            // Matching properties come from the first item's runtime type, while the lambda below
            // looks each property up by name on every item's own type.
            PropertyInfo[] listInfo = item.GetType().GetProperties();

            dic = new Dictionary<string, ObservableCollection<object>>(); ;

            //获取类型与集合型一致的字段集合
            foreach (var property in listInfo)
            {
                //检测到与对应的名称
                if (typeInfo.Keys.Contains(property.Name) && typeInfo[property.Name] == property.PropertyType)
                {

                    ObservableCollection<object> objs = ConvertCollection<object>(
                    listValue.Select(i => { return i.GetType().GetProperty(property.Name).GetValue(i); }).ToList()
                        );
                    //将结果保存到col中
                    dic.Add(property.Name, objs);
                }
            }

            if (dic.Keys.Count > 0)
            {
                // Every gathered collection holds one entry per source item, so the first one's
                // count is the number of targets.
                int count = dic.ElementAt(0).Value.Count;

                for (int i = 0; i < count; i++)
                {
                    T target = Activator.CreateInstance<T>();
                    foreach (var kv in dic)
                    {
                        target.GetType().GetProperty(kv.Key).SetValue(target, kv.Value.ElementAt(i));
                    }

                    list.Add(target);
                }
            }
            return list;
        }

        #endregion

        #region convert collection

        /// <summary>
        /// A null list gives an empty collection; otherwise the elements are copied into a new
        /// collection, so later additions to source do not appear in it.
        /// </summary>
        public static ObservableCollection<T> ConvertCollection<T>(List<T> source)
        {
            if (source == null)
                return new ObservableCollection<T>();
            return new ObservableCollection<T>(source);
        }
        #endregion
    }
}

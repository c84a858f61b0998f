using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.Core.Report
{
    /// <summary>
    /// 报表服务端插件通用方法：读过滤框的值、报表标题文本、由过滤框的值生成过滤条件、临时表名、按月分表的账单表。
    /// 条件中的文本值单引号加倍，编码/内码只取数字。
    /// </summary>
    public static class SysReportBaseServiceExt
    {
        /// <summary>
        /// 获得动态对象值：对象、值为空或读取出错时返回空串
        /// </summary>
        public static string GetDataByKey(this SysReportBaseService rpt, DynamicObject dy, string key)
        {
            try
            {
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                {
                    return dy[key].ToString();
                }
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// 范围标题：起、止基础资料的"编码 名称"，以" - "相连；未选的一端为空
        /// </summary>
        public static string GetObjRange(this SysReportBaseService rpt, DynamicObject filter, string beginKey, string endKey, string numberKey, string nameKey)
        {
            return string.Format("{0} - {1}", Describe(filter, beginKey, numberKey, nameKey), Describe(filter, endKey, numberKey, nameKey)).Trim();
        }

        private static string Describe(DynamicObject filter, string key, string numberKey, string nameKey)
        {
            var obj = filter == null || !filter.DynamicObjectType.Properties.Contains(key) ? null : filter[key] as DynamicObject;
            if (obj == null) return string.Empty;
            return string.Format("{0} {1}", obj[numberKey], obj[nameKey]).Trim();
        }

        /// <summary>
        /// 文本范围标题："起--止"，未填的一端为空，都未填时为"全部"
        /// </summary>
        public static string GetRange(this SysReportBaseService rpt, DynamicObject filter, string beginKey, string endKey)
        {
            return RangeText(rpt.GetDataByKey(filter, beginKey), rpt.GetDataByKey(filter, endKey));
        }

        /// <summary>
        /// 时刻范围标题："HH:mm:ss--HH:mm:ss"，未填的一端为空，都未填时为"全部"
        /// </summary>
        public static string GetTimeRange(this SysReportBaseService rpt, DynamicObject filter, string fromKey, string toKey)
        {
            return RangeText(TimeText(rpt.GetDataByKey(filter, fromKey)), TimeText(rpt.GetDataByKey(filter, toKey)));
        }

        /// <summary>
        /// 多选基础资料的标题：所选各项的名称以";"相连，未选时为"全部"
        /// </summary>
        public static string GetMulFilterString(this SysReportBaseService rpt, IRptParams filter, string key)
        {
            var names = Chosen(filter.FilterParameter.CustomFilter[key], key).Select(o => Text(o, "Name")).Where(s => s.Length > 0).ToList();
            return names.Count == 0 ? "全部" : string.Join(";", names);
        }

        /// <summary>
        /// 所选基础资料（单选或多选）的编码，各加引号、逗号相连，供 IN (...) 用；未选时为空串
        /// </summary>
        public static string GetNumberByKey(this SysReportBaseService rpt, DynamicObject filter, string key, string numberKey)
        {
            return string.Join(",", Chosen(filter[key], key).Select(o => Text(o, numberKey)).Where(s => s.Length > 0).Select(Quote));
        }

        /// <summary>
        /// 平台的临时表名（报表自建此表，用毕删除）
        /// </summary>
        public static string GetTmpTableName(this SysReportBaseService rpt)
        {
            return ServiceHelper.GetService<IDBService>().CreateTemporaryTableName(rpt.Context);
        }

        public static string GetSplitTableSQL(Context ctx, string tableName, DateTime beginDate, DateTime endDate)
        {
            return GetSplitTableSQL(ctx, tableName, beginDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), endDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// 账单表在日期范围内的数据源：本表与起止日期所在各月已存在的分表（表名_yyyyMM）UNION ALL；
        /// 这些月都没有分表时就是本表
        /// </summary>
        public static string GetSplitTableSQL(Context ctx, string tableName, string beginDate, string endDate)
        {
            DateTime begin = Date(beginDate), end = Date(endDate);
            var tables = new List<string> { tableName };
            for (var month = new DateTime(begin.Year, begin.Month, 1); month <= end; month = month.AddMonths(1))
            {
                string split = string.Format("{0}_{1:yyyyMM}", tableName, month);
                if (TableExists(ctx, split)) tables.Add(split);
            }
            return tables.Count == 1 ? tableName : "(" + string.Join(" UNION ALL ", tables.Select(x => "SELECT * FROM " + x)) + ")";
        }

        private static bool TableExists(Context ctx, string tableName)
        {
            try
            {
                DBUtils.ExecuteScalar(ctx, string.Format("SELECT COUNT(1) FROM {0} WHERE 1=0", tableName), 0);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>所选的基础资料：多选时各行的基础资料（行本身无时取行），单选时为其本身。</summary>
        private static IEnumerable<DynamicObject> Chosen(object value, string key)
        {
            var many = value as DynamicObjectCollection;
            if (many != null)
            {
                return many.Select(o => o.DynamicObjectType.Properties.Contains(key) && o[key] is DynamicObject ? (DynamicObject)o[key] : o).ToList();
            }
            var one = value as DynamicObject;
            return one == null ? new DynamicObject[0] : new[] { one };
        }

        private static string Text(DynamicObject obj, string property)
        {
            object v = obj.DynamicObjectType.Properties.Contains(property) ? obj[property] : null;
            return v == null ? string.Empty : v.ToString().Trim();
        }

        private static string RangeText(string from, string to)
        {
            return from.Length == 0 && to.Length == 0 ? "全部" : from + "--" + to;
        }

        private static string TimeText(string value)
        {
            DateTime d;
            return value.Length > 0 && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d.ToString("HH:mm:ss", CultureInfo.InvariantCulture) : value;
        }

        /// <summary>
        /// 过滤框中下拉（枚举）字段的值
        /// </summary>
        public static string GetEnmString(this SysReportBaseService rpt, IRptParams filter, string key)
        {
            return rpt.GetDataByKey(filter.FilterParameter.CustomFilter, key);
        }

        /// <summary>
        /// 上级报表当前行某列的条件：列 = '值'；行中无此列或值为空时返回空串
        /// </summary>
        public static string GetSingleByKey(this SysReportBaseService rpt, Dictionary<string, object> row, string key)
        {
            object value;
            if (row == null || !row.TryGetValue(key, out value) || value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                return string.Empty;
            }
            return string.Format(" {0} = {1} ", key, Quote(value.ToString()));
        }

        /// <summary>
        /// 重构排序：与ISummaryReport报表相同
        /// </summary>
        public static string GetRebuildOrderString(this SysReportBaseService rpt, string tableName, string orderString)
        {
            return ISummaryReportExt.GetRebuildOrderString(null, tableName, orderString);
        }

        /// <summary>
        /// 单个过滤字段的条件（未选值时为 1=1）
        /// </summary>
        public static string GetFilterString(this SysReportBaseService rpt, IRptParams filter, string field, string alias, FieldType type = FieldType.Long)
        {
            return rpt.GetFilterString(filter, new List<string> { field }, new List<string> { alias }, new List<FieldType> { type }, true);
        }

        /// <summary>
        /// 过滤条件：fields 为过滤框字段（"字段,属性"取基础资料的属性），alias 为对应的数据源字段（数值类型可逗号分隔多个），
        /// types 为比较方式，三者按位置对应。未选值的字段不加条件，全无条件时为 1=1。
        /// withNumbers 为 false 时不加数值条件（无业务发生的行没有发生额）。
        /// </summary>
        public static string GetFilterString(this SysReportBaseService rpt, IRptParams filter, List<string> fields, List<string> alias, List<FieldType> types, bool withNumbers)
        {
            DynamicObject custom = filter.FilterParameter.CustomFilter;
            var conditions = new List<string>();
            for (int i = 0; i < fields.Count; i++)
            {
                string[] keys = fields[i].Split(',');
                object value = custom == null || !custom.DynamicObjectType.Properties.Contains(keys[0]) ? null : custom[keys[0]];
                List<string> values = ValuesOf(value, keys[0], keys.Length > 1 ? keys[1] : null);
                if (values.Count == 0) continue;
                string condition = Condition(alias[i], types[i], values, withNumbers);
                if (!string.IsNullOrEmpty(condition)) conditions.Add(condition);
            }
            return conditions.Count == 0 ? " 1=1 " : " " + string.Join(" AND ", conditions) + " ";
        }

        /// <summary>过滤框的值：多选基础资料的各内码、基础资料的属性（无属性时为内码）、或文本（逗号分隔的多个）。</summary>
        private static List<string> ValuesOf(object value, string key, string property)
        {
            var result = new List<string>();
            var many = value as DynamicObjectCollection;
            if (many != null)
            {
                foreach (DynamicObject o in many)
                {
                    object v = o.DynamicObjectType.Properties.Contains(key + "_Id") ? o[key + "_Id"] : o.DynamicObjectType.Properties.Contains("Id") ? o["Id"] : null;
                    if (v != null) result.Add(v.ToString());
                }
                return result;
            }
            var one = value as DynamicObject;
            if (one != null)
            {
                object v = one[property ?? "Id"];
                if (v != null && !string.IsNullOrWhiteSpace(v.ToString())) result.Add(v.ToString());
                return result;
            }
            if (value is DateTime)
            {
                result.Add(((DateTime)value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                return result;
            }
            if (value == null || string.IsNullOrWhiteSpace(value.ToString())) return result;
            result.AddRange(value.ToString().Split(',').Select(s => s.Trim()).Where(s => s.Length > 0));
            return result;
        }

        private static string Condition(string column, FieldType type, List<string> values, bool withNumbers)
        {
            switch (type)
            {
                case FieldType.Long:
                    return string.Format("{0} IN ({1})", column, string.Join(",", values.Select(Literal)));
                case FieldType.List:
                    return string.Format("{0} IN ({1})", column, string.Join(",", values.Select(Quote)));
                case FieldType.String:
                    return string.Format("{0} = {1}", column, Quote(values[0]));
                case FieldType.BeginRange:
                    return string.Format("{0} >= {1}", column, Quote(values[0]));
                case FieldType.EndRange:
                    return string.Format("{0} <= {1}", column, Quote(values[0]));
                case FieldType.BeginDate:
                    return string.Format("{0} >= {1}", column, Quote(Date(values[0]).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)));
                case FieldType.EndDate:
                    return string.Format("{0} < {1}", column, Quote(Date(values[0]).AddDays(1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)));
                case FieldType.Number:
                    if (!withNumbers) return null;
                    bool check;
                    if (bool.TryParse(values[0], out check))
                    {
                        return check ? "(" + string.Join(" OR ", column.Split(',').Select(c => c.Trim() + " <> 0")) + ")" : null;
                    }
                    decimal number;
                    if (values.Count == 1 && decimal.TryParse(values[0], NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                    {
                        return string.Format("{0} = {1}", column, number.ToString(CultureInfo.InvariantCulture));
                    }
                    return string.Format("{0} IN ({1})", column, string.Join(",", values.Select(Quote)));
                case FieldType.BeginTime:
                    return string.Format("{0} >= {1}", column, Quote(TimeText(values[0])));
                case FieldType.EndTime:
                    return string.Format("{0} <= {1}", column, Quote(TimeText(values[0])));
            }
            return null;
        }

        private static DateTime Date(string text)
        {
            DateTime d;
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d.Date : Convert.ToDateTime(text).Date;
        }

        /// <summary>数字原样，其余作为文本。</summary>
        private static string Literal(string value)
        {
            long id;
            return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out id) ? id.ToString(CultureInfo.InvariantCulture) : Quote(value);
        }

        private static string Quote(string value)
        {
            return "'" + value.Replace("'", "''") + "'";
        }
    }
}

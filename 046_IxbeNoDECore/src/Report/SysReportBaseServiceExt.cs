using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.Core.Report
{
    /// <summary>
    /// 报表服务端插件通用方法：读过滤框的值、报表标题文本、由过滤框的值生成过滤条件。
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
        public static string GetFilterString(this SysReportBaseService rpt, IRptParams filter, string field, string alias, FieldType type)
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
                    return string.Format("{0} = {1}", column, decimal.Parse(values[0], CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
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

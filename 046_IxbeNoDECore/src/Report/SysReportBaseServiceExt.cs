/*
 * Extensions that report plug-ins call on SysReportBaseService or Context. Titles are built from
 * GetDataByKey, Chosen, Text, RangeText or MulText and fall back to "全部" when nothing is chosen.
 * WHERE text flows through GetFilterString: ValuesOf flattens each filter value into a list,
 * Condition picks SQL by FieldType, and Text, Literal, Quote and DateLiteral format the literals.
 * Nothing is cached between calls; only GetTmpTableName and TableExists reach the database.
 */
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
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.Core.Report
{
    /// <summary>
    /// 报表服务端插件通用方法：读过滤框的值、报表标题文本、由过滤框的值生成过滤条件、临时表名、按月分表的账单表。
    /// 条件中的文本值单引号加倍，编码/内码只取数字，日期写为 yyyy-MM-dd（带时间时加 HH:mm:ss）。
    /// </summary>
    public static class SysReportBaseServiceExt
    {
        private static string AllText
        {
            // Loaded on every access. GetMulFilterString, RangeText and GetMulFilterString's empty
            // case use the literal "全部" instead of this resource.
            get { return ResManager.LoadKDString("全部", "016053000000042", SubSystemType.BD, new object[0]); }
        }

        /// <summary>
        /// 获得动态对象值：对象、值为空或读取出错时返回空串
        /// </summary>
        public static string GetDataByKey(this SysReportBaseService rpt, DynamicObject dy, string key)
        {
            // Any exception while reading the key, for example a key the object does not have, is
            // swallowed and gives an empty string, so callers always get a non-null result.
            try
            {
                // Whitespace-only values count as empty; a value is returned untrimmed.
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
            // Trim only tidies the outer ends: begin "01 Shop" with no end gives "01 Shop -", and
            // nothing chosen gives "-", not an empty string.
            return string.Format("{0} - {1}", Describe(filter, beginKey, numberKey, nameKey), Describe(filter, endKey, numberKey, nameKey)).Trim();
        }

        private static string Describe(DynamicObject filter, string key, string numberKey, string nameKey)
        {
            // ValueOf gives null for a missing property or DBNull, so an unselected end becomes
            // empty.
            var obj = ValueOf(filter, key) as DynamicObject;
            if (obj == null) return string.Empty;
            // A missing name leaves just the number, because Trim drops the trailing space.
            return string.Format("{0} {1}", ValueOf(obj, numberKey), ValueOf(obj, nameKey)).Trim();
        }

        /// <summary>
        /// 文本标题，未录时为“全部”
        /// </summary>
        public static string GetTitle(this SysReportBaseService rpt, DynamicObject filter, string key)
        {
            string title = rpt.GetDataByKey(filter, key);
            // GetDataByKey never returns null, so Length is safe here.
            return title.Length > 0 ? title : AllText;
        }

        /// <summary>
        /// 基础资料标题：所选资料的名称属性，未选时为“全部”
        /// </summary>
        public static string GetObjectTitle(this SysReportBaseService rpt, DynamicObject filter, string key, string nameKey)
        {
            // A null base data object goes on to GetDataByKey, which handles null and returns
            // empty.
            string title = rpt.GetDataByKey(ValueOf(filter, key) as DynamicObject, nameKey);
            return title.Length > 0 ? title : AllText;
        }

        /// <summary>
        /// 多选辅助资料标题：各所选资料的"[编码]值"，以";"相连；未选时为“全部”
        /// </summary>
        public static string GetMulFilterAssistString(this SysReportBaseService rpt, IRptParams filter, string key)
        {
            // Properties come in pairs: the number is FNumber or else Number, and the shown value
            // is FDataValue or else Name.
            return MulText(filter, key, "FNumber", "Number", "FDataValue", "Name");
        }

        /// <summary>
        /// 文本范围标题："起--止"，未填的一端为空，都未填时为"全部"
        /// </summary>
        public static string GetRange(this SysReportBaseService rpt, DynamicObject filter, string beginKey, string endKey)
        {
            // Begin "A" with no end gives "A--"; only both ends empty give "全部".
            return RangeText(rpt.GetDataByKey(filter, beginKey), rpt.GetDataByKey(filter, endKey));
        }

        /// <summary>
        /// 时刻范围标题："HH:mm:ss--HH:mm:ss"，未填的一端为空，都未填时为"全部"
        /// </summary>
        public static string GetTimeRange(this SysReportBaseService rpt, DynamicObject filter, string fromKey, string toKey)
        {
            // A time-of-day value such as "08:30" is reformatted to "08:30:00"; text that cannot
            // be read as a time is kept as typed.
            return RangeText(TimeText(rpt.GetDataByKey(filter, fromKey)), TimeText(rpt.GetDataByKey(filter, toKey)));
        }

        /// <summary>
        /// 多选基础资料的标题：所选各项的名称以";"相连，未选时为"全部"
        /// </summary>
        public static string GetMulFilterString(this SysReportBaseService rpt, IRptParams filter, string key)
        {
            // Reads CustomFilter with the raw indexer, unlike MulText; Chosen accepts a collection
            // or a single object, and blank names are dropped.
            var names = Chosen(filter.FilterParameter.CustomFilter[key], key).Select(o => Text(o, "Name")).Where(s => s.Length > 0).ToList();
            return names.Count == 0 ? "全部" : string.Join(";", names);
        }

        /// <summary>
        /// 所选基础资料（单选或多选）的编码，各加引号、逗号相连，供 IN (...) 用；未选时为空串
        /// </summary>
        public static string GetNumberByKey(this SysReportBaseService rpt, DynamicObject filter, string key, string numberKey)
        {
            // Codes O'1 and 02 give "'O''1','02'"; nothing chosen gives "", so the caller must not
            // emit an empty IN ().
            return string.Join(",", Chosen(filter[key], key).Select(o => Text(o, numberKey)).Where(s => s.Length > 0).Select(Quote));
        }

        /// <summary>
        /// 平台的临时表名（报表自建此表，用毕删除）
        /// </summary>
        public static string GetTmpTableName(this SysReportBaseService rpt)
        {
            // Only a name is produced; creating and dropping the table are the report's job.
            return ServiceHelper.GetService<IDBService>().CreateTemporaryTableName(rpt.Context);
        }

        public static string GetSplitTableSQL(this Context ctx, string tableName, DateTime beginDate, DateTime endDate)
        {
            // Time parts are dropped here; the string overload parses the dates again.
            return GetSplitTableSQL(ctx, tableName, beginDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), endDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// 账单表在日期范围内的数据源：本表与起止日期所在各月已存在的分表（表名_yyyyMM）UNION ALL；
        /// 这些月都没有分表时就是本表
        /// </summary>
        public static string GetSplitTableSQL(this Context ctx, string tableName, string beginDate, string endDate)
        {
            // Text that cannot be read with the invariant culture falls back to
            // Convert.ToDateTime, which throws a FormatException if that also fails.
            DateTime begin = Date(beginDate), end = Date(endDate);
            var tables = new List<string> { tableName };
            // Starts at the first day of begin's month and runs up to end. A range spanning three
            // calendar months checks three suffixes. An end in an earlier month checks none, so
            // the base table is used.
            for (var month = new DateTime(begin.Year, begin.Month, 1); month <= end; month = month.AddMonths(1))
            {
                string split = string.Format("{0}_{1:yyyyMM}", tableName, month);
                // Each month costs one probe query; missing months are skipped silently.
                if (TableExists(ctx, split)) tables.Add(split);
            }
            // The UNION ALL form requires every split table to have the same column count and
            // order as the base table. The bare name is returned when no split exists.
            return tables.Count == 1 ? tableName : "(" + string.Join(" UNION ALL ", tables.Select(x => "SELECT * FROM " + x)) + ")";
        }

        public static string GetSplitTableSQL(this SysReportBaseService rpt, Context ctx, string tableName, string beginDate, string endDate)
        {
            // Same result as the Context overload; the report instance is not used.
            return ctx.GetSplitTableSQL(tableName, beginDate, endDate);
        }

        private static bool TableExists(Context ctx, string tableName)
        {
            try
            {
                // WHERE 1=0 returns no rows, so only the statement's success matters.
                DBUtils.ExecuteScalar(ctx, string.Format("SELECT COUNT(1) FROM {0} WHERE 1=0", tableName), 0);
                return true;
            }
            catch (Exception)
            {
                // Any failure, not only a missing table, counts as absent, and that month's split
                // is left out.
                return false;
            }
        }

        /// <summary>所选的基础资料：多选时各行的基础资料（行本身无时取行），单选时为其本身。</summary>
        private static IEnumerable<DynamicObject> Chosen(object value, string key)
        {
            var many = value as DynamicObjectCollection;
            if (many != null)
            {
                // Multi-select rows usually hold the base data under key; a row without it is
                // passed on as itself.
                return many.Select(o => o.DynamicObjectType.Properties.Contains(key) && o[key] is DynamicObject ? (DynamicObject)o[key] : o).ToList();
            }
            var one = value as DynamicObject;
            // Null or any other type yields an empty sequence, so callers need no null checks.
            return one == null ? new DynamicObject[0] : new[] { one };
        }

        private static string Text(DynamicObject obj, string property)
        {
            // A missing property gives an empty string instead of an exception; values are
            // trimmed.
            object v = obj.DynamicObjectType.Properties.Contains(property) ? obj[property] : null;
            return v == null ? string.Empty : v.ToString().Trim();
        }

        private static string RangeText(string from, string to)
        {
            // Example: "" and "B" gives "--B".
            return from.Length == 0 && to.Length == 0 ? "全部" : from + "--" + to;
        }

        /// <summary>
        /// 过滤框中下拉（枚举）字段的值
        /// </summary>
        public static string GetEnmString(this SysReportBaseService rpt, IRptParams filter, string key)
        {
            // The raw value of the enum field as text, or "" when it is unset.
            return rpt.GetDataByKey(filter.FilterParameter.CustomFilter, key);
        }

        /// <summary>
        /// 上级报表当前行某列的条件：列 = '值'；行中无此列或值为空时返回空串
        /// </summary>
        public static string GetSingleByKey(this SysReportBaseService rpt, Dictionary<string, object> row, string key)
        {
            object value;
            // A missing key, null or whitespace-only value adds no condition.
            if (row == null || !row.TryGetValue(key, out value) || value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                return string.Empty;
            }
            // Padded with spaces for concatenation; for example, key FBillNo with value A'1 gives
            // " FBillNo = 'A''1' ". The key is written as the column name unchanged.
            return string.Format(" {0} = {1} ", key, value is DateTime ? DateLiteral((DateTime)value) : Quote(value.ToString()));
        }

        /// <summary>
        /// 重构排序：与ISummaryReport报表相同
        /// </summary>
        public static string GetRebuildOrderString(this SysReportBaseService rpt, string tableName, string orderString)
        {
            // Passes null in place of the summary report; only the table name and order string are
            // forwarded.
            return ISummaryReportExt.GetRebuildOrderString(null, tableName, orderString);
        }

        /// <summary>
        /// 单个过滤字段的条件（未选值时为 1=1），默认为编码或内码（IN）
        /// </summary>
        public static string GetFilterString(this SysReportBaseService rpt, IRptParams filter, string field, string alias, FieldType type = FieldType.Long)
        {
            // Always passes true, so a Number field here does produce its condition.
            return rpt.GetFilterString(filter, new List<string> { field }, new List<string> { alias }, new List<FieldType> { type }, true);
        }

        /// <summary>
        /// 过滤条件：fields 为过滤框字段（"字段,属性"取基础资料的属性），alias 为对应的数据源字段（数值类型可逗号分隔多个），
        /// types 为比较方式，三者按位置对应。未选值的字段不加条件，全无条件时为 1=1。
        /// isQueryBaseinfoFiled 为 false 时不加数值条件（无业务发生的行没有发生额）。
        /// </summary>
        public static string GetFilterString(this SysReportBaseService rpt, IRptParams filter, List<string> fields, List<string> alias, List<FieldType> types, bool isQueryBaseinfoFiled = true)
        {
            // All filter values come from CustomFilter, not the whole filter object.
            DynamicObject custom = filter.FilterParameter.CustomFilter;
            var conditions = new List<string>();
            // The loop runs over alias, so fields and types need at least as many entries, or
            // indexing throws ArgumentOutOfRangeException.
            for (int i = 0; i < alias.Count; i++)
            {
                // "FOrg,Number" reads filter key FOrg and compares its Number property; parts
                // after the second are ignored.
                string[] keys = fields[i].Split(',');
                List<object> values = ValuesOf(ValueOf(custom, keys[0]), keys[0], keys.Length > 1 ? keys[1] : null);
                // An unset filter adds no restriction rather than matching nothing.
                if (values.Count == 0) continue;
                string condition = Condition(alias[i], types[i], values, isQueryBaseinfoFiled);
                // Condition returns null for a skipped or unchecked Number field or an unknown
                // type, and these are dropped.
                if (!string.IsNullOrEmpty(condition)) conditions.Add(condition);
            }
            // Example result: " FA IN (1,2) AND FB >= 'X' "; the surrounding spaces allow direct
            // concatenation.
            return conditions.Count == 0 ? " 1=1 " : " " + string.Join(" AND ", conditions) + " ";
        }

        /// <summary>过滤框的值：多选基础资料的各所选资料（给出属性时取其属性，否则内码）、基础资料的属性（无属性时为内码）、
        /// 日期、或文本（逗号分隔的多个）。</summary>
        private static List<object> ValuesOf(object value, string key, string property)
        {
            var result = new List<object>();
            var many = value as DynamicObjectCollection;
            if (many != null)
            {
                foreach (DynamicObject o in many)
                {
                    var item = ValueOf(o, key) as DynamicObject;
                    // Lookup order: the chosen property of the base data, then the row's key_Id,
                    // then the row's Id, then the base data's Id.
                    object v = property != null && item != null ? ValueOf(item, property) : ValueOf(o, key + "_Id") ?? ValueOf(o, "Id") ?? ValueOf(item, "Id");
                    // Blank values are dropped, so a collection of empty rows counts as unset.
                    if (v != null && !string.IsNullOrWhiteSpace(v.ToString())) result.Add(v);
                }
                return result;
            }
            var one = value as DynamicObject;
            if (one != null)
            {
                // A single base data object gives its property, or its Id when no property is
                // named.
                object v = ValueOf(one, property ?? "Id");
                if (v != null && !string.IsNullOrWhiteSpace(v.ToString())) result.Add(v);
                return result;
            }
            if (value is DateTime || value is bool)
            {
                // Dates and booleans stay typed, so Condition can format dates and Number can see
                // a checkbox.
                result.Add(value);
                return result;
            }
            if (value == null || string.IsNullOrWhiteSpace(value.ToString())) return result;
            // Example "A, B,,C" becomes A, B, C: each piece is trimmed and empty pieces are
            // removed.
            result.AddRange(value.ToString().Split(',').Select(s => s.Trim()).Where(s => s.Length > 0));
            return result;
        }

        private static string Condition(string column, FieldType type, List<object> values, bool withNumbers)
        {
            // Callers pass only non-empty lists, so values[0] exists. Single-value kinds ignore
            // any later values.
            string first = Text(values[0]);
            switch (type)
            {
                case FieldType.Long:
                    // Values 12 and X1 give "col IN (12,'X1')": integers are written bare and
                    // everything else is quoted.
                    return string.Format("{0} IN ({1})", column, string.Join(",", values.Select(Literal)));
                case FieldType.List:
                    // Every value is quoted, even numeric ones: 12 becomes '12'.
                    return string.Format("{0} IN ({1})", column, string.Join(",", values.Select(v => Quote(Text(v)))));
                case FieldType.String:
                    return string.Format("{0} = {1}", column, Quote(first));
                case FieldType.BeginRange:
                    return string.Format("{0} >= {1}", column, Quote(first));
                case FieldType.EndRange:
                    return string.Format("{0} <= {1}", column, Quote(first));
                case FieldType.BeginDate:
                    // A typed date is used as is; text is parsed by Date, which may throw.
                    return string.Format("{0} >= {1}", column, DateLiteral(Date(values[0])));
                case FieldType.EndDate:
                    DateTime end = Date(values[0]);
                    // An end at midnight includes that whole day: 'D' becomes col < 'D+1'. An end
                    // at 18:00 becomes col <= 'D 18:00:00'.
                    return end.TimeOfDay == TimeSpan.Zero
                        ? string.Format("{0} < {1}", column, DateLiteral(end.AddDays(1)))
                        : string.Format("{0} <= {1}", column, DateLiteral(end));
                case FieldType.BeginTime:
                    // Only HH:mm:ss is compared, so the column must hold time text in the same
                    // format.
                    return string.Format("{0} >= {1}", column, Quote(TimeText(values[0])));
                case FieldType.EndTime:
                    return string.Format("{0} <= {1}", column, Quote(TimeText(values[0])));
                case FieldType.Text:
                    // Quote doubles single quotes in the value; the percent signs make this a
                    // contains match.
                    return string.Format("{0} LIKE {1}", column, Quote("%" + first + "%"));
                case FieldType.Number:
                    // With isQueryBaseinfoFiled false no numeric condition is added, whatever the
                    // value.
                    if (!withNumbers) return null;
                    bool check;
                    // A checkbox arrives as bool, and Text renders it as "True" or "False", which
                    // TryParse reads.
                    if (values.Count == 1 && bool.TryParse(first, out check))
                    {
                        // Column "FQty, FAmt" checked gives "(FQty <> 0 OR FAmt <> 0)"; unchecked
                        // gives no condition.
                        return check ? "(" + string.Join(" OR ", column.Split(',').Select(c => c.Trim() + " <> 0")) + ")" : null;
                    }
                    decimal number;
                    if (values.Count == 1 && decimal.TryParse(first, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                    {
                        // A single value such as 12.50 is written with an invariant decimal point
                        // as "col = 12.50".
                        return string.Format("{0} = {1}", column, number.ToString(CultureInfo.InvariantCulture));
                    }
                    // Several values or non-numeric text fall back to a quoted IN list.
                    return string.Format("{0} IN ({1})", column, string.Join(",", values.Select(v => Quote(Text(v)))));
            }
            // Reached only for a value outside the eleven base values; such a field is skipped.
            return null;
        }

        private static object ValueOf(DynamicObject dy, string key)
        {
            if (dy == null || key == null || !dy.DynamicObjectType.Properties.Contains(key)) return null;
            object value = dy[key];
            // DBNull is turned into null so callers need only one emptiness check.
            return value == DBNull.Value ? null : value;
        }

        private static DateTime Date(object value)
        {
            if (value is DateTime) return (DateTime)value;
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            DateTime d;
            // DateTime.TryParse accepts many layouts; Convert.ToDateTime then tries the current
            // culture.
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : Convert.ToDateTime(text);
        }

        private static string DateLiteral(DateTime date)
        {
            // Midnight gives 'yyyy-MM-dd'; any time of day adds HH:mm:ss inside the quotes.
            return Quote(Text(date));
        }

        /// <summary>A value as it is written in a condition: a date as yyyy-MM-dd (with HH:mm:ss when it has a time).</summary>
        private static string Text(object value)
        {
            if (value is DateTime)
            {
                var date = (DateTime)value;
                return date.ToString(date.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            // Invariant formatting keeps a decimal point regardless of server culture; null
            // becomes "".
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>时刻 HH:mm:ss：日期时间取其时刻，文本能读作时间时亦然，其余原样。</summary>
        private static string TimeText(object value)
        {
            if (value is DateTime) return ((DateTime)value).ToString("HH:mm:ss", CultureInfo.InvariantCulture);
            string text = value == null ? string.Empty : value.ToString().Trim();
            DateTime d;
            // "08:30" gives "08:30:00"; "abc" is returned as "abc".
            return text.Length > 0 && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d.ToString("HH:mm:ss", CultureInfo.InvariantCulture) : text;
        }

        /// <summary>数字原样，其余作为文本。</summary>
        private static string Literal(object value)
        {
            long id;
            string text = Text(value);
            // " 0012" gives 12, because leading whitespace and zeros are accepted; "1.5" is not an
            // integer and becomes '1.5'.
            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out id) ? id.ToString(CultureInfo.InvariantCulture) : Quote(text);
        }

        private static string Quote(string value)
        {
            // Doubling single quotes keeps a value such as O'1 inside its literal as 'O''1'.
            return "'" + value.Replace("'", "''") + "'";
        }

        private static string MulText(IRptParams filter, string key, params string[] properties)
        {
            var rows = ValueOf(filter.FilterParameter.CustomFilter, key) as DynamicObjectCollection;
            var items = new List<string>();
            // With no collection the loop runs over an empty one, and the result is the "全部"
            // resource.
            foreach (DynamicObject row in rows ?? new DynamicObjectCollection(null))
            {
                var item = ValueOf(row, key) as DynamicObject;
                if (item == null) continue;
                // Each chosen item is written as "[01]Gold"; rows without base data are skipped,
                // and items are joined with ";".
                items.Add(string.Format("[{0}]{1}", ValueOf(item, properties[0]) ?? ValueOf(item, properties[1]), ValueOf(item, properties[2]) ?? ValueOf(item, properties[3])));
            }
            return items.Count == 0 ? AllText : string.Join(";", items);
        }
    }
}

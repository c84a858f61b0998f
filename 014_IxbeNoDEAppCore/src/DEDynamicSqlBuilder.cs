/*
 * Builds the SELECT list of a platform dynamic SQL query, letting callers give chosen query fields
 * a custom column alias. DEDynamicSqlBuilder keeps the inherited query building and overrides only
 * BuildSQLSelect. That method reads the inherited SelectFieldKeys and QueryInfo together with the
 * alias map stored at construction, and writes SQLSelect and SQLFields.
 */
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata.QueryElement;
using Kingdee.BOS.Core.SqlBuilder;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.Util;


namespace IxbeNo.DE.App.Core
{
    public class DEDynamicSqlBuilder : DynamicSqlBuilder
    {
        /// <summary>
        /// Maps a select field key to the alias passed to GetSelectFieldName; keys missing from the
        /// map keep the field's default select name. It must not be null when BuildSQLSelect runs,
        /// because ContainsKey is called on it.
        /// </summary>
        public Dictionary<string, string> SelectFieldKeysAs { get; set; }


        public DEDynamicSqlBuilder(Context context, QueryInfo queryInfo, SqlBuilderParameter sqlbuilderparameter, Dictionary<string, string> selectFieldKeysAs)
            : base(context, queryInfo, sqlbuilderparameter)
        {
            this.SelectFieldKeysAs = selectFieldKeysAs;
        }

        /// <summary>
        /// 为方便取值，这个方法里不再使用AppendWithLastAppend，个别实现通过重写这个方法来进行定制
        /// 需要注意SELECT子句也可能引用FROM子句里的参数
        /// </summary>
        protected override void BuildSQLSelect()
        {
            StringBuilder sbSelectFiledKey = new StringBuilder();
            StringBuilder sbFiled = new StringBuilder();
            string strSelect = string.Empty;
            // Duplicate keys are dropped first, so a field that is listed twice yields only one
            // column.
            var items = base.SelectFieldKeys.Distinct<string>().ToList();
            //确定查询字段 
            foreach (string selectFieldKey in items)
            {
                SelectField selectField = this.QueryInfo.GetSelectField(selectFieldKey);
                // Keys that the query info cannot resolve are skipped silently and add nothing to
                // either list.
                if (selectField == null)
                    continue;
                if (((IDictionary<string, string>)SelectFieldKeysAs).ContainsKey(selectFieldKey))
                    strSelect = selectField.GetSelectFieldName(this.SelectFieldKeysAs[selectFieldKey]);
                else
                    strSelect = selectField.GetSelectFieldName();
                // The two builders grow in step: the select text gets the select expression,
                // aliased or not, and the field list gets the bare field name, each followed by a
                // comma.
                sbSelectFiledKey.Append(strSelect).Append(",");
                sbFiled.Append(selectField.FieldName).Append(",");
            }
            // Trims the trailing comma from both builders, so keys A and B turn "a,b," into "a,b".
            // With no usable key, both stay empty.
            if (sbSelectFiledKey.Length > 0)
            {
                sbSelectFiledKey.Remove(sbSelectFiledKey.Length - 1, 1);
                sbFiled.Remove(sbFiled.Length - 1, 1);
            }
            this.SQLSelect = sbSelectFiledKey.ToString();
            this.SQLFields = sbFiled.ToString();
        }
    }
}

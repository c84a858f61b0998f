// Stand-in for the host platform: builds the SQL of a query over a form: the selected fields' columns
// (each under its field key) from the form's header table, with the filter (and order) as given. Built
// from a SqlBuilderParameter, its select clause is BuildSQLSelect's (SQLSelect), which a derived builder
// may make otherwise.
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.QueryElement;

namespace Kingdee.BOS.Core.SqlBuilder
{
    public class DynamicSqlBuilder
    {
        private readonly QueryInfo queryInfo;
        private readonly string filter;
        private readonly string orderBy;
        private readonly List<SelectorItemInfo> selectors;

        public DynamicSqlBuilder(Context ctx, QueryInfo queryInfo, string filter, string orderBy, List<SelectorItemInfo> selectors)
        {
            this.queryInfo = queryInfo;
            this.filter = filter;
            this.orderBy = orderBy;
            this.selectors = selectors ?? new List<SelectorItemInfo>();
        }

        public DynamicSqlBuilder(Context ctx, QueryInfo queryInfo, SqlBuilderParameter parameter)
            : this(ctx, queryInfo, null, null, null)
        {
            SelectFieldKeys = parameter.SelectFieldKeys;
        }

        protected QueryInfo QueryInfo { get { return queryInfo; } }
        protected List<string> SelectFieldKeys { get; private set; }
        public string SQLSelect { get; protected set; }
        public string SQLFields { get; protected set; }

        protected virtual void BuildSQLSelect()
        {
            var fields = SelectFieldKeys.Select(k => queryInfo.GetSelectField(k)).Where(f => f != null).ToList();
            SQLSelect = string.Join(",", fields.Select(f => f.GetSelectFieldName()));
            SQLFields = string.Join(",", fields.Select(f => f.FieldName));
        }

        public string BuildSqlForQuery()
        {
            Entity head = queryInfo.BusinessInfo.Entrys[0];
            if (SelectFieldKeys != null) BuildSQLSelect();
            string cols = SelectFieldKeys != null ? SQLSelect : selectors.Count == 0 ? "*" : string.Join(",", selectors.Select(s =>
            {
                var f = head.Fields.FirstOrDefault(x => string.Equals(x.Key, s.Key, StringComparison.OrdinalIgnoreCase));
                return (f == null ? s.Key : f.FieldName) + " AS " + s.Key;
            }));
            string sql = "SELECT " + cols + " FROM " + head.TableName;
            if (!string.IsNullOrWhiteSpace(filter)) sql += " WHERE " + filter;
            if (!string.IsNullOrWhiteSpace(orderBy)) sql += " ORDER BY " + orderBy;
            return sql;
        }
    }
}

// Stand-in for the host platform: what an entity query reads: the form, its table, a filter and an
// order.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.SqlBuilder
{
    [Serializable]
    public class QueryBuilderParemeter
    {
        public QueryBuilderParemeter()
        {
            IsolationOrgList = new List<long>();
            SelectItems = new List<Kingdee.BOS.Core.Metadata.SelectorItemInfo>();
            SqlParams = new List<SqlParam>();
        }

        /// <summary>The columns read, by key, comma-separated.</summary>
        public void CreateItems(string keys)
        {
            SelectItems = Kingdee.BOS.Core.Metadata.SelectorItemInfo.CreateItems(keys.Split(','));
        }

        public string FormId { get; set; }
        public string TableName { get; set; }
        public Kingdee.BOS.Core.Metadata.BusinessInfo BusinessInfo { get; set; }
        public string FilterClauseWihtKey { get; set; }
        public string OrderByClauseWihtKey { get; set; }
        public List<long> IsolationOrgList { get; set; }
        /// <summary>The values of the filter's parameters.</summary>
        public List<SqlParam> SqlParams { get; set; }
        /// <summary>Data permission and lookup marks; the stand-in checks no data permission.</summary>
        public bool RequiresDataPermission { get; set; }
        public bool IsLookUp { get; set; }
        public List<Kingdee.BOS.Core.Metadata.SelectorItemInfo> SelectItems { get; set; }
        /// <summary>Only approved rows (FDOCUMENTSTATUS 'C').</summary>
        public bool IsShowApproved { get; set; }
        /// <summary>Only rows in use (FFORBIDSTATUS 'A').</summary>
        public bool IsShowUsed { get; set; }
    }
}

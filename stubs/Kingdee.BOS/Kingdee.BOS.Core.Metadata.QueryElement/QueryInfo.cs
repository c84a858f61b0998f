// Stand-in for the host platform: what a query over a form reads: the form's entities and fields
// (its header table and columns).
using System;
using System.Linq;

namespace Kingdee.BOS.Core.Metadata.QueryElement
{
    public class QueryInfo
    {
        public QueryInfo(BusinessInfo businessInfo)
        {
            BusinessInfo = businessInfo;
        }

        public BusinessInfo BusinessInfo { get; private set; }

        /// <summary>The fields the query selects: the header's.</summary>
        public System.Collections.Generic.List<SelectField> SelectFields
        {
            get { return BusinessInfo.Entrys.Take(1).SelectMany(e => e.Fields).Select(f => new SelectField { Key = f.Key, FieldName = f.FieldName, Caption = f.Name }).ToList(); }
        }

        /// <summary>The header field of the key as a select field; null when the form has none.</summary>
        public SelectField GetSelectField(string key)
        {
            var f = BusinessInfo.Entrys[0].Fields.FirstOrDefault(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase));
            return f == null ? null : new SelectField { Key = f.Key, FieldName = f.FieldName };
        }
    }
}

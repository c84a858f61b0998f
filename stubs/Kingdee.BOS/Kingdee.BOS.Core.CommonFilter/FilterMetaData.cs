// Stand-in for the host platform: what a filter grid offers: the compare types (Id is the SQL
// operator), the logics joining rows and the fields it offers.
using System;
using System.Collections.Generic;
using Kingdee.BOS.JSON;

namespace Kingdee.BOS.Core.CommonFilter
{
    [Serializable]
    public class FilterMetaData
    {
        public List<CompareType> CompareTypes { get; private set; } = new List<CompareType>
        {
            new CompareType { Id = "=", Name = "等于" }, new CompareType { Id = "<>", Name = "不等于" },
            new CompareType { Id = ">", Name = "大于" }, new CompareType { Id = ">=", Name = "大于等于" },
            new CompareType { Id = "<", Name = "小于" }, new CompareType { Id = "<=", Name = "小于等于" },
            new CompareType { Id = "LIKE", Name = "包含" }, new CompareType { Id = "NOT LIKE", Name = "不包含" }
        };

        public List<FilterField> FieldList { get; set; } = new List<FilterField>();

        public List<string> Logics { get; private set; } = new List<string> { "AND", "OR" };

        public JSONObject ToJSONObject()
        {
            JSONObject o = new JSONObject();
            o.Put(CommonFilterConst.JSONKey_CompareTypes, CompareTypes);
            o.Put(CommonFilterConst.JSONKey_Logics, Logics);
            return o;
        }
    }
}

// Stand-in for the host platform: a filter's fields and rows. Setting is the rows as JSON, an array of
// {"FieldName": field key, "Compare": compare type id, "Value", "Left", "Right", "Logic": 0 AND / 1 OR};
// the SQL string is the rows in order, each joined to the next by its logic.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS.Core.CommonFilter;
using Newtonsoft.Json.Linq;

namespace Kingdee.BOS.Model.CommonFilter
{
    [Serializable]
    public class FilterObject
    {
        public FilterMetaData FilterMetaData { get; set; }
        public List<FilterField> AllFilterFieldList { get; set; }
        public List<FilterRow> FilterRows { get; private set; } = new List<FilterRow>();
        public string SelectEntity { get; private set; }

        public List<FilterField> GetAllFilterFieldList()
        {
            return AllFilterFieldList;
        }

        public List<FilterRow> GetFilterRows()
        {
            return FilterRows;
        }

        public void SetSelectEntity(string keys)
        {
            SelectEntity = keys;
        }

        /// <summary>The rows as JSON; rows naming a field the filter does not hold are dropped.</summary>
        public string Setting
        {
            get
            {
                return new JArray(FilterRows.Select(r => new JObject { ["FieldName"] = r.FilterField.Key, ["Compare"] = r.CompareType.Id,
                    ["Value"] = r.Value, ["Left"] = r.LeftBracket, ["Right"] = r.RightBracket, ["Logic"] = r.Logic })).ToString(Newtonsoft.Json.Formatting.None);
            }
            set
            {
                FilterRows = new List<FilterRow>();
                foreach (JObject o in JArray.Parse(value))
                {
                    FilterField filterField = (AllFilterFieldList ?? new List<FilterField>()).FirstOrDefault(f => f.Key == (string)o["FieldName"]);
                    if (filterField == null) continue;
                    string compare = (string)o["Compare"] ?? "=";
                    CompareType type = FilterMetaData == null ? null : FilterMetaData.CompareTypes.FirstOrDefault(c => c.Id == compare);
                    FilterRows.Add(new FilterRow { RowIndex = FilterRows.Count + 1, FilterField = filterField, CompareType = type ?? new CompareType { Id = compare },
                        Value = (string)o["Value"], LeftBracket = (string)o["Left"] ?? "", RightBracket = (string)o["Right"] ?? "", Logic = (int?)o["Logic"] ?? 0 });
                }
            }
        }

        /// <summary>The rows as SQL; values are quoted (quotes doubled), LIKE ones as %value%.</summary>
        public string GetFilterSQLString(Context ctx, DateTime? userNow)
        {
            StringBuilder sql = new StringBuilder();
            for (int i = 0; i < FilterRows.Count; i++)
            {
                FilterRow r = FilterRows[i];
                if (i > 0) sql.Append(FilterRows[i - 1].Logic == 1 ? " OR " : " AND ");
                string value = (r.Value ?? "").Replace("'", "''");
                if (r.CompareType.Id.EndsWith("LIKE")) value = "%" + value + "%";
                sql.AppendFormat("{0}{1} {2} '{3}'{4}", r.LeftBracket, r.FilterField.FieldName, r.CompareType.Id, value, r.RightBracket);
            }
            return sql.ToString();
        }
    }
}

/*
 * Equality comparer for DynamicObject rows. Two rows count as equal when each named property (one
 * or two of them) has the same string form. SquareUpPinCardToRefundConvert uses it with Distinct
 * to group source rows by settlement type.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.App.CRM.ServicePlugIn
{
    /// <summary>
    /// 源单明细比较类，用于按照比较字段进行分组行
    /// </summary>
    [Description("源单明细比较类，用于按照结算方式汇总")]
    public class SrcEntryComparer : IEqualityComparer<DynamicObject>
    {
        private List<string> listProp = new List<string>();

        public SrcEntryComparer(string propName)
        {
            listProp.Add(propName);
        }

        public SrcEntryComparer(string propName1, string propName2)
        {
            listProp.Add(propName1);
            listProp.Add(propName2);
        }

        public bool Equals(DynamicObject x, DynamicObject y)
        {
            // If either row is null the comparison is false, even when both are null.
            if (x == null || y == null)
            {
                return false;
            }
            foreach (var propName in listProp)
            {
                var xValue = x[propName];
                var yValue = y[propName];
                // A property that is null on either side is skipped and counts as a match, e.g. x
                // = "5" and y = null are equal on that property.
                if (xValue != null && yValue != null && (xValue.ToString() != yValue.ToString()))
                {
                    return false;
                }
            }
            return true;
        }

        public int GetHashCode(DynamicObject obj)
        {
            // The hash comes from the whole object's ToString result; LINQ Distinct calls Equals
            // only on items whose hashes match.
            return obj.ToString().GetHashCode();
        }
    }
}

/*
 * Compares DynamicObjects on one or two named properties by their string values, so that LINQ
 * grouping or distinct operations can treat matching entries as one.
 */
using Kingdee.BOS.Orm.DataEntity;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn
{
    [Description("源单明细比较类，用于按照结算方式汇总")]
    public class SrcEntryComparer : IEqualityComparer<DynamicObject>
    {
        List<string> listProp = new List<string>();

        public SrcEntryComparer(string propName)
        {
            listProp.Add(propName);
        }

        public SrcEntryComparer(string propName1, string propName2)
        {
            listProp.Add(propName1);
            listProp.Add(propName2);
        }
        /// <summary>
        /// Null objects are never equal. A property that is null on either side is skipped, so "3"
        /// against null passes, and objects whose compared properties are all null count as equal.
        /// </summary>
        public bool Equals(DynamicObject x, DynamicObject y)
        {
            if (x == null || y == null)
            {
                return false;
            }
            foreach (string propName in listProp)
            {
                object valueX = x[propName];
                object valueY = y[propName];
                if (valueX == null || valueY == null)
                {
                    continue;
                }
                if (valueX.ToString() != valueY.ToString())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The hash comes from the whole object's ToString, not from the compared properties.
        /// </summary>
        public int GetHashCode(DynamicObject obj)
        {
            return obj.ToString().GetHashCode();
        }
    }
}

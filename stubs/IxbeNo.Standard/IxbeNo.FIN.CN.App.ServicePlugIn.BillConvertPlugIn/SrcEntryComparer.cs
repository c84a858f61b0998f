// Stand-in for the platform maker's standard modules: the cash module's comparer of source entry
// rows by the values of one or more of their properties (compared as text).
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.FIN.CN.App.ServicePlugIn.BillConvertPlugIn
{
    public class SrcEntryComparer : IEqualityComparer<DynamicObject>
    {
        private readonly List<string> keys;

        public SrcEntryComparer(string key) : this(new List<string> { key }) { }

        public SrcEntryComparer(List<string> keys)
        {
            this.keys = keys;
        }

        public bool Equals(DynamicObject x, DynamicObject y)
        {
            return keys.All(k => string.Equals(Convert.ToString(x[k]), Convert.ToString(y[k])));
        }

        public int GetHashCode(DynamicObject row)
        {
            return string.Join("\u0001", keys.Select(k => Convert.ToString(row[k]))).GetHashCode();
        }
    }
}

// Stand-in for the host platform: bill numbering: FORMID-yyyyMMdd-NNNN, numbered on from the
// last number this process handed out for the form and day.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.App.Core
{
    public class BusinessDataService
    {
        private static readonly Dictionary<string, int> last = new Dictionary<string, int>();

        /// <summary>One number per data object, in their order.</summary>
        public List<BillNoInfo> GetBillNo(Context ctx, BusinessInfo info, DynamicObject[] dataObjects, Dictionary<string, object> options, string ruleId = null)
        {
            var result = new List<BillNoInfo>();
            string prefix = info.GetForm().Id + "-" + DateTime.Now.ToString("yyyyMMdd") + "-";
            lock (last)
            {
                int n;
                last.TryGetValue(prefix, out n);
                for (int i = 0; i < dataObjects.Length; i++) result.Add(new BillNoInfo { BillNo = prefix + (++n).ToString("0000") });
                last[prefix] = n;
            }
            return result;
        }
    }
}

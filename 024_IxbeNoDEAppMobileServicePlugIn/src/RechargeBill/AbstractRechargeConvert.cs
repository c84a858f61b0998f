/*
 * Supplies the source data for recharge-bill conversions: the distinct source bill ids of the
 * given entries select recharge bills, and their recharge amounts are summed into one row per
 * FPAYTYPE.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Core.PlugInProxy;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.RechargeBill
{
    [Kingdee.BOS.Util.HotUpdate]
    public abstract class AbstractRechargeConvert : AbstractCommonConvert
    {
        protected override DynamicObjectCollection GetSourceBill(Context ctx , DynamicObjectCollection sourceEntry)
        {
            List<long> srcBills= new List<long>();
            foreach(DynamicObject item in sourceEntry)
            {
                // Duplicate ids are dropped, so entries from bills 3, 3 and 4 give IN (3,4).
                var tempID = Convert.ToInt32(item["SRCBILLID"]);
                if(!srcBills.Contains(tempID))
                {
                    srcBills.Add(tempID);
                }
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"SELECT FPAYTYPE,SUM(FRECHARGEAMOUNT) FRECHARGEAMOUNT FROM T_MOB_RechargeBill WHERE FID IN ({string.Join(",",srcBills)}) GROUP BY FPAYTYPE");
            return DBUtils.ExecuteDynamicObject(ctx, sb.ToString());
        }
    }
}

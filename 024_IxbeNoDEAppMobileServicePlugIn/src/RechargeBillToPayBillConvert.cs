/*
 * Rebuilds the payment bill entries after the recharge-to-payment conversion creates its links.
 * Existing PAYBILLENTRY rows are cleared, and one row is created per settlement type found in
 * PAYBILLSRCENTRY, holding the sum of REALPAYAMOUNT for that type and a fixed purpose id.
 * GetSourceBillOrgSupplierID then finds the supplier tied to the receipt organization of the
 * newest source recharge bill that has one. That id becomes both the receiving unit and the
 * contact unit on the head.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn
{
    [Description("充值单—付款单，单据转换插件")]
    [Kingdee.BOS.Util.HotUpdate]
    public class RechargeBillToPayBillConvert : RechargeBill.AbstractRechargeConvert
    {
        /// <summary>
        /// Purpose base-data id written to every new entry row through FPURPOSEID.
        /// </summary>
        const long purposeId = 20018;
        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            base.OnAfterCreateLink(e);
            var headExtendEntities = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");
            var _proxy = GetModelProxy(e);
            foreach (var extendEnt in headExtendEntities)
            {
                // The proxy is pointed at each target bill in turn before its rows and head fields
                // are set.
                _proxy.DataObject = extendEnt.DataEntity;
                var targetRowCol = extendEnt.DataEntity["PAYBILLENTRY"] as DynamicObjectCollection;
                if (targetRowCol != null && targetRowCol.Count > 0)
                {
                    // Clearing first lets the index i, starting at 0, address exactly the rows
                    // created below.
                    targetRowCol.Clear();
                }
                DynamicObjectCollection sourceEntry = extendEnt.DataEntity["PAYBILLSRCENTRY"] as DynamicObjectCollection;
                // Deduplicates the source entries with SrcEntryComparer on the settlement type
                // key; each remaining entry gets one target row.
                var groupData = sourceEntry.Distinct(new SrcEntryComparer("SRCSETTLETYPEID_ID"));
                int i = 0;
                foreach (var data in groupData)
                {
                    var entity = e.TargetBusinessInfo.Entrys.FirstOrDefault(c => c.EntryName.Equals("PAYBILLENTRY", StringComparison.OrdinalIgnoreCase));
                    _proxy.CreateNewEntryRow(entity, i);
                    // Sums all source entries with the same settlement type id, compared as
                    // strings: type 2 entries of 40 and 60 and a type 5 entry of 10 give rows of
                    // 100 and 10.
                    var totalamt = sourceEntry.Where(d => d["SRCSETTLETYPEID_ID"].ToString() == data["SRCSETTLETYPEID_ID"].ToString()).Sum(d => Convert.ToDecimal(d["REALPAYAMOUNT"]));
                    // Relies on CreateNewEntryRow having added row i to this same collection.
                    targetRowCol[i]["SETTLETYPEID_ID"] = data["SRCSETTLETYPEID_ID"];
                    targetRowCol[i]["SETTLETYPEID"] = data["SRCSETTLETYPEID"];
                    targetRowCol[i]["PAYTOTALAMOUNTFOR"] = totalamt;
                    SetBillEntryField(this.Context, e.TargetBusinessInfo.GetField("FPURPOSEID") as BaseDataField, targetRowCol[i], purposeId);
                    i++;
                }
                // The same supplier id is used for receiver and payer; it is 0 when no source bill
                // has a matching supplier.
                var billOrgSupId= GetSourceBillOrgSupplierID(this.Context, sourceEntry);
                var receiverId = billOrgSupId;
                SetBillHeadField(this.Context, _proxy, e.TargetBusinessInfo.GetField("FRECTUNIT") as BaseDataField, "RECTUNIT", receiverId);
                var payerId = billOrgSupId;
                SetBillHeadField(this.Context, _proxy, e.TargetBusinessInfo.GetField("FCONTACTUNIT") as BaseDataField, "CONTACTUNIT", payerId);
            }
        }

        protected override long GetSourceBillOrgSupplierID(Context ctx, DynamicObjectCollection sourceEntry)
        {
            List<long> srcBills = new List<long>();
            foreach (DynamicObject item in sourceEntry)
            {
                var tempID = Convert.ToInt32(item["SRCBILLID"]);
                if (!srcBills.Contains(tempID))
                {
                    srcBills.Add(tempID);
                }
            }
            StringBuilder sb = new StringBuilder();
            // Joins the deduplicated source recharge bills to suppliers whose FCORRESPONDORGID
            // equals the bill's nonzero FRECEIPTORG, drops rows without a supplier and keeps the
            // one with the latest FDATE.
            sb.AppendLine($@"
SELECT TOP 1 BS.FSUPPLIERID
FROM T_MOB_RechargeBill MRB
LEFT JOIN T_BD_SUPPLIER BS ON BS.FCORRESPONDORGID=MRB.FRECEIPTORG AND MRB.FRECEIPTORG!=0
WHERE BS.FSUPPLIERID IS NOT NULL AND MRB.FID IN ({string.Join(",", srcBills)})
ORDER BY MRB.FDATE DESC
");
            var dataCol = DBUtils.ExecuteDynamicObject(ctx, sb.ToString());
            if (dataCol.Count > 0)
            {
                return Convert.ToInt64(dataCol[0]["FSUPPLIERID"]);
            }
            return 0;
        }
    }
}

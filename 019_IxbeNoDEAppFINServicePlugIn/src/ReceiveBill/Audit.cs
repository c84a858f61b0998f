/*
 * When receipt bills are audited, finds each source entry of type CRM_ReceivableNote and updates
 * the agreement that the note belongs to. The entry's real received amount is added to the
 * agreement's FSettleAmount. If the bill date is later than the entry's expiry, FBadCount is
 * raised by one. Each agreement is saved separately per entry.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;


namespace IxbeNo.DE.App.FIN.ServicePlugIn.ReceiveBill
{
    [Description("核销单据审核时调用")]
    public class Audit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// These field keys are added so the operation loads the source bill type, number, dates
        /// and amount that EndOperationTransaction reads.
        /// </summary>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            e.FieldKeys.Add("FSRCBILLTYPEID");
            e.FieldKeys.Add("FSRCBILLNO");
            e.FieldKeys.Add("FDATE");
            e.FieldKeys.Add("FEXPIRY");
            e.FieldKeys.Add("FREALRECAMOUNT");
            base.OnPreparePropertys(e);
        }

        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            List<DynamicObject> bills = new List<DynamicObject>(e.DataEntitys);
            bills.ForEach(bill =>
            {
                List<DynamicObject> srcEntries = new List<DynamicObject>(bill["RECEIVEBILLSRCENTRY"] as DynamicObjectCollection);
                srcEntries.ForEach(entry =>
                {
                    // Entries from any other source bill type are skipped without loading or
                    // saving anything.
                    if (!entry["SrcBillTypeID"].Equals("CRM_ReceivableNote"))
                    {
                        return;
                    }
                    string srcBillNo = Convert.ToString(entry["SRCBILLNO"]);
                    OQLFilter filter = new OQLFilter();
                    OQLFilterHeadEntityItem filterItem = new OQLFilterHeadEntityItem();
                    filterItem.EntityKey = "CRM_AGREEMANAGE";
                    // Single quotes in the bill number are doubled so that it stays one SQL string
                    // literal inside the subquery.
                    filterItem.FilterString = string.Format(" FID = (SELECT FAGREEID FROM T_CRM_RECEIVABLENOTE WHERE FBILLNO='{0}') ", srcBillNo.Replace("'", "''"));
                    filter.Add(filterItem);
                    DynamicObject[] agreements = BusinessDataServiceHelper.Load(this.Context, "CRM_AgreeManage", null, filter);
                    if (agreements.Count() > 0)
                    {
                        // Only the first loaded agreement is changed. For example, a settled
                        // amount of 1000 with a received amount of 200 becomes 1200.
                        agreements[0]["FSettleAmount"] = Convert.ToDecimal(agreements[0]["FSettleAmount"]) + Convert.ToDecimal(entry["REALRECAMOUNT"]);
                        // The check is strictly later: a bill dated on the expiry day itself does
                        // not raise FBadCount.
                        if (Convert.ToDateTime(bill["DATE"]) > Convert.ToDateTime(entry["EXPIRY"]))
                        {
                            agreements[0]["FBadCount"] = Convert.ToInt32(agreements[0]["FBadCount"]) + 1;
                        }
                    }
                    // Save runs once per matching entry, so two entries tied to the same agreement
                    // load and save it twice in turn.
                    BusinessDataServiceHelper.Save(this.Context, agreements);
                });
            });
        }
    }
}

/*
 * Mirrors the audit plug-in when receipt bills are unaudited. For each source entry of type
 * CRM_ReceivableNote, it loads the agreement that the note references and subtracts the entry's
 * real received amount from FSettleAmount. It lowers FBadCount by one when the bill date is later
 * than the entry's expiry, then saves the agreement. The same date and amount checks as at audit
 * undo the audit's changes.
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
    [Description("核销单据反审核时调用")]
    public class UnAudit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// These keys make the operation load the source type, number, dates and amount that
        /// EndOperationTransaction reads.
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
                    // Only entries whose source type is CRM_ReceivableNote change an agreement.
                    if (!entry["SrcBillTypeID"].Equals("CRM_ReceivableNote"))
                    {
                        return;
                    }
                    string srcBillNo = Convert.ToString(entry["SRCBILLNO"]);
                    OQLFilter filter = new OQLFilter();
                    OQLFilterHeadEntityItem filterItem = new OQLFilterHeadEntityItem();
                    filterItem.EntityKey = "CRM_AGREEMANAGE";
                    // Quotes in the bill number are doubled so the value stays inside the SQL
                    // literal.
                    filterItem.FilterString = string.Format(" FID = (SELECT FAGREEID FROM T_CRM_RECEIVABLENOTE WHERE FBILLNO='{0}') ", srcBillNo.Replace("'", "''"));
                    filter.Add(filterItem);
                    DynamicObject[] agreements = BusinessDataServiceHelper.Load(this.Context, "CRM_AgreeManage", null, filter);
                    if (agreements.Count() > 0)
                    {
                        // For example, a settled amount of 1200 with a received amount of 200
                        // drops back to 1000. Nothing here stops the result from going below zero.
                        agreements[0]["FSettleAmount"] = Convert.ToDecimal(agreements[0]["FSettleAmount"]) - Convert.ToDecimal(entry["REALRECAMOUNT"]);
                        // This is the same strict comparison used at audit, so FBadCount is
                        // decremented only for bills that were counted late.
                        if (Convert.ToDateTime(bill["DATE"]) > Convert.ToDateTime(entry["EXPIRY"]))
                        {
                            agreements[0]["FBadCount"] = Convert.ToInt32(agreements[0]["FBadCount"]) - 1;
                        }
                    }
                    // Each matching entry triggers its own save, even when several entries point
                    // to the same agreement.
                    BusinessDataServiceHelper.Save(this.Context, agreements);
                });
            });
        }
    }
}

/*
 * Undoes the card amounts written by the invoicing bill's audit. For each entry of
 * CRM_MAKEINVOICEENTRY it builds an UPDATE that moves MakeAmount from invoiced back to uninvoiced
 * on the entry's card in T_CRM_GUESTCARD. It then runs all of them as one batch.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.MakeInvoice
{
    /// <summary>
    /// 开票单据反审核操作时插件
    /// </summary>
    [Description("开票单据反审核操作时插件")]
    public class UnAudit : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractOperationServicePlugIn
    {
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            var sqlList = new List<string>();
            e.DataEntitys.ToList().ForEach(f =>
            {
                var entries = f["CRM_MAKEINVOICEENTRY"] as DynamicObjectCollection;
                foreach (var entry in entries)
                {
                    var id = Convert.ToInt32(entry["GuestCardId_Id"]);//会员卡ID
                    var amount = Convert.ToDecimal(entry["MakeAmount"]);
                    // This mirrors the audit statement: with 100 invoiced and 400 uninvoiced,
                    // unauditing an entry of 100 leaves 0 and 500.
                    sqlList.Add(
                        $"UPDATE T_CRM_GUESTCARD SET FINVOICEDAMOUNT=FINVOICEDAMOUNT-{amount},FUNINVOICEDAMOUNT=FUNINVOICEDAMOUNT+{amount} WHERE FID={id}"
                        ); //把开票金额更新到主表中去
                }
            });
            DBUtils.ExecuteBatch(this.Context, sqlList, sqlList.Count);
        }

        /// <summary>
        /// 单据属性赋值
        /// </summary>
        /// <param name="e">PreparePropertysEventArgs</param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // These keys load the card id and amount read from each entry.
            base.OnPreparePropertys(e);
            e.FieldKeys.Add("FGUESTCARDID");
            e.FieldKeys.Add("FMAKEAMOUNT");
        }
    }
}

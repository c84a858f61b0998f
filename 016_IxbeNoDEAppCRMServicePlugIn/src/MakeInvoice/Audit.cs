/*
 * Posts invoiced amounts onto member cards when an invoicing bill is audited. Every entry row of
 * CRM_MAKEINVOICEENTRY yields one UPDATE on T_CRM_GUESTCARD for its card, and all statements run
 * in one batch after the base transaction step. OnPreparePropertys loads the card and amount
 * fields the loop reads.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.MakeInvoice
{
    /// <summary>
    /// 开票单据审核操作时插件
    /// </summary>
    [Description("开票单据审核操作时插件")]
    public class Audit : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractOperationServicePlugIn
    {

        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            var sqlList = new List<string>();
            // A card that appears on several entries is updated once per entry, so its amounts add
            // up.
            e.DataEntitys.ToList().ForEach(f =>
            {            
                var entries = f["CRM_MAKEINVOICEENTRY"] as DynamicObjectCollection;
                foreach (var entry in entries)
                {
                    var id = Convert.ToInt32(entry["GuestCardId_Id"]);//会员卡ID
                    var amount= Convert.ToDecimal(entry["MakeAmount"]);
                    // The amount moves from uninvoiced to invoiced, e.g. 100 on a card with 0
                    // invoiced and 500 uninvoiced leaves 100 and 400; UnAudit reverses it.
                    sqlList.Add(
                        $"UPDATE T_CRM_GUESTCARD SET FINVOICEDAMOUNT=FINVOICEDAMOUNT+{amount},FUNINVOICEDAMOUNT=FUNINVOICEDAMOUNT-{amount} WHERE FID={id}"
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
            base.OnPreparePropertys(e);
            e.FieldKeys.Add("FGUESTCARDID");
            e.FieldKeys.Add("FMAKEAMOUNT");
        }

    }
}

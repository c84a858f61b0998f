/*
 * Blocks unauditing of revenue bookkeeping bills that already have vouchers. Before the
 * operation's transaction begins, each bill is checked with CommonServiceHelper.IsBuildVoucher.
 * The numbers of all bills that have vouchers are gathered into one comma-separated list. If the
 * list is not empty, the operation is cancelled and an exception carrying that list is thrown, so
 * base.BeginOperationTransaction runs only when no bill has a voucher.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.ServiceHelper;
using System;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("营收-财务记账单反审核插件")]
    public class RevenueFinancialUnAudit : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractOperationServicePlugIn
    {
        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            if (e.DataEntitys.Count() > 0)
            {
                var billNos = "";
                foreach (var item in e.DataEntitys)
                {
                    var isBuildVoucher = IxbeNo.DE.ServiceHelper.CommonServiceHelper.IsBuildVoucher(this.Context, "JALMEREN_RevenueFinancial", Convert.ToInt64(item["Id"]));
                    if (isBuildVoucher)
                    {
                        // Each number is followed by a comma, and the last one is trimmed off when
                        // the message is built.
                        billNos += item["FBillNo"].ToString() + ",";
                    }
                }
                if (!string.IsNullOrEmpty(billNos))
                {
                    e.CancelOperation = true;
                    var message = string.Format("单据编号为{0}的营收-财务记账单已经生成了凭证，请先删除凭证！", billNos.TrimEnd(','));

                    throw new Exception(message);

                }
            }
            base.BeginOperationTransaction(e);
        }
    }
}

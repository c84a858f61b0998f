/*
 * Form plug-in that extends the base purchase expense allocation plug-in so that
 * DE_SCMS_ALLOTRECEIPT bills can also generate this bill.
 */
using System;
using System.ComponentModel;

namespace IxbeNo.DE.FIN.HS.Business.PlugIn
{
    [Description("采购费用分配表单插件")]
    public class PurchaseExpenseAllocationEdit : IxbeNo.FIN.HS.Business.PlugIn.PurchaseExpenseAllocationEdit
    {
        /// <summary>
        /// 检查单据类型是否可以生成本单据
        /// </summary>
        /// <param name="billForm">FID</param>
        /// <returns></returns>
        public override bool CheckBillFormDirection(string billForm)
        {
            // The input is upper-cased, so any casing of DE_SCMS_ALLOTRECEIPT is accepted; every
            // other bill form falls through to the base check.
            if (billForm.ToUpperInvariant() == "DE_SCMS_ALLOTRECEIPT")
            {
                return true;
            }
            return base.CheckBillFormDirection(billForm);
        }
    }
}

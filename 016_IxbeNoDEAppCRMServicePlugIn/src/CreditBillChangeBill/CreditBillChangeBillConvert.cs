/*
 * Restricts the credit bills offered for conversion to those whose number is not already the
 * source (FSRCBILLID) of a change bill, so each credit bill can produce at most one change bill.
 */
using System.ComponentModel;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.CreditBillChangeBill
{
    /// <summary>
    /// 挂账账单变更单据转换插件
    /// </summary>
    [Description("挂账账单变更单据--单据转换插件")]
    public class CreditBillChangeBillConvert : AbstractDECommonConvert
    {
        /// <summary>
        /// 过滤已生成变更单的挂账账单
        /// </summary>
        /// <param name="e"></param>
        public override void OnParseFilterOptions(ParseFilterOptionsEventArgs e)
        {
            base.OnParseFilterOptions(e);
            // Without an existing filter the condition stands alone; otherwise it is ANDed, in
            // parentheses, onto the base filter.
            if (string.IsNullOrEmpty(e.FilterOptionsSQL))
            {
                e.FilterOptionsSQL = " FBILLNO not in (select FSRCBILLID from T_CRM_CreditBillChangeBill )";
                return;
            }
            e.FilterOptionsSQL += " and (FBILLNO not in (select FSRCBILLID from T_CRM_CreditBillChangeBill ))";
        }
    }
}

/*
 * Before the upper-limit check runs for a writeback through one specific conversion rule each from
 * a DE_SCMH_ApplyGoodsSum or DE_SCMS_ApplyGools bill, this decides whether to cancel that check.
 * It cancels when the application org has FChkSendExcess on and FAllowOverSendType at 0. Since
 * these default to false and 0, an unset org never cancels.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.BusinessFlow.PlugIn;
using Kingdee.BOS.Core.BusinessFlow.PlugIn.Args;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    /// <summary>
    /// 门店要货汇总单-到配送出库单反写校验
    /// </summary>
    [Description("门店要货汇总单-到配送出库单反写校验")]
    public class AskGoodsSumToOutStockWritebackCheck : AbstractBusinessFlowServicePlugIn
    {
        public override void BeforeCheckHighLimit(BeforeCheckHighLimitEventArgs e)
        {
            if ((e.SourceBusinessInfo.GetForm().Id == "DE_SCMH_ApplyGoodsSum" && e.Rule.Id == "be27eae7-34ab-471e-81ab-6fd8ea256a92")
                || ((e.SourceBusinessInfo.GetForm().Id == "DE_SCMS_ApplyGools" && e.Rule.Id == "37a63477-1cdd-4264-87cd-f4f9b9e1aa9a")))
            {
                long applicationOrgId=0;

                // The summary form takes the org from the current active source row, and the other
                // form takes it from the source bill header.
                if (e.SourceBusinessInfo.GetForm().Id == "DE_SCMH_ApplyGoodsSum")
                {
                    applicationOrgId = Convert.ToInt64(e.SourceActiveRow["FApplicationOrgId_Id"]);
                }
                else
                {
                    applicationOrgId = Convert.ToInt64(e.SourceDataObject["ApplicationOrgId_Id"]);
                }

                bool chkSendExcess = CommonServiceHelper.GetSystemParamValue<bool>(Context, applicationOrgId, "DE_SCMS_SystemParameter", "FChkSendExcess", false);
                int allowOverSendType = CommonServiceHelper.GetSystemParamValue<int>(Context, applicationOrgId, "DE_SCMS_SystemParameter", "FAllowOverSendType", 0);
                if (chkSendExcess && allowOverSendType == 0)
                {
                    e.Cancel = true;
                }
            }
        }
    }
}

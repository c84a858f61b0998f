/*
 * Shows a notice on the coupon registration rule list after a forbid or unaudit operation fails,
 * saying the rule is already referenced or, for unaudit, already has coupon entities.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 券注册发行规则列表插件
    /// </summary>
    [Description("券注册发行规则列表插件")]
    public class CRMCouponRegisterList : AbstractListPlugIn
    {
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            // Operation codes are compared in upper case, so the casing of the code does not
            // matter, and only failed results trigger a message.
            if (e.Operation.Operation.ToUpper() == "FORBID" && !e.OperationResult.IsSuccess)
            {
                this.View.ShowErrMessage("禁用失败!已禁用或被被其他营销活动所引用!", "", MessageBoxType.Notice);
            }
            if (e.Operation.Operation.ToUpper() == "UNAUDIT" && !e.OperationResult.IsSuccess)
            {
                this.View.ShowErrMessage("所选券规则已被其他营销活动所引用或已经生成了券实体，不允许反审核。", "", MessageBoxType.Notice);
            }
        }
    }
}

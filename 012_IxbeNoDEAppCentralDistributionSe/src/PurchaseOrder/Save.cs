/*
 * Adds an OrderPayStatusValidator to the save operation, set to check each bill at the FBillHead
 * entity, after the base call. The rules being checked live in that validator.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Validation;
using IxbeNo.DE.App.CentralDistribution.ServicePlugIn.Validators;
using System.ComponentModel;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.PurchaseOrder
{
    /// <summary>
    /// 采购订单单据保存操作，添加付款状态校验
    /// </summary>
    [Description("采购订单保存操作服务端插件")]
    public class Save: AbstractOperationServicePlugIn
    {
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            base.OnAddValidators(e);
            AbstractValidator validator = new OrderPayStatusValidator();
            validator.EntityKey = "FBillHead";
            e.Validators.Add( validator );
        }
    }
}

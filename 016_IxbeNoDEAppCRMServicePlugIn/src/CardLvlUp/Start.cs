/*
 * Before the card-upgrade start operation runs, adds a SingleRuleValidator bound to the bill head,
 * so its Validate receives the head entities being started.
 */
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn;

using IxbeNo.DE.App.CRM.ServicePlugIn.Validators;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;


namespace IxbeNo.DE.App.CRM.ServicePlugIn.CardLvlUp
{
    /// <summary>
    /// 卡升级启动操作插件
    /// </summary>
    [Description("卡升级启动操作插件")]
    public class Start : AbstractOperationServicePlugIn
    {
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            base.OnAddValidators(e);
            e.Validators.Add(new SingleRuleValidator() { EntityKey = "FBillHead" });
        }
    }
}

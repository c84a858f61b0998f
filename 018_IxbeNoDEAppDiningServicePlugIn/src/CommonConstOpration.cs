/*
 * Operation plug-in for common default items. It loads the document and forbid status fields and
 * registers CommonConstAuditValidator to check the operation.
 */
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using IxbeNo.DE.App.Dining.ServicePlugIn.Validators;

namespace IxbeNo.DE.App.Dining.ServicePlugIn
{
    [Description("常用默认项审核/反禁用时校验插件")]
    public class CommonConstOpration : AbstractOperationServicePlugIn
    {
        public override void OnPrepareOperationServiceOption(OnPrepareOperationServiceEventArgs e)
        {
            base.OnPrepareOperationServiceOption(e);
        }

        /// <summary>
        /// Adds the status fields to the properties loaded for the operation, so they are present
        /// on the entities the validator receives.
        /// </summary>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {

            e.FieldKeys.Add("FDocumentStatus");
            e.FieldKeys.Add("FForbidStatus");

        }

        public override void OnAddValidators(AddValidatorsEventArgs e)
        {

            e.Validators.Add(new CommonConstAuditValidator());
        }
    }
}

// Stand-in for the platform maker's standard modules: the manufacturing module's save operation of
// operation reports, as a service plug-in base: its validators are those SetValidator leaves in
// `validators` (none by default). The operation infos of the reports' rows (lstOpInfos), which the
// module reads from its operation plans, stay empty here: the stand-in has no operation plans.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.MFG.SFC.App.ServicePlugIn.OptRpt
{
    public class Save : AbstractOperationServicePlugIn
    {
        protected List<AbstractValidator> validators = new List<AbstractValidator>();
        protected List<DynamicObject> lstOpInfos = new List<DynamicObject>();

        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            base.OnAddValidators(e);
            SetValidator(e);
            e.Validators.AddRange(validators);
        }

        protected virtual void SetValidator(AddValidatorsEventArgs e)
        {
        }
    }
}

/*
 * Serializable report plug-in base that hooks PreOpenForm so derived system reports pass the event
 * to CYLicenseVerifier.CheckViewOnlyOperation.
 */
using System;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;

namespace IxbeNo.DE.Core.PlugIn
{
    [Serializable]
    public abstract class AbstractCYSysReportPlugIn : AbstractSysReportPlugIn
    {
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);
            // The check runs after the base handler, so a derived report that overrides
            // PreOpenForm must call base to keep it.
            CYLicenseVerifier.CheckViewOnlyOperation(e);
        }
    }
}

// Stand-in for the platform maker's standard modules: the manufacturing module's un-audit operation
// of operation reports, as a service plug-in base. The stand-in adds nothing to the platform's
// un-audit.
using System;
using Kingdee.BOS.Core.DynamicForm.PlugIn;

namespace IxbeNo.MFG.SFC.App.ServicePlugIn.OptRpt
{
    public class UnAudit : AbstractOperationServicePlugIn
    {
    }
}

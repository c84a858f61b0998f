// Stand-in for the platform maker's standard modules: the manufacturing module's business services
// of its forms, as a conversion runs them on the target bills.
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata.FormElement;
using IxbeNo.Core.MFG.BizService.ServiceExpr;

namespace IxbeNo.Core.MFG
{
    public static class MFGFormBusinessUtil
    {
        /// <summary>The date calculation by work calendar ("DateCalcWithWorkCal") of the expression.</summary>
        public static FormBusinessService CreateDateCalcWithWorkCalService(Context ctx, DateCalcByCalendarExpr expr)
        {
            return new DateCalcWithWorkCalService(expr);
        }
    }
}

using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.VerificationHelper;

namespace IxbeNo.DE.Core.PlugIn
{
    /// <summary>
    /// Licence check the CY plug-in bases run when a form opens: a user whom the platform's licence
    /// service counts as view-only (query-only licence) may only view, so the form is opened in
    /// view state whatever state it was asked for.
    /// </summary>
    public static class CYLicenseVerifier
    {
        public static void CheckViewOnlyOperation(PreOpenFormEventArgs e)
        {
            if (LicenseVerifier.IsViewOnlyUser(e.Context))
            {
                e.OpenParameter.Status = OperationStatus.VIEW;
            }
        }
    }
}

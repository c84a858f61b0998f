/*
 * Exposes each IApiAuthenticationService operation as a static method that needs only a Context.
 * Every method follows the same order: it gets a service instance from ServiceFactory for the
 * given context, forwards its arguments unchanged, and passes the instance to
 * ServiceFactory.CloseService in a finally block. That block runs whether the call returns or
 * throws. No state is kept between calls, so each call opens and closes its own instance.
 */
using Kingdee.BOS;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;

namespace IxbeNo.DE.ServiceHelper
{
    public class ApiAuthenticationServiceHelper
    {
        /// <summary>
        /// The ref message is aliased straight through to the service. Any text the service writes
        /// into it is visible to the caller as soon as it is written, alongside the bool result.
        /// </summary>
        public static bool isPermitted(Context ctx, string reqType, string id, ref string message)
        {

            IApiAuthenticationService cancellationService = ServiceFactory.GetService<IApiAuthenticationService>(ctx);
            try
            {
                return cancellationService.isPermitted(ctx, reqType, id, ref message);
            }
            finally
            {
                ServiceFactory.CloseService(cancellationService);
            }
        }

        /// <summary>
        /// This overload takes a numeric organisation id instead of a string id. C# overload
        /// resolution picks it when the third argument is an int, so a caller holding a long must
        /// cast explicitly.
        /// </summary>
        public static bool isPermitted(Context ctx, string reqType, int orgId, ref string message)
        {

            IApiAuthenticationService cancellationService = ServiceFactory.GetService<IApiAuthenticationService>(ctx);
            try
            {
                return cancellationService.isPermitted(ctx, reqType, orgId, ref message);
            }
            finally
            {
                ServiceFactory.CloseService(cancellationService);
            }
        }

        public static int GetOrgIdByBillId(Context ctx, long billId, string formId)
        {

            IApiAuthenticationService cancellationService = ServiceFactory.GetService<IApiAuthenticationService>(ctx);
            try
            {
                // The return value is computed before the finally block runs. CloseService
                // therefore runs after the service call completes but before the caller receives
                // the id.
                return cancellationService.GetOrgIdByBillId(ctx, billId, formId);
            }
            finally
            {
                ServiceFactory.CloseService(cancellationService);
            }
        }

        public static int GetOrgIdByNumber(Context ctx, string orgNumber)
        {

            IApiAuthenticationService cancellationService = ServiceFactory.GetService<IApiAuthenticationService>(ctx);
            try
            {
                return cancellationService.GetOrgIdByNumber(ctx, orgNumber);
            }
            finally
            {
                ServiceFactory.CloseService(cancellationService);
            }
        }
    }
}

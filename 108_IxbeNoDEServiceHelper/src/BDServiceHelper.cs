/*
 * Wraps IBDService queries as static methods taking a Context. Unlike the other helpers, it
 * obtains the service through ServiceFactory.GetBDService rather than the generic GetService.
 * Every method forwards its arguments unchanged and closes the instance in a finally block, so the
 * release happens on both return and exception. The methods share no state and can be called in
 * any order, because each call creates and releases its own instance.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using System.Data;

namespace IxbeNo.DE.ServiceHelper
{
    public class BDServiceHelper
    {
        public static long GetOperatorGroupIDByID(Context ctx, long id)
        {
            IBDService service = ServiceFactory.GetBDService(ctx);
            try
            {
                // The service result is evaluated inside the try, then the finally closes the
                // service, and only then does the value reach the caller.
                return service.GetOperatorGroupIDByID(ctx, id);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// This overload takes an extra type string. A call with two arguments resolves to the
        /// method above and a call with three resolves to this one. Both forward to the matching
        /// IBDService overload.
        /// </summary>
        public static long GetOperatorGroupIDByID(Context ctx, long id, string type)
        {
            IBDService service = ServiceFactory.GetBDService(ctx);
            try
            {
                return service.GetOperatorGroupIDByID(ctx, id, type);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        public static bool StockIsOpenLocation(Context ctx, long stockId)
        {
            IBDService service = ServiceFactory.GetBDService(ctx);
            try
            {
                return service.StockIsOpenLocation(ctx, stockId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// The organisation id is a string here, unlike the long ids used elsewhere in this class.
        /// It is passed through without any parsing or validation.
        /// </summary>
        public static bool IsInvInit(Context ctx, string fOrgID)
        {
            IBDService service = ServiceFactory.GetBDService(ctx);
            try
            {
                return service.IsInvInit(ctx, fOrgID);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// sType defaults to an empty string and is forwarded as is. GetOperatorId,
        /// GetOperatorGroupId and GetOpertorGroupDetail share the same default, so calling any of
        /// them with no type sends "" to the service.
        /// </summary>
        public static DataTable GetOpertorDetail(Context ctx, string sType = "")
        {
            IBDService service = ServiceFactory.GetBDService(ctx);
            try
            {
                return service.GetOpertorDetail(ctx, sType);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        public static long GetOperatorId(Context ctx, string sType = "")
        {
            IBDService service = ServiceFactory.GetBDService(ctx);
            try
            {
                return service.GetOperatorId(ctx, sType);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        public static long GetOperatorGroupId(Context ctx, string sType = "")
        {
            IBDService service = ServiceFactory.GetBDService(ctx);
            try
            {
                return service.GetOperatorGroupId(ctx, sType);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static DataTable GetOpertorGroupDetail(Context ctx, string sType = "")
        {
            IBDService service = ServiceFactory.GetBDService(ctx);
            try
            {
                return service.GetOpertorGroupDetail(ctx, sType);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// Both string arguments are forwarded in the order given, with OperatorGroupType first and
        /// number second. Swapping them compiles silently because both are strings.
        /// </summary>
        public static DynamicObjectCollection GetOpertorByGroupID(Context ctx, string OperatorGroupType, string number)
        {
            IBDService service = ServiceFactory.GetBDService(ctx);
            try
            {
                return service.GetOpertorByGroupID(ctx, OperatorGroupType, number);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}

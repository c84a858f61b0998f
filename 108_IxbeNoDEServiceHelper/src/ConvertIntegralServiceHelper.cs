/*
 * Converts between loyalty points and money by calling an IConvertIntegralService from
 * ServiceFactory and closing it in a finally block. One helper maps a points quantity to cash
 * amounts, the other gives the points value for a material. Each call opens its own service, and
 * nothing is shared.
 */
using Kingdee.BOS;
using IxbeNo.DE.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;

namespace IxbeNo.DE.ServiceHelper
{
    public class ConvertIntegralServiceHelper
    {
        /// <summary>
        /// The points quantity is an int, and the guest level and card type are string IDs.
        /// Matching rows come back as a DynamicObjectCollection.
        /// </summary>
        public static DynamicObjectCollection GetCashAmount(Context ctx, int IntegralQty, string guestLevelID, string cardTypeID)
        {
            IConvertIntegralService service = ServiceFactory.GetService<IConvertIntegralService>(ctx);
            try
            {
                return service.GetCashAmount(ctx, IntegralQty, guestLevelID, cardTypeID);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// materialID is an int here, and the points value comes back as a decimal.
        /// </summary>
        public static decimal GetConvertIntegral(Context ctx, int materialID, string guestLevelID, string cardTypeID)
        {
            IConvertIntegralService service = ServiceFactory.GetService<IConvertIntegralService>(ctx);
            try
            {
                return service.GetConvertIntegral(ctx, materialID, guestLevelID, cardTypeID);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}

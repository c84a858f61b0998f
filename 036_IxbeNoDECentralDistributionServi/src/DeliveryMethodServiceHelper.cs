/*
 * Wraps IDeliveryMethodService in two static calls, one that reads entry data and one that saves a
 * collection. Each call obtains its own service for the context, forwards to it and closes it in a
 * finally block, so the two calls never share an instance.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CentralDistribution.Contracts;

namespace IxbeNo.DE.CentralDistribution.ServiceHelper
{
    public class DeliveryMethodServiceHelper
    {
        public static DynamicObjectCollection GetEntryData(Context ctx)
        {
            IDeliveryMethodService service = ServiceFactory.GetService<IDeliveryMethodService>(ctx);
            try
            {
                return service.GetEntryData(ctx );
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// The boolean comes straight from the service, and the helper adds no checks of its own on
        /// dyObjects.
        /// </summary>
        public static bool Save(Context ctx, DynamicObjectCollection dyObjects)
        {
            IDeliveryMethodService service = ServiceFactory.GetService<IDeliveryMethodService>(ctx);
            try
            {
                return service.Save(ctx, dyObjects);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

    }
}

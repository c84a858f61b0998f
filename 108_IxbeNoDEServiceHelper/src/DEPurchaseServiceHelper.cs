/*
 * Forwards purchase price-list checks, default-supplier lookups and default-price updates to
 * IPurchaseService, closing the service after each call.
 */
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.ServiceHelper
{
    public class DEPurchaseServiceHelper
    {
        public static List<string> IsExistDefaultPriceList(Context ctx, DynamicObject priceList)
        {
            IPurchaseService service = ServiceFactory.GetService<IPurchaseService>(ctx);
            try
            {
                // The compiler picks this overload when the argument's static type is
                // DynamicObject; any other type, including a boxed id, goes to the object overload
                // below.
                return service.IsExistDefaultPriceList(ctx, priceList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static List<string> IsExistDefaultPriceList(Context ctx, object priceListID)
        {
            IPurchaseService service = ServiceFactory.GetService<IPurchaseService>(ctx);
            try
            {
                return service.IsExistDefaultPriceList(ctx, priceListID);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static DynamicObjectCollection GetDefaultSupplier(Context ctx, int materialID, int applyOrgID, string recDate)
        {
            IPurchaseService service = ServiceFactory.GetService<IPurchaseService>(ctx);
            try
            {
                // recDate is a string and is passed through unparsed, so its format is whatever
                // the service expects.
                return service.GetDefaultSupplier(ctx, materialID, applyOrgID, recDate);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static int UpdateSupplyDefPrice(Context ctx, DynamicObject priceList)
        {
            IPurchaseService service = ServiceFactory.GetService<IPurchaseService>(ctx);
            try
            {
                // The int result comes straight from the service without interpretation here.
                return service.UpdateSupplyDefPrice(ctx, priceList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}

/*
 * Exposes the food sales bill service as static calls. Process handles ContactInfo payloads, and
 * the other methods pass organizations, shop days, dates or id lists to the service's revise,
 * create and import operations. Each method gets IFoodSalesBillService for the context, forwards
 * its arguments unchanged and closes the service in a finally block.
 */
using System;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.ServiceHelper
{
    public class FoodSalesBillServiceHelper
    {
        public static ResponseInfo Process(Context ctx, ContactInfo contactInfo)
        {
            IFoodSalesBillService service = ServiceFactory.GetService<IFoodSalesBillService>(ctx);
            try
            {
                return service.Process(ctx, contactInfo);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static bool Revise(Context ctx, int orgId, DateTime shopDay)
        {
            IFoodSalesBillService service = ServiceFactory.GetService<IFoodSalesBillService>(ctx);
            try
            {
                return service.Revise(ctx, orgId, shopDay);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        public static bool CreateFoodSalesBill(Context ctx, int orgId, DateTime shopDay, string posBillIds)
        {
            IFoodSalesBillService service = ServiceFactory.GetService<IFoodSalesBillService>(ctx);
            try
            {
                // posBillIds is a single string rather than a list, and it is passed through
                // without splitting.
                return service.CreateFoodSalesBill(ctx, orgId, shopDay, posBillIds);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }


        public static bool Import(Context ctx, List<int> lstOrg, List<long> lstFid)
        {
            IFoodSalesBillService service = ServiceFactory.GetService<IFoodSalesBillService>(ctx);
            try
            {
                // lstOrg and lstFid are separate lists; the service decides how they relate, and
                // nothing here checks their lengths.
                return service.Import(ctx, lstOrg, lstFid);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static List<string> CreateFoodSalesBillFromGM(Context ctx, List<int> fidList)
        {
            IFoodSalesBillService service = ServiceFactory.GetService<IFoodSalesBillService>(ctx);
            try
            {
                // Returns a list of strings from the service, unlike the other create calls here,
                // which return a bool or a ResponseInfo.
                return service.CreateFoodSalesBillFromGM(ctx, fidList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        #region 外卖自助下单
        public static ResponseInfo CreateFoodSalesBillFromTakeoutOrder(Context ctx, DateTime date)
        {
            IFoodSalesBillService service = ServiceFactory.GetService<IFoodSalesBillService>(ctx);
            try
            {
                // Takes only a date, with no organization, and returns a ResponseInfo like Process
                // does.
                return service.CreateFoodSalesBillFromTakeoutOrder(ctx, date);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        #endregion
    }
}

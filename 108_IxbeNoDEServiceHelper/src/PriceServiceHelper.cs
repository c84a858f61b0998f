/*
 * Forwards price lookups to the service from ServiceFactory.GetPriceService instead of the generic
 * GetService<T> used by other helpers. Each method gets the service, passes the Context and its
 * arguments through, and closes the service in a finally block, returning the service result
 * unchanged. The array lookups take their request in PriceArgs or AddtionArgs objects. The list
 * lookups take separate ids and a date.
 */
using System;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core.Args;

namespace IxbeNo.DE.ServiceHelper
{
    public class PriceServiceHelper
    {
        /// <summary>
        /// 调拨价格表
        /// </summary>
        public static List<PriceResult> GetDispatchPriceArray(Context ctx, PriceArgs priceArg, bool isCDPriceList = false)
        {
            var service = ServiceFactory.GetPriceService(ctx);

            try
            {
                // isCDPriceList defaults to false, so a caller that leaves it out sends false to
                // the service.
                return service.GetDispatchPriceArray(ctx, priceArg, isCDPriceList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 固定价格表
        /// 默认不传2 0加价 1固定 2全部
        /// </summary>
        public static List<long> GetPriceList(Context ctx, long CDOrgID, long ApplyOrgID, DateTime effectiveDate, int isDefault = 2)
        {
            var service = ServiceFactory.GetPriceService(ctx);
            try
            {
                // With isDefault left out, 2 is sent; values other than 0, 1 or 2 are not rejected
                // here and reach the service as given.
                return service.GetPriceList(ctx, CDOrgID, ApplyOrgID, effectiveDate, isDefault);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 加价价格表
        /// 0加价 1固定 2全部
        /// </summary>
        public static List<long> GetAddtionList(Context ctx, long CDOrgID, long ApplyOrgID, DateTime effectiveDate, int isDefault = 2)
        {
            var service = ServiceFactory.GetPriceService(ctx);

            try
            {
                // Same parameters and default as GetPriceList; only the service method called
                // differs.
                return service.GetAddtionList(ctx, CDOrgID, ApplyOrgID, effectiveDate, isDefault);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 协商价格表
        /// </summary>
        public static List<PriceResult> GetNegotiatePriceArray(Context ctx, PriceArgs priceArg)
        {
            var service = ServiceFactory.GetPriceService(ctx);
            try
            {
                return service.GetNegotiatePriceArray(ctx, priceArg);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// 加价
        /// </summary>
        public static List<AddtionResult> GetAddtionListArray(Context ctx, AddtionArgs addtionArg)
        {
            var service = ServiceFactory.GetPriceService(ctx);
            try
            {
                // The whole request travels in AddtionArgs, so adding a lookup criterion means
                // changing that type rather than this signature.
                return service.GetAddtionListArray(ctx, addtionArg);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
           
        }
    }
}

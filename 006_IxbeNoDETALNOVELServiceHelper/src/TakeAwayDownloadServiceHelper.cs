/*
 * Passes takeaway download, shop lookup, existence check and takeout order read requests to an
 * ITakeAwayDownloadService that is created per call from the contracts ServiceFactory. Every
 * method acquires the service, forwards its arguments unchanged, returns the ResponseInfo, and
 * closes the service in finally, so it is released whether the call returns or throws. The class
 * holds no state, so calls are independent. The caller chooses the order, for example checking
 * existing data before downloading.
 */
using Kingdee.BOS;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;
using IxbeNo.DE.TALNOVEL.Contracts;
using ServiceFactory = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory;
using System;

namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
    public class TakeAwayDownloadServiceHelper
    {
        /// <summary>
        /// Takes the platform as a BillType argument, while DownloadMTTakeAwayBill and
        /// DownloadELMTakeAwayBill fix the platform in the method name. The date stays a string and
        /// is not parsed or checked here.
        /// </summary>
        public static ResponseInfo DownloadTakeAwayOrder(Context ctx, BillType billType, TakeAwayAccountInfo accInfo, ShopIdRelationEntity shop,string date)
        {
            ITakeAwayDownloadService service = ServiceFactory.GetService<ITakeAwayDownloadService>(ctx);
            try
            {
                return service.DownloadTakeAwayOrder(ctx, billType, accInfo, shop, date);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// Sends the account info, shop relation and date string to the MT bill download. None of
        /// the arguments are inspected before the call.
        /// </summary>
        public static ResponseInfo DownloadMTTakeAwayBill(Context ctx, TakeAwayAccountInfo accInfo, ShopIdRelationEntity shop, string date)
        {
            ITakeAwayDownloadService service = ServiceFactory.GetService<ITakeAwayDownloadService>(ctx);
            try
            {
                return service.DownloadMTTakeAwayBill(ctx, accInfo, shop, date);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        public static ResponseInfo DownloadELMTakeAwayBill(Context ctx, TakeAwayAccountInfo accInfo, ShopIdRelationEntity shop, string date)
        {
            ITakeAwayDownloadService service = ServiceFactory.GetService<ITakeAwayDownloadService>(ctx);
            try
            {
                return service.DownloadELMTakeAwayBill(ctx, accInfo, shop, date);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// Identifies the account by a long accID rather than a TakeAwayAccountInfo object, and
        /// selects the platform with billType.
        /// </summary>
        public static ResponseInfo GetShopInfo(Context ctx, long accID, BillType billType)
        {
            ITakeAwayDownloadService service = ServiceFactory.GetService<ITakeAwayDownloadService>(ctx);
            try
            {
                return service.GetShopInfo(ctx, accID, billType);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// Returns the existence answer inside the ResponseInfo, not as a bool, so callers must
        /// read it from that object.
        /// </summary>
        public static ResponseInfo IsExistTakeAwayData(Context ctx, BillType billType, ShopIdRelationEntity shop, string date)
        {
            ITakeAwayDownloadService service = ServiceFactory.GetService<ITakeAwayDownloadService>(ctx);
            try
            {
                return service.IsExistTakeAwayData(ctx, billType, shop, date);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// Takes only a date string, with no shop or bill type, unlike IsExistTakeAwayData.
        /// </summary>
        public static ResponseInfo IsExistTakeoutRecordedData(Context ctx, string date)
        {
            ITakeAwayDownloadService service = ServiceFactory.GetService<ITakeAwayDownloadService>(ctx);
            try
            {
                return service.IsExistTakeoutRecordedData(ctx, date);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// This is the only method in the class that takes a DateTime instead of a date string.
        /// Callers holding a string must convert it before calling.
        /// </summary>
        public static ResponseInfo GetTakeoutOrder(Context ctx, DateTime date)
        {
            ITakeAwayDownloadService service = ServiceFactory.GetService<ITakeAwayDownloadService>(ctx);
            try
            {
                return service.GetTakeoutOrder(ctx, date);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// Takes the same parameters as DownloadTakeAwayOrder but calls the takeout-order download
        /// in the service.
        /// </summary>
        public static ResponseInfo DownloadTakeoutOrder(Context ctx, BillType billType, TakeAwayAccountInfo accInfo, ShopIdRelationEntity shop, string date)
        {
            ITakeAwayDownloadService service = ServiceFactory.GetService<ITakeAwayDownloadService>(ctx);
            try
            {
                return service.DownloadTakeoutOrder(ctx, billType, accInfo, shop, date);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        
    }
}

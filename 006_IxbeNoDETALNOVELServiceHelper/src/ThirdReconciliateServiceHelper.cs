/*
 * Serves third-party payment reconciliation queries and bill creation by forwarding each call to
 * an IThirdReconciliateService that is acquired per call from the contracts ServiceFactory and
 * released in finally. The method set follows the same pattern as the takeaway reconciliation
 * helper. Single-organization detail queries take an int orgid, sum and record queries take a
 * List<string>, and difference queries take a HashSet<int>. Nothing is cached between calls.
 */
using Kingdee.BOS;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.TALNOVEL.Contracts;
using ServiceFactory = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory;
using System;
using System.Collections.Generic;
using System.ComponentModel;

 
using Kingdee.BOS.Orm.DataEntity;
namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
    /// <summary>
    /// 第三方支付服务Helper
    /// </summary>
    [Description("第三方支付服务Helper")]
    public class ThirdReconciliateServiceHelper
    {
        /// <summary>
        /// Returns the service's DynamicObjectCollection without filtering, so an empty result
        /// stays as the service produced it.
        /// </summary>
        public static DynamicObjectCollection GetReconciliateDetail(Context ctx, DateTime beginDate, DateTime endDate, int orgid)
        {
            IThirdReconciliateService service = ServiceFactory.GetService<IThirdReconciliateService>(ctx);
            try
            {
                return service.GetReconciliateDetail(ctx, beginDate, endDate, orgid);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// Is the multi-organization form of GetReconciliateDetail, with org ids given as strings.
        /// </summary>
        public static DynamicObjectCollection GetReconciliateDetailSum(Context ctx, DateTime beginDate, DateTime endDate, List<string> orgidList)
        {
            IThirdReconciliateService service = ServiceFactory.GetService<IThirdReconciliateService>(ctx);
            try
            {
                return service.GetReconciliateDetailSum(ctx, beginDate, endDate, orgidList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }


        /// <summary>
        /// This POS query has no takeawayparame flag, unlike the one of the same name in
        /// TakeOutRecServiceHelper.
        /// </summary>
        public static DynamicObjectCollection GetPosBilLDetail(Context ctx, DateTime beginDate, DateTime endDate, int orgid)
        {
            IThirdReconciliateService service = ServiceFactory.GetService<IThirdReconciliateService>(ctx);
            try
            {
                return service.GetPosBilLDetail(ctx, beginDate, endDate, orgid);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static DynamicObjectCollection GetPosBilLDetailSum(Context ctx, DateTime beginDate, DateTime endDate, List<string> orgidList)
        {
            IThirdReconciliateService service = ServiceFactory.GetService<IThirdReconciliateService>(ctx);
            try
            {
                return service.GetPosBilLDetailSum(ctx, beginDate, endDate, orgidList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// Reads saved reconciliation records for the listed organizations over the date range.
        /// </summary>
        public static DynamicObjectCollection GetThirdRecRecord(Context ctx, DateTime beginDate, DateTime endDate, List<string> orgidList)
        {
            IThirdReconciliateService service = ServiceFactory.GetService<IThirdReconciliateService>(ctx);
            try
            {
                return service.GetThirdRecRecord(ctx, beginDate, endDate, orgidList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// Returns DynamicObject[] for the ThirdReconciliateInfo entries passed in. The list is
        /// forwarded without inspection.
        /// </summary>
        public static DynamicObject[] AddNewBill(Context ctx, List<ThirdReconciliateInfo> thirdReconciliateInfoList)
        {
            IThirdReconciliateService service = ServiceFactory.GetService<IThirdReconciliateService>(ctx);
            try
            {
                return service.AddNewBill(ctx, thirdReconciliateInfoList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// A HashSet&lt;int&gt; of organization ids means duplicates are dropped before the service
        /// sees them.
        /// </summary>
        public static DynamicObjectCollection GetDifferRecords(Context ctx, DateTime beginDate, DateTime endDate, HashSet<int> orgidList)
        {
            IThirdReconciliateService service = ServiceFactory.GetService<IThirdReconciliateService>(ctx);
            try
            {
                return service.GetDifferRecords(ctx, beginDate, endDate, orgidList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}

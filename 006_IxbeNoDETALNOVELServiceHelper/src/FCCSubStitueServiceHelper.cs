/*
 * Forwards food cost card substitution requests to IFCCSubStitueService. Each method gets the
 * service from ServiceFactory with the caller's Context and passes its arguments on unchanged. It
 * closes the service in a finally block whether the call returns or throws. The two Update methods
 * return nothing and take an IOperationResult from the caller, so apart from exceptions that
 * object is their only way to report an outcome. Each call uses its own service reference, and
 * nothing is kept between calls.
 */
using Kingdee.BOS;
using IxbeNo.DE.TALNOVEL.Contracts;
using IxbeNo.DE.Core.TALNOVEL;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using System.Collections.Generic;


namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
    public class FCCSubStitueServiceHelper
    {
        public static string GetSubStituteFilter(
          Context ctx,
          DynamicObject subData,
          List<long> vaildMainRowsIndexList)
        {
            var service = ServiceFactory.GetService<IFCCSubStitueService>(ctx);
            try
            {
                // The filter string comes straight from the service; this wrapper adds no default
                // when it is null or empty.
                return service.GetSubStituteFilter(ctx, subData, vaildMainRowsIndexList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static List<DynamicObject> GetSubStituteListResult(
          Context ctx,
          FCCBatchSubStitueOption batchSubStitueOption)
        {
            var service = ServiceFactory.GetService<IFCCSubStitueService>(ctx);
            try
            {
                // The batch option object is the only input besides the Context, and the list the
                // service builds from it is returned unchanged.
                return service.GetSubStituteListResult(ctx, batchSubStitueOption);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static void UpdateListReplaceMaterial(
          Context ctx,
          Dictionary<long, List<int>> bomId_ReplaceGroupDic,
          FCCBatchSubStitueOption option,
          IOperationResult result)
        {
            var service = ServiceFactory.GetService<IFCCSubStitueService>(ctx);
            try
            {
                // The dictionary of long keys to int lists, the option and the result object all
                // go to the service as given.
                service.UpdateListReplaceMaterial(ctx, bomId_ReplaceGroupDic, option, result);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static List<DynamicObject> GetFoodCostCardData(
          Context ctx,
          List<long> keysList,
          string entityType)
        {
            var service = ServiceFactory.GetService<IFCCSubStitueService>(ctx);
            try
            {
                // entityType is passed through as a plain string, so this wrapper does not check
                // it against keysList.
                return service.GetFoodCostCardData(ctx, keysList, entityType);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static void UpdateListData(
          Context ctx,
          DynamicObjectCollection entryData,
          string taskId,
          IOperationResult result)
        {
            var service = ServiceFactory.GetService<IFCCSubStitueService>(ctx);
            try
            {
                // taskId goes through as given, together with the entry collection and the
                // caller's result object.
                service.UpdateListData(ctx, entryData, taskId, result);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}

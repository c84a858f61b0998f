/*
 * Forwards bill saves, history saves and data-list lookups to IMobileBillOperationService, getting
 * and closing the service around each call.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Contracts;
using System.Collections.Generic;

namespace IxbeNo.DE.ServiceHelper
{
    public class MobileBillOperationServiceHelper
    {
        public static IOperationResult SaveBill(Context ctx, FormMetadata meta, DynamicObject[] billObject, string billName, SubSystemType sysType)
        {
            IMobileBillOperationService service = ServiceFactory.GetService<IMobileBillOperationService>(ctx);
            try
            {
                // billObject is an array, so several bills reach the service in one call, together
                // with their form metadata and subsystem type.
                return service.SaveBill(ctx, meta, billObject, billName, sysType);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static IOperationResult SaveHistory(Context ctx, string billtype, Dictionary<string, object> billObject)
        {
            IMobileBillOperationService service = ServiceFactory.GetService<IMobileBillOperationService>(ctx);
            try
            {
                // Here billObject is a string-keyed dictionary rather than entities, labelled by
                // the billtype string.
                return service.SaveHistory(ctx, billtype, billObject);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }


        public static DynamicObjectCollection GetDataList(Context ctx, long userid, bool isComplete)
        {
            IMobileBillOperationService service = ServiceFactory.GetService<IMobileBillOperationService>(ctx);
            try
            {
                // userid and isComplete go to the service unchanged, and the collection is
                // returned without further filtering.
                return service.GetDataList(ctx, userid, isComplete);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}

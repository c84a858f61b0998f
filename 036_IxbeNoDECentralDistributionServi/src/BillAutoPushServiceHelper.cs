/*
 * Lets callers run an automatic push from a source bill to a target bill with one static call. It
 * obtains an IBillAutoPushService for the context, passes every argument through unchanged and
 * returns the service's dictionary result.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CentralDistribution.Contracts;
using System.Collections.Generic;

namespace IxbeNo.DE.CentralDistribution.ServiceHelper
{
    public class BillAutoPushServiceHelper
    {
        /// <summary>
        /// If a caller omits the optional arguments, the service receives flowKey "DEFAULT",
        /// FormOperationEnum.Add and a null targetBillTypeId.
        /// </summary>
        public static Dictionary<string,object> AutoPush( Context ctx, DynamicObjectCollection objs, string sourceBill, string targetBill, string pushMessage,
            string flowKey = "DEFAULT", FormOperationEnum OperationEnum = FormOperationEnum.Add, string targetBillTypeId = null)
        {
            IBillAutoPushService service = ServiceFactory.GetService<IBillAutoPushService>(ctx);
            try
            {
                return service.AutoPush(ctx,  objs,  sourceBill,  targetBill,  pushMessage, flowKey, OperationEnum, targetBillTypeId);
            }
            finally
            {
                // This runs even when AutoPush throws, so the service obtained above is always
                // closed before the method exits.
                ServiceFactory.CloseService(service);
            }
        }
    }
}

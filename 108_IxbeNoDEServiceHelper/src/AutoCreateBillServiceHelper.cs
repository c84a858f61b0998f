/*
 * Forwards a bill-creation request, made up of a convert rule, business info and selected list
 * rows, to an IAutoCreateBillService obtained from ServiceFactory. It returns the resulting
 * DynamicObject array and closes the service instance in a finally block, even if the call throws.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.ServiceHelper
{
    public class AutoCreateBillServiceHelper
    {
        /// <summary>
        /// tableName and primaryKey default to empty strings and are forwarded as given, so
        /// omitting them passes "" rather than null to the service.
        /// </summary>
        public static DynamicObject[] AutoCreateBill(Context ctx, ConvertRuleElement rule, BusinessInfo bsInfo
            , ListSelectedRowCollection selectRows, string tableName = "", string primaryKey = "")
        {

            IAutoCreateBillService autoCreateBillSingleService =
                ServiceFactory.GetService<IAutoCreateBillService>(ctx);
            try
            {
                return autoCreateBillSingleService.AutoCreateBill(ctx, rule, bsInfo, selectRows, tableName, primaryKey);
            }
            finally
            {
                ServiceFactory.CloseService(autoCreateBillSingleService);
            }
        }

    }
}

/*
 * Forwards a collection of rows to IMaterialService.AddFoodBill and returns its IOperationResult,
 * closing the service afterwards.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.ServiceHelper
{
    /// <summary>
    /// 物料Helper
    /// </summary>
    public class MaterialServiceHelper
    {
        /// <summary>
        /// 物料新增
        /// </summary>
        /// <param name="dyResult"></param>
        public static IOperationResult AddFoodBill(Context ctx, DynamicObjectCollection dyResult)
        {
            IMaterialService service = ServiceFactory.GetService<IMaterialService>(ctx);
            try
            {
                // dyResult is passed as is; any validation of its rows is left to the service.
                return service.AddFoodBill(ctx, dyResult);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}

/*
 * Provides a single static wrapper that resolves IValidateCanSaleQtyService, passes through the
 * entity, the validation context and the organization id, and returns the service's bool. The
 * service is closed in a finally block even if validation throws.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using IxbeNo.DE.CentralDistribution.Contracts;
namespace IxbeNo.DE.CentralDistribution.ServiceHelper
{
    /// <summary>
    /// 门店或客户 客控标签数据校验可售数量
    /// </summary>
    public class ValidateCanSaleQtyServiceHelper
    {
        public static bool ValidateCanSaleQty(Context ctx, ExtendedDataEntity dataEntity, ValidateContext validateContext, long orgId)
        {
            var service = ServiceFactory.GetService<IValidateCanSaleQtyService>(ctx);
            try
            {
                return service.ValidateCanSaleQty(ctx, dataEntity, validateContext, orgId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}

// Stand-in for the host platform: the product model service: the installed product
// (ProductModelContainerFactory) and the data centre's registration (DataCenterService).
using System;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.MC.Contracts;
using Kingdee.BOS.ProductModel;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.VerificationHelper;

namespace Kingdee.BOS.Host
{
    public class PlatformProductModelService : IProductModelManager
    {
        public KDProduct GetProductModel(Context ctx, string productId, bool refresh)
        {
            return ProductModelContainerFactory.TryGetCurrent(ctx).KDProduct;
        }

        public ServiceResult<KDSimpleProduct> GetSimpleProductInfo(Context ctx, string productId)
        {
            return new ServiceResult<KDSimpleProduct> { Successful = true, Result = DataCenterService.GetSimpleProductInfo(ctx) };
        }
    }
}

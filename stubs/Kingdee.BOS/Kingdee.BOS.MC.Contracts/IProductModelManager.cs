// Stand-in for the host platform: the management centre's product model service: the installed
// product's model and its registration.
using System;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.ProductModel;

namespace Kingdee.BOS.MC.Contracts
{
    public interface IProductModelManager
    {
        KDProduct GetProductModel(Context ctx, string productId, bool refresh);

        ServiceResult<KDSimpleProduct> GetSimpleProductInfo(Context ctx, string productId);
    }
}

// Stand-in for the host platform: how the product is deployed; this stand-in's product is installed
// on premises, not as a public cloud.
using System;
using Kingdee.BOS.VerificationHelper;

namespace Kingdee.BOS.MC.App
{
    public static class ProductModelManager
    {
        public static bool IsDeployAsPublicCloud
        {
            get { return ProductModelContainerFactory.TryGetCurrent(null).KDProduct.IsPublicCloud; }
        }
    }
}

// Stand-in for the host platform: the management centre's service factory.
using System;

namespace Kingdee.BOS.MC.Contracts
{
    public static class ServiceFactory
    {
        public static IProductModelManager GetProductModelManagerService(Context ctx)
        {
            return new Kingdee.BOS.Host.PlatformProductModelService();
        }
    }
}

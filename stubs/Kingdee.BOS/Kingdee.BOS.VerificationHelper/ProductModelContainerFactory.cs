// Stand-in for the host platform: gives the product model of the current data centre.
using System;

namespace Kingdee.BOS.VerificationHelper
{
    public static class ProductModelContainerFactory
    {
        public static ProductModelContainer TryGetCurrent(Context ctx)
        {
            return new ProductModelContainer();
        }
    }
}

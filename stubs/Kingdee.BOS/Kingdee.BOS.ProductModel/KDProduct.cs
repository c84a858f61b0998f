// Stand-in for the host platform: the installed product: a demo version, not registered, not a
// public cloud.
using System;

namespace Kingdee.BOS.ProductModel
{
    public class KDProduct
    {
        public KDProduct()
        {
            BOS = new KDProductBOS();
        }

        public KDProductBOS BOS { get; private set; }
        public bool IsPublicCloud { get; set; }
        public bool IsSubscriptionRegControlPolicy { get; set; }
    }
}

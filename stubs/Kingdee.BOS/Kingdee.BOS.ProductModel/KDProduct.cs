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

        /// <summary>The licensed features: none in this stand-in.</summary>
        public System.Collections.Generic.List<KDFeature> Features { get; private set; } = new System.Collections.Generic.List<KDFeature>();

        public KDProductBOS BOS { get; private set; }
        public bool IsPublicCloud { get; set; }
        public bool IsSubscriptionRegControlPolicy { get; set; }
        /// <summary>The product instance id of a registered product: none (the stand-in's product is unregistered).</summary>
        public string K3CloudProductInstanceID { get; set; }
        /// <summary>The registered users of the licence file: none.</summary>
        public System.Collections.Generic.List<RegUser> RegUsers { get; private set; } = new System.Collections.Generic.List<RegUser>();
        /// <summary>The licensed subsystems: none in this stand-in.</summary>
        public System.Collections.Generic.List<KDSubSystem> SubSystems { get; private set; } = new System.Collections.Generic.List<KDSubSystem>();

        public KDSubSystem FindSubSystemById(string subSystemId)
        {
            return SubSystems.Find(s => s.SubSystemId == subSystemId);
        }
    }
}

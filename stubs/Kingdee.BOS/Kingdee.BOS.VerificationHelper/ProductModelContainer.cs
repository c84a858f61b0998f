// Stand-in for the host platform: the installed product's model; this stand-in's product is an
// unregistered demo version.
using System;
using Kingdee.BOS.ProductModel;

namespace Kingdee.BOS.VerificationHelper
{
    public class ProductModelContainer
    {
        public ProductModelContainer()
        {
            KDProduct = new KDProduct();
        }

        public KDProduct KDProduct { get; private set; }

        /// <summary>Reads the installed product again: the stand-in's is always the unregistered demo.</summary>
        public void SyncKDProduct(Context ctx)
        {
            KDProduct = new KDProduct();
        }
    }
}

// Stand-in for the host platform: the platform part of the installed product.
using System;

namespace Kingdee.BOS.ProductModel
{
    public class KDProductBOS
    {
        public bool IsDemoVersion { get { return true; } }
    }
}

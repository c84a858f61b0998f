// Stand-in for the host platform: a subsystem of the installed product.
using System;

namespace Kingdee.BOS.ProductModel
{
    public class KDSubSystem
    {
        public string SubSystemId { get; set; }
    }
}

// Stand-in for the host platform: the data centre's product registration; this stand-in's holds
// none.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.BusinessEntity
{
    public class KDSimpleProduct
    {
        public KDSimpleProduct()
        {
            ProductLicInfo = new List<ProductLicInfo>();
            ProductRegNO = string.Empty;
        }

        public List<ProductLicInfo> ProductLicInfo { get; private set; }
        public string ProductRegNO { get; set; }
    }
}

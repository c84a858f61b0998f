// Stand-in for the host platform: the data centre's product registration; this stand-in's holds
// none: no registration number, product id or licence lines, and the licence type of a demo.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.BusinessEntity
{
    public class KDSimpleProduct
    {
        /// <summary>The licence type an unregistered (demo) product carries.</summary>
        private const string DemoLicType = "2";

        public KDSimpleProduct()
        {
            ProductLicInfo = new List<ProductLicInfo>();
            ProductRegNO = string.Empty;
            ProductID = string.Empty;
        }

        public List<ProductLicInfo> ProductLicInfo { get; private set; }
        public string ProductRegNO { get; set; }
        public string ProductID { get; set; }
        public DateTime ServiceEndDate { get; set; }

        public string GetLicType()
        {
            return DemoLicType;
        }
    }
}

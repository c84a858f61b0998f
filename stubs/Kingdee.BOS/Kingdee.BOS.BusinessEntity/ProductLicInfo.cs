// Stand-in for the host platform: one licence line of the product registration.
using System;

namespace Kingdee.BOS.BusinessEntity
{
    public class ProductLicInfo
    {
        public string UserName { get; set; }
        public string ProductName { get; set; }
        public string ServiceDate { get; set; }
    }
}

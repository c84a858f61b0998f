// Stand-in for the host platform: the data centre service: the product registration (none here).
using System;
using Kingdee.BOS.BusinessEntity;

namespace Kingdee.BOS.ServiceHelper
{
    public static class DataCenterService
    {
        public static KDSimpleProduct GetSimpleProductInfo(Context ctx)
        {
            return new KDSimpleProduct();
        }
    }
}

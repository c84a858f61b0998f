// Stand-in for the host platform: the platform's system parameters. This stand-in reads them from
// the host settings: appSettings key "param:FORMID.NAME" (empty when not set).
using System;
using System.Configuration;

namespace Kingdee.BOS.ServiceHelper
{
    public static class SystemParameterServiceHelper
    {
        public static object GetParamter(Context ctx, long orgId, long acctBookId, string parameterFormId, string parameterName, long acctSystemId = 0)
        {
            return ConfigurationManager.AppSettings["param:" + parameterFormId + "." + parameterName];
        }
    }
}

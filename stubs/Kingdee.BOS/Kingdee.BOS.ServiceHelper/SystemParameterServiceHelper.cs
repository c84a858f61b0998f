// Stand-in for the host platform: the platform's system parameters. This stand-in reads them from
// the host settings: appSettings key "param:FORMID.NAME" (empty when not set).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace Kingdee.BOS.ServiceHelper
{
    public static class SystemParameterServiceHelper
    {
        public static object GetParamter(Context ctx, long orgId, long acctBookId, string parameterFormId, string parameterName, long acctSystemId = 0)
        {
            return ConfigurationManager.AppSettings["param:" + parameterFormId + "." + parameterName];
        }

        /// <summary>The parameter of each organisation that has it set.</summary>
        public static Dictionary<long, object> GetParamter(Context ctx, List<long> orgIds, long acctBookId, string parameterFormId, string parameterName)
        {
            var values = new Dictionary<long, object>();
            foreach (long orgId in orgIds.Distinct())
            {
                object value = GetParamter(ctx, orgId, acctBookId, parameterFormId, parameterName);
                if (value != null) values[orgId] = value;
            }
            return values;
        }
    }
}

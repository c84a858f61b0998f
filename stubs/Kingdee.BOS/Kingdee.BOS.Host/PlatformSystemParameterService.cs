// Stand-in for the host platform: system parameters from the host settings, as
// SystemParameterServiceHelper reads them (appSettings "param:FORMID.NAME"): the parameter form's
// entity holds one property per such setting, null when the form has none set.
using System;
using System.Configuration;
using System.Linq;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Host
{
    public class PlatformSystemParameterService : ISystemParameterService
    {
        public DynamicObject Load(Context ctx, long orgId, long acctBookId, string parameterFormId, long acctSystemId, bool isLoadAll)
        {
            string prefix = "param:" + parameterFormId + ".";
            var keys = ConfigurationManager.AppSettings.AllKeys.Where(k => k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).ToList();
            if (keys.Count == 0) return null;
            var type = new DynamicObjectType(parameterFormId);
            foreach (string key in keys) type.RegisterSimpleProperty(key.Substring(prefix.Length), typeof(string));
            var parameter = new DynamicObject(type);
            foreach (string key in keys) parameter[key.Substring(prefix.Length)] = ConfigurationManager.AppSettings[key];
            return parameter;
        }
    }
}

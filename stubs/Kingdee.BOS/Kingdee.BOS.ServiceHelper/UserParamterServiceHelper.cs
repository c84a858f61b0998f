// Stand-in for the host platform: the client side's helper for user parameters (the platform's own
// spelling), through the user parameter service. A form's data object is kept as its header's
// simple values (JSON, under the form's id).
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Contracts;

namespace Kingdee.BOS.ServiceHelper
{
    public static class UserParamterServiceHelper
    {
        public static string Load(Context ctx, string parameterKey, long userId, string defaultValue)
        {
            return Kingdee.BOS.App.ServiceHelper.GetService<IUserParameterService>().Load(ctx, parameterKey, userId, defaultValue);
        }

        public static void Save(Context ctx, string parameterKey, long userId, string value)
        {
            Kingdee.BOS.App.ServiceHelper.GetService<IUserParameterService>().Save(ctx, parameterKey, userId, value);
        }

        /// <summary>Saves the value; the description and the flag the caller passes are not kept.</summary>
        public static void Save(Context ctx, string parameterKey, long userId, string value, string description, bool isShared)
        {
            Kingdee.BOS.App.ServiceHelper.GetService<IUserParameterService>().Save(ctx, parameterKey, userId, value);
        }
    
        /// <summary>The user's saved data object of the form: a new object of the form with the values
        /// saved (none when nothing was saved).</summary>
        public static DynamicObject Load(Context ctx, BusinessInfo info, long userId, string formId)
        {
            string json = Load(ctx, formId, userId, null);
            var obj = new DynamicObject(info.GetDynamicObjectType());
            if (string.IsNullOrEmpty(json)) return obj;
            foreach (var kv in Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(json))
            {
                if (obj.DynamicObjectType.Properties.Contains(kv.Key)) obj[kv.Key] = kv.Value;
            }
            return obj;
        }

        public static void Save(Context ctx, BusinessInfo info, DynamicObject obj, string formId, long userId)
        {
            var values = obj.DynamicObjectType.Properties.Where(p => IsSimple(obj[p.Name])).ToDictionary(p => p.Name, p => obj[p.Name]);
            Save(ctx, formId, userId, Newtonsoft.Json.JsonConvert.SerializeObject(values), null, false);
        }

        private static bool IsSimple(object value)
        {
            return value == null || value is string || value is DateTime || value.GetType().IsPrimitive || value is decimal;
        }
    }
}

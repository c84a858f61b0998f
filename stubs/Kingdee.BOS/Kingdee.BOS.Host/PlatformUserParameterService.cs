// Stand-in for the host platform: user parameters kept in the host database (table
// t_host_userparameter, made on first use), one value per parameter key and user; a form's
// parameter object as the JSON of its values.
using System;
using System.Collections.Generic;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;

namespace Kingdee.BOS.Host
{
    public class PlatformUserParameterService : IUserParameterService
    {
        private const string Create = "CREATE TABLE IF NOT EXISTS t_host_userparameter (FKEY varchar(100) NOT NULL, FUSERID bigint NOT NULL, FVALUE text, PRIMARY KEY (FKEY, FUSERID))";

        public string Load(Context ctx, string parameterKey, long userId, string defaultValue)
        {
            DBUtils.Execute(ctx, Create);
            return DBUtils.ExecuteScalar<string>(ctx, "SELECT FVALUE FROM t_host_userparameter WHERE FKEY = @key AND FUSERID = @user", defaultValue,
                new SqlParam("@key", KDDbType.String, parameterKey), new SqlParam("@user", KDDbType.Int64, userId));
        }

        /// <summary>Kept as a JSON object of its values under the key FORMID.PARAMETERKEY.</summary>
        public Kingdee.BOS.Orm.DataEntity.DynamicObject Load(Context ctx, Kingdee.BOS.Core.Metadata.BusinessInfo paramInfo, long userId, string formId, string parameterKey)
        {
            string json = Load(ctx, formId + "." + parameterKey, userId, null);
            if (json == null) return null;
            var data = new Kingdee.BOS.Orm.DataEntity.DynamicObject(paramInfo.GetDynamicObjectType());
            foreach (var p in Newtonsoft.Json.Linq.JObject.Parse(json).Properties())
                if (data.DynamicObjectType.Properties.ContainsKey(p.Name)) data[p.Name] = ((Newtonsoft.Json.Linq.JValue)p.Value).Value;
            return data;
        }

        public void Save(Context ctx, string parameterKey, long userId, string value)
        {
            DBUtils.Execute(ctx, Create);
            DBUtils.Execute(ctx, "REPLACE INTO t_host_userparameter (FKEY, FUSERID, FVALUE) VALUES (@key, @user, @value)", new List<SqlParam>
            {
                new SqlParam("@key", KDDbType.String, parameterKey),
                new SqlParam("@user", KDDbType.Int64, userId),
                new SqlParam("@value", KDDbType.String, value)
            });
        }
    }
}

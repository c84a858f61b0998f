// Stand-in for the host platform: user parameters kept in the host database (table
// t_host_userparameter, made on first use), one value per parameter key and user.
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

// Stand-in for the host platform: the data centre service: the data centres (the host server's
// databases with users) and the product registration (none here).
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.BusinessEntity;

namespace Kingdee.BOS.ServiceHelper
{
    public static class DataCenterService
    {
        /// <summary>The data centres the management centre knows: each database of the host server that
        /// holds a user table (T_SEC_USER), by its name.</summary>
        public static List<DataCenter> GetDataCentersFromMC(string mcServerUrl, Context.DataBaseCategory category, string productId)
        {
            const string sql = "SELECT DISTINCT TABLE_SCHEMA FROM information_schema.TABLES WHERE LOWER(TABLE_NAME) = 't_sec_user' ORDER BY TABLE_SCHEMA";
            return DBUtils.ExecuteDynamicObject(new Context(), sql).Select(r => new DataCenter { Id = Convert.ToString(r["TABLE_SCHEMA"]), Number = Convert.ToString(r["TABLE_SCHEMA"]), Name = Convert.ToString(r["TABLE_SCHEMA"]), DataBaseCategory = category }).ToList();
        }

        /// <summary>The data centre of a database: the stand-in's data centres are the host server's databases, numbered by name.</summary>
        public static DataCenter GetBusinessDataCenterInfo(string dbId)
        {
            return new DataCenter { Id = dbId, Number = dbId, Name = dbId, DataCenterNumber = dbId };
        }

        public static KDSimpleProduct GetSimpleProductInfo(Context ctx)
        {
            return new KDSimpleProduct();
        }
    }
}

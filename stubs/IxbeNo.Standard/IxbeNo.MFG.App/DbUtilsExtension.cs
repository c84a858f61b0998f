// Stand-in for the platform maker's standard modules: the manufacturing module's work table of keys
// (AppServiceContext.DbUtils): one default table name a context, a table FID of the given keys under it.
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;

namespace IxbeNo.MFG.App
{
    public static class DbUtilsExtension
    {
        private static readonly ConditionalWeakTable<Context, string> DefaultNames = new ConditionalWeakTable<Context, string>();

        /// <summary>The context's default work table name (a new one when asked).</summary>
        public static string GetTmpDefaultTableName(this IDBService service, Context ctx, bool isNew)
        {
            string name;
            if (isNew || !DefaultNames.TryGetValue(ctx, out name))
            {
                name = service.CreateTemporaryTableName(ctx);
                DefaultNames.Remove(ctx);
                DefaultNames.Add(ctx, name);
            }
            return name;
        }

        /// <summary>Makes the default work table (FID) holding the keys.</summary>
        public static void CreateScopeTempTableForIndex(this IDBService service, Context ctx, long[] ids)
        {
            string name = service.GetTmpDefaultTableName(ctx, false);
            DBUtils.DropSessionTemplateTable(ctx, name);
            var dt = new DataTable(name);
            dt.Columns.Add("FID", typeof(long));
            foreach (long id in ids.Distinct()) dt.Rows.Add(id);
            DBUtils.BulkInserts(ctx, "INSERT INTO " + name + " (FID) VALUES (@FID)", "CREATE TABLE " + name + " (FID BIGINT NOT NULL PRIMARY KEY)", dt);
        }
    }
}

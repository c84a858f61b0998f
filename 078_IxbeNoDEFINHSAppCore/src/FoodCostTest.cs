/*
 * Drops the named table if SQL Server lists it as a user table, then creates it by writing the
 * body straight after the name, both in one batch, and returns the name unchanged.
 */
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
namespace IxbeNo.DE.FIN.HS.App.Core
{
    class FoodCostTest
    {
        public static string CreateTable(Context ctx, string tableName, string createSql)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("/*dialect*/ IF   EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'{0}') AND type IN (N'U')) BEGIN ", tableName);
            sb.AppendFormat(" drop table {0} end", tableName);
            sb.AppendFormat(" create table {0}{1}", tableName, createSql);
            DBUtils.Execute(ctx, sb.ToString());
            return tableName;
        }
    }
}

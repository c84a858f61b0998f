// Stand-in for the platform maker's standard modules: inventory accounting report helpers. Rows of
// closed periods move from a current table to its history table (TABLE_H); the view joins both.
using System;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using IxbeNo.FIN.Core.Object;

namespace IxbeNo.FIN.HS.App.Report
{
    public static class ReportCommonFunction
    {
        /// <summary>Which of (current, history, view) holds an accounting book's rows: the current
        /// table while the history table holds none, the history table while the current one holds
        /// none, else the view.</summary>
        public static string ExchangeHistoryTable(Context ctx, long acctSystemId, long acctOrgId, long acctPolicyId, YearPeriod start, YearPeriod end, Tuple<string, string, string> tables)
        {
            if (!HasRows(ctx, tables.Item2)) return tables.Item1;
            if (!HasRows(ctx, tables.Item1)) return tables.Item2;
            return tables.Item3;
        }

        private static bool HasRows(Context ctx, string table)
        {
            try
            {
                return DBUtils.ExecuteScalar<long>(ctx, "SELECT COUNT(1) FROM " + table, 0L) > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

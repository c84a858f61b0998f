// Stand-in for the host platform: the translator of the platform's SQL into a database's dialect.
// The host database here takes the text as it is written (SQL Server's dialect): nothing is
// translated, so T-SQL that MariaDB does not speak fails where it runs.
using System;

namespace Kingdee.BOS.SQL
{
    public static class TransUtil
    {
        public static string Translate(string sql, int databaseType)
        {
            return sql;
        }
    }
}

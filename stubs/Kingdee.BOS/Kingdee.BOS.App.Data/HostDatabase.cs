// Stand-in for the host platform: the database connection of the host. The server comes from
// the host settings (connection string "KingdeeBOS" in the running program's config file); the
// database is the context's DBId when set. Used by DBUtils; SQL is run as handed, unchanged.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using Kingdee.BOS;
using MySql.Data.MySqlClient;

namespace Kingdee.BOS.App.Data
{
    internal static class HostDatabase
    {
        public const string SettingName = "KingdeeBOS";

        // Read once: outside a web site, Mono's System.Web hides the program's config file once an HttpContext is made.
        private static ConnectionStringSettings setting;

        public static MySqlConnection Open(Context ctx)
        {
            setting = setting ?? ConfigurationManager.ConnectionStrings[SettingName];
            if (setting == null || string.IsNullOrEmpty(setting.ConnectionString))
            {
                throw new KDException("DBUtils", "host settings name no database (connection string " + SettingName + ")");
            }
            var builder = new MySqlConnectionStringBuilder(setting.ConnectionString);
            if (ctx != null && !string.IsNullOrEmpty(ctx.DBId))
            {
                builder.Database = ctx.DBId;
            }
            builder.AllowUserVariables = true;
            var conn = new MySqlConnection(builder.ConnectionString);
            conn.Open();
            // The platform's own SQL joins text with ||, which MariaDB reads as OR unless told.
            new MySqlCommand("SET SESSION sql_mode = CONCAT(@@SESSION.sql_mode, ',PIPES_AS_CONCAT')", conn).ExecuteNonQuery();
            return conn;
        }

        public static MySqlCommand Command(MySqlConnection conn, string sql, CommandType type, IEnumerable<SqlParam> paramList, int timeout = 0)
        {
            var cmd = new MySqlCommand(sql, conn) { CommandType = type };
            if (timeout > 0) cmd.CommandTimeout = timeout;
            if (paramList != null)
            {
                foreach (SqlParam p in paramList)
                {
                    if (p == null) continue;
                    cmd.Parameters.Add(new MySqlParameter(p.Name, p.Value ?? DBNull.Value));
                }
            }
            return cmd;
        }

    }
}

/*
 * Builds the test host. It takes the context from settings, creates that database if it is absent
 * and runs each named setup script in turn before wrapping the context in BosHost.Host.
 */
using System;
using System.IO;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;

namespace Dining.Tests
{
    /// <summary>The host of the tests, on their own database, and the shipped setup SQL run on it.</summary>
    internal static class TestHost
    {
        public const string Asm = "IxbeNo.DE.Dining.Business.PlugIn";

        public static BosHost.Host New(params string[] setupFiles)
        {
            Context ctx = BosHost.Host.ContextFromSettings();
            // A plain Context without a DBId issues the CREATE DATABASE, because the target
            // database may not exist yet.
            DBUtils.Execute(new Context(), "CREATE DATABASE IF NOT EXISTS " + ctx.DBId);
            foreach (string file in setupFiles) RunSql(ctx, file);
            return new BosHost.Host(ctx);
        }

        public static void RunSql(Context ctx, string file)
        {
            // Scripts are read from a "sql" folder under the test binaries' base directory.
            string text = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", file));
            // Each chunk between semicolons is run as a separate statement.
            foreach (string stmt in text.Split(';'))
            {
                // Lines whose first non-blank characters are "--" are dropped, so a chunk made
                // only of comments becomes blank and is skipped on the next line.
                string sql = string.Join("\n", stmt.Split('\n').Where(l => !l.TrimStart().StartsWith("--")));
                if (sql.Trim().Length > 0) DBUtils.Execute(ctx, sql);
            }
        }

        public static string PlugIn(string cls)
        {
            // Builds "namespace.Class, assembly". For example, PlugIn("ForbidRelationDataPlugin")
            // gives "IxbeNo.DE.Dining.Business.PlugIn.ForbidRelationDataPlugin,
            // IxbeNo.DE.Dining.Business.PlugIn".
            return Asm + "." + cls + ", " + Asm;
        }
    }
}

using System;
using System.Data;
using IxbeNo.DE.Command;
using IxbeNo.DE.DBAdapter;
using MySql.Data.MySqlClient;

namespace IxbeNo.DE.Update.DAL
{
    /// <summary>
    /// Runs the DAL's parameterised MySQL commands through 055's DBCmdPool (connection string
    /// "constr") and turns its ReturnCode into the update tool's codes: 1 rows, 0 empty, -1 error.
    /// </summary>
    internal static class DALHelper
    {
        internal static MySqlCommand Cmd(string sql, params object[] nameValues)
        {
            MySqlCommand cmd = new MySqlCommand(sql);
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
                cmd.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1] ?? DBNull.Value);
            return cmd;
        }

        internal static int Select(MySqlCommand cmd, out DataSet dsResult)
        {
            dsResult = null;
            return ToCode(DBCmdPool.DoSelectCmd(cmd, ref dsResult));
        }

        internal static int Exec(MySqlCommand cmd)
        {
            return ToCode(DBCmdPool.ExecCmd(cmd));
        }

        internal static int ToCode(int returnCode)
        {
            if (returnCode == ReturnCode.OK)
                return 1;
            if (returnCode == ReturnCode.Empty)
                return 0;
            return -1;
        }

        /// <summary>
        /// A table of the database named by dbId on the same server (the release server's
        /// per-database calls), quoted so the id can't leave the name.
        /// </summary>
        internal static string Table(string dbId, string table)
        {
            return string.Format("`{0}`.{1}", dbId.Replace("`", "``"), table);
        }
    }
}

// Stand-in for the host platform: hands out new primary key values for a table. Each table's
// last value is kept in the host database (table t_host_sequence, made on first use); values
// start at 100001 and are never handed out twice.
using System;
using System.Collections.Generic;
using System.Data;
using Kingdee.BOS.App.Data;
using MySql.Data.MySqlClient;

namespace Kingdee.BOS.App.Core
{
    public class SequenceReader
    {
        private readonly Context ctx;

        public SequenceReader(Context ctx)
        {
            this.ctx = ctx;
        }

        public IEnumerable<long> GetSequence(string tableName, int count)
        {
            return GetSequence<long>(tableName, count);
        }

        public IEnumerable<T> GetSequence<T>(string tableName, int count)
        {
            long last;
            using (MySqlConnection conn = HostDatabase.Open(ctx))
            {
                using (MySqlCommand create = HostDatabase.Command(conn, "CREATE TABLE IF NOT EXISTS t_host_sequence (FTABLENAME varchar(128) NOT NULL PRIMARY KEY, FLASTID bigint NOT NULL)", CommandType.Text, null))
                {
                    create.ExecuteNonQuery();
                }
                const string next = "INSERT INTO t_host_sequence (FTABLENAME, FLASTID) VALUES (@name, LAST_INSERT_ID(100000 + @count)) "
                    + "ON DUPLICATE KEY UPDATE FLASTID = LAST_INSERT_ID(FLASTID + @count); SELECT LAST_INSERT_ID();";
                var p = new[] { new SqlParam("@name", KDDbType.String, tableName.ToUpperInvariant()), new SqlParam("@count", KDDbType.Int32, count) };
                using (MySqlCommand cmd = HostDatabase.Command(conn, next, CommandType.Text, p))
                {
                    last = Convert.ToInt64(cmd.ExecuteScalar());
                }
            }
            var ids = new List<T>();
            for (long id = last - count + 1; id <= last; id++)
            {
                ids.Add((T)Convert.ChangeType(id, typeof(T)));
            }
            return ids;
        }
    }
}

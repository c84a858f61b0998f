/*
 * Supplies the SQL Server command object for the adapter. ConStr reads the "DBExchange" connection
 * string once, under a lock, and caches it; DBExchange builds a new DBMSSQLCmd from it on every
 * access and returns null if construction throws.
 */
using IxbeNo.DE.DBAdapter.DBEngine;
using IxbeNo.DE.Untils;

namespace IxbeNo.DE.DBAdapter
{
    public class SQLAdapter
    {
        static string connStr;
        static object lock_obj = new object();

        public static DBEngine.DBCmd DBExchange
        {
            get
            {
                try
                {
                    return new DBMSSQLCmd(ConStr);
                }
                catch
                {
                    return null;
                }
            }
        }

        public static string ConStr
        {
            get
            {

                // Double-checked locking: the outer check skips the lock once the string is
                // loaded, and the inner check stops a waiting thread from reloading it. An empty
                // result stays empty, so the next read tries again.
                if (string.IsNullOrEmpty(connStr))
                {
                    lock (lock_obj)
                    {
                        if (string.IsNullOrEmpty(connStr))
                            connStr = ConfigHelper.GetConnectionString("DBExchange");
                    }
                }
                return SQLAdapter.connStr;
            }
        }

        /// <summary>
        /// Loads the string only while it is empty; an existing value is kept.
        /// </summary>
        public static void ResetConstr()
        {
            if (string.IsNullOrEmpty(connStr))
            {
                lock (lock_obj)
                {
                    if (string.IsNullOrEmpty(connStr))
                        connStr = ConfigHelper.GetConnectionString("DBExchange");
                }
            }
        }


    }
}

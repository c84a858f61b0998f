using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Threading;

namespace IxbeNo.DE.Exchange.DBAdapter
{
    /// <summary>
    /// A fixed set of command objects for one database, handed out one per call. The database is
    /// the connection string named by DBId in connectionStrings ("dbDirectConnection" when
    /// dbConnetionType is false); its providerName picks the command class: System.Data.SqlClient
    /// gives MSSQLDBCmd, anything else (or none) MYSQLDBCmd.
    /// </summary>
    public class DBCmdPool : IDisposable
    {
        private const int DBCmd_Count = 10;
        private readonly Stack<DBCmd> m_DBCmdStack = new Stack<DBCmd>();
        private readonly Semaphore m_Semaphore = new Semaphore(DBCmd_Count, DBCmd_Count);
        private readonly object m_Lock = new object();
        private readonly string m_ProviderName;
        private readonly string m_ConnectString;
        private bool m_Disposed;

        public DBCmdPool(string dbId)
        {
            ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings[dbId];
            if (setting == null || string.IsNullOrEmpty(setting.ConnectionString))
            {
                throw new Exception(string.Format("connectionStrings has no entry {0}", dbId));
            }
            this.DBId = dbId;
            this.m_ProviderName = setting.ProviderName ?? string.Empty;
            this.m_ConnectString = setting.ConnectionString;
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = setting.ConnectionString };
            object dbName;
            this.DBNumber = builder.TryGetValue("Database", out dbName) || builder.TryGetValue("Initial Catalog", out dbName) ? Convert.ToString(dbName) : dbId;
            for (int i = 0; i < DBCmd_Count; i++)
            {
                m_DBCmdStack.Push(NewDBCmd());
            }
        }

        /// <summary>
        /// The connectionStrings name this pool was made for.
        /// </summary>
        public string DBId { get; private set; }

        /// <summary>
        /// The database name of the connection string; part of the exchange's queue names.
        /// </summary>
        public string DBNumber { get; private set; }

        public string ConnectString { get { return m_ConnectString; } }

        private bool IsSqlServer
        {
            get { return m_ProviderName.Equals("System.Data.SqlClient", StringComparison.OrdinalIgnoreCase); }
        }

        private DBCmd NewDBCmd()
        {
            if (IsSqlServer)
            {
                return new MSSQLDBCmd(m_ConnectString);
            }
            return new MYSQLDBCmd(m_ConnectString);
        }

        private DBCmd GetCmd()
        {
            m_Semaphore.WaitOne();
            lock (m_Lock)
            {
                return m_DBCmdStack.Pop();
            }
        }

        private void RelCmd(DBCmd dbCmd)
        {
            lock (m_Lock)
            {
                dbCmd.LastOperTime = DateTime.Now;
                if (m_Disposed)
                {
                    dbCmd.CloseConn();
                }
                m_DBCmdStack.Push(dbCmd);
                m_Semaphore.Release();
            }
        }

        /// <summary>
        /// The callers write SQL Server text and often build SqlCommand objects. On MySQL/MariaDB
        /// the text loses the table hint with(nolock) (MariaDB reads without locks anyway) and
        /// "--" comments opening a line get the space MariaDB needs; a SqlCommand is copied into a
        /// MySqlCommand with the same text, type, timeout and parameters.
        /// </summary>
        private string ForDialect(string sql)
        {
            if (IsSqlServer) return sql;
            sql = Regex.Replace(sql, @"\s+with\s*\(\s*nolock\s*\)", " ", RegexOptions.IgnoreCase);
            return Regex.Replace(sql, @"^([ \t]*)--(?=\S)", "$1-- ", RegexOptions.Multiline);
        }

        private DbCommand ForDialect(DbCommand cmd)
        {
            if (IsSqlServer) return cmd;
            DbCommand own = cmd as MySql.Data.MySqlClient.MySqlCommand ?? new MySql.Data.MySqlClient.MySqlCommand();
            own.CommandText = ForDialect(cmd.CommandText);
            if (own == cmd) return own;
            own.CommandType = cmd.CommandType;
            own.CommandTimeout = cmd.CommandTimeout;
            foreach (DbParameter p in cmd.Parameters)
            {
                DbParameter np = own.CreateParameter();
                np.ParameterName = p.ParameterName;
                np.Value = p.Value ?? DBNull.Value;
                own.Parameters.Add(np);
            }
            return own;
        }

        public int DoSelectCmd_NoTran(string sqlCom, ref DataSet dsResult)
        {
            DBCmd dbCmd = GetCmd();
            try
            {
                return dbCmd.SelectCmd_NoTran(ForDialect(sqlCom), out dsResult);
            }
            finally
            {
                RelCmd(dbCmd);
            }
        }

        public int DoSelectCmd_NoTran(DbCommand cmd, ref DataSet dsResult)
        {
            DBCmd dbCmd = GetCmd();
            try
            {
                return dbCmd.SelectCmd_NoTran(ForDialect(cmd), out dsResult);
            }
            finally
            {
                RelCmd(dbCmd);
            }
        }

        public int ExecCmd(string sqlCom)
        {
            DBCmd dbCmd = GetCmd();
            try
            {
                return dbCmd.ExecCmd(ForDialect(sqlCom));
            }
            finally
            {
                RelCmd(dbCmd);
            }
        }

        public int ExecCmd(DbCommand cmd)
        {
            DBCmd dbCmd = GetCmd();
            try
            {
                return dbCmd.ExecCmd(ForDialect(cmd));
            }
            finally
            {
                RelCmd(dbCmd);
            }
        }

        public int ExecCmd_NoTran(string sqlCom)
        {
            DBCmd dbCmd = GetCmd();
            try
            {
                return dbCmd.ExecCmd_NoTran(ForDialect(sqlCom));
            }
            finally
            {
                RelCmd(dbCmd);
            }
        }

        public int ExecCmd_NoTran(DbCommand cmd)
        {
            DBCmd dbCmd = GetCmd();
            try
            {
                return dbCmd.ExecCmd_NoTran(ForDialect(cmd));
            }
            finally
            {
                RelCmd(dbCmd);
            }
        }

        /// <summary>
        /// True when connectionStrings, read again from the config file, no longer holds this
        /// pool's entry as it was.
        /// </summary>
        public bool CheckConnectStringChange()
        {
            ConfigurationManager.RefreshSection("connectionStrings");
            ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings[DBId];
            return setting == null || setting.ConnectionString != m_ConnectString || (setting.ProviderName ?? string.Empty) != m_ProviderName;
        }

        /// <summary>
        /// Closes the connections of the idle commands unused for more than five minutes; they
        /// open again on their next use.
        /// </summary>
        public void CloseExpireConnect()
        {
            lock (m_Lock)
            {
                foreach (DBCmd dbCmd in m_DBCmdStack)
                {
                    if ((DateTime.Now - dbCmd.LastOperTime).TotalMinutes > 5)
                    {
                        dbCmd.CloseConn();
                    }
                }
            }
        }

        /// <summary>
        /// Closes every idle connection; commands still out close theirs when handed back.
        /// </summary>
        public void Dispose()
        {
            lock (m_Lock)
            {
                m_Disposed = true;
                foreach (DBCmd dbCmd in m_DBCmdStack)
                {
                    dbCmd.CloseConn();
                }
            }
        }
    }
}

using System;
using System.Data;
using System.Data.Common;
using IxbeNo.DE.Utils;

namespace IxbeNo.DE.Exchange.DBAdapter
{
    /// <summary>
    /// Base of the exchange's command classes (MYSQLDBCmd, MSSQLDBCmd): one connection string, at
    /// most one open connection, one reusable command and adapter. The base operations do nothing
    /// and return 0.
    /// </summary>
    public class DBCmd
    {
        private string m_connectString;
        protected DbConnection m_DbConnection;
        protected DbCommand m_DbCommand;
        protected DbDataAdapter m_DBAdapter;

        public string ConnectString { get { return m_connectString; } }

        /// <summary>
        /// Set by DBCmdPool each time the command is handed back; CloseExpireConnect reads it.
        /// </summary>
        public DateTime LastOperTime { get; set; }

        public DBCmd(string connstr)
        {
            this.m_connectString = connstr;
        }

        /// <summary>
        /// A new, empty command of this class's provider, for callers that build their own.
        /// </summary>
        internal DbCommand NewCommand()
        {
            return this.m_DbCommand == null ? null : (DbCommand)Activator.CreateInstance(this.m_DbCommand.GetType());
        }

        internal virtual bool OpenConn()
        {
            return false;
        }

        internal virtual bool CloseConn()
        {
            try
            {
                if ((m_DbConnection != null) && (m_DbConnection.State == ConnectionState.Open))
                {
                    m_DbConnection.Close();
                    m_DbConnection = null;
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1}", "CloseConn", e));
                return false;
            }
            return true;
        }

        public virtual int SelectCmd(string sqlCom, out DataSet dsResult)
        {
            dsResult = new DataSet();
            return 0;
        }

        public virtual int SelectCmd(DbCommand dbCmd, out DataSet dsResult)
        {
            dsResult = new DataSet();
            return 0;
        }

        public virtual int SelectCmd_NoTran(string sqlCom, out DataSet dsResult)
        {
            dsResult = new DataSet();
            return 0;
        }

        public virtual int SelectCmd_NoTran(DbCommand dbCmd, out DataSet dsResult)
        {
            dsResult = new DataSet();
            return 0;
        }

        public virtual int ExecCmd(string sqlCom)
        {
            return 0;
        }

        public virtual int ExecCmd(DbCommand dbCmd)
        {
            return 0;
        }

        public virtual int ExecCmd_NoTran(string sqlCom)
        {
            return 0;
        }

        public virtual int ExecCmd_NoTran(DbCommand dbCmd)
        {
            return 0;
        }

        public virtual int InsertAndGetID(string sqlCom, out int InsertID)
        {
            InsertID = 0;
            return 0;
        }

        public virtual int InsertAndGetID(DbCommand dbCmd, out int InsertID)
        {
            InsertID = 0;
            return 0;
        }

        public virtual int InsertAndGetID_NoTran(string sqlCom, out int InsertID)
        {
            InsertID = 0;
            return 0;
        }

        public virtual int InsertAndGetID_NoTran(DbCommand dbCmd, out int InsertID)
        {
            InsertID = 0;
            return 0;
        }
    }
}

/*
 * Holds the connection string, the live connection and the command and adapter that driver
 * subclasses fill in; its own operations return 0, with an empty DataSet or an InsertID of 0, and
 * its OpenConn returns false. Subclasses override OpenConn and the operations they support. The
 * pool stamps LastOperTime on each return and calls CloseConn on idle instances, and DbConnection
 * opens lazily for code that needs the raw connection.
 */
using System;
using System.Data;
using System.Data.Common;
using IxbeNo.DE.Utils;
using System.Data.SqlClient;

namespace IxbeNo.DE.DBAdapter
{
    public class DBCmd
    {
        private string m_connectString;
        protected DbConnection m_DbConnection;
        protected DbCommand m_DbCommand;
        protected DbDataAdapter m_DBAdapter;

        /// <summary>
        /// Opens lazily: with no connection it calls OpenConn; in this base class that opens
        /// nothing, so the property stays null.
        /// </summary>
        public IDbConnection DbConnection
        {
            get
            {
                if (this.m_DbConnection == null)
                {
                    this.OpenConn();
                }
                return m_DbConnection;
            }
        }

        public string ConnectString { get { return m_connectString;} }

        public DBCmd(string connstr)
        {
            this.m_connectString = connstr;
        }
        /// <summary>
        /// Returns false here; subclasses open a driver connection into m_DbConnection and report
        /// whether it worked.
        /// </summary>
        internal virtual bool OpenConn()
        {
            return false;
        }
        /// <summary>
        /// Closes and drops the connection only when it is open, so a later null check triggers a
        /// fresh OpenConn; a connection in any other state is left as it is. Returns false only
        /// when closing throws.
        /// </summary>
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
                return false; ;
            }
            return true;
        }

        /// <summary>
        /// Set by DBCmdPool.RelCmd on each return to the pool; the pool's sweep closes connections
        /// idle for more than five minutes.
        /// </summary>
        public DateTime LastOperTime { get; set; }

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
        /// <summary>
        /// 不开启事务执行
        /// </summary>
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

        public virtual int InsertAndGetID_NoTran(DbCommand dbCmd, out int InsertID)
        {
            InsertID = 0;
            return 0;
        }
        public virtual int InsertAndGetID_NoTran(string sqlCom, out int InsertID)
        {
            InsertID = 0;
            return 0;
        }
    }
}

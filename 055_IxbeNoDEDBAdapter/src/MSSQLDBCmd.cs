/*
 * Runs SQL Server work for the pool: transactional methods wrap each call in a local transaction,
 * and _NoTran methods autocommit. Each operation opens the connection on first use and makes one
 * attempt; on failure it logs the SQL, rolls back any transaction, closes and reopens the
 * connection and tries once more before returning ReturnCode.Error, except that the _NoTran Exec
 * methods retry only after a lost connection. Every select shares the constructor's adapter and
 * every text call also shares its command, so an instance serves one caller at a time. Rows,
 * affected rows or a positive id map to ReturnCode.OK, anything else to ReturnCode.Empty.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;

using IxbeNo.DE.Utils;
using IxbeNo.DE.Command;

namespace IxbeNo.DE.DBAdapter
{
    /// <summary>
    /// Keeps one connection per instance in m_DbConnection and leaves it open between calls; a
    /// failure path or the pool's idle sweep is what closes it.
    /// </summary>
    internal class MSSQLDBCmd : IxbeNo.DE.DBAdapter.DBCmd
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        internal MSSQLDBCmd(string connstr)
            : base(connstr)
        {
            // Created once and reused by every text-based call, which overwrites its Connection
            // and CommandText before each run; the adapter's SelectCommand is likewise reassigned
            // on every select.
            m_DbCommand = new SqlCommand();
            m_DBAdapter = new SqlDataAdapter();
        }
        #endregion

        #region 连接数据库

        /// <summary>
        /// 连接数据库（数据连接没有初始化）
        /// </summary>
        /// <returns>是否连接成功</returns>
        internal override bool OpenConn()
        {
            // Always builds a new SqlConnection and overwrites m_DbConnection without closing the
            // previous one, so the reconnect paths call CloseConn first. If Open throws, the error
            // is logged and false returned while the field keeps the new, unopened connection; the
            // next operation's null check then passes, its first use of the connection throws, and
            // that operation goes into its reconnect path.
            try
            {
                // Returns false before building anything, so m_DbConnection keeps whatever it
                // held, possibly null.
                if (string.IsNullOrEmpty(ConnectString))
                {
                    return false;
                }
                m_DbConnection = new SqlConnection(ConnectString);
                m_DbConnection.Open();
                return true;
            }
            catch (Exception err)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1}", "OpenConn", err));
                return false;
            }
        }
        #endregion

        #region 遍历数据

        /// <summary>
        /// 用sql脚本读取数据。
        /// </summary>
        public override int SelectCmd(string sqlCom, out DataSet dsResult)
        {
            dsResult = new DataSet();
            DbTransaction dbTran = null;
            try
            {
                // OpenConn's result is ignored here: if it failed, BeginTransaction throws on the
                // null or unopened connection and the catch block below reconnects and retries.
                if (this.m_DbConnection == null)
                {
                    OpenConn();
                }
                // SqlConnection does not support parallel transactions, so this one must be
                // committed or rolled back before the instance's next call begins another.
                dbTran = this.m_DbConnection.BeginTransaction();// 启用事务。

                m_DbCommand.Connection = m_DbConnection;
                m_DbCommand.CommandText = sqlCom;
                // SqlClient refuses to run a command on a connection with a pending local
                // transaction unless the command is enlisted in it, so the shared command gets the
                // transaction here.
                m_DbCommand.Transaction = dbTran;
                m_DBAdapter.SelectCommand = m_DbCommand;
                // Fill returns the number of rows it added: for example, 3 rows give ReturnCode.OK
                // and a query matching nothing gives ReturnCode.Empty.
                int result = m_DBAdapter.Fill(dsResult);

                // If Commit throws, the catch block discards the filled DataSet and the whole read
                // runs again.
                dbTran.Commit();

                return result > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception err)
            {
                // Logged with the SQL text; the _1_1 and _1_2 suffixes tell the first attempt from
                // the retry in the log.
                LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "SelectCmd_1_1", sqlCom, err));
                if (dbTran != null)
                {
                    try
                    {
                        dbTran.Rollback();
                        dbTran.Dispose();
                    }
                    catch (Exception)
                    {
                        // The connection is replaced below.
                    }
                }

                // 重连数据库
                dsResult = new DataSet();
                // The DataSet was replaced just above, so tables from the failed Fill never mix
                // with the retry's. CloseConn drops the connection only when it is still open;
                // OpenConn then overwrites the field whatever its state.
                this.CloseConn();
                if (!this.OpenConn())
                {
                    // A failed reconnect returns Error with the empty DataSet and no second
                    // attempt.
                    return ReturnCode.Error;
                }
                try
                {
                    // The retry gets a new transaction on the new connection, so it commits or
                    // rolls back independently of the first attempt.
                    dbTran = this.m_DbConnection.BeginTransaction();// 启用事务。
                    m_DbCommand.Connection = m_DbConnection;
                    m_DbCommand.CommandText = sqlCom;
                    m_DbCommand.Transaction = dbTran;
                    m_DBAdapter.SelectCommand = m_DbCommand;
                    int result = m_DBAdapter.Fill(dsResult);

                    dbTran.Commit();

                    return result > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception err_2)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "SelectCmd_1_2", sqlCom, err_2));
                    try
                    {
                        if (dbTran != null)
                        {
                            dbTran.Rollback();
                            dbTran.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                        // A rollback that throws on the retry is taken to mean the connection is
                        // gone; clearing the field makes the next operation reopen through its
                        // null check.
                        this.m_DbConnection = null;
                    }

                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// 用语句读取数据。
        /// </summary>
        public override int SelectCmd(DbCommand dbCmd, out DataSet dsResult)
        {
            // Same flow as the text overload, except that the caller's command is bound to this
            // connection and transaction and becomes the adapter's SelectCommand; the shared
            // m_DbCommand is untouched, and the caller's text and parameters are reused unchanged
            // on the retry.
            dsResult = new DataSet();
            DbTransaction dbTran = null;
            try
            {
                if (this.m_DbConnection == null)
                {
                    OpenConn();
                }
                dbTran = this.m_DbConnection.BeginTransaction();// 启用事务。

                // The caller's command keeps this connection and transaction after the call
                // returns.
                dbCmd.Connection = m_DbConnection;
                dbCmd.Transaction = dbTran;
                // Reassigning SelectCommand leaves the adapter pointing at the caller's command
                // until the next select replaces it.
                m_DBAdapter.SelectCommand = dbCmd;
                int result = m_DBAdapter.Fill(dsResult);

                dbTran.Commit();

                return result > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception err)
            {
                // Because dbCmd.CommandText is read for the log, a null dbCmd throws again inside
                // this catch and that exception reaches the caller.
                LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "SelectCmd_2_1", dbCmd.CommandText, err));

                if (dbTran != null)
                {
                    try
                    {
                        dbTran.Rollback();
                        dbTran.Dispose();
                    }
                    catch (Exception)
                    {
                        // The connection is replaced below.
                    }
                }

                // 重连数据库
                dsResult = new DataSet();
                this.CloseConn();
                if (!this.OpenConn())
                {
                    return ReturnCode.Error;
                }
                try
                {
                    dbTran = this.m_DbConnection.BeginTransaction();// 启用事务。
                    dbCmd.Connection = m_DbConnection;
                    dbCmd.Transaction = dbTran;
                    m_DBAdapter.SelectCommand = dbCmd;
                    int result = m_DBAdapter.Fill(dsResult);

                    dbTran.Commit();

                    return result > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception err_2)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "SelectCmd_2_2", dbCmd.CommandText, err_2));
                    try
                    {
                        if (dbTran != null)
                        {
                            dbTran.Rollback();
                            dbTran.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                        // Same rule as the text overload: a rollback failure after two attempts
                        // clears the connection for the next caller.
                        this.m_DbConnection = null;
                    }

                    return ReturnCode.Error;
                }
            }
        } 

        /// <summary>
        /// 用sql脚本读取数据。
        /// </summary>
        public override int SelectCmd_NoTran(string sqlCom, out DataSet dsResult)
        {
            // Reads without a transaction; any failure leads to a reconnect and a second run of
            // the query with no check of the connection state, unlike the _NoTran Exec methods.
            dsResult = new DataSet();

            try
            {
                if (this.m_DbConnection == null)
                {
                    OpenConn();
                }
                // The shared command is rebound to the current connection and text on every call,
                // since another method may have used it with other values.
                m_DbCommand.Connection = m_DbConnection;
                m_DbCommand.CommandText = sqlCom;
                m_DBAdapter.SelectCommand = m_DbCommand;
                int result = m_DBAdapter.Fill(dsResult);

                return result > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception err)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "SelectCmd_NoTran_1_1", sqlCom, err));

                // Replacing the DataSet before reconnecting leaves the caller with only the
                // retry's rows, or an empty set when reconnecting fails.
                dsResult = new DataSet();

                // 重连数据库
                this.CloseConn();
                if (!this.OpenConn())
                {
                    return ReturnCode.Error;
                }
                try
                {
                    m_DbCommand.Connection = m_DbConnection;
                    m_DbCommand.CommandText = sqlCom;
                    m_DBAdapter.SelectCommand = m_DbCommand;
                    // The retry reuses the shared command with the same text on the new
                    // connection.
                    int result = m_DBAdapter.Fill(dsResult);

                    return result > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception err_2)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "SelectCmd_NoTran_1_2", sqlCom, err_2));
                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// 用语句读取数据。
        /// </summary>
        public override int SelectCmd_NoTran(DbCommand dbCmd, out DataSet dsResult)
        {
            dsResult = new DataSet();
            try
            {
                // A failed OpenConn is not checked: the Fill below opens a closed connection
                // itself, while a null connection makes it throw and leads to the reconnect.
                if (this.m_DbConnection == null)
                {
                    OpenConn();
                }
                // The 120-second timeout is set on the caller's command before the first attempt,
                // stays in effect for the retry and remains on the command after this call
                // returns.
                dbCmd.CommandTimeout = 120;
                dbCmd.Connection = m_DbConnection;
                m_DBAdapter.SelectCommand = dbCmd;
                int result = m_DBAdapter.Fill(dsResult);

                return result > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception err)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "SelectCmd_NoTran_2_1", dbCmd.CommandText, err));

                dsResult = new DataSet();

                // 重连数据库
                this.CloseConn();
                if (!this.OpenConn())
                {
                    return ReturnCode.Error;
                }
                try
                {
                    if (this.m_DbConnection == null)
                    {
                        OpenConn();
                    }
                    dbCmd.Connection = m_DbConnection;
                    m_DBAdapter.SelectCommand = dbCmd;
                    int result = m_DBAdapter.Fill(dsResult);

                    return result > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception err_2)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "SelectCmd_NoTran_2_2", dbCmd.CommandText, err_2));
                    return ReturnCode.Error;
                }
            }
        } 

        #endregion

        #region 插入数据

        /// <summary>
        /// 插入数据。
        /// </summary>
        /// <returns>-1有错误；0无数据插入；1插入数据成功。</returns>
        public override int ExecCmd(string sqlCom)
        {
            DbTransaction dbTran = null;
            try
            {
                if (this.m_DbConnection == null)
                {
                    OpenConn();
                }
                // Begun before the command is configured, so any failure of the statement is
                // undone by the rollback in the catch block.
                dbTran = this.m_DbConnection.BeginTransaction();
                m_DbCommand.Connection = m_DbConnection;
                m_DbCommand.CommandText = sqlCom;
                m_DbCommand.Transaction = dbTran;
                // ExecuteNonQuery reports affected rows; for statements other than INSERT, UPDATE
                // and DELETE it reports -1, which maps to ReturnCode.Empty even on success.
                int result = m_DbCommand.ExecuteNonQuery();
                dbTran.Commit();

                return result > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception err)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "ExecCmd_1_1", sqlCom, err));
                if (dbTran != null)
                {
                    // If the first attempt's rollback throws, the exception is ignored and the
                    // reconnect and retry still run.
                    try
                    {
                        dbTran.Rollback();
                        dbTran.Dispose();
                    }
                    catch (Exception)
                    {
                        // The connection is replaced below.
                    }
                }

                // 重连数据库
                this.CloseConn();
                // If reconnecting fails the call returns Error at once; otherwise the statement
                // runs again under a fresh transaction on the new connection.
                if (!this.OpenConn())
                {
                    return ReturnCode.Error;
                }
                try
                {
                    dbTran = this.m_DbConnection.BeginTransaction();
                    m_DbCommand.Connection = m_DbConnection;
                    m_DbCommand.CommandText = sqlCom;
                    m_DbCommand.Transaction = dbTran;
                    int result = m_DbCommand.ExecuteNonQuery();
                    dbTran.Commit();

                    return result > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception err_2)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "ExecCmd_1_2", sqlCom, err_2));
                    try
                    {
                        if (dbTran != null)
                        {
                            dbTran.Rollback();
                            dbTran.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                        // As in the select paths, a rollback that throws clears the connection so
                        // the next operation reopens it.
                        this.m_DbConnection = null;
                    }
                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// 插入数据。
        /// </summary>
        /// <returns>-1有错误；0无数据插入；1插入数据成功。</returns>
        public override int ExecCmd(DbCommand dbCmd)
        {
            // Same flow as the text overload with the caller's command: its text and parameters
            // drive both attempts, and it is left bound to this connection and the last
            // transaction.
            DbTransaction dbTran = null;
            try
            {
                if (this.m_DbConnection == null)
                {
                    OpenConn();
                }
                dbTran = this.m_DbConnection.BeginTransaction();
                dbCmd.Connection = m_DbConnection;
                dbCmd.Transaction = dbTran;
                // Example: an UPDATE matching 2 rows gives OK and one matching none gives Empty;
                // both are committed.
                int result = dbCmd.ExecuteNonQuery();
                dbTran.Commit();

                return result > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception err)
            {
                // The caller's CommandText goes into the log, so a null dbCmd throws again here
                // and reaches the caller.
                LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "ExecCmd_2_1", dbCmd.CommandText, err));
                if (dbTran != null)
                {
                    try
                    {
                        dbTran.Rollback();
                        dbTran.Dispose();
                    }
                    catch (Exception)
                    {
                        // The connection is replaced below.
                    }
                }

                // 重连数据库
                this.CloseConn();
                if (!this.OpenConn())
                {
                    return ReturnCode.Error;
                }
                try
                {
                    // The same caller command is rebound to the new connection and a new
                    // transaction before the second run.
                    dbTran = this.m_DbConnection.BeginTransaction();
                    dbCmd.Connection = m_DbConnection;
                    dbCmd.Transaction = dbTran;
                    int result = dbCmd.ExecuteNonQuery();
                    dbTran.Commit();

                    return result > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception err_2)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "ExecCmd_2_2", dbCmd.CommandText, err_2));
                    try
                    {
                        if (dbTran != null)
                        {
                            dbTran.Rollback();
                            dbTran.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                        this.m_DbConnection = null;
                    }
                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// 插入数据。
        /// </summary>
        /// <returns>-1有错误；0无数据插入；1插入数据成功。</returns>
        public override int ExecCmd_NoTran(string sqlCom)
        {
            try
            {
                if (this.m_DbConnection == null)
                {
                    OpenConn();
                }
                m_DbCommand.Connection = m_DbConnection;
                m_DbCommand.CommandText = sqlCom;
                int result = m_DbCommand.ExecuteNonQuery();

                return result > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception err)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "ExecCmd_NoTran_1_1", sqlCom, err));

                // Example: a constraint violation leaves the connection Open and the call returns
                // Error at once; a connection that has dropped and is no longer reported as Open
                // falls through to the reconnect below.
                if (this.m_DbConnection != null && this.m_DbConnection.State == ConnectionState.Open)
                {
                    return ReturnCode.Error;
                }

                // 重连数据库
                this.CloseConn();
                // Without a transaction, whatever the first attempt applied before it failed stays
                // in place, so the text runs again only when the connection was lost.
                if (!this.OpenConn())
                {
                    return ReturnCode.Error;
                }
                try
                {
                    m_DbCommand.Connection = m_DbConnection;
                    m_DbCommand.CommandText = sqlCom;
                    int result = m_DbCommand.ExecuteNonQuery();

                    // The retry's affected-row count maps to OK or Empty the same way as the first
                    // attempt's.
                    return result > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception err_2)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "ExecCmd_NoTran_1_2", sqlCom, err_2));
                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// 插入数据。
        /// </summary>
        /// <returns>-1有错误；0无数据插入；1插入数据成功。</returns>
        public override int ExecCmd_NoTran(DbCommand dbCmd)
        {
            // Same as the text overload but runs the caller's command, which stays bound to this
            // instance's connection afterwards.
            try
            {
                if (this.m_DbConnection == null)
                {
                    OpenConn();
                }
                dbCmd.Connection = m_DbConnection;
                // Runs in autocommit mode, so whatever the command changed before an error stays
                // changed.
                int result = dbCmd.ExecuteNonQuery();

                return result > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception err)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "ExecCmd_NoTran_2_1", dbCmd.CommandText, err));

                // Only a connection that is no longer open leads to the reconnect and a second run
                // of the caller's command.
                if (this.m_DbConnection != null && this.m_DbConnection.State == ConnectionState.Open)
                {
                    return ReturnCode.Error;
                }

                // 重连数据库
                this.CloseConn();
                if (!this.OpenConn())
                {
                    return ReturnCode.Error;
                }
                try
                {
                    dbCmd.Connection = m_DbConnection;
                    // Second run of the caller's command on the new connection; any error now ends
                    // the call with Error.
                    int result = dbCmd.ExecuteNonQuery();

                    return result > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception err_2)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "ExecCmd_NoTran_2_2", dbCmd.CommandText, err_2));
                    return ReturnCode.Error;
                }
            }
        }
        #endregion

        #region 插入数据并返回ID

        /// <summary>
        /// 插入数据。
        /// </summary>
        /// <returns>-1有错误；0无数据插入；1插入数据成功。</returns>
        public override int InsertAndGetID(string sqlCom, out int InsertID)
        {
            InsertID = 0;
            DbTransaction dbTran = null;
            try
            {
                if (this.m_DbConnection == null)
                {
                    OpenConn();
                }
                // The transaction keeps the insert and the id read together: if the id cannot be
                // read, the rollback in the catch block also undoes the insert.
                dbTran = this.m_DbConnection.BeginTransaction();
                m_DbCommand.Connection = m_DbConnection;
                m_DbCommand.CommandText = sqlCom;
                m_DbCommand.Transaction = dbTran;
                // ExecuteScalar returns the first column of the first row, so the SQL has to end
                // by selecting the new id; Convert.ToInt32 turns a null result into 0, while a
                // DBNull value or a number outside the int range throws and goes to the rollback
                // and retry.
                InsertID = Convert.ToInt32(m_DbCommand.ExecuteScalar());

                dbTran.Commit();

                // Example: an id of 42 gives ReturnCode.OK; an id of 0 gives ReturnCode.Empty even
                // though the transaction was committed.
                return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception err)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "InsertAndGetID_1_1", sqlCom, err));
                if (dbTran != null)
                {
                    try
                    {
                        dbTran.Rollback();
                        dbTran.Dispose();
                    }
                    catch (Exception)
                    {
                        // The connection is replaced below.
                    }
                }
                // 重连数据库
                this.CloseConn();
                if (!this.OpenConn())
                {
                    return ReturnCode.Error;
                }
                try
                {
                    dbTran = this.m_DbConnection.BeginTransaction();

                    m_DbCommand.Connection = m_DbConnection;
                    m_DbCommand.CommandText = sqlCom;
                    m_DbCommand.Transaction = dbTran;
                    // The insert runs again in a new transaction; a value that failed to convert
                    // the first time fails again here and the call ends with Error.
                    InsertID = Convert.ToInt32(m_DbCommand.ExecuteScalar());

                    dbTran.Commit();

                    return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception err_2)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "InsertAndGetID_1_2", sqlCom, err_2));
                    try
                    {
                        if (dbTran != null)
                        {
                            dbTran.Rollback();
                            dbTran.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                        // Same connection-clearing rule as the other transactional methods.
                        this.m_DbConnection = null;
                    }
                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// 插入数据。
        /// </summary>
        /// <returns>-1有错误；0无数据插入；1插入数据成功。</returns>
        public override int InsertAndGetID(DbCommand dbCmd, out int InsertID)
        {
            InsertID = 0;
            DbTransaction dbTran = null;
            try
            {
                if (this.m_DbConnection == null)
                {
                    OpenConn();
                }
                dbTran = this.m_DbConnection.BeginTransaction();
                dbCmd.Connection = m_DbConnection;
                dbCmd.Transaction = dbTran;
                // Same as the text overload, with the caller's command supplying the SQL and
                // parameters for both attempts.
                InsertID = Convert.ToInt32(dbCmd.ExecuteScalar());

                dbTran.Commit();

                return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception err)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "InsertAndGetID_2_1", dbCmd.CommandText, err));
                if (dbTran != null)
                {
                    try
                    {
                        dbTran.Rollback();
                        dbTran.Dispose();
                    }
                    catch (Exception)
                    {
                        // The connection is replaced below.
                    }
                }
                // 重连数据库
                this.CloseConn();
                if (!this.OpenConn())
                {
                    return ReturnCode.Error;
                }
                try
                {
                    dbTran = this.m_DbConnection.BeginTransaction();

                    dbCmd.Connection = m_DbConnection;
                    dbCmd.Transaction = dbTran;
                    InsertID = Convert.ToInt32(dbCmd.ExecuteScalar());

                    dbTran.Commit();

                    return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception err_2)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "InsertAndGetID_2_2", dbCmd.CommandText, err_2));
                    try
                    {
                        if (dbTran != null)
                        {
                            dbTran.Rollback();
                            dbTran.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                        this.m_DbConnection = null;
                    }
                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// 插入数据。
        /// </summary>
        /// <returns>-1有错误；0无数据插入；1插入数据成功。</returns>
        public override int InsertAndGetID_NoTran(string sqlCom, out int InsertID)
        {
            InsertID = 0;
            try
            {
                if (this.m_DbConnection == null)
                {
                    OpenConn();
                }
                // The shared command is rebound on each call because the transactional methods
                // leave their own text and connection on it.
                m_DbCommand.Connection = m_DbConnection;
                m_DbCommand.CommandText = sqlCom;
                // No transaction is opened, so the insert takes effect as soon as ExecuteScalar
                // completes. A failure while converting the result does not undo it, so that case
                // returns Error without running the insert again.
                object scalar = m_DbCommand.ExecuteScalar();
                try
                {
                    // Example: a scalar of 7 of any numeric type gives InsertID 7 and OK; a null
                    // scalar gives 0 and Empty; a value such as "abc" throws, and the call returns
                    // Error with the row already inserted.
                    InsertID = Convert.ToInt32(scalar);
                }
                catch (Exception errConv)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "InsertAndGetID_NoTran_1_1", sqlCom, errConv));
                    return ReturnCode.Error;
                }

                return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception err)
            {
                // Reached only when opening or ExecuteScalar threw, since conversion errors return
                // from the inner block; the statement then runs once more on a new connection.
                LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "InsertAndGetID_NoTran_1_1", sqlCom, err));
                // 重连数据库
                this.CloseConn();
                if (!this.OpenConn())
                {
                    return ReturnCode.Error;
                }
                try
                {
                    m_DbCommand.Connection = m_DbConnection;
                    m_DbCommand.CommandText = sqlCom;
                    // On the retry, conversion is not separated from execution, so a conversion
                    // failure here also ends in Error after the row was stored.
                    InsertID = Convert.ToInt32(m_DbCommand.ExecuteScalar());

                    return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception err_2)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "InsertAndGetID_NoTran_1_2", sqlCom, err_2));
                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// 插入数据。
        /// </summary>
        /// <returns>-1有错误；0无数据插入；1插入数据成功。</returns>
        public override int InsertAndGetID_NoTran(DbCommand dbCmd, out int InsertID)
        {
            InsertID = 0;
            try
            {
                if (this.m_DbConnection == null)
                {
                    OpenConn();
                }
                // The caller's command is bound to this connection and runs outside any
                // transaction.
                dbCmd.Connection = m_DbConnection;
                // Here, too, the insert stands even if converting the result throws. That case
                // returns Error without running the caller's command a second time.
                object scalar = dbCmd.ExecuteScalar();
                try
                {
                    InsertID = Convert.ToInt32(scalar);
                }
                catch (Exception errConv)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "InsertAndGetID_NoTran_2_1", dbCmd.CommandText, errConv));
                    return ReturnCode.Error;
                }

                return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception err)
            {
                // As in the text overload, only a failure before or during ExecuteScalar leads
                // here and to a second run of the caller's command on a new connection.
                LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "InsertAndGetID_NoTran_2_1", dbCmd.CommandText, err));
                // 重连数据库
                this.CloseConn();
                if (!this.OpenConn())
                {
                    return ReturnCode.Error;
                }
                try
                {
                    dbCmd.Connection = m_DbConnection;
                    // The retry converts directly, so a null scalar gives 0 and Empty, and any
                    // conversion failure ends in Error.
                    InsertID = Convert.ToInt32(dbCmd.ExecuteScalar());

                    return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception err_2)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "InsertAndGetID_NoTran_2_2", dbCmd.CommandText, err_2));
                    return ReturnCode.Error;
                }
            }
        } 
        #endregion
    }
}

/*
 * Runs SQL against MySQL through one connection, one command and one data adapter that every call
 * on an instance reuses, and reports results as ReturnCode values. Each query, execute and
 * insert-with-id method comes in two forms: a SQL-text form that loads the text into the shared
 * m_DbCommand, and a DbCommand form that binds the caller's command to the shared connection. The
 * plain variants wrap the work in a transaction and commit it, while the _NoTran variants run
 * without one. Every method opens the connection lazily on first use, logs a failure, reconnects
 * with CloseConn then OpenConn, and tries once more. The _NoTran execute and insert methods do
 * this only when the connection is no longer open.
 */
using System;
using System.Data;
using System.Data.Common;

using IxbeNo.DE.Utils;
using IxbeNo.DE.Command;

using MySql.Data.MySqlClient;

// 所属模块：数据交换平台
// 功能描述：MySql数据库操作类

namespace IxbeNo.DE.Exchange.DBAdapter
{
    /// <summary>
    /// Calls must not overlap on one instance, because each call rewrites Connection, CommandText,
    /// Transaction and the adapter's SelectCommand on the shared objects.
    /// </summary>
    internal class MYSQLDBCmd : DBCmd
    {
        #region private members
        #endregion

        #region public interface
        #region public funciton
        /// <summary>
        /// Only the command and the adapter are created here. The connection stays null until
        /// OpenConn runs, which each query method triggers on its first call.
        /// </summary>
        internal MYSQLDBCmd(string connstr)
            : base(connstr)
        {
            this.m_DbCommand = MySqlClientFactory.Instance.CreateCommand();
            this.m_DBAdapter = MySqlClientFactory.Instance.CreateDataAdapter();
        }

        /// <summary>
        /// Returns false for an empty connection string, or when Open throws (the error is logged).
        /// True means m_DbConnection holds a new open connection. Each call replaces the field with
        /// a new connection object, and the retry paths call CloseConn before it. If Open throws,
        /// the field is left holding a connection that is not open, so later calls skip the lazy
        /// open and fail inside their try block, which sends them to the reconnect path.
        /// </summary>
        internal override bool OpenConn()
        {
            try
            {
                if (String.IsNullOrEmpty(this.ConnectString))
                {
                    return false;
                }
                else
                {
                    this.m_DbConnection = MySqlClientFactory.Instance.CreateConnection();
                    this.m_DbConnection.ConnectionString = this.ConnectString;
                    this.m_DbConnection.Open();
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, String.Format("{0},{1}", "OpenConn", ex));
                return false;
            }
        }

        public override int SelectCmd(string sqlCom, out DataSet dsResult)
        {
            // Assigned first so that the out parameter holds a DataSet on every return, including
            // Error.
            dsResult = new DataSet();
            DbTransaction dbTran = null;
            int iResult;
            try
            {
                // OpenConn's result is ignored here. If it fails, the next line throws and control
                // reaches the catch block. For example, an empty connection string leaves the
                // field null: a NullReferenceException is logged, OpenConn returns false again,
                // and the method returns ReturnCode.Error.
                if (this.m_DbConnection == null)
                {
                    this.OpenConn();
                }
                dbTran = this.m_DbConnection.BeginTransaction();
                this.m_DbCommand.Connection = this.m_DbConnection;
                this.m_DbCommand.CommandText = sqlCom;
                this.m_DbCommand.Transaction = dbTran;

                this.m_DBAdapter.SelectCommand = this.m_DbCommand;
                // Fill returns the number of rows added. For example, 3 rows gives 3 and
                // ReturnCode.OK, and no rows gives 0 and ReturnCode.Empty.
                iResult = this.m_DBAdapter.Fill(dsResult);

                dbTran.Commit();

                return iResult > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                // Log tags name the method, then the overload (1 for SQL text, 2 for DbCommand),
                // then the attempt (1 for the first try, 2 for the retry). The SQL text and the
                // exception follow.
                LogHelper.WriteErrorLog(this.GetType().Name,
                    String.Format("{0},{1},{2}", "SelectCmd_1_1", sqlCom, ex));
                // Errors from Rollback or Dispose are ignored so the reconnect and retry below
                // still run.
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
                }
                // Fill may already have added rows before it failed, so the DataSet is replaced to
                // keep the retry from appending to them.
                dsResult = new DataSet();
                //若出错，先断开连接，再重新连接
                this.CloseConn();
                // There is one reconnect and one retry only; if reopening fails, the call ends
                // with Error and the query is not run again.
                if (!this.OpenConn()) { return ReturnCode.Error; }
                try
                {
                    dbTran = this.m_DbConnection.BeginTransaction();
                    this.m_DbCommand.Connection = this.m_DbConnection;
                    this.m_DbCommand.CommandText = sqlCom;
                    this.m_DbCommand.Transaction = dbTran;

                    this.m_DBAdapter.SelectCommand = this.m_DbCommand;
                    iResult = this.m_DBAdapter.Fill(dsResult);

                    dbTran.Commit();

                    return iResult > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception rex)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name,
                        String.Format("{0},{1},{2}", "SelectCmd_1_2", sqlCom, rex));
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
                        // If Rollback fails on the retry, the field is cleared so that the next
                        // call takes the lazy OpenConn branch and gets a new connection.
                        this.m_DbConnection = null;
                    }
                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// Follows the same flow as the SQL-text overload, but executes the caller's command. Its
        /// Connection and Transaction are overwritten with this instance's, and it keeps its text
        /// and parameters across the retry. After the call it stays bound to this connection.
        /// </summary>
        public override int SelectCmd(DbCommand dbCmd, out DataSet dsResult)
        {
            dsResult = new DataSet();
            DbTransaction dbTran = null;
            int iResult;
            try
            {
                if (this.m_DbConnection == null)
                {
                    this.OpenConn();
                }
                dbTran = this.m_DbConnection.BeginTransaction();
                dbCmd.Connection = this.m_DbConnection;
                dbCmd.Transaction = dbTran;

                // The SQL-text overloads set SelectCommand back to m_DbCommand on every call, so
                // this swap does not carry over to them.
                this.m_DBAdapter.SelectCommand = dbCmd;
                iResult = this.m_DBAdapter.Fill(dsResult);

                dbTran.Commit();

                return iResult > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name,
                    String.Format("{0},{1},{2}", "SelectCmd_2_1", dbCmd.CommandText, ex));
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
                }
                // Discards any rows the failed Fill added, as in the SQL-text overload.
                dsResult = new DataSet();
                //若出错，先断开连接，再重新连接
                this.CloseConn();
                if (!this.OpenConn()) { return ReturnCode.Error; }
                try
                {
                    dbTran = this.m_DbConnection.BeginTransaction();
                    dbCmd.Connection = this.m_DbConnection;
                    dbCmd.Transaction = dbTran;

                    this.m_DBAdapter.SelectCommand = dbCmd;
                    iResult = this.m_DBAdapter.Fill(dsResult);

                    dbTran.Commit();

                    return iResult > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception rex)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name,
                        String.Format("{0},{1},{2}", "SelectCmd_2_2", dbCmd.CommandText, rex));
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
        /// Runs the query without a transaction. The lazy open, logging, reconnect and single retry
        /// work as in SelectCmd.
        /// </summary>
        public override int SelectCmd_NoTran(string sqlCom, out DataSet dsResult)
        {
            dsResult = new DataSet();
            int iResult;
            try
            {
                if (this.m_DbConnection == null)
                {
                    this.OpenConn();
                }
                this.m_DbCommand.Connection = this.m_DbConnection;
                this.m_DbCommand.CommandText = sqlCom;

                // 创建 DataSet
                this.m_DBAdapter.SelectCommand = this.m_DbCommand;
                iResult = this.m_DBAdapter.Fill(dsResult);

                return iResult > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name,
                    String.Format("{0},{1},{2}", "SelectCmd_NoTran_1_1", sqlCom, ex));
                // For reads the retry is unconditional, unlike the _NoTran execute and insert
                // methods, which give up while the connection is still open.
                dsResult = new DataSet();
                //若出错，先断开连接，再重新连接
                this.CloseConn();
                if (!this.OpenConn()) { return ReturnCode.Error; }
                try
                {
                    this.m_DbCommand.Connection = this.m_DbConnection;
                    this.m_DbCommand.CommandText = sqlCom;

                    // 创建 DataSet
                    this.m_DBAdapter.SelectCommand = this.m_DbCommand;
                    iResult = this.m_DBAdapter.Fill(dsResult);

                    return iResult > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception rex)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name,
                        String.Format("{0},{1},{2}", "SelectCmd_NoTran_1_2", sqlCom, rex));
                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// Binds the caller's command to the shared connection without starting a transaction. Only
        /// its Connection is replaced here.
        /// </summary>
        public override int SelectCmd_NoTran(DbCommand dbCmd, out DataSet dsResult)
        {
            dsResult = new DataSet();
            int iResult;
            try
            {
                if (this.m_DbConnection == null)
                {
                    this.OpenConn();
                }
                dbCmd.Connection = this.m_DbConnection;

                // 创建 DataSet
                this.m_DBAdapter.SelectCommand = dbCmd;
                iResult = this.m_DBAdapter.Fill(dsResult);

                return iResult > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name,
                    String.Format("{0},{1},{2}", "SelectCmd_NoTran_2_1", dbCmd.CommandText, ex));
                dsResult = new DataSet();
                //若出错，先断开连接，再重新连接
                this.CloseConn();
                if (!this.OpenConn()) { return ReturnCode.Error; }
                try
                {
                    if (this.m_DbConnection == null)
                    {
                        this.OpenConn();
                    }
                    dbCmd.Connection = this.m_DbConnection;

                    // 创建 DataSet
                    this.m_DBAdapter.SelectCommand = dbCmd;
                    iResult = this.m_DBAdapter.Fill(dsResult);

                    return iResult > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception rex)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name,
                        String.Format("{0},{1},{2}", "SelectCmd_NoTran_2_2", dbCmd.CommandText, rex));
                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// Runs a non-query inside a transaction, and the affected-row count decides the result.
        /// For example, an UPDATE that changes 2 rows returns OK, and one that matches nothing
        /// returns Empty.
        /// </summary>
        public override int ExecCmd(string sqlCom)
        {
            DbTransaction dbTran = null;
            int iResult;
            try
            {
                if (this.m_DbConnection == null)
                {
                    this.OpenConn();
                }
                dbTran = this.m_DbConnection.BeginTransaction();
                this.m_DbCommand.Connection = this.m_DbConnection;
                this.m_DbCommand.CommandText = sqlCom;
                this.m_DbCommand.Transaction = dbTran;

                // 执行 Sql 命令
                iResult = this.m_DbCommand.ExecuteNonQuery();

                dbTran.Commit();

                // A count of zero or less maps to Empty rather than Error; only an exception leads
                // to Error.
                return iResult > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, String.Format("{0},{1},{2}", "ExecCmd_1_1", sqlCom, ex));
                // The rollback runs before the reconnect so that the retry starts from the state
                // before the first attempt, as far as the rollback succeeded.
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
                }
                //若出错，先断开连接，再重新连接
                this.CloseConn();
                // When reopening succeeds, the whole statement runs again in a new transaction on
                // the new connection.
                if (!this.OpenConn()) { return ReturnCode.Error; }
                try
                {
                    dbTran = this.m_DbConnection.BeginTransaction();
                    this.m_DbCommand.Connection = this.m_DbConnection;
                    this.m_DbCommand.CommandText = sqlCom;
                    this.m_DbCommand.Transaction = dbTran;

                    // 执行 Sql 命令
                    iResult = this.m_DbCommand.ExecuteNonQuery();

                    dbTran.Commit();

                    return iResult > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception rex)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name,
                        String.Format("{0},{1},{2}", "ExecCmd_1_2", sqlCom, rex));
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
        /// The caller's command runs in this instance's transaction. Its Connection and Transaction
        /// still point at this instance's objects after the call.
        /// </summary>
        public override int ExecCmd(DbCommand dbCmd)
        {
            DbTransaction dbTran = null;
            int iResult;
            try
            {
                if (this.m_DbConnection == null)
                {
                    this.OpenConn();
                }
                dbTran = this.m_DbConnection.BeginTransaction();
                dbCmd.Connection = this.m_DbConnection;
                dbCmd.Transaction = dbTran;

                // 执行 Sql 命令
                iResult = dbCmd.ExecuteNonQuery();

                dbTran.Commit();

                return iResult > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name,
                    String.Format("{0},{1},{2}", "ExecCmd_2_1", dbCmd.CommandText, ex));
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
                }
                //若出错，先断开连接，再重新连接
                this.CloseConn();
                if (!this.OpenConn()) { return ReturnCode.Error; }
                try
                {
                    dbTran = this.m_DbConnection.BeginTransaction();
                    dbCmd.Connection = this.m_DbConnection;
                    dbCmd.Transaction = dbTran;

                    // 执行 Sql 命令
                    iResult = dbCmd.ExecuteNonQuery();

                    dbTran.Commit();

                    return iResult > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception rex)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name,
                        String.Format("{0},{1},{2}", "ExecCmd_2_2", dbCmd.CommandText, rex));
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
        /// No transaction, so whatever the first attempt changed before failing stays in the
        /// database; the statement runs again only when the connection was lost.
        /// </summary>
        public override int ExecCmd_NoTran(string sqlCom)
        {
            int iResult;
            try
            {
                if (this.m_DbConnection == null)
                {
                    this.OpenConn();
                }
                // Without a transaction, each statement is committed on its own as it executes, so
                // nothing here can undo a partial first attempt.
                this.m_DbCommand.Connection = this.m_DbConnection;
                this.m_DbCommand.CommandText = sqlCom;

                // 执行 Sql 命令
                iResult = this.m_DbCommand.ExecuteNonQuery();

                return iResult > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name,
                    String.Format("{0},{1},{2}", "ExecCmd_NoTran_1_1", sqlCom, ex));
                // While the connection is still open the server answered, so the statement may
                // already be applied and is not run again.
                if (this.m_DbConnection != null && this.m_DbConnection.State == ConnectionState.Open) { return ReturnCode.Error; }
                //若出错，先断开连接，再重新连接
                this.CloseConn();
                // This point is reached only when the connection is null or not Open (for example
                // Closed or Broken); that is the only case in which the statement is sent again.
                if (!this.OpenConn()) { return ReturnCode.Error; }
                try
                {
                    this.m_DbCommand.Connection = this.m_DbConnection;
                    this.m_DbCommand.CommandText = sqlCom;

                    // 执行 Sql 命令
                    iResult = this.m_DbCommand.ExecuteNonQuery();

                    return iResult > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception rex)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name,
                        String.Format("{0},{1},{2}", "ExecCmd_NoTran_1_2", sqlCom, rex));
                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// Runs the caller's command without a transaction, and retries only when the connection is
        /// no longer open. A statement that failed on a live connection, such as one rejected by a
        /// constraint, is not repeated.
        /// </summary>
        public override int ExecCmd_NoTran(DbCommand dbCmd)
        {
            int iResult;
            try
            {
                if (this.m_DbConnection == null)
                {
                    this.OpenConn();
                }
                dbCmd.Connection = this.m_DbConnection;

                // 执行 Sql 命令
                iResult = dbCmd.ExecuteNonQuery();

                return iResult > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name,
                    String.Format("{0},{1},{2}", "ExecCmd_NoTran_2_1", dbCmd.CommandText, ex));
                // For example, if the server dropped the link during the first attempt, the
                // connection is no longer Open, so it is closed and reopened and dbCmd runs once
                // more. If it failed while the connection stayed Open, the method returns Error at
                // once.
                if (this.m_DbConnection != null && this.m_DbConnection.State == ConnectionState.Open) { return ReturnCode.Error; }
                //若出错，先断开连接，再重新连接
                this.CloseConn();
                if (!this.OpenConn()) { return ReturnCode.Error; }
                try
                {
                    dbCmd.Connection = this.m_DbConnection;

                    // 执行 Sql 命令
                    iResult = dbCmd.ExecuteNonQuery();

                    return iResult > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception rex)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name,
                        String.Format("{0},{1},{2}", "ExecCmd_NoTran_2_2", dbCmd.CommandText, rex));
                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// Runs the statement in a transaction and reads the first column of the first row of its
        /// result as the id. A positive value counts as the new id. A null scalar, meaning no rows,
        /// converts to 0 and gives Empty. DBNull or a value outside the int range makes
        /// Convert.ToInt32 throw, which sends the call to the reconnect path. For example, a scalar
        /// of 42 sets InsertID to 42 and returns OK.
        /// </summary>
        public override int InsertAndGetID(string sqlCom, out int InsertID)
        {
            InsertID = 0;
            DbTransaction dbTran = null;
            try
            {
                if (this.m_DbConnection == null)
                {
                    this.OpenConn();
                }
                dbTran = this.m_DbConnection.BeginTransaction();
                this.m_DbCommand.Connection = this.m_DbConnection;
                this.m_DbCommand.CommandText = sqlCom;
                this.m_DbCommand.Transaction = dbTran;

                // 执行 Sql 命令
                InsertID = Convert.ToInt32(this.m_DbCommand.ExecuteScalar());
                // InsertID is set before Commit and is not cleared on failure. After an Error it
                // can still hold the value read in an attempt whose commit then failed.
                dbTran.Commit();

                return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name,
                    String.Format("{0},{1},{2}", "InsertAndGetID_1_1", sqlCom, ex));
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
                }
                //若出错，先断开连接，再重新连接
                this.CloseConn();
                // A failed reopen returns Error, leaving InsertID as the first attempt set it.
                if (!this.OpenConn()) { return ReturnCode.Error; }
                try
                {
                    dbTran = this.m_DbConnection.BeginTransaction();
                    this.m_DbCommand.Connection = this.m_DbConnection;
                    this.m_DbCommand.CommandText = sqlCom;
                    this.m_DbCommand.Transaction = dbTran;

                    // 执行 Sql 命令
                    InsertID = Convert.ToInt32(this.m_DbCommand.ExecuteScalar());
                    dbTran.Commit();

                    return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception rex)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name,
                        String.Format("{0},{1},{2}", "InsertAndGetID_1_2", sqlCom, rex));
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
        /// Same as the SQL-text overload but with the caller's command, which stays bound to this
        /// connection and transaction afterwards.
        /// </summary>
        public override int InsertAndGetID(DbCommand dbCmd, out int InsertID)
        {
            InsertID = 0;
            DbTransaction dbTran = null;
            try
            {
                if (this.m_DbConnection == null)
                {
                    this.OpenConn();
                }
                dbTran = this.m_DbConnection.BeginTransaction();
                dbCmd.Connection = this.m_DbConnection;
                dbCmd.Transaction = dbTran;

                // 执行 Sql 命令
                InsertID = Convert.ToInt32(dbCmd.ExecuteScalar());
                dbTran.Commit();

                return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name,
                    String.Format("{0},{1},{2}", "InsertAndGetID_2_1", dbCmd.CommandText, ex));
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
                }
                //若出错，先断开连接，再重新连接
                this.CloseConn();
                if (!this.OpenConn()) { return ReturnCode.Error; }
                try
                {
                    dbTran = this.m_DbConnection.BeginTransaction();
                    dbCmd.Connection = this.m_DbConnection;
                    dbCmd.Transaction = dbTran;

                    // 执行 Sql 命令
                    InsertID = Convert.ToInt32(dbCmd.ExecuteScalar());
                    dbTran.Commit();

                    return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception rex)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name,
                        String.Format("{0},{1},{2}", "InsertAndGetID_2_2", dbCmd.CommandText, rex));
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
        /// No transaction, so if the insert succeeds but reading or converting the id throws, the
        /// row stays and the insert runs again only when the connection was lost. On Error InsertID
        /// is always 0, because it is assigned only by a successful conversion right before
        /// returning.
        /// </summary>
        public override int InsertAndGetID_NoTran(string sqlCom, out int InsertID)
        {
            InsertID = 0;
            try
            {
                if (this.m_DbConnection == null)
                {
                    this.OpenConn();
                }
                this.m_DbCommand.Connection = this.m_DbConnection;
                this.m_DbCommand.CommandText = sqlCom;

                // 执行 Sql 命令
                InsertID = Convert.ToInt32(this.m_DbCommand.ExecuteScalar());

                // Zero or negative ids, including the 0 that Convert.ToInt32 gives for a null
                // scalar, return Empty.
                return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name,
                    String.Format("{0},{1},{2}", "InsertAndGetID_NoTran_1_1", sqlCom, ex));
                // While the connection is still open the server answered, so the statement may
                // already be applied and is not run again.
                if (this.m_DbConnection != null && this.m_DbConnection.State == ConnectionState.Open) { return ReturnCode.Error; }
                //若出错，先断开连接，再重新连接
                this.CloseConn();
                // The insert is sent again on the new connection only after the state check found
                // the old one not open.
                if (!this.OpenConn()) { return ReturnCode.Error; }
                try
                {
                    this.m_DbCommand.Connection = this.m_DbConnection;
                    this.m_DbCommand.CommandText = sqlCom;

                    // 执行 Sql 命令
                    InsertID = Convert.ToInt32(this.m_DbCommand.ExecuteScalar());

                    return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception rex)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name,
                        String.Format("{0},{1},{2}", "InsertAndGetID_NoTran_1_2", sqlCom, rex));
                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// Runs the caller's command without a transaction. Only Connection is replaced, so any
        /// Transaction the caller set on dbCmd is left as it was.
        /// </summary>
        public override int InsertAndGetID_NoTran(DbCommand dbCmd, out int InsertID)
        {
            InsertID = 0;
            try
            {
                if (this.m_DbConnection == null)
                {
                    this.OpenConn();
                }
                dbCmd.Connection = this.m_DbConnection;

                // 执行 Sql 命令
                InsertID = Convert.ToInt32(dbCmd.ExecuteScalar());

                return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name,
                    String.Format("{0},{1},{2}", "InsertAndGetID_NoTran_2_1", dbCmd.CommandText, ex));
                // As in the SQL-text overload, a connection that is still open ends the call with
                // Error and InsertID at 0.
                if (this.m_DbConnection != null && this.m_DbConnection.State == ConnectionState.Open) { return ReturnCode.Error; }
                //若出错，先断开连接，再重新连接
                this.CloseConn();
                if (!this.OpenConn()) { return ReturnCode.Error; }
                try
                {
                    dbCmd.Connection = this.m_DbConnection;

                    // 执行 Sql 命令
                    InsertID = Convert.ToInt32(dbCmd.ExecuteScalar());

                    // Only the retry's conversion can set InsertID on this path, so any value
                    // returned here comes from the second execution.
                    return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception rex)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name,
                        String.Format("{0},{1},{2}", "InsertAndGetID_NoTran_2_2", dbCmd.CommandText, rex));
                    return ReturnCode.Error;
                }
            }
        }
        #endregion
        #endregion
    }
}

/*
 * Runs SQL Server selects, non-query statements and inserts that return a new id, each in a
 * transactional and a _NoTran form and each taking either SQL text or a caller-built DbCommand.
 * SQL text runs through the instance's shared m_DbCommand and m_DBAdapter, while a passed command
 * is rebound to the instance's m_DbConnection. On an exception a method logs, rolls back any
 * transaction, reconnects and tries once more; _NoTran execute and insert calls instead give up
 * while the connection is still open. Results are 1 for rows or a positive id, 0 for none, and -1
 * on failure.
 */
#region Using Directives
using System;
using System.Data.Common;
using System.Data.SqlClient;
using IxbeNo.DE.Until;

#endregion
namespace IxbeNo.DE.MultiTenancy.DBAdapter
{
    /// <summary>
    /// SQLSERVER2000数据库访问代理类
    /// </summary>
    internal class MSSQLDBCmd : DBCmd
    {
        #region General Decalre

        /// <summary>
        /// One SqlCommand and one SqlDataAdapter are created per instance and reused by every
        /// SQL-text call; the connection itself is created later by OpenConn.
        /// </summary>
        internal MSSQLDBCmd(string connstr) : base(connstr)
        {
            m_DbCommand = new SqlCommand();
            m_DBAdapter = new SqlDataAdapter();
        }

        #endregion

        #region Functions

        /// <summary>
        /// 打开数据库
        /// </summary>
        /// <returns>True:成功  False:失败</returns>
        internal override bool OpenConn()
        {
            try
            {
                // An empty connection string returns false without touching the current
                // connection.
                if (string.IsNullOrEmpty(this.ConnectString))
                {
                    return false;
                }

                // The new SqlConnection replaces the field before Open runs. If Open throws, the
                // field keeps the unopened connection, so later calls pass their null check and
                // reach the reconnect path through the exception that follows.
                this.m_DbConnection = new SqlConnection(this.ConnectString);
                this.m_DbConnection.Open();

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, "OpenConn," + ex);
                return false;
            }
        }

        /// <summary>
        /// 带事务查询方法
        /// </summary>
        /// <param name="sqlCom">sql字符串</param>
        /// <param name="dsResult">返回的数据集</param>
        /// <returns>1表示成功，-1失败,0表示数据库没数据</returns>
        public override int SelectCmd(string sqlCom, out System.Data.DataSet dsResult)
        {
            // A new empty DataSet is assigned up front, so the out value is never null, even when
            // -1 is returned.
            dsResult = new System.Data.DataSet();
            DbTransaction trans = null;
            int iCount;
            try
            {
                //自动连接
                if (m_DbConnection == null) this.OpenConn();
                // The result of the lazy OpenConn above is not checked. If it failed,
                // BeginTransaction throws here and the catch block reconnects and retries.
                trans = this.m_DbConnection.BeginTransaction();
                m_DbCommand.Connection = this.m_DbConnection;
                m_DbCommand.CommandText = sqlCom;
                // SqlClient requires a command on a connection with a pending local transaction to
                // carry that transaction, so it is set before Fill.
                m_DbCommand.Transaction = trans;
                m_DBAdapter.SelectCommand = m_DbCommand;
                // Fill returns the number of rows it added, so 3 rows gives 1 and an empty result
                // gives 0.
                iCount = this.m_DBAdapter.Fill(dsResult);
                trans.Commit();
                return iCount > 0 ? 1 : 0;
            }
            catch (Exception ex)
            {
                // The log tag marks the attempt, _1_1 for the first try and _1_2 for the retry,
                // and includes the full SQL text.
                LogHelper.WriteErrorLog(this.GetType().Name, $"SelectCmd_1_1,{sqlCom}," + ex);

                if (trans != null)
                {
                    try
                    {
                        trans.Rollback();
                        trans.Dispose();
                    }
                    catch (Exception)
                    {
                        // The connection is closed and reopened below.
                    }
                }

                //重连后再执行
                dsResult = new System.Data.DataSet();
                // The DataSet was replaced just above, so tables partly filled by the failed
                // attempt are never returned. If the new connection cannot be opened, -1 comes
                // back with that empty DataSet.
                this.CloseConn();
                if (!this.OpenConn())
                {
                    return -1;
                }
                try
                {
                    // Every binding is redone because the command was tied to the closed
                    // connection and its transaction.
                    trans = this.m_DbConnection.BeginTransaction();
                    m_DbCommand.Connection = this.m_DbConnection;
                    m_DbCommand.CommandText = sqlCom;
                    m_DbCommand.Transaction = trans;
                    m_DBAdapter.SelectCommand = m_DbCommand;
                    iCount = this.m_DBAdapter.Fill(dsResult);
                    trans.Commit();
                    return iCount > 0 ? 1 : 0;
                }
                catch (Exception exError)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, $"SelectCmd_1_2,{sqlCom}," + exError);

                    try
                    {
                        if (trans != null)
                        {
                            trans.Rollback();
                            trans.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                        // If even the rollback fails, the field is cleared so the next call on
                        // this instance opens a new connection through its null check.
                        m_DbConnection = null;
                    }
                    return -1;
                }
            }
        }

        /// <summary>
        /// 带事务查询方法
        /// </summary>
        /// <param name="dbCmd">DbCommand</param>
        /// <param name="dsResult">返回的数据集</param>
        /// <returns>1表示成功，-1失败,0表示数据库没数据</returns>
        public override int SelectCmd(DbCommand dbCmd, out System.Data.DataSet dsResult)
        {
            dsResult = new System.Data.DataSet();
            DbTransaction trans = null;
            int iCount;
            try
            {
                //自动连接
                if (m_DbConnection == null) this.OpenConn();
                trans = this.m_DbConnection.BeginTransaction();
                // The caller's command has its Connection and Transaction overwritten; its own
                // CommandText and parameters are used unchanged.
                dbCmd.Connection = this.m_DbConnection;
                dbCmd.Transaction = trans;
                m_DBAdapter.SelectCommand = dbCmd;
                iCount = this.m_DBAdapter.Fill(dsResult);
                trans.Commit();
                return iCount > 0 ? 1 : 0;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, $"SelectCmd_2_1,{dbCmd.CommandText}," + ex);

                if (trans != null)
                {
                    try
                    {
                        trans.Rollback();
                        trans.Dispose();
                    }
                    catch (Exception)
                    {
                        // The connection is closed and reopened below.
                    }
                }

                //重连后再执行
                dsResult = new System.Data.DataSet();
                // Closing ends the connection the caller's command was bound to; the command is
                // rebound to the new one below.
                this.CloseConn();
                if (!this.OpenConn())
                {
                    return -1;
                }
                try
                {
                    trans = this.m_DbConnection.BeginTransaction();
                    dbCmd.Connection = this.m_DbConnection;
                    dbCmd.Transaction = trans;
                    m_DBAdapter.SelectCommand = dbCmd;
                    iCount = this.m_DBAdapter.Fill(dsResult);
                    trans.Commit();
                    return iCount > 0 ? 1 : 0;
                }
                catch (Exception exError)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, $"SelectCmd_2_2,{dbCmd.CommandText}," + exError);

                    try
                    {
                        if (trans != null)
                        {
                            trans.Rollback();
                            trans.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                        m_DbConnection = null;
                    }
                    return -1;
                }
            }
        }

        /// <summary>
        /// 非事务查询方法
        /// </summary>
        /// <param name="sqlCom">sql字符串</param>
        /// <param name="dsResult">返回的数据结果</param>
        /// <returns>1表示成功，-1失败，0表示数据库没数据</returns>
        public override int SelectCmd_NoTran(string sqlCom, out System.Data.DataSet dsResult)
        {
            dsResult = new System.Data.DataSet();
            int iCount;
            try
            {
                //自动连接
                if (this.m_DbConnection == null) this.OpenConn();
                // No transaction is begun here, so a failed statement is not undone; the retry
                // simply runs the query again.
                this.m_DbCommand.Connection = this.m_DbConnection;
                this.m_DbCommand.CommandText = sqlCom;

                this.m_DBAdapter.SelectCommand = this.m_DbCommand;
                // A batch with several SELECTs fills one table per result set in the DataSet.
                iCount = this.m_DBAdapter.Fill(dsResult);
                return iCount > 0 ? 1 : 0;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, $"SelectCmd_NoTran_1_1,{sqlCom}," + ex);

                // Unlike the _NoTran execute and insert methods, a select is retried whatever
                // state the connection is in.
                dsResult = new System.Data.DataSet();
                this.CloseConn();
                if (!this.OpenConn()) return -1;
                try
                {
                    this.m_DbCommand.Connection = this.m_DbConnection;
                    this.m_DbCommand.CommandText = sqlCom;

                    this.m_DBAdapter.SelectCommand = this.m_DbCommand;
                    iCount = this.m_DBAdapter.Fill(dsResult);
                    return iCount > 0 ? 1 : 0;
                }
                catch (Exception exError)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, $"SelectCmd_NoTran_1_2,{sqlCom}," + exError);
                    // No rollback is needed on this path because no transaction was begun.
                    return -1;
                }
            }
        }

        /// <summary>
        /// 非事务查询方法
        /// </summary>
        /// <param name="dbCmd">DbCommand</param>
        /// <param name="dsResult">返回的数据结果</param>
        /// <returns>1表示成功，-1失败，0表示数据库没数据</returns>
        public override int SelectCmd_NoTran(DbCommand dbCmd, out System.Data.DataSet dsResult)
        {
            dsResult = new System.Data.DataSet();
            int iCount;
            try
            {
                //自动连接
                if (this.m_DbConnection == null) this.OpenConn();
                // The 120-second timeout is set only on the first attempt, but the retry reuses
                // the same command object, so the timeout still applies there; the other overloads
                // keep the command's own timeout.
                dbCmd.CommandTimeout = 120;
                dbCmd.Connection = this.m_DbConnection;
                this.m_DBAdapter.SelectCommand = dbCmd;
                iCount = this.m_DBAdapter.Fill(dsResult);
                return iCount > 0 ? 1 : 0;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, $"SelectCmd_NoTran_2_1,{dbCmd.CommandText}," + ex);

                dsResult = new System.Data.DataSet();
                this.CloseConn();
                if (!this.OpenConn()) return -1;
                try
                {
                    if (this.m_DbConnection == null) this.OpenConn();
                    dbCmd.Connection = this.m_DbConnection;

                    this.m_DBAdapter.SelectCommand = dbCmd;
                    iCount = this.m_DBAdapter.Fill(dsResult);
                    return iCount > 0 ? 1 : 0;
                }
                catch (Exception exError)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, $"SelectCmd_NoTran_2_2,{dbCmd.CommandText}," + exError);

                    return -1;
                }
            }
        }

        /// <summary>
        /// 执行不需要返回数据集的过程或者SQL
        /// </summary>
        /// <param name="sqlCom">sql语句</param>
        /// <returns>1表示成功，-1表示失败</returns>
        public override int ExecCmd(string sqlCom)
        {
            DbTransaction trans = null;
            int iCount;
            try
            {
                //自动连接
                if (this.m_DbConnection == null) this.OpenConn();

                // A transaction is begun even for a single statement, so a failure rolls the
                // statement back before it is retried.
                trans = this.m_DbConnection.BeginTransaction();
                m_DbCommand.Connection = this.m_DbConnection;
                m_DbCommand.CommandText = sqlCom;
                m_DbCommand.Transaction = trans;

                // ExecuteNonQuery returns the rows affected, or -1 for statements such as DDL. An
                // UPDATE that matches nothing and a CREATE TABLE both give 0 here, while 5
                // affected rows give 1.
                iCount = this.m_DbCommand.ExecuteNonQuery();
                trans.Commit();
                return iCount > 0 ? 1 : 0;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, $"ExecCmd_1_1,{sqlCom}," + ex);

                if (trans != null)
                {
                    try
                    {
                        trans.Rollback();
                        trans.Dispose();
                    }
                    catch (Exception)
                    {
                        // The connection is closed and reopened below.
                    }
                }

                // The statement runs again in a new transaction only after the first attempt's
                // transaction was rolled back.
                this.CloseConn();
                if (!this.OpenConn())
                {
                    return -1;
                }
                try
                {
                    trans = this.m_DbConnection.BeginTransaction();
                    m_DbCommand.Connection = this.m_DbConnection;
                    m_DbCommand.CommandText = sqlCom;
                    m_DbCommand.Transaction = trans;

                    iCount = this.m_DbCommand.ExecuteNonQuery();
                    trans.Commit();
                    return iCount > 0 ? 1 : 0;
                }
                catch (Exception exError)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, $"ExecCmd_1_2,{sqlCom}," + exError);

                    try
                    {
                        if (trans != null)
                        {
                            trans.Rollback();
                            trans.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                        m_DbConnection = null;
                    }
                    return -1;
                }
            }
        }

        /// <summary>
        /// 执行不需要返回数据集的过程或者SQL
        /// </summary>
        /// <param name="dbCmd">DbCommand</param>
        /// <returns>1表示成功，-1表示失败</returns>
        public override int ExecCmd(DbCommand dbCmd)
        {
            DbTransaction trans = null;
            int iCount;
            try
            {
                //自动连接
                if (this.m_DbConnection == null) this.OpenConn();

                trans = this.m_DbConnection.BeginTransaction();
                dbCmd.Connection = this.m_DbConnection;
                dbCmd.Transaction = trans;

                iCount = dbCmd.ExecuteNonQuery();
                trans.Commit();
                return iCount > 0 ? 1 : 0;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, $"ExecCmd_2_1,{dbCmd.CommandText}," + ex);

                if (trans != null)
                {
                    try
                    {
                        trans.Rollback();
                        trans.Dispose();
                    }
                    catch (Exception)
                    {
                        // The connection is closed and reopened below.
                    }
                }

                this.CloseConn();
                if (!this.OpenConn())
                {
                    return -1;
                }
                try
                {
                    // The caller's command is rebound to the new connection and transaction before
                    // it runs a second time.
                    trans = this.m_DbConnection.BeginTransaction();
                    dbCmd.Connection = this.m_DbConnection;
                    dbCmd.Transaction = trans;

                    iCount = dbCmd.ExecuteNonQuery();
                    trans.Commit();
                    return iCount > 0 ? 1 : 0;
                }
                catch (Exception exError)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, $"ExecCmd_2_2,{dbCmd.CommandText}," + exError);

                    try
                    {
                        if (trans != null)
                        {
                            trans.Rollback();
                            trans.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                        m_DbConnection = null;
                    }
                    return -1;
                }
            }
        }

        /// <summary>
        /// 执行不需要返回数据集的过程或者SQL
        /// </summary>
        /// <param name="sqlCom">sql语句或过程</param>
        /// <returns>1表示成功，-1表示失败</returns>
        public override int ExecCmd_NoTran(string sqlCom)
        {
            int iCount;
            try
            {
                //自动连接
                if (this.m_DbConnection == null) this.OpenConn();
                this.m_DbCommand.Connection = this.m_DbConnection;
                this.m_DbCommand.CommandText = sqlCom;

                // Without an explicit transaction, SQL Server commits each statement as it runs.
                iCount = this.m_DbCommand.ExecuteNonQuery();
                return iCount > 0 ? 1 : 0;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, $"ExecCmd_NoTran_1_1,{sqlCom}," + ex);

                // While the connection is still open the server answered, so the statement may
                // already be applied and is not run again.
                if (this.m_DbConnection != null && this.m_DbConnection.State == System.Data.ConnectionState.Open)
                {
                    return -1;
                }

                // Reached only when the connection is null or not open, for example after a
                // dropped connection or a failed lazy open; the statement then runs once more on a
                // fresh connection.
                this.CloseConn();
                if (!this.OpenConn())
                {
                    return -1;
                }
                try
                {
                    this.m_DbCommand.Connection = this.m_DbConnection;
                    this.m_DbCommand.CommandText = sqlCom;

                    iCount = this.m_DbCommand.ExecuteNonQuery();
                    return iCount > 0 ? 1 : 0;
                }
                catch (Exception exError)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, $"ExecCmd_NoTran_1_2,{sqlCom}," + exError);
                    return -1;
                }
            }
        }

        /// <summary>
        /// 执行不需要返回数据集的过程或者SQL
        /// </summary>
        /// <param name="dbCmd">DbCommand</param>
        /// <returns>1表示成功，-1表示失败</returns>
        public override int ExecCmd_NoTran(DbCommand dbCmd)
        {
            int iCount;
            try
            {
                //自动连接
                if (this.m_DbConnection == null) this.OpenConn();
                dbCmd.Connection = this.m_DbConnection;

                iCount = dbCmd.ExecuteNonQuery();
                return iCount > 0 ? 1 : 0;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, $"ExecCmd_NoTran_2_1,{dbCmd.CommandText}," + ex);

                // Same rule as the text overload: an error on a connection that is still open
                // returns -1 without running the command again.
                if (this.m_DbConnection != null && this.m_DbConnection.State == System.Data.ConnectionState.Open)
                {
                    return -1;
                }

                this.CloseConn();
                if (!this.OpenConn())
                {
                    return -1;
                }
                try
                {
                    dbCmd.Connection = this.m_DbConnection;

                    iCount = dbCmd.ExecuteNonQuery();
                    return iCount > 0 ? 1 : 0;
                }
                catch (Exception exError)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, $"ExecCmd_NoTran_2_2,{dbCmd.CommandText}," + exError);
                    return -1;
                }
            }
        }

        /// <summary>
        /// 执行插入并且返回最新的自增长ID
        /// </summary>
        /// <param name="sqlCom">插入sql语句</param>
        /// <param name="InsertID">插入后最新的自增长ID</param>
        /// <returns>1表示成功，-1表示失败</returns>
        public override int InsertAndGetID(string sqlCom, out int InsertID)
        {
            InsertID = 0;
            DbTransaction trans = null;
            try
            {
                //自动连接
                if (this.m_DbConnection == null) this.OpenConn();

                // The insert and the read of its id share one transaction, so a failure rolls the
                // insert back before the retry runs it again.
                trans = this.m_DbConnection.BeginTransaction();
                m_DbCommand.Connection = this.m_DbConnection;
                m_DbCommand.CommandText = sqlCom;
                m_DbCommand.Transaction = trans;

                // The SQL must itself select the new id, for example by ending with SELECT
                // SCOPE_IDENTITY(), because ExecuteScalar reads the first column of the first row.
                // No rows gives null, which Convert.ToInt32 turns into 0; a DBNull makes Convert
                // throw, which leads to the rollback and retry.
                InsertID = System.Convert.ToInt32(this.m_DbCommand.ExecuteScalar());
                trans.Commit();
                // Only a positive id counts: id 42 returns 1, while 0 or a negative id returns 0.
                return InsertID > 0 ? 1 : 0;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, $"InsertAndGetID_1_1,{sqlCom}," + ex);

                if (trans != null)
                {
                    try
                    {
                        trans.Rollback();
                        trans.Dispose();
                    }
                    catch (Exception)
                    {
                        // The connection is closed and reopened below.
                    }
                }

                //重连后
                this.CloseConn();
                if (!this.OpenConn())
                {
                    return -1;
                }
                try
                {
                    trans = this.m_DbConnection.BeginTransaction();
                    m_DbCommand.Connection = this.m_DbConnection;
                    m_DbCommand.CommandText = sqlCom;
                    m_DbCommand.Transaction = trans;

                    InsertID = System.Convert.ToInt32(this.m_DbCommand.ExecuteScalar());
                    trans.Commit();
                    return InsertID > 0 ? 1 : 0;
                }
                catch (Exception exError)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, $"InsertAndGetID_1_2,{sqlCom}," + exError);

                    try
                    {
                        if (trans != null)
                        {
                            trans.Rollback();
                            trans.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                        m_DbConnection = null;
                    }
                    return -1;
                }
            }
        }

        /// <summary>
        /// 执行插入并且返回最新的自增长ID
        /// </summary>
        /// <param name="dbCmd">DbCommand</param>
        /// <param name="InsertID">插入后最新的自增长ID</param>
        /// <returns>1表示成功，-1表示失败</returns>
        public override int InsertAndGetID(DbCommand dbCmd, out int InsertID)
        {
            InsertID = 0;
            DbTransaction trans = null;
            try
            {
                //自动连接
                if (this.m_DbConnection == null) this.OpenConn();

                trans = this.m_DbConnection.BeginTransaction();
                dbCmd.Connection = this.m_DbConnection;
                dbCmd.Transaction = trans;

                // Same contract as the text overload: the caller's command must return the new id
                // as its first value.
                InsertID = System.Convert.ToInt32(dbCmd.ExecuteScalar());
                trans.Commit();
                return InsertID > 0 ? 1 : 0;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, $"InsertAndGetID_2_1,{dbCmd.CommandText}," + ex);

                if (trans != null)
                {
                    try
                    {
                        trans.Rollback();
                        trans.Dispose();
                    }
                    catch (Exception)
                    {
                        // The connection is closed and reopened below.
                    }
                }

                //重连后
                this.CloseConn();
                if (!this.OpenConn())
                {
                    return -1;
                }
                try
                {
                    trans = this.m_DbConnection.BeginTransaction();
                    dbCmd.Connection = this.m_DbConnection;
                    dbCmd.Transaction = trans;

                    InsertID = System.Convert.ToInt32(dbCmd.ExecuteScalar());
                    trans.Commit();
                    return InsertID > 0 ? 1 : 0;
                }
                catch (Exception exError)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, $"InsertAndGetID_2_2,{dbCmd.CommandText}," + exError);

                    try
                    {
                        if (trans != null)
                        {
                            trans.Rollback();
                            trans.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                        m_DbConnection = null;
                    }
                    return -1;
                }
            }
        }

        /// <summary>
        /// 执行插入并且返回最新的自增长ID
        /// </summary>
        /// <param name="sqlCom">插入sql语句</param>
        /// <param name="InsertID">插入后最新的自增长ID</param>
        /// <returns>1表示成功，-1表示失败</returns>
        public override int InsertAndGetID_NoTran(string sqlCom, out int InsertID)
        {
            InsertID = 0;
            try
            {
                //自动连接
                if (this.m_DbConnection == null) this.OpenConn();
                this.m_DbCommand.Connection = this.m_DbConnection;
                this.m_DbCommand.CommandText = sqlCom;

                // If the scalar fails to convert, for example because it is DBNull, the insert has
                // already been committed in autocommit mode. The open-connection check below then
                // stops it from running twice, and the caller gets -1 with InsertID 0.
                InsertID = System.Convert.ToInt32(this.m_DbCommand.ExecuteScalar());
                return InsertID > 0 ? 1 : 0;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, $"InsertAndGetID_NoTran_1_1,{sqlCom}," + ex);

                // While the connection is still open the server answered, so the insert may
                // already be applied and is not run again.
                if (this.m_DbConnection != null && this.m_DbConnection.State == System.Data.ConnectionState.Open)
                {
                    return -1;
                }

                this.CloseConn();
                if (!this.OpenConn())
                {
                    return -1;
                }
                try
                {
                    this.m_DbCommand.Connection = this.m_DbConnection;
                    this.m_DbCommand.CommandText = sqlCom;

                    InsertID = System.Convert.ToInt32(this.m_DbCommand.ExecuteScalar());
                    return InsertID > 0 ? 1 : 0;
                }
                catch (Exception exError)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, $"InsertAndGetID_NoTran_1_2,{sqlCom}," + exError);
                    return -1;
                }
            }
        }

        /// <summary>
        /// 执行插入并且返回最新的自增长ID
        /// </summary>
        /// <param name="dbCmd">DbCommand</param>
        /// <param name="InsertID">插入后最新的自增长ID</param>
        /// <returns>1表示成功，-1表示失败</returns>
        public override int InsertAndGetID_NoTran(DbCommand dbCmd, out int InsertID)
        {
            // Set to 0 first because an out parameter must be assigned on every path. It changes
            // only when a conversion succeeds, so every -1 result leaves it at 0.
            InsertID = 0;
            try
            {
                //自动连接
                if (this.m_DbConnection == null) this.OpenConn();
                dbCmd.Connection = this.m_DbConnection;

                InsertID = System.Convert.ToInt32(dbCmd.ExecuteScalar());
                return InsertID > 0 ? 1 : 0;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, $"InsertAndGetID_NoTran_2_1,{dbCmd.CommandText}," + ex);

                // As in the other _NoTran execute methods, an exception on a connection that is
                // still open returns -1 at once.
                if (this.m_DbConnection != null && this.m_DbConnection.State == System.Data.ConnectionState.Open)
                {
                    return -1;
                }

                this.CloseConn();
                if (!this.OpenConn())
                {
                    return -1;
                }
                try
                {
                    dbCmd.Connection = this.m_DbConnection;

                    // The retry uses the same caller command, now bound to the new connection.
                    InsertID = System.Convert.ToInt32(dbCmd.ExecuteScalar());
                    return InsertID > 0 ? 1 : 0;
                }
                catch (Exception exError)
                {
                    LogHelper.WriteErrorLog(this.GetType().Name, $"InsertAndGetID_NoTran_2_2,{dbCmd.CommandText}," + exError);
                    return -1;
                }
            }
        }

        #endregion
    }
}

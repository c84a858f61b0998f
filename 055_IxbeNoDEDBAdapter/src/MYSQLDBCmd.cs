/*
 * Runs MySQL work for the pool, with connection, command and adapter objects built through
 * MySqlClientFactory. Transactional methods wrap each call in a local transaction; _NoTran methods
 * autocommit. On failure an operation logs the SQL, rolls back any open transaction, closes and
 * reopens the connection and makes one more attempt, then returns ReturnCode.Error; the _NoTran
 * Exec methods make that second attempt only when the connection is no longer open. Text-based
 * calls share one command and every select shares one adapter, so an instance serves a single
 * caller at a time. Rows, affected rows or a positive id give ReturnCode.OK, anything else
 * ReturnCode.Empty.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;
using IxbeNo.DE.Command;
using IxbeNo.DE.Utils;
using System.Data.Common;

namespace IxbeNo.DE.DBAdapter
{
    /// <summary>
    /// Holds one connection per instance in m_DbConnection and leaves it open between calls; only
    /// CloseConn from a failure path or the pool's idle sweep closes it, and the next operation
    /// reopens it.
    /// </summary>
    class MYSQLDBCmd : DBCmd
    {
        internal MYSQLDBCmd(string connstr)
            : base(connstr)
        {
            // The factory returns MySqlCommand and MySqlDataAdapter objects stored under their
            // base types; every text-based call reuses this command and every select reuses this
            // adapter.
            m_DbCommand = MySqlClientFactory.Instance.CreateCommand();
            m_DBAdapter = MySqlClientFactory.Instance.CreateDataAdapter();
        }

        /// <summary>
        /// 打开、设置数据库连接
        /// </summary>
        internal override bool OpenConn()
        {
            // Each call builds a new connection from the factory, sets the string and opens it,
            // replacing m_DbConnection without closing the old one, which is why the reconnect
            // paths call CloseConn first. A failure is logged and returns false, with the field
            // left pointing at the connection that did not open.
            try
            {
                // Empty string: returns false before anything is built, so the field keeps its
                // earlier value, which may be null.
                if (string.IsNullOrEmpty(ConnectString))
                {
                    return false;
                }

                this.m_DbConnection = MySqlClientFactory.Instance.CreateConnection();
                this.m_DbConnection.ConnectionString = ConnectString;
                this.m_DbConnection.Open();
                return true;
            }
            catch (Exception err)
            {
                LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1}", "OpenConn", err));
                return false;
            }
        }

        /// <summary>
        /// 读取数据表
        /// </summary>
        public override int SelectCmd(string sqlCom, out DataSet dsResult)
        {
            dsResult = new DataSet();
            DbTransaction myTran = null;
            int rows;
            try
            {
                // OpenConn's result is not checked: after a failure, BeginTransaction throws on
                // the null or closed connection and the catch below reconnects and retries.
                if (this.m_DbConnection == null)
                {
                    OpenConn();
                }
                // MySqlConnection does not support nested transactions, so each call must commit
                // or roll back this one before the instance begins another.
                myTran = this.m_DbConnection.BeginTransaction();
                this.m_DbCommand.Connection = this.m_DbConnection;
                this.m_DbCommand.CommandText = sqlCom;
                this.m_DbCommand.Transaction = myTran;
                this.m_DBAdapter.SelectCommand = this.m_DbCommand;
                // Fill returns the number of rows added; for example, 5 rows give ReturnCode.OK
                // and a query matching nothing gives ReturnCode.Empty.
                rows = m_DBAdapter.Fill(dsResult);
                // If Commit throws, the catch block discards the filled DataSet and the whole read
                // runs again.
                myTran.Commit();
                return rows > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                // The log tag's _1_1 and _1_2 suffixes separate the first attempt from the retry.
                LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "SelectCmd_1_1", sqlCom, ex));
                try
                {
                    if (myTran != null)
                    {
                        // If the connection is already broken, Rollback throws; that throw is
                        // ignored so the reconnect below still runs.
                        myTran.Rollback();
                        myTran.Dispose();
                    }
                }
                catch (Exception)
                {
                }
                //有异常重连一次，再返回异常
                dsResult = new DataSet();
                // The DataSet was replaced just above, so nothing from the failed Fill mixes with
                // the retry. CloseConn drops the connection only if it is still open; OpenConn
                // then overwrites the field in any case.
                CloseConn();

                if (!OpenConn())
                {
                    // If reconnecting fails, the call returns Error with an empty DataSet and no
                    // second attempt.
                    return ReturnCode.Error;
                }

                try
                {
                    // The retry uses a new transaction on the new connection, so it commits or
                    // rolls back on its own.
                    myTran = this.m_DbConnection.BeginTransaction();
                    this.m_DbCommand.Connection = this.m_DbConnection;
                    this.m_DbCommand.CommandText = sqlCom;
                    this.m_DbCommand.Transaction = myTran;
                    this.m_DBAdapter.SelectCommand = this.m_DbCommand;
                    rows = m_DBAdapter.Fill(dsResult);
                    myTran.Commit();
                    return rows > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception err)
                {
                    LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "SelectCmd_1_2", sqlCom, err));
                    try
                    {
                        if (myTran != null)
                        {
                            myTran.Rollback();
                            myTran.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                        //自接到DB对象到此都执行失败，那么认为链接已经断了，直接将Connection置null，然后外围调用进行重连操作
                        m_DbConnection = null;
                    }
                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// 根据DBCommad读取数据表
        /// </summary>
        /// <param name="dbCmd">sql命令</param>
        /// <param name="dsResult">返回结果集</param>
        /// <returns>ReturnCode.Error：异常；ReturnCode.Empty：数据为空；ReturnCode.OK：读取数据成功</returns>
        public override int SelectCmd(DbCommand dbCmd, out DataSet dsResult)
        {
            // Binds the caller's command instead of the shared one and makes it the adapter's
            // SelectCommand; its text and parameters are reused unchanged on the retry, and it
            // stays bound to this connection and the last transaction afterwards.
            dsResult = new DataSet();
            DbTransaction myTran = null;
            int rows;
            try
            {
                if (this.m_DbConnection == null)
                {
                    OpenConn();
                }
                myTran = this.m_DbConnection.BeginTransaction();
                dbCmd.Connection = this.m_DbConnection;
                dbCmd.Transaction = myTran;
                // Reassigning SelectCommand leaves the adapter pointing at the caller's command
                // until the next select replaces it.
                this.m_DBAdapter.SelectCommand = dbCmd;
                rows = this.m_DBAdapter.Fill(dsResult);
                myTran.Commit();
                return rows > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                // dbCmd.CommandText is read for the log, so a null dbCmd throws again inside this
                // catch and the exception reaches the caller.
                LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "SelectCmd_2_1", dbCmd.CommandText, ex));
                try
                {
                    if (myTran != null)
                    {
                        myTran.Rollback();
                        myTran.Dispose();
                    }
                }
                catch (Exception)
                {
                }
                //有异常重连一次，再返回异常
                dsResult = new DataSet();
                CloseConn();

                // A failed reconnect returns Error with the emptied DataSet.
                if (!OpenConn())
                {
                    return ReturnCode.Error;
                }

                try
                {
                    myTran = this.m_DbConnection.BeginTransaction();
                    dbCmd.Connection = this.m_DbConnection;
                    dbCmd.Transaction = myTran;
                    this.m_DBAdapter.SelectCommand = dbCmd;
                    rows = this.m_DBAdapter.Fill(dsResult);
                    myTran.Commit();
                    return rows > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception err)
                {
                    LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "SelectCmd_2_2", dbCmd.CommandText, err));
                    try
                    {
                        if (myTran != null)
                        {
                            myTran.Rollback();
                            myTran.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                        //自接到DB对象到此都执行失败，那么认为链接已经断了，直接将Connection置null，然后外围调用进行重连操作
                        m_DbConnection = null;
                    }
                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// 读取数据表
        /// </summary>
        public override int SelectCmd_NoTran(string sqlCom, out DataSet dsResult)
        {
            // Reads without a transaction; any failure reconnects and runs the query a second
            // time, with no check of the connection state, unlike the _NoTran Exec methods.
            dsResult = new DataSet();
            int rows;
            try
            {
                if (this.m_DbConnection == null)
                {
                    OpenConn();
                }

                // The shared command is rebound on every call because other methods leave their
                // own connection and text on it.
                this.m_DbCommand.Connection = this.m_DbConnection;
                this.m_DbCommand.CommandText = sqlCom;
                this.m_DBAdapter.SelectCommand = this.m_DbCommand;
                rows = m_DBAdapter.Fill(dsResult);
                return rows > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "SelectCmd_NoTran_1_1", sqlCom, ex));
                //有异常重连一次，再返回异常
                dsResult = new DataSet();
                // The fresh DataSet above means the caller sees only the retry's rows, or an empty
                // set if reconnecting fails.
                CloseConn();

                if (!OpenConn())
                {
                    return ReturnCode.Error;
                }

                try
                {
                    this.m_DbCommand.Connection = this.m_DbConnection;
                    this.m_DbCommand.CommandText = sqlCom;
                    this.m_DBAdapter.SelectCommand = this.m_DbCommand;
                    // The retry reuses the shared command with the same text on the new
                    // connection.
                    rows = m_DBAdapter.Fill(dsResult);
                    return rows > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception err)
                {
                    LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "SelectCmd_NoTran_1_2", sqlCom, err));
                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// 根据DBCommad读取数据表
        /// </summary>
        /// <param name="dbCmd">sql命令</param>
        /// <param name="dsResult">返回结果集</param>
        /// <returns>ReturnCode.Error：异常；ReturnCode.Empty：数据为空；ReturnCode.OK：读取数据成功</returns>
        public override int SelectCmd_NoTran(DbCommand dbCmd, out DataSet dsResult)
        {
            // The caller's CommandTimeout is left as it is; the same command, with its parameters,
            // serves both attempts.
            dsResult = new DataSet();
            int rows;
            try
            {
                if (this.m_DbConnection == null)
                {
                    OpenConn();
                }

                // If OpenConn failed and left a closed connection, Fill opens and closes it for
                // this call; a null connection makes Fill throw and leads to the reconnect.
                dbCmd.Connection = this.m_DbConnection;
                this.m_DBAdapter.SelectCommand = dbCmd;
                rows = this.m_DBAdapter.Fill(dsResult);
                return rows > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "SelectCmd_NoTran_2_1", dbCmd.CommandText, ex));
                //有异常重连一次，再返回异常
                dsResult = new DataSet();
                CloseConn();
                if (!OpenConn())
                {
                    return ReturnCode.Error;
                }

                try
                {
                    if (this.m_DbConnection == null)
                    {
                        OpenConn();
                    }

                    dbCmd.Connection = this.m_DbConnection;
                    this.m_DBAdapter.SelectCommand = dbCmd;
                    rows = this.m_DBAdapter.Fill(dsResult);
                    return rows > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception err)
                {
                    LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "SelectCmd_NoTran_2_2", dbCmd.CommandText, err));
                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// 执行sql语句
        /// </summary>
        /// <param name="sqlCom">要执行的sql语句字符串</param>
        public override int ExecCmd(string sqlCom)
        {
            DbTransaction myTran = null;
            int rows;
            try
            {
                if (this.m_DbConnection == null)
                {
                    OpenConn();
                }
                // Begun before the command is configured, so a failure anywhere in the statement
                // is undone by the rollback in the catch block.
                myTran = this.m_DbConnection.BeginTransaction();
                this.m_DbCommand.Connection = this.m_DbConnection;
                this.m_DbCommand.CommandText = sqlCom;
                this.m_DbCommand.Transaction = myTran;
                // Example: an UPDATE touching 3 rows gives OK; one matching no rows gives Empty,
                // and both are committed.
                rows = this.m_DbCommand.ExecuteNonQuery();
                myTran.Commit();
                return rows > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "ExecCmd_1_1", sqlCom, ex));
                try
                {
                    if (myTran != null)
                    {
                        myTran.Rollback();
                        myTran.Dispose();
                    }
                }
                catch (Exception)
                {
                }
                //有异常重连一次，再返回异常
                CloseConn();

                // On a failed reconnect the call returns Error at once; otherwise the text runs
                // again in a new transaction on the new connection.
                if (!OpenConn())
                {
                    return ReturnCode.Error;
                }

                try
                {
                    myTran = this.m_DbConnection.BeginTransaction();
                    this.m_DbCommand.Connection = this.m_DbConnection;
                    this.m_DbCommand.CommandText = sqlCom;
                    this.m_DbCommand.Transaction = myTran;
                    rows = this.m_DbCommand.ExecuteNonQuery();
                    // Commit follows ExecuteNonQuery inside the same try, so a commit failure here
                    // also ends the call with Error.
                    myTran.Commit();
                    return rows > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception err)
                {
                    LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "ExecCmd_1_2", sqlCom, err));
                    try
                    {
                        if (myTran != null)
                        {
                            myTran.Rollback();
                            myTran.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                        //自接到DB对象到此都执行失败，那么认为链接已经断了，直接将Connection置null，然后外围调用进行重连操作
                        m_DbConnection = null;
                    }

                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// 根据DBCommad执行sql语句
        /// </summary>
        /// <param name="dbCmd">要执行的sql命令</param>
        public override int ExecCmd(DbCommand dbCmd)
        {
            DbTransaction myTran = null;
            int rows;
            try
            {
                if (this.m_DbConnection == null)
                {
                    OpenConn();
                }

                myTran = this.m_DbConnection.BeginTransaction();
                // The caller's command supplies text and parameters for both attempts and stays
                // bound to this connection and the last transaction afterwards.
                dbCmd.Connection = this.m_DbConnection;
                dbCmd.Transaction = myTran;
                rows = dbCmd.ExecuteNonQuery();
                myTran.Commit();
                return rows > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                // As in the select overload, a null dbCmd throws again here when its CommandText
                // is read.
                LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "ExecCmd_2_1", dbCmd.CommandText, ex));
                try
                {
                    if (myTran != null)
                    {
                        myTran.Rollback();
                        myTran.Dispose();
                    }
                }
                catch (Exception)
                {
                }
                //有异常重连一次，再返回异常
                CloseConn();

                if (!OpenConn())
                {
                    return ReturnCode.Error;
                }

                try
                {
                    myTran = this.m_DbConnection.BeginTransaction();
                    // Same caller command, rebound to the new connection and transaction for the
                    // second run.
                    dbCmd.Connection = this.m_DbConnection;
                    dbCmd.Transaction = myTran;
                    rows = dbCmd.ExecuteNonQuery();
                    myTran.Commit();
                    return rows > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception err)
                {
                    LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "ExecCmd_2_2", dbCmd.CommandText, err));
                    try
                    {
                        if (myTran != null)
                        {
                            myTran.Rollback();
                            myTran.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                        //自接到DB对象到此都执行失败，那么认为链接已经断了，直接将Connection置null，然后外围调用进行重连操作
                        m_DbConnection = null;
                    }

                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// 执行sql语句
        /// </summary>
        /// <param name="sqlCom">要执行的sql语句字符串</param>
        public override int ExecCmd_NoTran(string sqlCom)
        {
            int rows;
            try
            {
                if (this.m_DbConnection == null)
                {
                    OpenConn();
                }

                // Without a transaction each statement autocommits. A failure partway through a
                // batch of several statements can leave the earlier ones applied, so the retry
                // runs only when the connection was lost.
                this.m_DbCommand.Connection = this.m_DbConnection;
                this.m_DbCommand.CommandText = sqlCom;
                rows = this.m_DbCommand.ExecuteNonQuery();
                return rows > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "ExecCmd_NoTran_1_1", sqlCom, ex));
                // Example: a duplicate-key error leaves the connection Open, so the call returns
                // Error at once; a connection that has dropped and is no longer reported as Open
                // falls through to the reconnect below.
                if (this.m_DbConnection != null && this.m_DbConnection.State == ConnectionState.Open)
                {
                    return ReturnCode.Error;
                }
                //有异常重连一次，再返回异常
                CloseConn();

                // A failed reopen returns Error without running the text again.
                if (!OpenConn())
                {
                    return ReturnCode.Error;
                }

                try
                {
                    this.m_DbCommand.Connection = this.m_DbConnection;
                    this.m_DbCommand.CommandText = sqlCom;
                    rows = this.m_DbCommand.ExecuteNonQuery();
                    // The retry's affected-row count maps the same way as the first attempt's.
                    return rows > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception err)
                {
                    LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "ExecCmd_NoTran_1_2", sqlCom, err));
                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// 根据DBCommad执行sql语句
        /// </summary>
        /// <param name="dbCmd">要执行的sql命令</param>
        public override int ExecCmd_NoTran(DbCommand dbCmd)
        {
            int rows;
            try
            {
                if (this.m_DbConnection == null)
                {
                    OpenConn();
                }

                // Runs the caller's command in autocommit mode; whatever it changed before an
                // error stays changed.
                dbCmd.Connection = this.m_DbConnection;
                rows = dbCmd.ExecuteNonQuery();
                return rows > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "ExecCmd_NoTran_2_1", dbCmd.CommandText, ex));
                // The same open-connection test as the text overload decides whether the caller's
                // command runs a second time.
                if (this.m_DbConnection != null && this.m_DbConnection.State == ConnectionState.Open)
                {
                    return ReturnCode.Error;
                }
                //有异常重连一次，再返回异常
                CloseConn();

                // Reconnect failure ends the call here with Error.
                if (!OpenConn())
                {
                    return ReturnCode.Error;
                }

                try
                {
                    // Second run of the caller's command on the new connection; any error now ends
                    // the call with Error.
                    dbCmd.Connection = this.m_DbConnection;
                    rows = dbCmd.ExecuteNonQuery();
                    return rows > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception err)
                {
                    LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "ExecCmd_NoTran_2_2", dbCmd.CommandText, err));
                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// 执行sqlCom语句并返回自增字段的行id
        /// </summary>
        /// <param name="sqlCom">要执行的sql语句</param>
        /// <param name="InsertID">插入新记录后自增字段的值</param>
        public override int InsertAndGetID(string sqlCom, out int InsertID)
        {
            InsertID = 0;
            DbTransaction myTran = null;
            try
            {
                if (this.m_DbConnection == null)
                {
                    OpenConn();
                }
                // The transaction ties the insert to the id read: if the id cannot be read, the
                // rollback in the catch block also undoes the insert.
                myTran = this.m_DbConnection.BeginTransaction();
                this.m_DbCommand.Connection = this.m_DbConnection;
                this.m_DbCommand.CommandText = sqlCom;
                this.m_DbCommand.Transaction = myTran;
                // ExecuteScalar yields the first column of the first row, so the statement has to
                // return the new id itself, for instance by ending with SELECT LAST_INSERT_ID().
                // Convert.ToInt32 turns a null result into 0; a DBNull or a value outside the int
                // range throws and goes to the rollback and retry.
                InsertID = Convert.ToInt32(this.m_DbCommand.ExecuteScalar());
                myTran.Commit();
                // Example: id 15 gives ReturnCode.OK; an id of 0 gives ReturnCode.Empty although
                // the transaction was committed.
                return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "InsertAndGetID_1_1", sqlCom, ex));
                try
                {
                    if (myTran != null)
                    {
                        myTran.Rollback();
                        myTran.Dispose();
                    }
                }
                catch (Exception)
                {
                }
                //有异常重连一次，再返回异常
                CloseConn();

                if (!OpenConn())
                {
                    return ReturnCode.Error;
                }

                try
                {
                    myTran = this.m_DbConnection.BeginTransaction();
                    this.m_DbCommand.Connection = this.m_DbConnection;
                    this.m_DbCommand.CommandText = sqlCom;
                    this.m_DbCommand.Transaction = myTran;
                    // The insert runs again in a new transaction; a result that failed to convert
                    // the first time fails again and the call ends with Error.
                    InsertID = Convert.ToInt32(this.m_DbCommand.ExecuteScalar());
                    myTran.Commit();
                    return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception err)
                {
                    LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "InsertAndGetID_1_2", sqlCom, err));
                    try
                    {
                        if (myTran != null)
                        {
                            myTran.Rollback();
                            myTran.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                        //自接到DB对象到此都执行失败，那么认为链接已经断了，直接将Connection置null，然后外围调用进行重连操作
                        m_DbConnection = null;
                    }
                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// 根据DBCommad执行sqlCom语句并返回自增字段的行id
        /// </summary>
        /// <param name="dbCmd">要执行的sql命令</param>
        /// <param name="InsertID">插入新记录后自增字段的值</param>
        public override int InsertAndGetID(DbCommand dbCmd, out int InsertID)
        {
            InsertID = 0;
            DbTransaction myTran = null;
            try
            {
                if (this.m_DbConnection == null)
                {
                    OpenConn();
                }

                // The caller's command is enlisted in this transaction, so its insert and the id
                // read commit or roll back together.
                myTran = this.m_DbConnection.BeginTransaction();
                dbCmd.Connection = this.m_DbConnection;
                dbCmd.Transaction = myTran;
                // Same as the text overload, with the caller's command carrying the SQL and
                // parameters for both attempts.
                InsertID = Convert.ToInt32(dbCmd.ExecuteScalar());
                myTran.Commit();
                return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "InsertAndGetID_2_1", dbCmd.CommandText, ex));
                try
                {
                    if (myTran != null)
                    {
                        myTran.Rollback();
                        myTran.Dispose();
                    }
                }
                catch (Exception)
                {
                }
                //有异常重连一次，再返回异常
                CloseConn();

                if (!OpenConn())
                {
                    return ReturnCode.Error;
                }

                try
                {
                    // The retry reuses the caller's command with a new transaction on the new
                    // connection.
                    myTran = this.m_DbConnection.BeginTransaction();
                    dbCmd.Connection = this.m_DbConnection;
                    dbCmd.Transaction = myTran;
                    // When this retry commits, the returned id is the one from the second run.
                    InsertID = Convert.ToInt32(dbCmd.ExecuteScalar());
                    myTran.Commit();
                    return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception err)
                {
                    LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "InsertAndGetID_2_2", dbCmd.CommandText, err));
                    try
                    {
                        if (myTran != null)
                        {
                            myTran.Rollback();
                            myTran.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                        //自接到DB对象到此都执行失败，那么认为链接已经断了，直接将Connection置null，然后外围调用进行重连操作
                        m_DbConnection = null;
                    }
                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// 不使用事务执行sqlCom语句并返回自增字段的行id
        /// </summary>
        /// <param name="sqlCom">要执行的sql语句</param>
        /// <param name="InsertID">插入新记录后自增字段的值</param>
        public override int InsertAndGetID_NoTran(string sqlCom, out int InsertID)
        {
            InsertID = 0;
            try
            {
                if (this.m_DbConnection == null)
                {
                    OpenConn();
                }

                this.m_DbCommand.Connection = this.m_DbConnection;
                this.m_DbCommand.CommandText = sqlCom;
                // Without a transaction, the INSERT is committed as soon as it runs. A failure
                // while converting the id returns Error without inserting another row.
                object scalar = this.m_DbCommand.ExecuteScalar();
                try
                {
                    // Example: a scalar of 9 of any numeric type gives InsertID 9 and OK; null
                    // gives 0 and Empty; a value such as "x" throws and the call returns Error
                    // with the row already stored.
                    InsertID = Convert.ToInt32(scalar);
                }
                catch (Exception err)
                {
                    LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "InsertAndGetID_NoTran_1_1", sqlCom, err));
                    return ReturnCode.Error;
                }
                return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                // Reached only when opening or ExecuteScalar threw, because conversion errors
                // return from the inner block; the statement then runs once more on a new
                // connection.
                LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "InsertAndGetID_NoTran_1_1", sqlCom, ex));
                //有异常重连一次，再返回异常
                CloseConn();

                if (!OpenConn())
                {
                    return ReturnCode.Error;
                }

                try
                {
                    // The shared command is rebound because the failed attempt ran on the
                    // connection that CloseConn just dropped.
                    this.m_DbCommand.Connection = this.m_DbConnection;
                    this.m_DbCommand.CommandText = sqlCom;
                    // Here conversion is not separated from execution, so a conversion failure on
                    // the retry also ends in Error after the row was stored.
                    InsertID = Convert.ToInt32(this.m_DbCommand.ExecuteScalar());
                    return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception err)
                {
                    LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "InsertAndGetID_NoTran_1_2", sqlCom, err));
                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// 不使用事务根据DBCommad执行sqlCom语句并返回自增字段的行id
        /// </summary>
        /// <param name="dbCmd">要执行的sql命令</param>
        /// <param name="InsertID">插入新记录后自增字段的值</param>
        public override int InsertAndGetID_NoTran(DbCommand dbCmd, out int InsertID)
        {
            InsertID = 0;
            try
            {
                // OpenConn's result is not checked; a null or closed connection makes
                // ExecuteScalar throw, which leads to the reconnect path.
                if (this.m_DbConnection == null)
                {
                    OpenConn();
                }

                dbCmd.Connection = this.m_DbConnection;
                // ExecuteScalar runs outside any transaction, so the row is stored before the id
                // is converted; a conversion failure therefore returns Error from the inner block
                // instead of reaching the reconnect path and running the insert a second time.
                object scalar = dbCmd.ExecuteScalar();
                try
                {
                    InsertID = Convert.ToInt32(scalar);
                }
                catch (Exception err)
                {
                    LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "InsertAndGetID_NoTran_2_1", dbCmd.CommandText, err));
                    return ReturnCode.Error;
                }
                return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                // Only a failure before or during ExecuteScalar leads here, and then the caller's
                // command runs once more on the new connection.
                LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "InsertAndGetID_NoTran_2_1", dbCmd.CommandText, ex));
                //有异常重连一次，再返回异常
                CloseConn();

                if (!OpenConn())
                {
                    return ReturnCode.Error;
                }

                try
                {
                    dbCmd.Connection = this.m_DbConnection;
                    // The retry converts directly: a null scalar gives 0 and Empty, and any
                    // conversion failure ends in Error.
                    InsertID = Convert.ToInt32(dbCmd.ExecuteScalar());
                    return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception err)
                {
                    LogHelper.WriteErrorLog(GetType().Name, String.Format("{0},{1},{2}", "InsertAndGetID_NoTran_2_2", dbCmd.CommandText, err));
                    return ReturnCode.Error;
                }
            }
        }
    }
}

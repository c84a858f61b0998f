/*
 * Runs SQL Server queries, updates and insert-with-ID statements over one SqlConnection held by
 * the instance, each in a transactional and a non-transactional form. Each form takes either SQL
 * text or a caller-built DbCommand. Each query method opens the connection lazily when the field
 * is null and runs the statement once. On an exception it logs, rolls back any transaction,
 * replaces the connection through CloseConn and OpenConn and runs once more, except that the
 * non-transactional exec and insert forms retry only when the connection is no longer open. A
 * second failure returns ReturnCode.Error; a success gives ReturnCode.OK when the row count or
 * returned ID is above zero and ReturnCode.Empty otherwise.
 */
using IxbeNo.DE.Command;
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace IxbeNo.DE.Exchange.DBAdapter
{
    /// <summary>
    /// MSSQLDBCmd MSSQL数据库操作类
    /// </summary>
    internal class MSSQLDBCmd : DBCmd
    {

        /// <summary>
        /// The SQL-text overloads reuse these two objects on every call. No connection is opened
        /// here; the first query opens it through OpenConn.
        /// </summary>
        internal MSSQLDBCmd(string connstr) : base(connstr)
        {
            m_DbCommand = new SqlCommand();
            m_DBAdapter = new SqlDataAdapter();
        }

        /// <summary>
        /// Builds and opens a new SqlConnection on every call and reports whether that worked. The
        /// query methods use it both for the lazy first open and after CloseConn in their reconnect
        /// path.
        /// </summary>
        internal override bool OpenConn()
        {
            try
            {
                // An empty or null connection string returns false and leaves m_DbConnection as it
                // was.
                if (String.IsNullOrEmpty(this.ConnectString)) return false;

                // The field is assigned before Open. If Open throws, the field still holds the
                // unopened connection, so the lazy null checks skip OpenConn and the next
                // BeginTransaction throws into the reconnect path.
                m_DbConnection = new SqlConnection(this.ConnectString);
                m_DbConnection.Open();

                return true;
            }
            catch (Exception ex)
            {
                // The connection string in the log passes through MaskPassword first.
                Utils.LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "OpenConn", MaskPassword(this.ConnectString), ex));
                return false;
            }
        }

        /// <summary>
        /// Parses the string with SqlConnectionStringBuilder and rebuilds it with the password
        /// replaced, e.g. Data Source=db1;User ID=u;Password=abc becomes Data Source=db1;User
        /// ID=u;Password=******. A string the builder cannot parse yields an empty string, so the
        /// log line is still written.
        /// </summary>
        private static string MaskPassword(string connstr)
        {
            try
            {
                var builder = new SqlConnectionStringBuilder(connstr);
                if (!String.IsNullOrEmpty(builder.Password)) builder.Password = "******";
                return builder.ConnectionString;
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }

        #region SELECT METHOD
        /// <summary>
        /// Fill returns the number of rows added across all result sets: 5 rows in two tables gives
        /// OK, while a valid query that matches nothing gives Empty. dsResult is always a new
        /// DataSet, so nothing from an earlier call leaks into it.
        /// </summary>
        public override int SelectCmd(string sqlCom, out DataSet dsResult)
        {
            dsResult = new DataSet();
            DbTransaction trans = null;
            try
            {
                // The false result of OpenConn is not checked here. If it fails with a null field,
                // BeginTransaction throws NullReferenceException and control moves to the
                // reconnect path in the catch.
                if (m_DbConnection == null) OpenConn();

                trans = m_DbConnection.BeginTransaction();

                m_DbCommand.Connection = m_DbConnection;
                m_DbCommand.CommandText = sqlCom;
                m_DbCommand.Transaction = trans;
                m_DBAdapter.SelectCommand = m_DbCommand;

                // The retry repeats this whole sequence of connection, text, transaction and
                // adapter command, because the reconnect replaces m_DbConnection and the old
                // transaction belongs to the closed connection.
                int SelectCount = m_DBAdapter.Fill(dsResult);
                trans.Commit();

                return SelectCount > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                Utils.LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "SelectCmd_1_1", sqlCom, ex));
                // The rollback must run before CloseConn while the connection is still usable.
                // If this first rollback throws, the error is ignored and the reconnect still
                // runs.
                try { if (trans != null) { trans.Rollback(); trans.Dispose(); } }
                catch (Exception) { }
                // The failed Fill may already have added tables, so the retry starts from an empty
                // DataSet.
                dsResult = new DataSet();
                CloseConn();
                // OpenConn creates a new SqlConnection, so the retry runs on a fresh connection.
                // If that cannot be opened, the method returns Error without a second attempt.
                if (!OpenConn()) return ReturnCode.Error;
                try
                {
                    trans = m_DbConnection.BeginTransaction();

                    m_DbCommand.Connection = m_DbConnection;
                    m_DbCommand.CommandText = sqlCom;
                    m_DbCommand.Transaction = trans;
                    m_DBAdapter.SelectCommand = m_DbCommand;

                    int SelectCount = m_DBAdapter.Fill(dsResult);
                    trans.Commit();

                    return SelectCount > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception exx)
                {
                    Utils.LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "SelectCmd_1_2", sqlCom, exx));
                    // If this rollback throws too, the field is set to null, so the next call's
                    // lazy check opens a new connection instead of reusing this one.
                    try { if (trans != null) { trans.Rollback(); trans.Dispose(); } }
                    catch (Exception) { m_DbConnection = null; }
                    return ReturnCode.Error;
                }
            }
        }

        /// <summary>
        /// Same flow as the text overload but on the caller's command. Its Connection and
        /// Transaction are overwritten, and m_DBAdapter.SelectCommand keeps pointing to it after
        /// the call returns.
        /// </summary>
        public override int SelectCmd(DbCommand dbCmd, out DataSet dsResult)
        {
            dsResult = new DataSet();
            DbTransaction trans = null;
            try
            {
                if (m_DbConnection == null) OpenConn();
                trans = m_DbConnection.BeginTransaction();

                dbCmd.Connection = m_DbConnection;
                dbCmd.Transaction = trans;
                m_DBAdapter.SelectCommand = dbCmd;

                int SelectCount = m_DBAdapter.Fill(dsResult);
                trans.Commit();

                return SelectCount > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                Utils.LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "SelectCmd_2_1", dbCmd.CommandText, ex));
                dsResult = new DataSet();

                try { if (trans != null) { trans.Rollback(); trans.Dispose(); } }
                catch (Exception) { }
                CloseConn();
                if (!OpenConn()) return ReturnCode.Error;
                try
                {
                    trans = m_DbConnection.BeginTransaction();

                    dbCmd.Connection = m_DbConnection;
                    dbCmd.Transaction = trans;
                    m_DBAdapter.SelectCommand = dbCmd;

                    int SelectCount = m_DBAdapter.Fill(dsResult);
                    trans.Commit();

                    return SelectCount > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception exx)
                {
                    Utils.LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "SelectCmd_2_2", dbCmd.CommandText, exx));

                    try { if (trans != null) { trans.Rollback(); trans.Dispose(); } }
                    catch (Exception) { m_DbConnection = null; }
                    return ReturnCode.Error;
                }
            }
        }
        /// <summary>
        /// Runs the read without a transaction. Unlike the non-transactional exec and insert forms,
        /// it reconnects and retries after any failure, because a read applies no change that a
        /// second run could repeat.
        /// </summary>
        public override int SelectCmd_NoTran(string sqlCom, out DataSet dsResult)
        {
            dsResult = new DataSet();
            try
            {
                if (m_DbConnection == null) OpenConn();

                m_DbCommand.Connection = m_DbConnection;
                m_DbCommand.CommandText = sqlCom;
                m_DBAdapter.SelectCommand = m_DbCommand;

                int SelectCount = m_DBAdapter.Fill(dsResult);

                return SelectCount > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                Utils.LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "SelectCmd_NoTran_1_1", sqlCom, ex));

                dsResult = new DataSet();
                CloseConn();
                // Returns Error without a second attempt when the fresh connection cannot be
                // opened, for example when the connection string is empty.
                if (!OpenConn()) return ReturnCode.Error;
                try
                {
                    m_DbCommand.Connection = m_DbConnection;
                    m_DbCommand.CommandText = sqlCom;
                    m_DBAdapter.SelectCommand = m_DbCommand;

                    int SelectCount = m_DBAdapter.Fill(dsResult);

                    return SelectCount > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception exx)
                {
                    Utils.LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "SelectCmd_NoTran_1_2", sqlCom, exx));
                    return ReturnCode.Error;
                }
            }
        }
        /// <summary>
        /// This is the only overload that sets a timeout. The value is written onto the caller's
        /// command, so it also applies to the retry and stays set after the method returns.
        /// </summary>
        public override int SelectCmd_NoTran(DbCommand dbCmd, out DataSet dsResult)
        {
            dsResult = new DataSet();
            try
            {
                if (m_DbConnection == null) OpenConn();

                #region SqlCommand 默认值是30秒，而无限等待则是0。但自己设定偏短的执行时间，可让数据库引擎在query plan的optimizer时选择执行较快速的计划
                dbCmd.CommandTimeout = 120;   // 设定偏短的执行时间
                #endregion

                dbCmd.Connection = m_DbConnection;
                m_DBAdapter.SelectCommand = dbCmd;

                int SelectCount = m_DBAdapter.Fill(dsResult);

                return SelectCount > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                Utils.LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "SelectCmd_NoTran_2_1", dbCmd.CommandText, ex));

                dsResult = new DataSet();
                CloseConn();
                if (!OpenConn()) return ReturnCode.Error;
                try
                {
                    if (m_DbConnection == null) OpenConn();

                    dbCmd.Connection = m_DbConnection;
                    m_DBAdapter.SelectCommand = dbCmd;

                    int SelectCount = m_DBAdapter.Fill(dsResult);

                    return SelectCount > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception exx)
                {
                    Utils.LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "SelectCmd_NoTran_2_2", dbCmd.CommandText, exx));
                    return ReturnCode.Error;
                }
            }
        }
        #endregion

        #region Executs METHOD
        /// <summary>
        /// ExecuteNonQuery returns the rows affected: an UPDATE touching 3 rows gives 3 and OK, and
        /// one touching none gives 0 and Empty. Statements that report no count, such as DDL or
        /// batches under SET NOCOUNT ON, give -1 and also return Empty.
        /// </summary>
        public override int ExecCmd(string sqlCom)
        {
            int returnValue;
            DbTransaction trans = null;
            try
            {
                if (m_DbConnection == null) OpenConn();

                trans = m_DbConnection.BeginTransaction();

                m_DbCommand.Connection = m_DbConnection;
                m_DbCommand.CommandText = sqlCom;
                m_DbCommand.Transaction = trans;

                returnValue = m_DbCommand.ExecuteNonQuery();
                trans.Commit();

                return returnValue > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                Utils.LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "ExecCmd_1_1", sqlCom, ex));

                // When this rollback succeeds, the first attempt's uncommitted changes are
                // discarded before the statement runs again on a new connection.
                try { if (trans != null) { trans.Rollback(); trans.Dispose(); } }
                catch (Exception) { }

                CloseConn();
                if (!OpenConn()) return ReturnCode.Error;
                try
                {
                    trans = m_DbConnection.BeginTransaction();

                    m_DbCommand.Connection = m_DbConnection;
                    m_DbCommand.CommandText = sqlCom;
                    m_DbCommand.Transaction = trans;

                    returnValue = m_DbCommand.ExecuteNonQuery();
                    trans.Commit();

                    return returnValue > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception exx)
                {
                    Utils.LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "ExecCmd_1_2", sqlCom, exx));

                    try { if (trans != null) { trans.Rollback(); trans.Dispose(); } }
                    catch (Exception) { m_DbConnection = null; }
                    return ReturnCode.Error;
                }
            }
        }
        /// <summary>
        /// The caller's command receives this instance's connection and transaction. Both
        /// references stay set on the command after return, and the retry reuses the same command
        /// object.
        /// </summary>
        public override int ExecCmd(DbCommand dbCmd)
        {
            int returnValue;
            DbTransaction trans = null;
            try
            {
                if (m_DbConnection == null) OpenConn();
                trans = m_DbConnection.BeginTransaction();

                dbCmd.Connection = m_DbConnection;
                dbCmd.Transaction = trans;

                returnValue = dbCmd.ExecuteNonQuery();
                trans.Commit();

                return returnValue > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                Utils.LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "ExecCmd_2_1", dbCmd.CommandText, ex));

                try { if (trans != null) { trans.Rollback(); trans.Dispose(); } }
                catch (Exception) { }

                CloseConn();
                if (!OpenConn()) return ReturnCode.Error;
                try
                {
                    trans = m_DbConnection.BeginTransaction();

                    dbCmd.Connection = m_DbConnection;
                    dbCmd.Transaction = trans;

                    returnValue = dbCmd.ExecuteNonQuery();
                    trans.Commit();

                    return returnValue > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception exx)
                {
                    Utils.LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "ExecCmd_2_2", dbCmd.CommandText, exx));

                    try { if (trans != null) { trans.Rollback(); trans.Dispose(); } }
                    catch (Exception) { m_DbConnection = null; }
                    return ReturnCode.Error;
                }
            }
        }
        /// <summary>
        /// Without a transaction, a first attempt that fails partway may leave its changes
        /// committed, so the statement runs again only when the connection was lost.
        /// </summary>
        public override int ExecCmd_NoTran(string sqlCom)
        {
            int returnValue;
            try
            {
                // No transaction is begun, so each statement in sqlCom takes effect as soon as the
                // server runs it.
                if (m_DbConnection == null) OpenConn();

                m_DbCommand.Connection = m_DbConnection;
                m_DbCommand.CommandText = sqlCom;
                returnValue = m_DbCommand.ExecuteNonQuery();
                return returnValue > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                Utils.LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "ExecCmd_NoTran_1_1", sqlCom, ex));
                
                // While the connection is still open the server answered, so the statement may
                // already be applied and is not run again.
                if (m_DbConnection != null && m_DbConnection.State == ConnectionState.Open) return ReturnCode.Error;
                // Reached when the field is null or the connection is not Open, e.g. Closed or
                // Broken. After the reconnect the statement is sent exactly once more.
                CloseConn();
                if (!OpenConn()) return ReturnCode.Error;
                try
                {
                    m_DbCommand.Connection = m_DbConnection;
                    m_DbCommand.CommandText = sqlCom;
                    returnValue = m_DbCommand.ExecuteNonQuery();
                    return returnValue > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception exx)
                {
                    Utils.LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "ExecCmd_NoTran_1_2", sqlCom, exx));

                    return ReturnCode.Error;
                }
            }
        }
        public override int ExecCmd_NoTran(DbCommand dbCmd)
        {
            int returnValue;
            try
            {
                if (m_DbConnection == null) OpenConn();

                dbCmd.Connection = m_DbConnection;
                returnValue = dbCmd.ExecuteNonQuery();
                return returnValue > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                Utils.LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "ExecCmd_NoTran_2_1", dbCmd.CommandText, ex));

                // For example, a constraint violation keeps the connection Open and returns Error
                // at once, while a dropped connection leads to one reconnect and rerun.
                if (m_DbConnection != null && m_DbConnection.State == ConnectionState.Open) return ReturnCode.Error;
                CloseConn();
                if (!OpenConn()) return ReturnCode.Error;
                try
                {
                    dbCmd.Connection = m_DbConnection;
                    returnValue = dbCmd.ExecuteNonQuery();
                    return returnValue > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception exx)
                {
                    Utils.LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "ExecCmd_NoTran_2_2", dbCmd.CommandText, exx));

                    return ReturnCode.Error;
                }
            }
        }
        #endregion

        #region Insert METHOD
        /// <summary>
        /// The ID is the first column of the first row from ExecuteScalar. Convert.ToInt32 turns a
        /// null result (no rows) into 0, which gives Empty, and converts a decimal such as 42 to
        /// 42. It throws on DBNull or on values above 2147483647, which sends control to the catch.
        /// </summary>
        public override int InsertAndGetID(string sqlCom, out int InsertID)
        {
            InsertID = 0;
            DbTransaction trans = null;
            try
            {
                if (m_DbConnection == null) OpenConn();

                trans = m_DbConnection.BeginTransaction();

                m_DbCommand.Connection = m_DbConnection;
                m_DbCommand.CommandText = sqlCom;
                m_DbCommand.Transaction = trans;

                InsertID = Convert.ToInt32(m_DbCommand.ExecuteScalar());
                trans.Commit();

                // Only a positive ID counts as OK; 0 or a negative value returns Empty even though
                // the transaction was committed.
                return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                Utils.LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "InsertAndGetID_1_1", sqlCom, ex));

                try { if (trans != null) { trans.Rollback(); trans.Dispose(); } }
                catch (Exception) { }
                
                CloseConn();
                if (!OpenConn()) return ReturnCode.Error;
                try
                {
                    trans = m_DbConnection.BeginTransaction();

                    m_DbCommand.Connection = m_DbConnection;
                    m_DbCommand.CommandText = sqlCom;
                    m_DbCommand.Transaction = trans;

                    InsertID = Convert.ToInt32(m_DbCommand.ExecuteScalar());
                    trans.Commit();

                    return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception exx)
                {
                    Utils.LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "InsertAndGetID_1_2", sqlCom, exx));

                    try
                    {
                        if (trans != null) { trans.Rollback(); trans.Dispose(); }
                    }
                    catch (Exception) { m_DbConnection = null; }
                    return ReturnCode.Error;
                }
            }
        }
        /// <summary>
        /// Same flow as the text overload on the caller's command. Its Connection and Transaction
        /// are overwritten and remain set after return.
        /// </summary>
        public override int InsertAndGetID(DbCommand dbCmd, out int InsertID)
        {
            InsertID = 0;
            DbTransaction trans = null;
            try
            {
                if (m_DbConnection == null) OpenConn();
                trans = m_DbConnection.BeginTransaction();

                dbCmd.Connection = m_DbConnection;
                dbCmd.Transaction = trans;

                InsertID = Convert.ToInt32(dbCmd.ExecuteScalar());
                trans.Commit();

                return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                Utils.LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "InsertAndGetID_2_1", dbCmd.CommandText, ex));

                try { if (trans != null) { trans.Rollback(); trans.Dispose(); } }
                catch (Exception) { }

                CloseConn();
                if (!OpenConn()) return ReturnCode.Error;
                try
                {
                    trans = m_DbConnection.BeginTransaction();

                    dbCmd.Connection = m_DbConnection;
                    dbCmd.Transaction = trans;

                    InsertID = Convert.ToInt32(dbCmd.ExecuteScalar());
                    trans.Commit();

                    return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception exx)
                {
                    Utils.LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "InsertAndGetID_2_2", dbCmd.CommandText, exx));

                    try { if (trans != null) { trans.Rollback(); trans.Dispose(); } }
                    catch (Exception) { m_DbConnection = null; }
                    return ReturnCode.Error;
                }
            }
        }
        /// <summary>
        /// Without a transaction, a first attempt that inserted a row and then failed is not
        /// undone, so the insert runs again only when the connection was lost.
        /// </summary>
        public override int InsertAndGetID_NoTran(string sqlCom, out int InsertID)
        {
            InsertID = 0;
            try
            {
                if (m_DbConnection == null) OpenConn();

                m_DbCommand.Connection = m_DbConnection;
                m_DbCommand.CommandText = sqlCom;
                // The assignment is the last step before a return, so on every Error return of
                // this method InsertID is still 0.
                InsertID = Convert.ToInt32(m_DbCommand.ExecuteScalar());

                return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                Utils.LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "InsertAndGetID_NoTran_1_1", sqlCom, ex));

                // While the connection is still open the server answered, so the statement may
                // already be applied and is not run again.
                if (m_DbConnection != null && m_DbConnection.State == ConnectionState.Open) return ReturnCode.Error;
                CloseConn();
                if (!OpenConn()) return ReturnCode.Error;
                try
                {
                    m_DbCommand.Connection = m_DbConnection;
                    m_DbCommand.CommandText = sqlCom;
                    InsertID = Convert.ToInt32(m_DbCommand.ExecuteScalar());

                    return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception exx)
                {
                    Utils.LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "InsertAndGetID_NoTran_1_2", sqlCom, exx));

                    return ReturnCode.Error;
                }
            }
        }
        /// <summary>
        /// Mirrors the text overload on the caller's command, whose Connection is overwritten and
        /// stays set after return.
        /// </summary>
        public override int InsertAndGetID_NoTran(DbCommand dbCmd, out int InsertID)
        {
            InsertID = 0;
            try
            {
                if (m_DbConnection == null) OpenConn();

                dbCmd.Connection = m_DbConnection;
                InsertID = Convert.ToInt32(dbCmd.ExecuteScalar());

                return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
            }
            catch (Exception ex)
            {
                Utils.LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "InsertAndGetID_NoTran_2_1", dbCmd.CommandText, ex));

                // For example, a duplicate-key error keeps State Open and returns Error with
                // InsertID 0. A connection dropped mid-call leaves it not Open, and the insert is
                // sent once more on a new connection.
                if (m_DbConnection != null && m_DbConnection.State == ConnectionState.Open) return ReturnCode.Error;
                CloseConn();
                if (!OpenConn()) return ReturnCode.Error;
                try
                {
                    dbCmd.Connection = m_DbConnection;
                    InsertID = Convert.ToInt32(dbCmd.ExecuteScalar());

                    return InsertID > 0 ? ReturnCode.OK : ReturnCode.Empty;
                }
                catch (Exception exx)
                {
                    Utils.LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1},{2}", "InsertAndGetID_NoTran_2_2", dbCmd.CommandText, exx));

                    return ReturnCode.Error;
                }
            }
        }
        #endregion

    }
}

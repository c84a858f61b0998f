/*
 * Runs SQL Server commands on a new connection for each call. Each public method opens a
 * connection through OpenConn, binds the command to it, runs it, and closes the connection in a
 * finally block. Results come back as a status code: 1 when rows were returned or affected, 0 when
 * none were, and -1 when the connection could not be opened or the command threw. Failures are
 * shown through FrmHelper and written to an error log named after the runtime class; command
 * failures also log the command text.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using IxbeNo.DE.Utils;

namespace IxbeNo.DE.DBAdapter.DBEngine
{
    internal class DBMSSQLCmd : DBCmd
    {
        public DBMSSQLCmd(string connstr) : base(connstr) { }

        /// <summary>
        /// Returns an open connection, or null on failure. Callers test for null instead of
        /// catching, so a connection error reaches them as the -1 return code.
        /// </summary>
        protected override DbConnection OpenConn()
        {
            try
            {
                DbConnection _dbC = new SqlConnection(_connectString);
                _dbC.Open();
                return _dbC;
            }
            catch (Exception ex)
            {
                FrmHelper.ErrorLogShow("数据库操作.{0}", ex.Message);
                LogHelper.WriteErrorLog(string.Format("{0}_Error", this.GetType().Name), "OpenConn," + ex.ToString());
                return null;
            }
        }

        protected override bool CloseConn(DbConnection _connect)
        {
            try
            {
                _connect.Close();
                return true;
            }
            catch (Exception ex)
            {
                FrmHelper.ErrorLogShow("数据库操作.{0}", ex.Message);
                LogHelper.WriteErrorLog(string.Format("{0}_Error", this.GetType().Name), "CloseConn," + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Wraps raw SQL text in a SqlCommand and delegates, so text queries and prepared commands
        /// share one execution path.
        /// </summary>
        public override int SelectCmd(string sqlCom, out DataSet dsResult)
        {
            SqlCommand cmm = new SqlCommand(sqlCom);
            return SelectCmd(cmm, out dsResult);
        }

        public override int SelectCmd(DbCommand dbCmd, out DataSet dsResult)
        {
            // The DataSet is created before the connection attempt, so callers get an empty
            // DataSet rather than null even when -1 is returned.
            dsResult = new DataSet();
            SqlConnection _dbC;
            if ((_dbC = (SqlConnection)OpenConn()) != null)
            {
                try
                {
                    dbCmd.Connection = _dbC;
                    int i = 0;
                    // The cast requires dbCmd to be a SqlCommand; otherwise it throws inside the
                    // try and the method returns -1.
                    using (SqlDataAdapter oda = new SqlDataAdapter((SqlCommand)dbCmd))
                    {
                        i = oda.Fill(dsResult);
                    }

                    // Fill returns the number of rows added across all tables. For example, a
                    // query returning 3 rows yields 1, and an empty result yields 0.
                    if (i == 0) return 0;
                    else return 1;

                }
                catch (Exception ex)
                {
                    FrmHelper.ErrorLogShow("数据库操作.{0}", ex.Message);
                    LogHelper.WriteErrorLog(string.Format("{0}_Error", this.GetType().Name), "SelectCmd," + ex.ToString() + ";" + dbCmd.CommandText);
                    return -1;
                }
                finally
                {
                    this.CloseConn(_dbC);
                }
            }

            return -1;
        }

        /// <summary>
        /// Runs one insert, delete or update inside its own transaction and commits before mapping
        /// the affected-row count.
        /// </summary>
        public override int IDUCmd(DbCommand dbCmd)
        {
            SqlConnection _dbC;
            SqlTransaction sqlTran;
            int i;
            if ((_dbC = (SqlConnection)OpenConn()) != null)
            {
                sqlTran = null;
                try
                {
                    sqlTran = _dbC.BeginTransaction();
                    dbCmd.Connection = _dbC;
                    dbCmd.Transaction = sqlTran;
                    i = dbCmd.ExecuteNonQuery();
                    sqlTran.Commit();

                    // For example, an update touching 5 rows yields 1; a count of 0, or the -1 SQL
                    // Server reports when row counts are suppressed, yields 0.
                    if (i > 0) return 1;
                    else return 0;

                }
                catch (Exception ex)
                {
                    // sqlTran is still null if BeginTransaction itself threw, so rollback is
                    // attempted only when a transaction was started. A rollback failure is logged
                    // separately so the original error is still reported.
                    if (sqlTran != null)
                    {
                        try
                        {
                            sqlTran.Rollback();
                        }
                        catch (Exception rbEx)
                        {
                            LogHelper.WriteErrorLog(string.Format("{0}_Error", this.GetType().Name), "IDUCmd Rollback," + rbEx.ToString());
                        }
                        sqlTran.Dispose();
                    }
                    FrmHelper.ErrorLogShow("数据库操作.{0}", ex.Message);
                    LogHelper.WriteErrorLog(string.Format("{0}_Error", this.GetType().Name), "IDUCmd," + ex.ToString() + ";" + dbCmd.CommandText);

                    return -1;
                }
                finally
                {
                    this.CloseConn(_dbC);
                }
            }

            return -1;
        }

        public override int IDUCmd_NoTran(DbCommand dbCmd)
        {
            SqlConnection _dbC;
            int i;
            if ((_dbC = (SqlConnection)OpenConn()) != null)
            {
                try
                {
                    // A CommandTimeout of 0 lets the command run with no time limit, unlike
                    // IDUCmd, which keeps the command's existing timeout.
                    dbCmd.CommandTimeout = 0;
                    dbCmd.Connection = _dbC;
                    i = dbCmd.ExecuteNonQuery();

                    if (i > 0) return 1;
                    else return 0;

                }
                catch (Exception ex)
                {
                    FrmHelper.ErrorLogShow("数据库操作.{0}", ex.Message);
                    LogHelper.WriteErrorLog(string.Format("{0}_Error", this.GetType().Name), "IDUCmd_NoTran," + ex.ToString() + ";" + dbCmd.CommandText);
                    return -1;
                }
                finally
                {
                    this.CloseConn(_dbC);
                }
            }

            return -1;
        }
    }
}

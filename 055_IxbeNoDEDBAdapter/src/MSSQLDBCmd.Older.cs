/*
 * Implements connecting, both SelectCmd overloads and closing for SQL Server; Exec and
 * InsertAndGetID calls fall through to DBCmd and return 0. A select opens the connection on first
 * use, creates a command and adapter for that one call, returns Fill's row count, and logs then
 * rethrows any failure.
 */
using IxbeNo.DE.Utils;
using System;
using System.Data;
using System.Data.Common;

namespace IxbeNo.DE.DBAdapter
{
    public class MSSQLDBCmd:DBCmd
    {
        public MSSQLDBCmd(string constr):base(constr)
        {
        }

        #region Init
        
        /// <summary>
        /// An open connection is reused; otherwise a new SqlConnection replaces the field and is
        /// opened. If anything throws, one more fresh connection is tried, and only when that also
        /// fails is the error logged and false returned, with m_DbConnection left on the unopened
        /// connection.
        /// </summary>
        internal override bool OpenConn()
        {
            bool bResult;
            try
            {
                if (m_DbConnection == null)
                {
                    m_DbConnection = new System.Data.SqlClient.SqlConnection(ConnectString);
                    m_DbConnection.Open();

                    bResult = true;
                }
                else
                {
                    if (m_DbConnection.State == ConnectionState.Open)
                    {
                        bResult = true;
                        return bResult;
                    }
                    if (m_DbConnection.State == ConnectionState.Broken)
                    {
                        CloseConn();
                    }
                    m_DbConnection = new System.Data.SqlClient.SqlConnection(ConnectString);
                    m_DbConnection.Open();
                    bResult = true;
                }
                return bResult;
            }
            catch (Exception)
            {
                try
                {
                    m_DbConnection = new System.Data.SqlClient.SqlConnection(ConnectString);
                    m_DbConnection.Open();
                    bResult = true;
                }
                catch (Exception ee)
                {
                   LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1}", "OpenConn", ee));
                    bResult = false;
                    return bResult;
                }
            }
            return true;
        }
        #endregion
        #region Select
        /// <summary>
        /// Returns Fill's row count rather than a ReturnCode, so 0 means the query produced no
        /// rows. The command and adapter made here are disposed in finally; the connection stays
        /// open for later calls.
        /// </summary>
        public override int SelectCmd(string sqlCom, out DataSet dsResult)
        {
            dsResult = new DataSet();
            int i;
            System.Data.SqlClient.SqlCommand myCmd = null;
            System.Data.SqlClient.SqlDataAdapter sqlAdapter = null;
            try
            {
                if (m_DbConnection == null)
                {
                    OpenConn();
                }
                myCmd = new System.Data.SqlClient.SqlCommand(sqlCom, m_DbConnection as System.Data.SqlClient.SqlConnection);
                
                sqlAdapter = new System.Data.SqlClient.SqlDataAdapter(myCmd);

                // If OpenConn failed and the connection is closed, Fill opens it for this call and
                // closes it again afterwards.
                i = sqlAdapter.Fill(dsResult);
                return i;
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1}", "SelectCmd", e));
                // The caller receives the exception after it is logged; the finally block still
                // disposes what was created.
                throw e;
            }
            finally
            {
                if (myCmd != null)
                    myCmd.Dispose();
                if (sqlAdapter != null)
                    sqlAdapter.Dispose();
            }
        }

        /// <summary>
        /// The caller's command must be a SqlCommand; any other type makes the cast yield null, and
        /// setting its Connection then throws, which is logged and rethrown. The caller's command
        /// is disposed in finally together with the adapter.
        /// </summary>
        public override int SelectCmd(DbCommand dbCmd, out DataSet dsResult)
        {
            dsResult = new DataSet();
            int i;
            System.Data.SqlClient.SqlCommand myCmd = null;
            System.Data.SqlClient.SqlDataAdapter sqlAdapter = null;
            try
            {
                if (m_DbConnection == null)
                {
                    OpenConn();
                }

                myCmd = dbCmd as System.Data.SqlClient.SqlCommand;
                myCmd.Connection = m_DbConnection as System.Data.SqlClient.SqlConnection;
                sqlAdapter = new System.Data.SqlClient.SqlDataAdapter(myCmd);
                i = sqlAdapter.Fill(dsResult);
                return i;
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1}", "SelectCmd", e));
                throw e;
            }
            finally
            {
                if (myCmd != null)
                    myCmd.Dispose();
                if (sqlAdapter != null)
                    sqlAdapter.Dispose();
            }

        }

        
        #endregion

        /// <summary>
        /// Returns true when there was nothing to close; false only when Close throws, and then the
        /// field still holds the old connection.
        /// </summary>
        internal override bool CloseConn()
        {
            bool result = false;

            try
            {
                if (m_DbConnection != null && m_DbConnection.State == ConnectionState.Open)
                {
                    m_DbConnection.Close();
                    m_DbConnection = null;
                }
                result = true;
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, string.Format("{0},{1}","CloseConn",e));
            }

            return result;
        }

    }
}

/*
 * Runs the stored procedure SP_UpPOSGenerateBill through the command pool of the request's cloud
 * database. It passes the user key and locale id and returns the integer result of ExecCmd.
 */
using IxbeNo.DE.Exchange.Data.IProcess;
using IxbeNo.DE.Exchange.DBAdapter;
using IxbeNo.DE.Exchange.Model;
using System.Data;
using System.Data.SqlClient;

namespace IxbeNo.DE.Exchange.Data.UpDeal_Process
{
    public class ExecuteStoreProcedureProcess : IPostActionProcess
    {
        public int DataDeal(PostRequest postRequest)
        {
            SqlCommand cmd = new SqlCommand();
            // The procedure may run up to 180 seconds before the command times out.
            cmd.CommandTimeout = 180;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "SP_UpPOSGenerateBill";
            cmd.Parameters.Add("@UseOrgID", postRequest.UserKey);
            cmd.Parameters.Add("@LocalId", postRequest.LocaleId);
            return IxbeNo.DE.Exchange.DBAdapter.DBCmdPoolFactory.GetDBCmdPool(postRequest.CloudDBId).ExecCmd(cmd);

        }
    }
}

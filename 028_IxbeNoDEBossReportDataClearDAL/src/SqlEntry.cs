/*
 * Runs a named stored procedure with parameters taken from a dictionary, through DBExchange's
 * non-transactional command call.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using static IxbeNo.DE.DBAdapter.SQLAdapter;



namespace IxbeNo.DE.BossReport.DataClear.DAL
{
  public  class SqlEntry
    {
      public int ExecStoredProcedure(string ProcedureName, Dictionary<string, object> dic_Parm)
      {
          SqlCommand cmd = new SqlCommand();
          cmd.CommandType = CommandType.StoredProcedure;
          cmd.CommandText = ProcedureName;

          if (dic_Parm != null)
          {
              foreach (string key in dic_Parm.Keys)
              {
                  // Each key becomes a parameter name bound to its value as given; a null
                  // dictionary runs the procedure with no parameters.
                  cmd.Parameters.Add(key, dic_Parm[key]);
              }
          }

         return DBExchange.IDUCmd_NoTran(cmd);
      }
    }
}

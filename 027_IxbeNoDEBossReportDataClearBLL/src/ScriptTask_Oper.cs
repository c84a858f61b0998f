/*
 * Runs a named stored procedure with the given parameters through one static SqlEntry shared by
 * all callers and returns its result.
 */
using IxbeNo.DE.BossReport.DataClear.DAL;
using System.Collections.Generic;

namespace IxbeNo.DE.BossReport.DataClear.BLL
{
    public class ScriptTask_Oper
    {
        private static SqlEntry SqlEntryDAL = new SqlEntry();

        public static int ExecStoredProcedure(string procedureName, Dictionary<string, object> dic_Parm)
        {
            return SqlEntryDAL.ExecStoredProcedure(procedureName, dic_Parm);
        }
    }
}

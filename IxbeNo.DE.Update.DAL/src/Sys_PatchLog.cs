/*
 * Reads a shop's patch log entries for one patch.
 */
using System.Data;

namespace IxbeNo.DE.Update.DAL
{
    /// <summary>
    /// A shop's patch log (sys_patchlog), written by Sys_PatchStatusDAL.ModifyStatuAndAddLog.
    /// </summary>
    public class Sys_PatchLog
    {
        public int SelectPatchLog(int shopId, string patchNo, out DataSet dsResult)
        {
            // Entries come oldest first, and log_id breaks ties between entries logged at the same
            // time; the result is 1, 0 or -1 as DALHelper maps it.
            return DALHelper.Select(DALHelper.Cmd(
                "SELECT shopId, shopName, patch_no, log_status, log_text, log_time FROM sys_patchlog WHERE shopId = @shopId AND patch_no = @patchNo ORDER BY log_time, log_id",
                "@shopId", shopId, "@patchNo", patchNo), out dsResult);
        }
    }
}

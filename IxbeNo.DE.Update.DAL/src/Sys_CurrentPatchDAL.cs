using System.Data;

namespace IxbeNo.DE.Update.DAL
{
    /// <summary>
    /// The one current patch (sys_currentpatch) and the shops' status rows for it.
    /// </summary>
    public class Sys_CurrentPatchDAL
    {
        /// <summary>
        /// Replaces the current patch and deletes every shop status row, in one transaction.
        /// </summary>
        public int UpdateCurrentPatchAndDeletePatchStatus(string patch_no, string patch_name)
        {
            return DALHelper.Exec(DALHelper.Cmd(
                "DELETE FROM sys_currentpatch; INSERT INTO sys_currentpatch(patch_no, patch_name, implement_time) VALUES(@patch_no, @patch_name, NOW()); DELETE FROM sys_patchstatus;",
                "@patch_no", patch_no, "@patch_name", patch_name));
        }

        /// <summary>
        /// The current patch number; null when there is none or the query fails.
        /// </summary>
        public string SelectCurrentPatchNo()
        {
            DataSet ds;
            if (DALHelper.Select(DALHelper.Cmd("SELECT patch_no FROM sys_currentpatch LIMIT 1"), out ds) != 1)
                return null;
            return ds.Tables[0].Rows[0]["patch_no"].ToString();
        }

        /// <summary>
        /// Table 0: the current patch (patch_no, patch_name, implement_time); table 1: the shops in
        /// its task (shopId, shopName, curstatuInfo, patch_no).
        /// </summary>
        public int SelectCurrentPatchAndStatus(out DataSet dsResult)
        {
            return DALHelper.Select(DALHelper.Cmd(
                "SELECT patch_no, patch_name, implement_time FROM sys_currentpatch LIMIT 1; SELECT shopID AS shopId, shopName, curstatuInfo, patch_no FROM sys_patchstatus ORDER BY ps_id;"),
                out dsResult);
        }

        /// <summary>
        /// Every shop's status row (shopId, shopName, curstatuInfo, patch_no).
        /// </summary>
        public int SelectPatchStatus(out DataSet dsResult)
        {
            return DALHelper.Select(DALHelper.Cmd(
                "SELECT shopID AS shopId, shopName, curstatuInfo, patch_no FROM sys_patchstatus ORDER BY ps_id"),
                out dsResult);
        }
    }
}

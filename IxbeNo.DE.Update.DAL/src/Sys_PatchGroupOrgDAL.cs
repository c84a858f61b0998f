using System.Data;

namespace IxbeNo.DE.Update.DAL
{
    /// <summary>
    /// The group organisation this server is registered under with the patch platform
    /// (sys_patchgrouporg, one row).
    /// </summary>
    public class Sys_PatchGroupOrgDAL
    {
        public int SelectPatchGroupOrgID(out string orgID)
        {
            orgID = string.Empty;
            DataSet ds;
            int ret = DALHelper.Select(DALHelper.Cmd("SELECT orgId FROM sys_patchgrouporg LIMIT 1"), out ds);
            if (ret == 1)
                orgID = ds.Tables[0].Rows[0]["orgId"].ToString();
            return ret;
        }

        public int SelectPatchGroupInfo(out DataSet dsResult)
        {
            return DALHelper.Select(DALHelper.Cmd("SELECT orgId, orgName, reg_time FROM sys_patchgrouporg"), out dsResult);
        }

        /// <summary>
        /// Replaces the registered group with this one.
        /// </summary>
        public int RegPatchGroup(string orgId, string orgName)
        {
            return DALHelper.Exec(DALHelper.Cmd(
                "DELETE FROM sys_patchgrouporg; INSERT INTO sys_patchgrouporg(orgId, orgName, reg_time) VALUES(@orgId, @orgName, NOW());",
                "@orgId", orgId, "@orgName", orgName));
        }
    }
}

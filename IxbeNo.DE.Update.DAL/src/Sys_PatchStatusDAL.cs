using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using IxbeNo.DE.Update.Model;
using MySql.Data.MySqlClient;

namespace IxbeNo.DE.Update.DAL
{
    /// <summary>
    /// Each shop's task for the current patch (sys_patchstatus). curstatus 100 means the shop has
    /// finished; executestatus 1 means the task was started (released) for the shop.
    /// </summary>
    public class Sys_PatchStatusDAL
    {
        private const string Columns = "SELECT patch_no, shopID, shopName, implement_time, curstatus_time, curstatus, curstatuInfo, executestatus FROM ";

        /// <summary>
        /// The shops that have not finished.
        /// </summary>
        public int SelectNotComplete(out DataSet dsResult)
        {
            return DALHelper.Select(DALHelper.Cmd(Columns + "sys_patchstatus WHERE curstatus <> 100 ORDER BY ps_id"), out dsResult);
        }

        /// <summary>
        /// Starts the task for the given shops: one not-started row each, and the patch recorded
        /// as the shop's released patch (sys_shoppatchver); one transaction.
        /// </summary>
        public int AddPatchTask(string patch_no, DateTime implement_time, List<ShopInfo> list_ShopInfo)
        {
            MySqlCommand cmd = DALHelper.Cmd(string.Empty, "@patchNo", patch_no, "@implementTime", implement_time);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < list_ShopInfo.Count; i++)
            {
                sb.AppendFormat(@"INSERT INTO sys_patchstatus(patch_no, shopID, shopName, implement_time, curstatus_time, curstatus, curstatuInfo, executestatus)
 VALUES(@patchNo, @shopId{0}, @shopName{0}, @implementTime, NOW(), 0, '未开始', 1);
INSERT INTO sys_shoppatchver(shopId, shopName, patch_no, implement_time) VALUES(@shopId{0}, @shopName{0}, @patchNo, @implementTime)
 ON DUPLICATE KEY UPDATE shopName = VALUES(shopName), patch_no = VALUES(patch_no), implement_time = VALUES(implement_time);
", i);
                cmd.Parameters.AddWithValue("@shopId" + i, list_ShopInfo[i].ShopID);
                cmd.Parameters.AddWithValue("@shopName" + i, list_ShopInfo[i].ShopName);
            }
            cmd.CommandText = sb.ToString();
            return DALHelper.Exec(cmd);
        }

        /// <summary>
        /// The shop's unfinished task.
        /// </summary>
        public int SelectByShopId(int shopid, out DataSet dsResult)
        {
            return DALHelper.Select(DALHelper.Cmd(Columns + "sys_patchstatus WHERE shopID = @shopId AND curstatus <> 100 ORDER BY ps_id DESC",
                "@shopId", shopid), out dsResult);
        }

        /// <summary>
        /// Sets the shop's status for the patch and writes it to the shop's patch log.
        /// </summary>
        public int ModifyStatuAndAddLog(int shopID, string shopName, string patch_no, byte status, string statuInfo)
        {
            return DALHelper.Exec(StatusCmd("sys_patchstatus", "sys_patchlog", shopID, shopName, patch_no, status, statuInfo));
        }

        public int ModifyStatuAndAddLog(string dbId, int shopID, string shopName, string patch_no, byte status, string statuInfo)
        {
            return DALHelper.Exec(StatusCmd(DALHelper.Table(dbId, "sys_patchstatus"), DALHelper.Table(dbId, "sys_patchlog"), shopID, shopName, patch_no, status, statuInfo));
        }

        private static MySqlCommand StatusCmd(string statusTable, string logTable, int shopID, string shopName, string patch_no, byte status, string statuInfo)
        {
            return DALHelper.Cmd(string.Format(@"UPDATE {0} SET curstatus = @status, curstatuInfo = @statuInfo, curstatus_time = NOW() WHERE shopID = @shopId AND patch_no = @patchNo;
INSERT INTO {1}(shopId, shopName, patch_no, log_status, log_text, log_time) VALUES(@shopId, @shopName, @patchNo, @status, @statuInfo, NOW());", statusTable, logTable),
                "@shopId", shopID, "@shopName", shopName, "@patchNo", patch_no, "@status", status, "@statuInfo", statuInfo);
        }

        /// <summary>
        /// The shop's started (released) task that has not finished.
        /// </summary>
        public int SelectReleaseByShopId(int shopid, out DataSet dsResult)
        {
            return SelectRelease("sys_patchstatus", shopid, out dsResult);
        }

        public int SelectReleaseByShopId(string dbId, int shopid, out DataSet dsResult)
        {
            return SelectRelease(DALHelper.Table(dbId, "sys_patchstatus"), shopid, out dsResult);
        }

        private static int SelectRelease(string table, int shopid, out DataSet dsResult)
        {
            return DALHelper.Select(DALHelper.Cmd(Columns + table + " WHERE shopID = @shopId AND executestatus = 1 AND curstatus <> 100 ORDER BY ps_id DESC",
                "@shopId", shopid), out dsResult);
        }
    }
}

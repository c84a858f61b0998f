/*
 * Stores and queries the program versions that shop devices report. Inserts go through InsertCmd,
 * which builds one parameterised multi-row statement for this database or for one named by dbId.
 * The two queries share SelectColumns and differ only in their WHERE clause, each returning
 * DALHelper's 1, 0 or -1 code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using IxbeNo.DE.Update.Model;
using MySql.Data.MySqlClient;

namespace IxbeNo.DE.Update.DAL
{
    /// <summary>
    /// Program versions reported by each shop device (sys_patchprogramversion), read with the
    /// shop's name (sys_shop) and the patch last released to it (sys_shoppatchver).
    /// </summary>
    public class Sys_PatchProgramVersionDAL
    {
        /// <summary>
        /// The LEFT JOINs keep a version row even when its shop or released patch is missing,
        /// leaving shopName, Patch_No and Implement_Time null; the aliases fix the column names
        /// callers read.
        /// </summary>
        private const string SelectColumns = @"SELECT v.shopId, sh.shopName, v.patch_appid, s.patch_no AS Patch_No, v.patchVersion, v.fileVersion AS FileVersion,
 v.hostIP AS HostIP, v.hostMAC AS HostMAC, v.hostName AS HostName, s.implement_time AS Implement_Time, v.upgrade_time AS UpgradeTime
 FROM sys_patchprogramversion v LEFT JOIN sys_shop sh ON sh.shopId = v.shopId LEFT JOIN sys_shoppatchver s ON s.shopId = v.shopId";

        /// <summary>
        /// Wraps the one record in a list and uses the batch insert.
        /// </summary>
        public int AddSys_PatchProgramVersion(sys_PatchProgramVersion patchProgramVersion)
        {
            return AddSys_PatchProgramVersion(new List<sys_PatchProgramVersion>() { patchProgramVersion });
        }

        public int AddSys_PatchProgramVersion(List<sys_PatchProgramVersion> listPatchProgramVersion)
        {
            return DALHelper.Exec(InsertCmd("sys_patchprogramversion", listPatchProgramVersion));
        }

        /// <summary>
        /// Same insert into the database named by dbId.
        /// </summary>
        public int AddSys_PatchProgramVersion(string dbId, List<sys_PatchProgramVersion> listPatchProgramVersion)
        {
            return DALHelper.Exec(InsertCmd(DALHelper.Table(dbId, "sys_patchprogramversion"), listPatchProgramVersion));
        }

        private static MySqlCommand InsertCmd(string table, List<sys_PatchProgramVersion> list)
        {
            MySqlCommand cmd = new MySqlCommand();
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("INSERT INTO {0}(shopId, hostIP, hostMAC, hostName, patch_appid, patchVersion, fileVersion, upgrade_time) VALUES ", table);
            for (int i = 0; i < list.Count; i++)
            {
                sys_PatchProgramVersion v = list[i];
                // Parameter names carry the row index so rows don't collide: two records give
                // @shopId0 and @shopId1, and a comma separates every tuple after the first.
                sb.AppendFormat("{0}(@shopId{1}, @hostIP{1}, @hostMAC{1}, @hostName{1}, @appid{1}, @patchVersion{1}, @fileVersion{1}, @upgradeTime{1})", i > 0 ? ", " : "", i);
                cmd.Parameters.AddWithValue("@shopId" + i, v.shopId);
                cmd.Parameters.AddWithValue("@hostIP" + i, v.hostIP);
                cmd.Parameters.AddWithValue("@hostMAC" + i, v.hostMAC);
                cmd.Parameters.AddWithValue("@hostName" + i, v.hostName);
                cmd.Parameters.AddWithValue("@appid" + i, v.patch_appid);
                cmd.Parameters.AddWithValue("@patchVersion" + i, v.patchVersion);
                cmd.Parameters.AddWithValue("@fileVersion" + i, v.fileVersion);
                cmd.Parameters.AddWithValue("@upgradeTime" + i, v.upgradeTime);
            }
            cmd.CommandText = sb.ToString();
            return cmd;
        }

        /// <summary>
        /// The newest record of each shop device and application; shopId -1 means every shop.
        /// </summary>
        public int GetNewPatch(int shopId, out DataSet dsResult)
        {
            // @shopId = -1 turns the shop filter off. The subquery keeps only the row with the
            // highest p_id for each shopId, hostMAC and patch_appid.
            return DALHelper.Select(DALHelper.Cmd(SelectColumns + @"
 WHERE (@shopId = -1 OR v.shopId = @shopId)
 AND v.p_id IN (SELECT MAX(p_id) FROM sys_patchprogramversion GROUP BY shopId, hostMAC, patch_appid)
 ORDER BY v.shopId, v.hostName, v.patch_appid", "@shopId", shopId), out dsResult);
        }

        /// <summary>
        /// Every record whose upgrade time (checkUpgrade) or release time lies between the two
        /// dates, both days included; shopId -1 means every shop.
        /// </summary>
        public int GetHistoryPatch(int shopId, bool checkUpgrade, DateTime startDate, DateTime endDate, out DataSet dsResult)
        {
            // Only one of two fixed column names reaches string.Format, so no caller text enters
            // the SQL.
            string timeColumn = checkUpgrade ? "v.upgrade_time" : "s.implement_time";
            // Times are dropped and the end is moved one day on with a strict <. A range from day
            // 3 to day 5 covers day 3 00:00 up to but not including day 6 00:00, so all of day 5
            // is included.
            return DALHelper.Select(DALHelper.Cmd(SelectColumns + string.Format(@"
 WHERE (@shopId = -1 OR v.shopId = @shopId)
 AND {0} >= @startDate AND {0} < @endDate
 ORDER BY v.upgrade_time DESC, v.p_id DESC", timeColumn),
                "@shopId", shopId, "@startDate", startDate.Date, "@endDate", endDate.Date.AddDays(1)), out dsResult);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using IxbeNo.DE.DataOper;
using IxbeNo.DE.Update.BLL;
using IxbeNo.DE.Update.Model;
using IxbeNo.DE.Update.ServerManage;
using IxbeNo.DE.Update.ServerManage.CustomControl;
using Xunit;

namespace IxbeNo.DE.UpdateServerManage.Tests
{
    /// <summary>
    /// The update server manager's jobs, called through the BLL the way its forms call it, on
    /// MariaDB (UpdateFixture's database) and the patch platform stand-in.
    /// </summary>
    [Collection("update")]
    public class UpdateJobsTests
    {
        private readonly UpdateFixture fx;

        public UpdateJobsTests(UpdateFixture fx)
        {
            this.fx = fx;
            // Runs before each test, since xUnit builds a new instance for every test.
            UpdateFixture.Reset();
        }

        /// <summary>
        /// Reads all shops and keeps those with the given ids as ShopInfo, the form AddPatchTask
        /// takes. Ids with no shop are dropped without error.
        /// </summary>
        private static List<ShopInfo> Shops(params int[] ids)
        {
            DataSet ds;
            TaskManage.SelectALLShop(out ds);
            return ds.Tables[0].Rows.Cast<DataRow>().Where(r => ids.Contains(Convert.ToInt32(r["shopId"])))
                .Select(r => new ShopInfo() { ShopID = Convert.ToInt32(r["shopId"]), ShopName = r["shopName"].ToString() }).ToList();
        }

        // Job 1: FrmPatchInfoManage - the group's patches of the cloud version, searched, and one made the current task.
        [Fact]
        public void PatchInfo_SearchesPatchesAndMakesOneTheCurrentTask()
        {
            // SelectALLWeb needs a group id, so the group is registered first and
            // SelectPatchGroupOrgID returns it.
            Sys_PatchGroupOrgOper.RegPatchGroup("100001", "示例餐饮集团");
            string orgId;
            Assert.Equal(1, Sys_PatchGroupOrgOper.SelectPatchGroupOrgID(out orgId));

            List<Sys_PatchInfo> list;
            Assert.Equal(1, Sys_PatchInfoOper.SelectALLWeb(fx.Host, orgId, "0.0", "", out list));
            Assert.Equal(6, list.Count);
            Assert.Equal(1, Sys_PatchInfoOper.SelectALLWeb(fx.Host, orgId, "0.0", "会员", out list));
            Sys_PatchInfo patch = Assert.Single(list);
            Assert.Equal("P20261001", patch.prepatch_no);

            // a shop still on the previous task: the form warns, then replaces the task
            Sys_CurrentPatchOper.UpdateCurrentPatchAndDeletePatchStatus("P20261001", "POS V6.1 基础补丁");
            Sys_PatchStatusOper.AddPatchTask("P20261001", DateTime.Now, Shops(101));
            DataSet ds;
            Assert.Equal(1, Sys_PatchStatusOper.SelectNotComplete(out ds));
            Assert.Single(ds.Tables[0].Rows);

            // Switching the current patch also deletes the status rows, so no unfinished task is
            // left.
            Assert.Equal(1, Sys_CurrentPatchOper.UpdateCurrentPatchAndDeletePatchStatus(patch.patch_no, patch.patch_name));
            Assert.Equal("P20261015", Sys_CurrentPatchOper.SelectCurrentPatchNo());
            Assert.Equal(0, Sys_PatchStatusOper.SelectNotComplete(out ds));
        }

        [Fact]
        public void PatchInfo_UnregisteredGroupIsAnErrorAndAnotherCloudVersionFindsNothing()
        {
            List<Sys_PatchInfo> list;
            Assert.Equal(-1, Sys_PatchInfoOper.SelectALLWeb(fx.Host, "", "0.0", "", out list));
            Assert.Null(list);
            Assert.Equal(-1, Sys_PatchInfoOper.SelectALLWeb(fx.Host, "100002", "0.0", "", out list));
            // A known group on a cloud version with no patches gives 0, again with list null.
            Assert.Equal(0, Sys_PatchInfoOper.SelectALLWeb(fx.Host, "100001", "9.9", "", out list));
            Assert.Null(list);
        }

        [Fact]
        public void PatchInfo_SearchFindingNothingRedrawsThePager()
        {
            // Sets the form's private group and cloud-version fields by reflection and calls its
            // search handler, skipping registration.
            using (var form = new FrmPatchInfoManage(fx.Host))
            {
                // Reading Handle creates the window handle, without which the handler's Invoke
                // call throws.
                _ = form.Handle; // the search's Invoke needs it
                Func<string, FieldInfo> field = name => typeof(FrmPatchInfoManage).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                field("orgID").SetValue(form, "100001");
                field("cloudVer").SetValue(form, "0.0");
                // The pager's only Label shows the total, its text starting with the count, such
                // as 共6条 for six rows.
                Label info = ((PagerControl)field("pager").GetValue(form)).Controls.OfType<Label>().Single();
                MethodInfo search = typeof(FrmPatchInfoManage).GetMethod("pb_Search_Click", BindingFlags.NonPublic | BindingFlags.Instance);
                search.Invoke(form, new object[] { null, null });
                Assert.StartsWith("共6条", info.Text);
                ((TextBox)field("txt_Search").GetValue(form)).Text = "没有这个补丁";
                // A keyword matching nothing must still reset the label to zero rather than leave
                // the previous count.
                search.Invoke(form, new object[] { null, null });
                Assert.StartsWith("共0条", info.Text);
            }
        }

        // The tool's start runs the log writer: a failed database step is in its log.
        [Fact]
        public void Start_WritesAFailedDatabaseStepToItsLog()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory, log = Path.Combine(dir, "App_Data", "Log"), config = Path.Combine(dir, "IxbeNo.DE.Update.ServerManage.exe.config");
            // Old logs are deleted so that only a log from this run satisfies the check.
            if (Directory.Exists(log)) Directory.Delete(log, true);
            // Rewrites the copied config in place to point at a database that does not exist, so
            // the tool's first database step fails. The change stays in the file after the test.
            File.WriteAllText(config, File.ReadAllText(config).Replace("Database=ixbeno_update;", "Database=ixbeno_update_absent;"));
            // Looks for MYSQLDBCmd_*.log files at any depth under App_Data/Log.
            Func<bool> logged = () => Directory.Exists(log) && Directory.GetFiles(log, "MYSQLDBCmd_*.log", SearchOption.AllDirectories).Any();
            // Starts the executable under mono with the test directory as its working directory.
            using (Process tool = Process.Start(new ProcessStartInfo("mono", "IxbeNo.DE.Update.ServerManage.exe") { WorkingDirectory = dir, UseShellExecute = false }))
            {
                // Polls every 200 ms up to 150 times, about 30 seconds, then kills the tool
                // whether or not a log appeared; the assert decides the outcome.
                for (int i = 0; i < 150 && !logged(); i++) Thread.Sleep(200);
                tool.Kill();
            }
            Assert.True(logged());
        }

        // Job 2: FrmTaskManage - enabled shops added to the current patch's task and started; statuses and log.
        [Fact]
        public void TaskManage_StartsTheTaskAndFollowsTheShopsStatusAndLog()
        {
            // Sets the current patch and clears all statuses, the form's starting point.
            Sys_CurrentPatchOper.UpdateCurrentPatchAndDeletePatchStatus("P20261201", "POS V6.2 年度补丁");
            DataSet ds;
            Assert.Equal(1, TaskManage.SelectALLEnableShop(out ds));
            // Only enabled shops come back, in id order, since Reset disables 104 and 106.
            Assert.Equal(new[] { 101, 102, 103, 105 }, ds.Tables[0].Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["shopId"])).ToArray());

            // Table 0 holds the current patch and table 1 its shop statuses, which stay empty
            // until shops are added.
            Assert.Equal(1, TaskManage.SelectCurrentPatchAndStatus(out ds));
            Assert.Equal("P20261201", ds.Tables[0].Rows[0]["patch_no"]);
            Assert.Empty(ds.Tables[1].Rows);
            DateTime implementTime = Convert.ToDateTime(ds.Tables[0].Rows[0]["implement_time"]);

            // Shops 101 and 103 join the task, both showing 未开始 until they report.
            Assert.Equal(1, Sys_PatchStatusOper.AddPatchTask("P20261201", implementTime, Shops(101, 103)));
            Assert.Equal(1, TaskManage.SelectPatchStatus(out ds));
            Assert.Equal(2, ds.Tables[0].Rows.Count);
            Assert.All(ds.Tables[0].Rows.Cast<DataRow>(), r => Assert.Equal("未开始", r["curstatuInfo"]));

            // the shop's update client reports
            Assert.Equal(1, Sys_PatchStatusOper.ModifyStatuAndAddLog(101, "广东一店", "P20261201", 50, "下载中"));
            Assert.Equal(1, Sys_PatchStatusOper.ModifyStatuAndAddLog(101, "广东一店", "P20261201", 100, "升级完成"));
            TaskManage.SelectPatchStatus(out ds);
            Assert.Equal("升级完成", ds.Tables[0].Select("shopId = 101")[0]["curstatuInfo"]);

            // double click: the shop's patch log
            Assert.Equal(1, Sys_PatchLogOper.SelectPatchLog(101, "P20261201", out ds));
            Assert.Equal(new[] { "下载中", "升级完成" }, ds.Tables[0].Rows.Cast<DataRow>().Select(r => r["log_text"].ToString()).ToArray());

            Assert.Equal(1, Sys_PatchStatusOper.SelectNotComplete(out ds));
            // After 101 reports 100 with 升级完成, only 103 is still unfinished.
            Assert.Equal(103, Convert.ToInt32(Assert.Single(ds.Tables[0].Rows.Cast<DataRow>())["shopID"]));
        }

        [Fact]
        public void TaskManage_ShopQueriesGiveThePatchOnlyWhileTheShopHasNotFinished()
        {
            Sys_CurrentPatchOper.UpdateCurrentPatchAndDeletePatchStatus("P20261201", "POS V6.2 年度补丁");
            Sys_PatchStatusOper.AddPatchTask("P20261201", DateTime.Now, Shops(101, 103));
            Sys_PatchStatusOper.ModifyStatuAndAddLog(101, "广东一店", "P20261201", 100, "升级完成");

            // A shop with an unfinished task gets result 1 and the patch number in data.content.
            var running = Assert.IsType<Result<int, CResult<string>>>(Sys_PatchStatusOper.SelectByShopId(103));
            Assert.Equal(1, running.result);
            Assert.Equal("P20261201", running.data.content);
            // The release query, given the database name, returns the same patch.
            var released = Assert.IsType<Result<int, CResult<string>>>(Sys_PatchStatusOper.SelectReleaseByShopId(UpdateFixture.Db, 103));
            Assert.Equal("P20261201", released.data.content);

            // Once a shop has finished, result is 0 and data is null.
            var finished = Assert.IsType<Result<int, CResult<string>>>(Sys_PatchStatusOper.SelectByShopId(101));
            Assert.Equal(0, finished.result);
            Assert.Null(finished.data);
        }

        [Fact]
        public void TaskManage_ReleaseServerCallOnAMissingDatabaseReturnsMinusOne()
        {
            // This overload takes the database name first, and a database that does not exist
            // gives -1 rather than an exception.
            var ret = Assert.IsType<Result<int>>(Sys_PatchStatusOper.ModifyStatuAndAddLog("no_such_db", 101, "广东一店", "P20261201", 50, "下载中"));
            Assert.Equal(-1, ret.result);
        }

        // Job 3: FrmPatchProgramVer - newest or history of the versions the shops' devices report.
        [Fact]
        public void ProgramVer_NewestPerDeviceAndHistoryByDate()
        {
            List<PatchAppInfo> apps;
            Assert.Equal(1, Sys_FoldMapOper.GetPatchAppIdAndNameWeb(fx.Host, out apps));
            Assert.Equal("POS前台", apps.Single(a => a.patch_Appid == 1).patch_Appname);

            // Gives shop 101 a release of P20261015; the by-release history below depends on it.
            Sys_PatchStatusOper.AddPatchTask("P20261015", new DateTime(2026, 10, 15, 18, 0, 0), Shops(101));
            // Builds one device report in which only shop, MAC, patch, app, file version and
            // upgrade time vary.
            Func<int, string, string, byte, string, DateTime, sys_PatchProgramVersion> v = (shop, mac, patch, app, md5, time) =>
                new sys_PatchProgramVersion() { shopId = shop, hostIP = "192.168.1.10", hostMAC = mac, hostName = "POS-" + shop, patch_appid = app, patchVersion = patch, fileVersion = md5, upgradeTime = time };
            // Shop 101's device reports two patches for app 1 and one for app 2, while shop 102
            // reports one for app 1.
            Assert.Equal(1, Sys_PatchProgramVersionOper.AddSys_PatchProgramVersion(new List<sys_PatchProgramVersion>() {
                v(101, "MAC-1", "P20261001", 1, "a1", new DateTime(2026, 10, 3, 9, 0, 0)),
                v(101, "MAC-1", "P20261015", 1, "b1", new DateTime(2026, 10, 16, 23, 30, 0)),
                v(101, "MAC-1", "P20261015", 2, "c1", new DateTime(2026, 10, 16, 9, 30, 0)),
                v(102, "MAC-2", "P20261001", 1, "a1", new DateTime(2026, 10, 4, 10, 0, 0)) }));

            DataSet ds;
            // -1 means all shops. Only the newest report per shop, device and app is kept, so shop
            // 101's two app-1 reports become one and four rows become three.
            Assert.Equal(1, Sys_PatchProgramVersionOper.GetNewPatch(-1, out ds));
            Assert.Equal(3, ds.Tables[0].Rows.Count);
            DataRow pos = ds.Tables[0].Select("shopId = 101 AND patch_appid = 1").Single();
            Assert.Equal("P20261015", pos["patchVersion"]);
            Assert.Equal("广东一店", pos["shopName"]);
            // Patch_No matches the task added above for shop 101.
            Assert.Equal("P20261015", pos["Patch_No"]);
            Assert.Equal(1, Sys_PatchProgramVersionOper.GetNewPatch(102, out ds));
            Assert.Equal(102, Convert.ToInt32(Assert.Single(ds.Tables[0].Rows.Cast<DataRow>())["shopId"]));

            // history by upgrade time: the end day counts whole
            Assert.Equal(1, Sys_PatchProgramVersionOper.GetHistoryPatch(-1, true, new DateTime(2026, 10, 16), new DateTime(2026, 10, 16), out ds));
            Assert.Equal(new[] { "b1", "c1" }, ds.Tables[0].Rows.Cast<DataRow>().Select(r => r["FileVersion"].ToString()).ToArray());
            // by release time: only shop 101 has a release, on 10-15
            Assert.Equal(1, Sys_PatchProgramVersionOper.GetHistoryPatch(-1, false, new DateTime(2026, 10, 15), new DateTime(2026, 10, 15), out ds));
            Assert.Equal(3, ds.Tables[0].Rows.Count);
            // Shop 102 has no release, so even a wide range finds nothing and the call returns 0.
            Assert.Equal(0, Sys_PatchProgramVersionOper.GetHistoryPatch(102, false, new DateTime(2026, 10, 1), new DateTime(2026, 12, 31), out ds));
        }

        // Job 4: FrmShopEnableManage - a shop's auto-update flag, saved on each click.
        [Fact]
        public void ShopEnable_FlagIsSavedAndDecidesTheTaskShops()
        {
            DataSet ds;
            // Lists all six shops with their flag, with 104 starting disabled.
            Assert.Equal(1, TaskManage.SelectEnableUpdateShop(out ds));
            Assert.Equal(6, ds.Tables[0].Rows.Count);
            Assert.Equal("0", ds.Tables[0].Select("shopId = 104")[0]["enableStatus"]);

            // The shop id goes in as a string, and enabling 104 adds it to the enabled shops that
            // tasks are drawn from.
            Assert.Equal(1, TaskManage.ModifyShopUpdateEnable("104", true));
            TaskManage.SelectALLEnableShop(out ds);
            Assert.Single(ds.Tables[0].Select("shopId = 104"));

            // Disabling 101 sets its flag to '0' and removes it from the enabled list.
            Assert.Equal(1, TaskManage.ModifyShopUpdateEnable("101", false));
            TaskManage.SelectEnableUpdateShop(out ds);
            Assert.Equal("0", ds.Tables[0].Select("shopId = 101")[0]["enableStatus"]);
            TaskManage.SelectALLEnableShop(out ds);
            Assert.Empty(ds.Tables[0].Select("shopId = 101"));
        }

        // Job 5: group registration with the patch platform, then locally.
        [Fact]
        public void GroupRegister_EnabledGroupIsRegisteredLocally()
        {
            string orgName = string.Empty;
            // The name passes by ref and the platform fills it in; 1 means the group exists and is
            // enabled.
            Assert.Equal(1, Sys_PatchGroupOrgOper.GetPatchGroupInfoByOrgId(fx.Host, "100001", ref orgName));
            Assert.Equal("示例餐饮集团", orgName);
            // Registration is local only, storing the id together with the name the platform
            // returned.
            Assert.Equal(1, Sys_PatchGroupOrgOper.RegPatchGroup("100001", orgName));

            DataSet ds;
            Assert.Equal(1, Sys_PatchGroupOrgOper.SelectPatchGroupInfo(out ds));
            Assert.Equal("示例餐饮集团", Assert.Single(ds.Tables[0].Rows.Cast<DataRow>())["orgName"]);
        }

        [Fact]
        public void GroupRegister_DisabledGroupGivesZeroAndUnknownGroupTheMessage()
        {
            string orgName = string.Empty;
            // A disabled group gives 0 and still fills in its name.
            Assert.Equal(0, Sys_PatchGroupOrgOper.GetPatchGroupInfoByOrgId(fx.Host, "100002", ref orgName));
            Assert.Equal("停用集团", orgName);
            // An unknown group gives -1, and orgName is reused to carry the error message.
            Assert.Equal(-1, Sys_PatchGroupOrgOper.GetPatchGroupInfoByOrgId(fx.Host, "999", ref orgName));
            Assert.Contains("不存在", orgName);
            string orgId;
            // Nothing is registered locally in this test, so no group id is found.
            Assert.Equal(0, Sys_PatchGroupOrgOper.SelectPatchGroupOrgID(out orgId));
        }
    }
}

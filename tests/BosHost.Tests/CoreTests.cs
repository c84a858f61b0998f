/*
 * Exercises the product's core plug-ins and helpers in a host that opens forms against the
 * database its settings name. Tests that touch data start with NewHost; licence tests then load a
 * shared SQL script through RunSql and seed their own rows before calling the licence classes.
 * Form tests register parsed JSON metadata when needed, open the form by id with a list of plug-in
 * type names and an opening status, and then check the resulting status, model values or the
 * filter text a plug-in builds. Registration has to happen before OpenForm, because the form is
 * looked up by id when it opens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Host;
using Xunit;

namespace BosHost.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// The CREATE DATABASE runs on a fresh Context rather than on ctx, because the database ctx
        /// names may not exist yet. IF NOT EXISTS lets every test call this again. Each call
        /// returns a new Host over a new settings context.
        /// </summary>
        internal static Host NewHost()
        {
            Context ctx = Host.ContextFromSettings();
            DBUtils.Execute(new Context(), "CREATE DATABASE IF NOT EXISTS " + ctx.DBId);
            return new Host(ctx);
        }

        [Fact]
        public void CYBillFormOpensViewOnlyWhenTheLicenceServiceRefuses()
        {
            var host = NewHost();
            // The form is asked to open in ADDNEW, and the CY bill base is expected to fall back
            // to VIEW. DemoBillPlugIn records the status at AfterBindData, so the third assert
            // shows the change was made before binding and not only on the parameter afterwards.
            HostFormView view = host.OpenForm("DE_DemoBill", new[] { "BosHost.Tests.DemoBillPlugIn, BosHost.Tests" }, OperationStatus.ADDNEW);

            Assert.False(view.OpenCancelled);
            Assert.Equal(OperationStatus.VIEW, view.OpenParameter.Status);
            Assert.Equal(OperationStatus.VIEW, DemoBillPlugIn.BoundStatus);
        }

        [Fact]
        public void CoreListPlugInHasNoLicenceCheckAndDropsFormGrouping()
        {
            var host = NewHost();
            FormMetadata meta = FormMetadataStore.Parse("{\"Id\":\"DE_GroupedList\",\"Entities\":[{\"Key\":\"FBillHead\",\"TableName\":\"T_DE_GROUPED\"}]}");
            // The group is placed on the parsed metadata before Register, so the form the plug-in
            // later gets holds a non-null FormGroups list. The last assert reads it back through
            // meta to show the plug-in cleared that same list.
            meta.BusinessInfo.GetForm().FormGroups = new List<Kingdee.BOS.Core.Metadata.FormElement.FormGroup> { new Kingdee.BOS.Core.Metadata.FormElement.FormGroup { Id = "ByShop" } };
            FormMetadataStore.Register(meta);

            // The form opens in EDIT and stays in EDIT, unlike the CY bill above, because this
            // list plug-in makes no licence check.
            HostFormView view = host.OpenForm("DE_GroupedList", new[] { "IxbeNo.DE.Core.PlugIn.CoerceListView, IxbeNo.DE.Core" }, OperationStatus.EDIT);

            Assert.Equal(OperationStatus.EDIT, view.OpenParameter.Status);
            Assert.Null(meta.BusinessInfo.GetForm().FormGroups);
        }

        private static void CreateLicenceTables(Context ctx)
        {
            RunSql(ctx, "licence_tables.sql");
        }

        /// <summary>Runs a setup SQL file shipped beside the code (copied to sql/).</summary>
        internal static void RunSql(Context ctx, string file)
        {
            // The path is relative to the test's base directory, so each script must be copied to
            // a sql folder in the build output.
            string schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", file));
            // A ';' inside a string literal or comment would also split here, so the scripts must
            // keep semicolons only between statements.
            foreach (string stmt in schema.Split(';'))
            {
                // Whole lines whose first non-blank text is "--" are dropped, while a "--" comment
                // after code on the same line is kept. For example, "-- tables\nCREATE TABLE a (x
                // INT)" becomes "CREATE TABLE a (x INT)". Pieces that end up blank, such as the
                // text after the final ';', are skipped.
                string sql = string.Join("\n", Array.FindAll(stmt.Split('\n'), l => !l.TrimStart().StartsWith("--")));
                if (sql.Trim().Length > 0) DBUtils.Execute(ctx, sql);
            }
        }

        [Fact]
        public void InstallOnADemoPlatformGetsTheTrialLicenceEvenWithSnAndCdkey()
        {
            var host = NewHost();
            Context ctx = host.Context;
            CreateLicenceTables(ctx);
            // The three tables are emptied so rows left by earlier runs cannot change the outcome.
            // The SN and CDKEY rows are then present, yet the expected result is still the trial
            // one.
            DBUtils.Execute(ctx, "DELETE FROM t_talnovel_Storesn; DELETE FROM t_talnovel_cdkey; DELETE FROM t_talnovel_MapLisence;");
            DBUtils.Execute(ctx, "INSERT INTO t_talnovel_Storesn (FID, SN) VALUES ('1', 'SN-0001'); INSERT INTO t_talnovel_cdkey (FID, CDKEY) VALUES ('1', 'CD-0001');");
            // Both modules start with GROUPNUM '0'. After the call, POS is expected to read 5 and
            // MOB to stay at 0.
            DBUtils.Execute(ctx, "INSERT INTO t_talnovel_MapLisence (MODULEID, GROUPCODE, FAPPLICATIONTYPE, GROUPNUM) VALUES ('POS', 'CY_POS', 'POS', '0'), ('MOB', 'CY_MOB', 'MOB', '0');");

            OrderInfo info = new GetOrderInformation().getOrderInformation(ctx);

            // Besides the counts, the result must carry VersionIdentification 0, errcode 1 and
            // exactly the description below.
            Assert.Equal(0, info.VersionIdentification);
            Assert.Equal(1, info.errcode);
            Assert.Equal("当前版本为试用版！", info.description);
            Assert.Equal(5, info.OrderInfoDetailList.Find(x => x.MODULEID == "POS").GROUPNUM);
            Assert.Equal(0, info.OrderInfoDetailList.Find(x => x.MODULEID == "MOB").GROUPNUM);
        }

        [Fact]
        public void BaseDataIdOfAHeaderFieldIgnoresTheRowAndIsZeroWhenNotBaseDataOrEmpty()
        {
            var host = NewHost();
            FormMetadataStore.Register(FormMetadataStore.Parse("{\"Id\":\"DE_SettleBill\",\"Entities\":[{\"Key\":\"FBillHead\",\"TableName\":\"T_DE_SETTLE\",\"Fields\":[" +
                "{\"Key\":\"FSettleOrgId\",\"PropertyName\":\"SettleOrgId\",\"Type\":\"object\",\"LookUpObjectId\":\"ORG_Organizations\"}," +
                "{\"Key\":\"FPayOrgId\",\"PropertyName\":\"PayOrgId\",\"Type\":\"object\",\"LookUpObjectId\":\"ORG_Organizations\"}," +
                "{\"Key\":\"FRemark\",\"PropertyName\":\"Remark\"}]}]}"));
            HostFormView view = host.OpenForm("DE_SettleBill", new[] { "BosHost.Tests.DemoBillPlugIn, BosHost.Tests" });
            var org = new Kingdee.BOS.Orm.DataEntity.DynamicObject();
            // The Id is a long, so GetBaseDataID can return the same 100012L.
            org["Id"] = 100012L;
            view.Model.SetValue("FSettleOrgId", org);
            view.Model.SetValue("FRemark", "100012");

            // Row 3 is passed for a header field and must be ignored. FPayOrgId was never set, so
            // it gives 0. FRemark holds the text "100012" but is not base data, so it also gives
            // 0.
            Assert.Equal(100012L, view.Model.GetBaseDataID("FSettleOrgId", 3));
            Assert.Equal(0L, view.Model.GetBaseDataID("FPayOrgId"));
            Assert.Equal(0L, view.Model.GetBaseDataID("FRemark"));
        }

        [Fact]
        public void NestedEntryLookupFilterKeepsApprovedRowsOfTheForeignKeyAndLeavesOutWhatOtherRowsHold()
        {
            var host = NewHost();
            FormMetadataStore.Register(FormMetadataStore.Parse("{\"Id\":\"DE_FoodGroup\",\"Entities\":[{\"Key\":\"FBillHead\",\"TableName\":\"T_DE_FOODGROUP\"}," +
                "{\"Key\":\"FEntity\",\"Entry\":true,\"TableName\":\"T_DE_FOODGROUPENTRY\",\"Fields\":[{\"Key\":\"FFoodId\",\"PropertyName\":\"FoodId\",\"Type\":\"object\",\"LookUpObjectId\":\"DE_Food\"}]}]}"));
            HostFormView view = host.OpenForm("DE_FoodGroup", new[] { "BosHost.Tests.DemoBillPlugIn, BosHost.Tests" });
            var plugIn = (Kingdee.BOS.Core.Bill.PlugIn.AbstractBillPlugIn)view.PlugIns[0];
            // This makes three rows. Row 0 holds food 5, row 1 is left empty and row 2 holds food
            // 9.
            foreach (long? id in new long?[] { 5, null, 9 })
            {
                view.Model.CreateNewEntryRow("FEntity");
                if (id == null) continue;
                var food = new Kingdee.BOS.Orm.DataEntity.DynamicObject();
                food["Id"] = id.Value;
                // The index is count minus one, which is the row just created.
                view.Model.SetValue("FFoodId", food, view.Model.GetEntryRowCount("FEntity") - 1);
            }
            var nested = new NestedEntryEventArgs { HostEntry = "FEntity", MapObjKey = "FoodId", PrimaryKey = "FID", ForeignKey = "FGroupId", ForeignKeyValue = "3", MutexValue = "'7'" };

            // With current row 1, that row's own value is left out of the NOT IN list, which
            // leaves 5 and 9. With no row given, every row is listed and the empty row adds 0,
            // giving (5,0,9). MutexValue is inserted as given, quotes included, and
            // ForeignKeyValue follows ForeignKey unquoted.
            Assert.Equal(" FDOCUMENTSTATUS='C' and FGroupId=3 and FID not in ('7') and FID NOT IN (5,9)", plugIn.GetSubEntityFilter(nested, 1));
            Assert.Equal(" FDOCUMENTSTATUS='C' and FGroupId=3 and FID not in ('7') and FID NOT IN (5,0,9)", plugIn.GetSubEntityFilter(nested));
        }

        [Fact]
        public void MobileOrderUserWithoutImportedLicenceIsSentToTheTrialAndAUserWithoutPhoneIsRefused()
        {
            var host = NewHost();
            Context ctx = host.Context;
            CreateLicenceTables(ctx);
            DBUtils.Execute(ctx, "CREATE TABLE IF NOT EXISTS T_SEC_user (FUSERID BIGINT NOT NULL PRIMARY KEY, FNAME VARCHAR(80), FPASSWORD VARCHAR(200), FMEMO VARCHAR(200), FNUMBER VARCHAR(30), FPOSPASSWORD VARCHAR(100), FISSYSTEMGEN CHAR(1), FPHONE VARCHAR(30))");
            DBUtils.Execute(ctx, "DELETE FROM T_SEC_user; DELETE FROM T_SCM_YddhSnCdkey; DELETE FROM t_SCM_YddhMapLisence;");
            // User 100001 has a phone number and user 100002 has NULL.
            DBUtils.Execute(ctx, "INSERT INTO T_SEC_user (FUSERID, FNAME, FPHONE) VALUES (100001, 'shop manager', '13800000000'), (100002, 'clerk', NULL)");
            DBUtils.Execute(ctx, "INSERT INTO t_SCM_YddhMapLisence (MODULEID, GROUPCODE, FAPPLICATIONTYPE, GROUPNUM) VALUES ('YDDH', 'CY_YDDH', 'YDDH', '0')");
            var licence = new UpdateYddhOrderInformation();

            // The user with a phone is expected to get errcode 1001 with the first message
            // asserted below. The user without one gets -1 with the second message.
            Apiresult withPhone = licence.GetYddhlicenseData(ctx, "YDDH", 100001);
            Apiresult withoutPhone = licence.GetYddhlicenseData(ctx, "YDDH", 100002);

            Assert.Equal(1001, withPhone.errcode);
            Assert.Equal("未引入许可！", withPhone.description);
            Assert.Equal(-1, withoutPhone.errcode);
            Assert.Equal("用户的移动电话不能为空！", withoutPhone.description);
        }

        [Fact]
        public void FilterHelpersMatchNothingForNoOrganisationsAndJoinWithAnd()
        {
            // An empty list gives "FORGID = -1 " with a trailing space, so the filter matches no
            // rows instead of producing an empty IN (). A list of 1 and 2 gives "IN (1,2)" with no
            // trailing space. The first argument is the plug-in, passed as null here.
            Assert.Equal("FORGID = -1 ", AbstractCommonFilterPlugInExt.GetInFilter(null, "FORGID", new List<long>()));
            Assert.Equal("FORGID IN (1,2)", AbstractCommonFilterPlugInExt.GetInFilter(null, "FORGID", new List<long> { 1, 2 }));
            // AppendFilter joins two filters with " AND ". If the first filter is empty, it
            // returns the second alone.
            Assert.Equal("A=1 AND B=2", "A=1".AppendFilter("B=2"));
            Assert.Equal("B=2", "".AppendFilter("B=2"));
        }
    }
}

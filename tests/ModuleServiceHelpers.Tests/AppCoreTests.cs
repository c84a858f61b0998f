using System;
using System.IO;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Host;
using IxbeNo.DE.Business;
using IxbeNo.DE.ServiceHelper;
using Xunit;

namespace ModuleServiceHelpers.Tests
{
    /// <summary>
    /// 014's services through 108's helpers and 045's map, on tables made here (database
    /// ixbeno_appcore_test): a material query, a stock query, 031's trial limit on opening a form, a workstation's registration and the accounting organisation check.
    /// </summary>
    public class AppCoreTests
    {
        private static Context Ctx(params string[] sqlFiles)
        {
            var ctx = new Context { DBId = "ixbeno_appcore_test", UserId = 100001 };
            DBUtils.Execute(new Context(), "CREATE DATABASE IF NOT EXISTS " + ctx.DBId);
            foreach (string f in sqlFiles) DBUtils.Execute(ctx, File.ReadAllText("sql/" + f));
            return ctx;
        }

        [Fact]
        public void MaterialBomPropertyQueryReachesTheAppCoreService()
        {
            var ctx = Ctx("material_tables.sql");
            DBUtils.Execute(ctx, "REPLACE INTO t_BD_MaterialInvPty (FENTRYID, FMATERIALID, FINVPTYID, FISENABLE) VALUES (1, 100001, 10003, '1'), (2, 100002, 10003, '0')");

            Assert.Equal(1L, CommonServiceHelper.GetBomIsEnableByMaterialId(ctx, 100001));
            Assert.Equal(0L, CommonServiceHelper.GetBomIsEnableByMaterialId(ctx, 100002));
        }

        [Fact]
        public void StockOnHandSumsTheMaterialsOfOneMasterInTheOrganisationOnly()
        {
            var ctx = Ctx("stock_qty.sql");

            Assert.Equal(15m, IxbeNo.DE.ServiceHelper.Stock.GetStockQtyServiceHelper.GetStockQty(ctx, 1, 100001));
            Assert.Equal(50m, IxbeNo.DE.ServiceHelper.Stock.GetStockQtyServiceHelper.GetStockQty(ctx, 2, 100002));
            Assert.Equal(0m, IxbeNo.DE.ServiceHelper.Stock.GetStockQtyServiceHelper.GetStockQty(ctx, 3, 100001));
        }

        // The licence stand-in grants no records of the feature: the group meal plan form opens
        // while there are none, and not once there is one.
        [Fact]
        public void TrialLimitStopsTheMealPlanFormOnceItsBillsPassTheGrant()
        {
            var ctx = Ctx("demo_tables.sql");
            DBUtils.Execute(ctx, "DELETE FROM T_GM_CateringMealPlan");
            HostFormView parent;
            var e = OpenArgs(ctx, out parent);
            DECommon.VirifyTCDHTXFeature(e);
            Assert.False(e.Cancel);

            DBUtils.Execute(ctx, "INSERT INTO T_GM_CateringMealPlan (FID, FBILLNO, FORGID) VALUES (100001, 'CMP001', 1)");
            e = OpenArgs(ctx, out parent);
            DECommon.VirifyTCDHTXFeature(e);
            Assert.True(e.Cancel);
            Assert.Equal("error: 业务对象“JALMEREN_CateringMealPlan”超过软件授权0条记录的控制，不能打开！", parent.Records.Single());
        }

        // The stand-in's product is a demo, so the device licence is the trial's: five enabled stations a licence
        // group, no scales. The fifth POS station is registered (saved, submitted, audited), the sixth refused.
        [Fact]
        public void WorkstationRegistrationStandsBehindTheTrialDeviceLicence()
        {
            var ctx = Ctx("licence_tables.sql", "register_workstation.sql");
            Func<string, IxbeNo.DE.Contracts.ResponseInfo> add = type => RegisterWorkstationServiceHelper.Process(ctx, new IxbeNo.DE.Contracts.ContactInfo
            {
                ActionName = "registerworkstation/add",
                PostData = "{\"shopID\":1,\"machineID\":\"M06\",\"applicationType\":\"" + type + "\",\"workStationNO\":\"06\"}"
            });

            Assert.Equal("没有许可,请在门店许可引入页面确认许可情况！", add("10").ReturnValue);
            var added = add("1");
            Assert.True(added.Result);
            var row = DBUtils.ExecuteDynamicObject(ctx, "SELECT * FROM POS_StationMacIP WHERE FID = " + added.ReturnValue).Single();
            Assert.Equal("1 M06 1 1 C A", string.Join(" ", new[] { "FUSEORGID", "FDEVICEID", "FAPPLICATIONTYPE", "FLICENSEGROUP", "FDOCUMENTSTATUS", "FFORBIDSTATUS" }.Select(c => row[c])));
            Assert.Equal("POS注册站点数已满,请在门店许可引入页面查看许可信息使用情况！", add("1").ReturnValue);
        }

        // Whether the current organisation is an accounting one is read and its connection given
        // back: asking five times holds no more connections to the database than before.
        [Fact]
        public void AccountingOrganisationCheckGivesItsConnectionBack()
        {
            var ctx = Ctx();
            ctx.CurrentOrganizationInfo.ID = 1;
            DBUtils.Execute(ctx, @"DROP TABLE IF EXISTS T_ORG_ORGANIZATIONS;
                CREATE TABLE T_ORG_ORGANIZATIONS (FORGID BIGINT NOT NULL PRIMARY KEY, FISACCOUNTORG VARCHAR(1));
                INSERT INTO T_ORG_ORGANIZATIONS (FORGID, FISACCOUNTORG) VALUES (1, '1')");
            const string connections = "SELECT COUNT(*) FROM information_schema.PROCESSLIST WHERE DB = 'ixbeno_appcore_test'";
            long before = DBUtils.ExecuteScalar<long>(ctx, connections);

            var service = IxbeNo.DE.Contracts.ServiceFactory.GetService<IxbeNo.DE.Contracts.IBalanceListService>(ctx);
            for (int i = 0; i < 5; i++) Assert.True(service.CheckIsAcctOrg(ctx));
            IxbeNo.DE.Contracts.ServiceFactory.CloseService(service);

            Assert.True(DBUtils.ExecuteScalar<long>(ctx, connections) <= before + 1);
        }

        private static PreOpenFormEventArgs OpenArgs(Context ctx, out HostFormView parent)
        {
            parent = new HostFormView(ctx, new FormMetadata(), new DynamicFormOpenParameter("PARENT", ""), new HostFormModel(ctx, new BusinessInfo()));
            return new PreOpenFormEventArgs(ctx, new DynamicFormOpenParameter("JALMEREN_CateringMealPlan", parent.PageId)) { ParentView = parent };
        }
    }
}

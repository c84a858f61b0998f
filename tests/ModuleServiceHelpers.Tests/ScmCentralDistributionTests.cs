/*
 * Tests the central distribution and SCM services through their helpers and service factories, on
 * tables loaded from schema files in sql/. They cover department start-up data (read, save, and
 * the empty case) and withdrawal checks per account type. They also cover which payment class
 * OnlinePayFactory picks for each pay type, and how a failed push of food sales bills is logged
 * and messaged. Each test rebuilds its tables through Ctx, so seeded rows such as the departments
 * of organisations 1 and 2 are the same at the start of every test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Common.BusinessEntity.CD;
using IxbeNo.DE.SCM.App.Core.OnlinePay;
using IxbeNo.DE.SCM.Common.BusinessEntity;
using MySql.Data.MySqlClient;
using Xunit;
using DepInitHelper = IxbeNo.DE.CentralDistribution.ServiceHelper.DepInitServiceHelper;
using DrawCashHelper = IxbeNo.DE.CentralDistribution.ServiceHelper.ShopOrderDrawCashServiceHelper;
using FoodSalesBill = IxbeNo.DE.Common.BusinessEntity.FoodSalesBill;
using MatCustHelper = IxbeNo.DE.SCM.ServiceHelper.SPMatCustServiceHelper;
using MatCustLogHelper = IxbeNo.DE.SCM.ServiceHelper.SPMatCustLogServiceHelper;
using OnlinePayHelper = IxbeNo.DE.SCM.ServiceHelper.OnlinePayServiceHelper;

namespace ModuleServiceHelpers.Tests
{
    /// <summary>
    /// 036's distribution helper to 032 and 107's SCM helper to 100, through 034's and 105's maps, on tables
    /// made from the parts' sql/ files; then the pay type rules of 100's OnlinePayFactory.
    /// </summary>
    public class ScmCentralDistributionTests
    {
        private static Context Ctx(params string[] schemas)
        {
            // Forwards the schema file names unchanged, so every test here sets up its context in
            // the same way.
            return AppCoreServiceTests.Ctx(schemas);
        }

        [Fact]
        public void DepartmentsStartedPerOrganisationComeBackThroughTheDistributionHelper()
        {
            Context ctx = Ctx("dep_init.sql");

            var orgs = DepInitHelper.GetDepInitData(ctx, new List<long> { 1, 2, 3 });

            // Organisation 3 is asked for, but only the organisations that have started
            // departments come back, in id order.
            Assert.Equal(new[] { 1L, 2L }, orgs.Select(o => o.FOrgId));
            Assert.Equal(new[] { 11L, 12L }, orgs[0].FDeptIds);
            Assert.Equal(new[] { 21L }, orgs[1].FDeptIds);
            Assert.True(DepInitHelper.IsDepInit(ctx));
        }

        private static DynamicObject Row(long fid, int seq, long org, long dep, string start)
        {
            // The row carries the same field names the entry grid uses (Seq, FOrgId_Id,
            // FDepId_Id), so it reaches SaveDepInit in the same form as a grid row would.
            var row = new DynamicObject();
            row["FID"] = fid;
            row["Seq"] = seq;
            row["FOrgId_Id"] = org;
            row["FDepId_Id"] = dep;
            row["FStartDate"] = start;
            return row;
        }

        [Fact]
        public void SavingInsertsNewRowsUpdatesChangedOnesByOrganisationAndDepartmentAndSkipsUnchangedOnes()
        {
            Context ctx = Ctx("dep_init.sql");
            DynamicObject unchanged = Row(3, 9, 2, 21, "2030-01-01");
            // A clean row counts as unchanged, so the save has to skip it even though its FID 3
            // and date differ from the stored row.
            unchanged.DataEntityState.SetDirty(false);

            DepInitHelper.SaveDepInit(ctx, new List<DynamicObject> { Row(0, 4, 3, 31, "2024-05-01"), Row(1, 5, 1, 11, "2024-06-01"), unchanged });

            var rows = DepInitHelper.GetEntryDataDepInit(ctx).ToDictionary(r => Convert.ToInt64(r["FDepId"]));
            // Four rows are the three seeded departments 11, 12 and 21 plus the new department 31,
            // so nothing was duplicated.
            Assert.Equal(4, rows.Count);
            Assert.Equal("2024-05-01", rows[31]["FStartDate"]);
            // The row with FID 1 changed department 11 of organisation 1, so its sequence 5 and
            // new date replace the stored values.
            Assert.Equal(5L, Convert.ToInt64(rows[11]["FSeq"]));
            Assert.Equal("2024-06-01", rows[11]["FStartDate"]);
            // Department 21 keeps its seeded date because the clean row was passed over.
            Assert.Equal("2024-04-01", rows[21]["FStartDate"]);
        }

        [Fact]
        public void NoDepartmentStartedMeansTheDistributionIsNotInitialised()
        {
            Context ctx = Ctx("dep_init.sql");
            // With the table empty, both the flag and the per-organisation data must report that
            // nothing has started.
            DBUtils.Execute(ctx, "DELETE FROM T_SCMS_DepInit");

            Assert.False(DepInitHelper.IsDepInit(ctx));
            Assert.Empty(DepInitHelper.GetDepInitData(ctx, new List<long> { 1 }));
        }

        // A store with a withdrawal setup per account type has each request checked by the setup of its own type.
        [Fact]
        public void EachAccountTypeIsCheckedByItsOwnWithdrawalSetup()
        {
            Context ctx = Ctx("draw_cash.sql");

            var allow = DrawCashHelper.IsAllowDrawCash(ctx, new List<ShopOrderDrawCashEntity>
            {
                new ShopOrderDrawCashEntity { FOrgId = 1, FDeptId = 11, FAccountType = 0, FDrawAmount = 100 },
                new ShopOrderDrawCashEntity { FOrgId = 1, FDeptId = 11, FAccountType = 3, FDrawAmount = 100 }
            });

            // The two requests differ only in account type, so different results show that each
            // was checked against its own setup.
            Assert.Equal(new[] { FailCode.Success, FailCode.NoAllow }, allow.Select(a => a.FFailCode));
        }

        private static QueryOrderParameter Query(PayType payType, int settleTypeId)
        {
            // PayType is stored as an int. SettleTypeId matters only for OtherOnlinePay, whose
            // payment class the factory reads from that settlement type.
            return new QueryOrderParameter { PayType = (int)payType, SettleTypeId = settleTypeId, ReceiptAccountId = 1, MerOrderId = "M0001" };
        }

        [Fact]
        public void AnOtherOnlinePayTakesThePaymentClassItsSettlementTypeNames()
        {
            Context ctx = Ctx("online_pay.sql");

            var ex = Assert.Throws<KDException>(() => OnlinePayHelper.QueryOrder(ctx, Query(PayType.OtherOnlinePay, 100002)));
            // Settlement type 100002 names a class that does not load, and the factory reports the
            // full type name it tried.
            Assert.Contains("无法创建支付插件【IxbeNo.DE.SCM.App.Core.OnlinePay.NoSuchPay, IxbeNo.DE.SCM.App.Core】", ex.Message);

            // The class named (KDWXH5Pay) goes on to load the head office receipt account, whose query
            // carries SQL Server comments (--text) MariaDB does not take.
            var sqlEx = Assert.Throws<MySqlException>(() => OnlinePayHelper.QueryOrder(ctx, Query(PayType.OtherOnlinePay, 100001)));
            // Matching on the comment marker ties this failure to the account query, so the class
            // named by settlement type 100001 must already have been created.
            Assert.Contains("--", sqlEx.Message);
        }

        [Theory]
        [InlineData(PayType.WXH5, typeof(KDWXH5Pay))]
        [InlineData(PayType.AliH5, typeof(KDAliH5Pay))]
        [InlineData(PayType.WXPublic, typeof(KDWXPublicPay))]
        [InlineData(PayType.WXMiniProgram, typeof(KDWXMiniProgramPay))]
        public void EachOnlinePayTypeHasItsPaymentClass(PayType payType, Type payClass)
        {
            // These types pick their class from the type alone: no schema is loaded, and
            // settlement id 0 is passed.
            Assert.IsType(payClass, OnlinePayFactory.CreateOnlinePay(Ctx(), payType, 0));
        }

        [Fact]
        public void AnOtherOnlinePayReadsItsClassFromAnAuditedSettlementTypeInUse()
        {
            Context ctx = Ctx("online_pay.sql");

            Assert.IsType<KDWXH5Pay>(OnlinePayFactory.CreateOnlinePay(ctx, PayType.OtherOnlinePay, 100001));
            Assert.Equal("结算方式无效！", Assert.Throws<KDException>(() => OnlinePayFactory.CreateOnlinePay(ctx, PayType.OtherOnlinePay, 100004)).Message);
            // An id of 999 gives the same message as 100004, so a type that fails the audit or
            // in-use rules cannot be told apart from one that is not there.
            Assert.Equal("结算方式无效！", Assert.Throws<KDException>(() => OnlinePayFactory.CreateOnlinePay(ctx, PayType.OtherOnlinePay, 999)).Message);
            // Settlement type 100003 exists and passes, but its class setting is not usable, which
            // gives a separate message naming its number.
            Assert.Equal("结算方式【JSFS_NOPLUGIN】插件配置错误！", Assert.Throws<KDException>(() => OnlinePayFactory.CreateOnlinePay(ctx, PayType.OtherOnlinePay, 100003)).Message);
        }

        // A store's payment method whose settlement type is named in two languages comes back once, in the user's.
        [Fact]
        public void APaymentMethodNamedInTwoLanguagesComesBackOnceInTheUsersLanguage()
        {
            Context ctx = Ctx("online_pay.sql");
            DBUtils.Execute(ctx, @"CREATE TABLE IF NOT EXISTS T_BD_SETTLETYPE_L (FID INT, FLOCALEID INT, FNAME VARCHAR(80));
                CREATE TABLE IF NOT EXISTS T_SCMS_OrderPayment (FID INT, FDOCUMENTSTATUS CHAR(1), FFORBIDSTATUS CHAR(1), FAPPROVEDATE DATETIME);
                CREATE TABLE IF NOT EXISTS T_SCMS_OrderPaymentEntry (FID INT, FPAYMENTID INT);
                CREATE TABLE IF NOT EXISTS T_SCMS_OrderPaymentScope (FID INT, FAPPLYORGID INT);
                DELETE FROM T_BD_SETTLETYPE_L; DELETE FROM T_SCMS_OrderPayment; DELETE FROM T_SCMS_OrderPaymentEntry; DELETE FROM T_SCMS_OrderPaymentScope;
                INSERT INTO T_BD_SETTLETYPE_L VALUES (100001, 2052, '微信支付'), (100001, 1033, 'WeChat Pay');
                INSERT INTO T_SCMS_OrderPayment VALUES (1, 'C', 'A', '2024-01-01');
                INSERT INTO T_SCMS_OrderPaymentEntry VALUES (1, 100001);
                INSERT INTO T_SCMS_OrderPaymentScope VALUES (1, 1)");

            var rows = IxbeNo.DE.SCM.Contracts.ServiceFactory.GetService<IxbeNo.DE.SCM.Contracts.IStoreOrderPaymentService>(ctx).GetStoreOrderPayment(ctx, 1);

            // The seed has two name rows for settlement type 100001, in locales 2052 and 1033, so
            // one row with the 2052 name means the names are filtered by locale and not joined
            // once per language.
            Assert.Equal("微信支付", Assert.Single(rows)["FName"]);
        }

        [Theory]
        [InlineData(PayType.AliPagePay)]
        [InlineData(PayType.OtherPay)]
        [InlineData(PayType.Unknow)]
        public void PayTypesWithoutAPaymentClassAreRefused(PayType payType)
        {
            // Pay types outside the factory's known set all end in the same refusal, whatever the
            // settlement id.
            Assert.Equal("支付插件创建失败,PayType类型错误！", Assert.Throws<KDException>(() => OnlinePayFactory.CreateOnlinePay(Ctx(), payType, 0)).Message);
        }

        // Food lists of two days are pushed in two groups; with no default conversion rule each push fails.
        [Fact]
        public void AFailedPushIsSavedOnTheLogsOfItsGroupAndMessaged()
        {
            Context ctx = Ctx("matcust_log.sql");
            var bills = new List<FoodSalesBill>
            {
                new FoodSalesBill { Id = 900001, BillNO = "XSQD9001", BillTypeId = "T1", OrgId = 1, ShopDay = new DateTime(2026, 3, 1), BillMark = "A" },
                new FoodSalesBill { Id = 900002, BillNO = "XSQD9002", BillTypeId = "T1", OrgId = 1, ShopDay = new DateTime(2026, 3, 2), BillMark = "A" }
            };

            // The log rows written by SaveSourceBillStatus are passed into AutoCreateBill, so the
            // push can record its failure on the logs of each group.
            MatCustHelper.AutoCreateBill(ctx, bills, MatCustLogHelper.SaveSourceBillStatus(ctx, bills));

            Assert.Equal(new[] { "不存在默认转换规则!", "不存在默认转换规则!" },
                DBUtils.ExecuteDynamicObject(ctx, "SELECT FMESSAGE FROM T_SP_MATCUSTLOG ORDER BY FSOURCEBILLID").Select(r => Convert.ToString(r["FMESSAGE"])));
            Assert.Equal(new[] { "食品销售清单【XSQD9001】下推失败，不存在默认转换规则!", "食品销售清单【XSQD9002】下推失败，不存在默认转换规则!" },
                Kingdee.BOS.Host.PlatformMessageService.Sent.Select(m => m.Content).Where(c => c.Contains("XSQD900")));
        }
    }
}

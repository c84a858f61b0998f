/*
 * Calls module service helpers, and one service factory, against one MySQL database shared by
 * every test, and checks what the services behind them read. Ctx creates the database if needed
 * and runs each named schema file from sql/. Each data method deletes and reinserts its rows, so a
 * test sees only the rows it expects. The tests cover scale records through the kitchen helper,
 * period dates and food accounting ids through the finance helpers, and a meal price service got
 * straight from its factory.
 */
using System;
using System.IO;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core.FIN;
using MySql.Data.MySqlClient;
using Xunit;
using KitchenHelper = IxbeNo.DE.CentralKitchen.ServiceHelper.ElecScaleDataServiceHelper;

namespace ModuleServiceHelpers.Tests
{
    /// <summary>
    /// Calls through the module helpers (041, 084, 083; 087's map for GM, which has no helper) to the
    /// App.Core services their maps name (037, 076, 078, 085), on tables made from the parts' sql/ files.
    /// </summary>
    public class AppCoreServiceTests
    {
        internal static Context Ctx(params string[] schemas)
        {
            // Every call uses the same database name and UserId 100001; with no schema names, as
            // in the meal price test, only the database is made.
            var ctx = new Context { DBId = "ixbeno_modsvc_test", UserId = 100001 };
            DBUtils.Execute(new Context(), "CREATE DATABASE IF NOT EXISTS " + ctx.DBId);
            // Schema files run on every call against a database that may already hold their tables
            // from earlier tests.
            foreach (string schema in schemas) DBUtils.Execute(ctx, File.ReadAllText(Path.Combine("sql", schema)));
            return ctx;
        }

        private static Context ScaleRecords()
        {
            Context ctx = Ctx("elecscale_tables.sql");
            // The old rows are cleared first because the database outlives each test. Of the four
            // records, only record 1 is a PRD_MO row with status 'C' and '0' in both trailing
            // columns; record 2 has '1' in the tenth column, record 3 has status 'A', and record 4
            // comes from SP_PickMtrl.
            DBUtils.Execute(ctx, "DELETE FROM T_TALNOVEL_ElecScaleData");
            DBUtils.Execute(ctx, @"INSERT INTO T_TALNOVEL_ElecScaleData VALUES
                (1, 'DZC0001', 1, 501, 'MO0001', 'PRD_MO', 'PRD_MORPT', 'rpt', 'C', '0', '0'),
                (2, 'DZC0002', 1, 502, 'MO0002', 'PRD_MO', 'PRD_MORPT', 'rpt', 'C', '1', '0'),
                (3, 'DZC0003', 1, 503, 'MO0003', 'PRD_MO', 'PRD_MORPT', 'rpt', 'A', '0', '0'),
                (4, 'DZC0004', 1, 504, 'SP0004', 'SP_PickMtrl', 'STK_MisDelivery', 'mis', 'C', '0', '0')");
            return ctx;
        }

        [Fact]
        public void ScaleRecordsWaitingForTheirBillsComeBackThroughTheKitchenHelper()
        {
            Context ctx = ScaleRecords();

            // With form PRD_MO, only record 1 comes back; FInteID carries the record's own key and
            // FID the value 501 from its fourth column.
            DynamicObjectCollection rows = KitchenHelper.GetEleScaleData(ctx, "PRD_MO", "");

            DynamicObject row = Assert.Single(rows);
            Assert.Equal(1L, row["FInteID"]);
            Assert.Equal(501L, row["FID"]);
            Assert.Equal("MO0001", row["FBILLNO"]);
            Assert.Equal("PRD_MORPT", row["FCreatedBillID"]);
        }

        [Fact]
        public void ARecordBeingExecutedIsNotTakenAgainAndTheResetMarksEveryExecutingRecordDone()
        {
            Context ctx = ScaleRecords();

            // Record 1 is marked executing. The executing check then reports true, and with an
            // empty form filter only record 4 is left to take.
            KitchenHelper.UpdateExecuteStatus(ctx, "1", "1");
            Assert.True(KitchenHelper.HasElecScaleDataExecuting(ctx, "", ""));
            Assert.Equal(new[] { 4L }, KitchenHelper.GetEleScaleData(ctx, "", "").Select(r => (long)r["FInteID"]));

            // This second call leaves no record executing, and record 1 ends with status '2'.
            KitchenHelper.UpdateExecuteStatus(ctx, "0", "2");
            Assert.False(KitchenHelper.HasElecScaleDataExecuting(ctx, "", ""));
            Assert.Equal("2", DBUtils.ExecuteScalar<string>(ctx, "SELECT FExecuteStatus FROM T_TALNOVEL_ElecScaleData WHERE FID = 1", null));
        }

        private static Context Periods()
        {
            Context ctx = Ctx("period_tables.sql");
            // Policies 1, 2 and 3 point to calendars 10, 20 and 30. Calendar 10 holds ('C','A'),
            // calendar 20 differs in its second value and calendar 30 in its first, and only
            // calendar 10 has both a March and an April period.
            DBUtils.Execute(ctx, "DELETE FROM T_FA_ACCTPOLICY; DELETE FROM T_BD_ACCOUNTCALENDAR; DELETE FROM T_BD_ACCOUNTPERIOD");
            DBUtils.Execute(ctx, @"INSERT INTO T_FA_ACCTPOLICY VALUES (1, 10), (2, 20), (3, 30);
                INSERT INTO T_BD_ACCOUNTCALENDAR VALUES (10, 'C', 'A'), (20, 'C', 'B'), (30, 'A', 'A');
                INSERT INTO T_BD_ACCOUNTPERIOD VALUES (10, 2026, 3, '2026-03-01', '2026-03-31'), (10, 2026, 4, '2026-04-01', '2026-04-30'),
                    (20, 2026, 3, '2026-03-01', '2026-03-31'), (30, 2026, 3, '2026-03-01', '2026-03-31')");
            return ctx;
        }

        [Fact]
        public void PeriodDatesOfAPolicyComeBackThroughTheFinanceHelper()
        {
            Context ctx = Periods();

            // Policy 1, year 2026, period 3 goes through calendar 10 and picks its March row, not
            // its April row.
            DynamicObject period = Assert.Single(IxbeNo.DE.FIN.ServiceHelper.CommonServiceHelper.GetPeriodDate(ctx, 1, 2026, 3));

            Assert.Equal(new DateTime(2026, 3, 1), period["FPERIODSTARTDATE"]);
            Assert.Equal(new DateTime(2026, 3, 31), period["FPERIODENDDATE"]);
        }

        [Fact]
        public void ACalendarForbiddenOrNotAuditedGivesNoPeriod()
        {
            Context ctx = Periods();

            // Policy 2's calendar and policy 3's calendar each differ from calendar 10 in one
            // value, and both give an empty collection rather than an error.
            Assert.Empty(IxbeNo.DE.FIN.ServiceHelper.CommonServiceHelper.GetPeriodDate(ctx, 2, 2026, 3));
            Assert.Empty(IxbeNo.DE.FIN.ServiceHelper.CommonServiceHelper.GetPeriodDate(ctx, 3, 2026, 3));
        }

        private static Context FoodAccountings()
        {
            Context ctx = Ctx("food_acctg_tables.sql");
            DBUtils.Execute(ctx, "DELETE FROM T_HS_CalDimensions; DELETE FROM T_DEHS_FOODACCTG");
            // Dimension row (1, 1, 100, 1) matches system 1 and organisation 100, and food
            // accounting 7 is dimension 1's record for 2026 period 3. Dimension 2 and accounting 8
            // belong to organisation 200.
            DBUtils.Execute(ctx, @"INSERT INTO T_HS_CalDimensions VALUES (1, 1, 100, 1), (2, 1, 200, 1);
                INSERT INTO T_DEHS_FOODACCTG (FID, FYEAR, FPERIOD, FDIMENSIONID) VALUES (7, 2026, 3, 1), (8, 2026, 3, 2)");
            return ctx;
        }

        [Fact]
        public void CurrentFoodAccountingOfAPeriodComesBackThroughTheCostHelper()
        {
            Context ctx = FoodAccountings();
            var parameters = new FoodAcctgParameters { AcctSystemID = 1, FinOrgID = 100, AcctPolicyId = 1, CurYear = 2026, CurPeriod = 3 };

            // System 1, organisation 100, 2026 period 3 leads to dimension 1 and then to food
            // accounting 7.
            Assert.Equal(7, IxbeNo.DE.FIN.HS.ServiceHelper.FoodAcctgServiceHelper.GetCurrentAcctgId(ctx, parameters));
        }

        [Fact]
        public void AnOrganisationWithoutCostAccountingDimensionIsRefusedWithItsMessage()
        {
            Context ctx = FoodAccountings();
            // Organisation 300 has no dimension row, so the helper throws a KDException whose
            // message quotes system 1 and organisation 300.
            var parameters = new FoodAcctgParameters { AcctSystemID = 1, FinOrgID = 300, AcctPolicyId = 1, CurYear = 2026, CurPeriod = 3 };

            var ex = Assert.Throws<KDException>(() => IxbeNo.DE.FIN.HS.ServiceHelper.FoodAcctgServiceHelper.GetCurrentAcctgId(ctx, parameters));
            Assert.Contains("核算维度信息不存在，核算体系内码【1】，核算组织内码【300】", ex.Message);
        }

        [Fact]
        public void MealPriceReachesTheGmServiceThroughItsMapAndStopsAtItsSqlServerSql()
        {
            Context ctx = Ctx();
            // The GM service is got from its own ServiceFactory with the context, with no helper
            // in between.
            var service = IxbeNo.DE.GM.Contracts.ServiceFactory.GetService<IxbeNo.DE.GM.Contracts.ICateringMealService>(ctx);

            // MySQL rejects the query text the price service builds, and the MySqlException
            // message quotes it from near '1 ml.FMASTERID'.
            var ex = Assert.Throws<MySqlException>(() => service.GetPrice(ctx, 1, 1001, 10));
            Assert.Contains("near '1 ml.FMASTERID", ex.Message);
        }
    }
}

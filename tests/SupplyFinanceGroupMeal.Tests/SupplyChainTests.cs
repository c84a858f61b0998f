/*
 * Runs supply-chain server plug-ins inside a test host backed by a MySQL database, with no shared
 * state beyond that database. Each test builds a host, sometimes from a setup script, and drives
 * an audit, a save, a push or a report build by the plug-in's type name. It then asserts on the
 * validation errors, exception messages or success flag that come back. Plug-in type names are
 * built from one prefix, giving the form "namespace.Class, assembly".
 */
using System;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using MySql.Data.MySqlClient;
using Xunit;

namespace SupplyFinanceGroupMeal.Tests
{
    /// <summary>025's stock count scheme audit and goods application push, 101's stock detail and platform
    /// purchase reports.</summary>
    public class SupplyChainTests
    {
        /// <summary>
        /// Serves as both namespace prefix and assembly name: Scm + ".X, " + Scm gives
        /// "&lt;prefix&gt;.X, &lt;prefix&gt;", the type-and-assembly form the host resolves.
        /// </summary>
        private const string Scm = "IxbeNo.DE.App.SCM.ServicePlugIn";

        /// <summary>
        /// Loads the scheme with the given id and audits it with only the AuditForSELDEFEN plug-in,
        /// so the result carries that plug-in's errors alone.
        /// </summary>
        private static IOperationResult AuditScheme(BosHost.Host host, long id)
        {
            return host.RunOperation("STK_StockCountScheme", "Audit", new[] { Scm + ".StockCountScheme.AuditForSELDEFEN, " + Scm }, new[] { host.LoadDataEntity("STK_StockCountScheme", id) });
        }

        [Fact]
        public void SchemeOfAShopCountedThisMonthIsRefusedAnotherShopsIsAudited()
        {
            var host = TestHost.New("stock_count_scheme.sql");

            // Each scheme is audited in its own operation, so the refusal of the first cannot show
            // up in the second's result.
            IOperationResult counted = AuditScheme(host, 100001);
            IOperationResult other = AuditScheme(host, 100002);

            // Single() also proves the counted scheme raised exactly one error.
            Assert.Equal("此库存组织本月已存在物料盘点作业，不允许审核此盘点方案！", counted.ValidationErrors.Single().Message);
            Assert.True(other.IsSuccess);
        }

        [Fact]
        public void SchemeWhosePeriodHoldsAFoodLossBillNotAuditedIsRefused()
        {
            var host = TestHost.New("stock_count_scheme.sql");

            // Both schemes go through one operation, and the error must name only the first of
            // them.
            IOperationResult result = host.RunOperation("STK_StockCountScheme", "Audit", new[] { Scm + ".StockCountScheme.AduitForRENROVEX, " + Scm },
                new[] { host.LoadDataEntity("STK_StockCountScheme", 100001), host.LoadDataEntity("STK_StockCountScheme", 100002) });

            // The dates go to SQL as text in the context's culture.
            Assert.Equal("食品报损单中单据FD001未审核，不允许审核此盘点方案！", Assert.Single(result.ValidationErrors).Message);
            // DataEntityIndex is the zero-based position in the array given to RunOperation, so 0
            // ties the error to scheme 100001.
            Assert.Equal(0, result.ValidationErrors[0].DataEntityIndex);
        }

        [Fact]
        public void EachCountInputOfABatchIsCheckedForItsTransferOutBill()
        {
            var host = TestHost.New();
            // No setup script here: the test builds its own transfer-out table, dropping any
            // leftover so the row below is the only one.
            DBUtils.Execute(host.Context, "DROP TABLE IF EXISTS T_STK_STKTRANSFEROUT");
            DBUtils.Execute(host.Context, "CREATE TABLE T_STK_STKTRANSFEROUT (FID BIGINT NOT NULL PRIMARY KEY, FOBJECTTYPEID VARCHAR(36), FSTOCKORGID BIGINT, FDATE DATETIME, FDOCUMENTSTATUS CHAR(1))");
            // One transfer-out bill with status C for organisation 1, dated on the first input's
            // backup day; nothing matches the second input's day.
            DBUtils.Execute(host.Context, "INSERT INTO T_STK_STKTRANSFEROUT VALUES (1, 'STK_TRANSFEROUT', 1, '2024-05-30', 'C')");
            // Builds an in-memory count input with only id, stock organisation 1 and a backup day
            // in the same month.
            Func<long, int, DynamicObject> input = (id, day) =>
            {
                var o = new DynamicObject(new DynamicObjectType("STK_StockCountInput"));
                o["Id"] = id;
                o["StockOrgId_id"] = 1L;
                o["BackUpDate"] = new DateTime(2024, 5, day);
                return o;
            };

            // App.config makes a missing transfer-out bill stop the save (FchkTransFerout, FcbTransFerout 3).
            IOperationResult result = host.RunOperation("STK_StockCountInput", "Save", new string[0], new[] { input(1, 30), input(2, 31) },
                new[] { Scm + ".StockCountInput.OtherBillsStopValidator, " + Scm });

            // Only the second input (index 1) fails, since no transfer-out bill exists for its
            // day, while the first matches the inserted row.
            Assert.Equal(1, Assert.Single(result.ValidationErrors).DataEntityIndex);
        }

        [Fact]
        public void GoodsApplicationWithNothingDeliveredIsNotPushedToARefund()
        {
            var host = TestHost.New("apply_goods.sql");

            // Both applications are pushed together, and the message must name SQ001 but not
            // SQ002.
            var ex = Assert.Throws<KDException>(() => host.Push("DE_SCMS_ApplyGools", "DE_SCMS_RefundApply", new[] { Scm + ".ApplyGoodToRefundApply, " + Scm },
                new[] { new ListSelectedRow("100001", null, 0, "DE_SCMS_ApplyGools"), new ListSelectedRow("100002", null, 0, "DE_SCMS_ApplyGools") }));

            Assert.Contains("门店要货申请单SQ001未下推配送出库单", ex.Message);
            Assert.DoesNotContain("SQ002", ex.Message);
        }

        [Fact]
        public void StockDetailReportRunsTheProductsDataSourcesUpToTheirSqlServerStatement()
        {
            var host = TestHost.New();
            // The platform report below names its filter form, while this report gets null.
            RptParams filter = host.ReportFilter(null, new[] { FinanceTests.Pair("FStockOrgId", "1"), FinanceTests.Pair("FBeginDate", "2024-05-01"), FinanceTests.Pair("FEndDate", "2024-05-31") });

            // The report's SQL runs on MySQL, so its first SQL Server-only function, ISNULL,
            // raises a MySqlException. Asserting that error shows the data sources ran up to that
            // statement.
            var ex = Assert.Throws<MySqlException>(() => host.BuildReport("IxbeNo.SCM.App.Stock.Report.StockDetailRpt, IxbeNo.Standard", filter));

            Assert.Contains("ISNULL", ex.Message);
        }

        [Fact]
        public void PlatformPurchaseReportStopsAtItsSelectInto()
        {
            var host = TestHost.New("third_platform.sql");
            RptParams filter = host.ReportFilter("DE_PurchasePlatformRptFilter", new[] { FinanceTests.Pair("FOrgid", "1"), FinanceTests.Pair("FThirdPlatform", "SH"),
                FinanceTests.Pair("FBeginDate", "2024-05-01"), FinanceTests.Pair("FEndDate", "2024-05-31") });

            var ex = Assert.Throws<MySqlException>(() => host.BuildReport("IxbeNo.DE.SCM.App.Report.PurchasePlatformRpt, IxbeNo.DE.SCM.App.Report", filter));

            // MySQL reads SELECT ... INTO TMP as assignment to a variable, so this error marks how
            // far the report's build reached.
            Assert.Contains("Undeclared variable: TMP", ex.Message);
        }
    }
}

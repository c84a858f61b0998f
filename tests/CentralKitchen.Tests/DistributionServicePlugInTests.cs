/*
 * Drives the central distribution service plug-ins through the host. Operations such as Submit and
 * Audit run a named plug-in over loaded bills. Push converts selected source rows into target
 * bills using a map from target field keys to source columns. Each test seeds its own database
 * from a SQL script, then checks one of three things: the operation result, rows written to target
 * tables, or fields on the converted entities. The tests cover the return bill's zero-amount check
 * and audit push, AutoPush's default-rule lookup, self-purchase orders drafted on audit, stock
 * allocation on the out-stock push, the supplier lookup, and price-list pricing on the purchase
 * order push.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.App.CentralDistribution.ServicePlugIn;
using Xunit;

namespace CentralKitchen.Tests
{
    /// <summary>012's operation plug-ins and validators, its automatic push on audit and a convert plug-in.</summary>
    public class DistributionServicePlugInTests
    {
        /// <summary>
        /// Plug-in type names are built as namespace path, type, then ", " and this assembly name.
        /// </summary>
        private const string Asm = "IxbeNo.DE.App.CentralDistribution.ServicePlugIn";

        /// <summary>
        /// Returns a fresh host whose database holds the return bills that the first four tests
        /// load.
        /// </summary>
        private static BosHost.Host WithReturns()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "distribution_return.sql");
            return host;
        }

        [Fact]
        public void ReturnSubmitRefusesARowOfAmountZeroAndPassesTheGift()
        {
            var host = WithReturns();
            var bills = new[] { host.LoadDataEntity("DE_SCMS_DRB", 1), host.LoadDataEntity("DE_SCMS_DRB", 2) };

            // Both bills are validated in one run, but only bill 1's second row has a quantity
            // with amount zero. Bill 2's zero-amount row is a gift, so exactly one error comes
            // back, at entity index 0.
            IOperationResult result = host.RunOperation("DE_SCMS_DRB", "Submit", new[] { Asm + ".SubmitValidators.DE_SCMS_DRBSubmit, " + Asm }, bills);

            Assert.False(result.IsSuccess);
            var error = Assert.Single(result.ValidationErrors);
            Assert.Equal(0, error.DataEntityIndex);
            Assert.Equal("单据编号为DRB0001,第2行数量不为0,金额为0！", error.Message);
        }

        [Fact]
        public void ReturnSubmitPassesABillWhoseOnlyZeroAmountRowIsAGift()
        {
            var host = WithReturns();

            // Bill 2 alone passes, which shows that a gift row's zero amount is not counted as an
            // error.
            IOperationResult result = host.RunOperation("DE_SCMS_DRB", "Submit", new[] { Asm + ".SubmitValidators.DE_SCMS_DRBSubmit, " + Asm }, new[] { host.LoadDataEntity("DE_SCMS_DRB", 2) });

            Assert.True(result.IsSuccess);
            Assert.Empty(result.ValidationErrors);
        }

        [Fact]
        public void AuditedReturnIsPushedToASalesReturnDraft()
        {
            var host = WithReturns();

            IOperationResult result = host.RunOperation("DE_SCMS_DRB", "Audit", new[] { Asm + ".DistributionReturnAudit, " + Asm }, new[] { host.LoadDataEntity("DE_SCMS_DRB", 2) });

            Assert.True(result.IsSuccess);
            // The pushed bill is read straight from T_SAL_RETURNSTOCK. Exactly one row is
            // expected, numbered with the SAL_RETURNSTOCK- prefix and carrying stock organisation
            // 1.
            var returns = DBUtils.ExecuteDynamicObject(host.Context, "SELECT FBILLNO, FSTOCKORGID FROM T_SAL_RETURNSTOCK");
            var draft = Assert.Single(returns);
            Assert.StartsWith("SAL_RETURNSTOCK-", (string)draft["FBILLNO"]);
            Assert.Equal(1L, Convert.ToInt64(draft["FSTOCKORGID"]));
            // The success message must name the same bill number found in the table, followed by a
            // comma.
            Assert.Contains(result.OperateResult, r => r.SuccessStatus && r.Message == "下推【配送退货单】成功！单据编号：" + draft["FBILLNO"] + ",");
        }

        [Fact]
        public void AutoPushWithoutAConversionRuleIsRefused()
        {
            var host = WithReturns();
            DynamicObjectCollection bills = DBUtils.ExecuteDynamicObject(host.Context, "SELECT FID, FBILLNO FROM T_SCMS_DRB");

            // No default conversion rule exists for this source and target pair, so AutoPush is
            // expected to throw with the not-found message.
            var e = Assert.ThrowsAny<Exception>(() => CDConvertCommon.AutoPush(host.Context, bills, "DE_SCMS_DRB", "DE_SCMS_ApplyGools", "下推", "DEFAULT", FormOperationEnum.Audit, ""));

            Assert.Equal("未找到默认单据转换规则，请检查单据转换设置！", e.Message);
            // An empty collection of the same item type makes AutoPush return null instead of
            // throwing.
            Assert.Null(CDConvertCommon.AutoPush(host.Context, new DynamicObjectCollection(bills.DynamicCollectionItemPropertyType), "DE_SCMS_DRB", "SAL_RETURNSTOCK", "下推"));
        }

        [Fact]
        public void AskGoodsAuditDraftsAPurchaseOrderOfTheRowsTheShopBuysItself()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "self_purchase.sql");

            // Three ask-goods bills are audited in one run, but only two purchase orders are
            // expected, one for each bill that has rows the shop buys itself.
            IOperationResult result = host.RunOperation("DE_SCMS_ApplyGools", "Audit", new[] { Asm + ".AskGoods.AuditAutoCreatePurchaseOrder, " + Asm },
                new[] { 101, 102, 103 }.Select(pk => host.LoadDataEntity("DE_SCMS_ApplyGools", pk)).ToArray());

            var orders = DBUtils.ExecuteDynamicObject(host.Context, "SELECT FID, FBILLNO, FDATE, FPURCHASEORGID FROM T_PUR_POORDER ORDER BY FDATE");
            // Ordering by FDATE fixes which order is first, so the dates, the rows and the success
            // message can be compared by position.
            Assert.Equal(new[] { new DateTime(2024, 3, 15), new DateTime(2024, 3, 17) }, orders.Select(o => Convert.ToDateTime(o["FDATE"])).ToArray());
            Assert.All(orders, o => Assert.Equal(1L, Convert.ToInt64(o["FPURCHASEORGID"])));
            // YH0101's one row the shop buys itself, YH0103's two: material, unit and quantity.
            Assert.Equal(new[] { "3001 10 10", "3001 10 6|3002 10 3" }, orders.Select(o => string.Join("|", DBUtils.ExecuteDynamicObject(host.Context,
                "SELECT FMATERIALID, FUNITID, FQTY FROM T_PUR_POORDERENTRY WHERE FID = " + o["FID"] + " ORDER BY FMATERIALID")
                .Select(r => r["FMATERIALID"] + " " + r["FUNITID"] + " " + Convert.ToDecimal(r["FQTY"]).ToString("0.##")))).ToArray());
            // Only the first order's number is checked, as the start of the message.
            Assert.Contains(result.OperateResult, r => r.SuccessStatus && r.Message.StartsWith("下推【门店自采订单】成功！单据编号：" + orders[0]["FBILLNO"] + ","));
        }

        [Fact]
        public void OutStockPushAllocatesTheKitchensStockToTheReceivingOrganisationsInNumberOrder()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "inventory_allocating.sql");
            var map = new Dictionary<string, string>
            {
                { "StockOrgId", "FDISPATCHORGIDDETAIL" }, { "FRecOrgId", "FAPPLICATIONORGID" }, { "FEntity.MaterialID", "FMATERIALID" }, { "FEntity.BaseUnitQty", "FAPPROVEQTY" }
            };

            // Rows 201 and 202 are selected as source rows 0 and 1. The map carries the
            // dispatching organisation, the receiving organisation, the material and the approved
            // quantity.
            var result = host.Push("DE_SCMS_ApplyGools", "SAL_OUTSTOCK", new[] { Asm + ".CDOutStock.ConvertForInventoryAllocating, " + Asm },
                new[] { new ListSelectedRow("201", null, 0, "DE_SCMS_ApplyGools"), new ListSelectedRow("202", null, 1, "DE_SCMS_ApplyGools") }, map);

            // The target bills are keyed by receiving organisation, using the first entry's
            // base-unit quantity.
            var qty = result.TargetDataEntities.Select(b => b.DataEntity).ToDictionary(b => Convert.ToInt64(b["FRecOrgId_Id"]),
                b => Convert.ToDecimal(((DynamicObjectCollection)b["SAL_OUTSTOCKENTRY"])[0]["BaseUnitQty"]));
            Assert.Equal(10m, qty[1]);
            // Organisations are served in number order: organisation 1 is expected to get 10 and
            // organisation 3 gets 5.
            Assert.Equal(5m, qty[3]);
        }

        /// <summary>
        /// Shared by both supplier tests, this map copies the bill number, the stock organisation
        /// and the delivering organisation onto the receipt head.
        /// </summary>
        private static readonly Dictionary<string, string> OutStockMap = new Dictionary<string, string>
        {
            { "BillNo", "FBILLNO" }, { "StockOrgId", "FSTOCKORGID" }, { "DeliveryOrgId", "FDELIVERYORGID" }
        };

        [Fact]
        public void OutStockPushWithoutDeliveringOrganisationLeavesTheSupplierUnset()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "outstock_to_receipt.sql");

            var result = host.Push("SAL_OUTSTOCK", "DE_SCMS_ALLOTRECEIPT", new[] { Asm + ".OutStockToAllotRecipt, " + Asm },
                new[] { new ListSelectedRow("2", null, 0, "SAL_OUTSTOCK") }, OutStockMap);

            var bill = Assert.Single(result.TargetDataEntities).DataEntity;
            Assert.Equal("CKD0002", bill["BillNo"]);
            Assert.Equal(1L, bill["StockOrgId_Id"]);
            // Out-stock 2 has no delivering organisation, so the applier reference is left at 0.
            Assert.Equal(0L, bill["FApplierID_Id"]);
        }

        [Fact]
        public void OutStockPushWithDeliveringOrganisationStopsAtTheSupplierQueryOnMariaDb()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "outstock_to_receipt.sql");

            var e = Assert.ThrowsAny<Exception>(() => host.Push("SAL_OUTSTOCK", "DE_SCMS_ALLOTRECEIPT", new[] { Asm + ".OutStockToAllotRecipt, " + Asm },
                new[] { new ListSelectedRow("1", null, 0, "SAL_OUTSTOCK") }, OutStockMap));

            // Out-stock 1 has a delivering organisation, which leads the plug-in into its supplier
            // query. MySQL is expected to reject that query with a syntax error at this fragment.
            Assert.Contains("near '1 FSUPPLIERID FROM", e.Message);
        }

        /// <summary>
        /// Seeds pur_order_price.sql and lets change alter the data before pushing estimate 2.
        /// moreMap entries overwrite or add to the default map, and the single converted order is
        /// returned.
        /// </summary>
        private static DynamicObject PushToPurchaseOrder(Action<BosHost.Host> change = null, IDictionary<string, string> moreMap = null)
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "pur_order_price.sql");
            if (change != null) change(host);
            var map = new Dictionary<string, string>
            {
                { "Date", "FESTIMATEDATE" }, { "FPOOrderFinance.PriceListtId", "FPRICELISTID" }, { "FPOOrderFinance.SettleCurrID", "FSETTLECURRID" },
                { "FPOOrderFinance.IsIncludedTax", "FISINCLUDEDTAX" }, { "FPOOrderFinance.ExchangeRate", "FEXCHANGERATE" }, { "FPOOrderEntry.Seq", "FSEQ" },
                { "FPOOrderEntry.MaterialId", "FMATERIALID" }, { "FPOOrderEntry.UnitId", "FUNITID" }, { "FPOOrderEntry.PriceUnitId", "FUNITID" }, { "FPOOrderEntry.Qty", "FESTIMATEQTY" },
            };
            // The indexer replaces an existing key, so moreMap can override a default mapping
            // where Add would throw.
            foreach (var more in moreMap ?? new Dictionary<string, string>()) map[more.Key] = more.Value;
            var result = host.Push("DE_CD_EstimateGoods", "PUR_PurchaseOrder", new[] { Asm + ".PurConvert, " + Asm }, new[] { new ListSelectedRow("2", null, 0, "DE_CD_EstimateGoods") }, map);
            return Assert.Single(result.TargetDataEntities).DataEntity;
        }

        [Fact]
        public void PurchaseOrderPushTakesEachRowsPriceFromThePriceListAndSumsTheOrder()
        {
            DynamicObject order = PushToPurchaseOrder();

            var rows = (DynamicObjectCollection)order["POOrderEntry"];
            var finance = ((DynamicObjectCollection)order["POOrderFinance"])[0];
            // Row 1 is priced 11.30 and row 2 56.50 with tax, and both come to 113, so their
            // quantities are 10 and 2. Row 3 has no price and stays 0.
            Assert.Equal(new[] { 11.30m, 56.50m, 0m }, rows.Select(r => Convert.ToDecimal(r["TaxPrice"])).ToArray());
            Assert.Equal(new[] { 113m, 113m, 0m }, rows.Select(r => Convert.ToDecimal(r["AllAmount"])).ToArray());
            // A tax of 13 on 113 leaves 100 net for that row.
            Assert.Equal(13m, Convert.ToDecimal(rows[0]["TaxAmount"]));
            Assert.Equal(226m, Convert.ToDecimal(finance["BillAllAmount"]));
            // The order totals are 113 + 113 = 226 with tax and 200 without tax.
            Assert.Equal(200m, Convert.ToDecimal(finance["BillAmount"]));
        }

        [Fact]
        public void PurchaseOrderPushCountsTheUnpricedRowsAmountsAndStartsTheTaxTotalAfresh()
        {
            DynamicObject order = PushToPurchaseOrder(h =>
            {
                // Adds a head tax total of 5 and an amount of 8 on entry 23, the unpriced row, so
                // the extra mappings have values to carry over.
                DBUtils.Execute(h.Context, "ALTER TABLE T_DE_EstimateGoods ADD FTAXTOTAL DECIMAL(23,10)");
                DBUtils.Execute(h.Context, "UPDATE T_DE_EstimateGoods SET FTAXTOTAL = 5");
                DBUtils.Execute(h.Context, "ALTER TABLE T_DE_EstimateGoodsEntry ADD FAMOUNT DECIMAL(23,10)");
                DBUtils.Execute(h.Context, "UPDATE T_DE_EstimateGoodsEntry SET FAMOUNT = 8 WHERE FENTRYID = 23");
            }, new Dictionary<string, string> { { "FPOOrderFinance.BillTaxAmount", "FTAXTOTAL" }, { "FPOOrderEntry.Amount", "FAMOUNT" }, { "FPOOrderEntry.AllAmount", "FAMOUNT" } });

            var finance = ((DynamicObjectCollection)order["POOrderFinance"])[0];
            Assert.Equal(208m, Convert.ToDecimal(finance["BillAmount"]));
            Assert.Equal(234m, Convert.ToDecimal(finance["BillAllAmount"]));
            // BillAmount is 200 + 8 = 208 and BillAllAmount is 226 + 8 = 234. BillTaxAmount is 13
            // + 13 = 26, not the mapped 5, so the tax total is summed from zero.
            Assert.Equal(26m, Convert.ToDecimal(finance["BillTaxAmount"]));
        }

        [Fact]
        public void PurchaseOrderPushLeavesPricesAloneWithoutAPriceListOrWithAListNotAudited()
        {
            // Two separate pushes: one with the estimate's price list cleared to 0, and one with
            // the price list put in status 'A'.
            DynamicObject noList = PushToPurchaseOrder(h => DBUtils.Execute(h.Context, "UPDATE T_DE_EstimateGoods SET FPRICELISTID = 0"));
            DynamicObject draftList = PushToPurchaseOrder(h => DBUtils.Execute(h.Context, "UPDATE T_PUR_PRICELIST SET FDOCUMENTSTATUS = 'A'"));

            Assert.All(new[] { noList, draftList }, order => Assert.All((DynamicObjectCollection)order["POOrderEntry"], r => Assert.Equal(0m, Convert.ToDecimal(r["Price"]))));
            // With no prices taken, the draft-list order's total with tax also stays 0.
            Assert.Equal(0m, Convert.ToDecimal(((DynamicObjectCollection)draftList["POOrderFinance"])[0]["BillAllAmount"]));
        }
    }
}

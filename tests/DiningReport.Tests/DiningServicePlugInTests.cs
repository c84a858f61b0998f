/*
 * Drives service plug-ins and validators through BosHost.Host against a database rebuilt from a
 * setup script for each test. Save tests load food cost cards by primary key and run Save with
 * FoodCostCardSaveValidator, then check the validation messages. Push tests select source rows by
 * primary key, pass a map from target property to source column plus a conversion plug-in, and
 * inspect the target bills produced. The estimate tests share one map and check prices from the
 * supplier's price list, including the choice by date and the case of no default list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List;
using Xunit;

namespace DiningReport.Tests
{
    /// <summary>018's jobs through BosHost's Host: the food cost card save check and the push of POS sales
    /// bills into pick bills; then the group meal weight rule of the save check and the receivables start
    /// date rule a push into other receivables rests on. App.config turns the group meal check on.</summary>
    public class DiningServicePlugInTests
    {
        /// <summary>
        /// Both the namespace and the assembly of the plug-ins, so each type name is written as Sp
        /// + ".Class, " + Sp.
        /// </summary>
        private const string Sp = "IxbeNo.DE.App.Dining.ServicePlugIn";
        private const string Card = "DE_TALNOVEL_FoodMaterialList";

        /// <summary>
        /// Same steps as the other test host builder: create the database from a context without
        /// DBId, then run each semicolon-separated chunk with "--" lines removed.
        /// </summary>
        private static BosHost.Host NewHost(string setup)
        {
            Context ctx = BosHost.Host.ContextFromSettings();
            DBUtils.Execute(new Context(), "CREATE DATABASE IF NOT EXISTS " + ctx.DBId);
            string text = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", setup));
            foreach (string stmt in text.Split(';'))
            {
                string sql = string.Join("\n", stmt.Split('\n').Where(l => !l.TrimStart().StartsWith("--")));
                if (sql.Trim().Length > 0) DBUtils.Execute(ctx, sql);
            }
            return new BosHost.Host(ctx);
        }

        private static IOperationResult SaveCard(BosHost.Host host, long pk)
        {
            // The operation gets no operation plug-ins, only the validator, and the card is loaded
            // from the database by its key.
            return host.RunOperation(Card, "Save", new string[0], new[] { host.LoadDataEntity(Card, pk) },
                new[] { Sp + ".Validators.FoodCostCardSaveValidator, " + Sp });
        }

        private static ListSelectedRow[] Rows(string formId, params string[] pks)
        {
            // Each primary key becomes a selected list row whose row index is its position in the
            // argument list.
            return pks.Select((pk, i) => new ListSelectedRow(pk, null, i, formId)).ToArray();
        }

        [Fact]
        public void FoodCostCardSaveRefusesTwoOrderedRowsInAReplaceGroupAndPassesOne()
        {
            var host = NewHost("food_cost_card_save.sql");

            // Card 300001 has two ordered rows in one replace group, and card 300002 has one. Both
            // come from the setup script.
            IOperationResult bad = SaveCard(host, 300001L);
            IOperationResult good = SaveCard(host, 300002L);

            Assert.False(bad.IsSuccess);
            // Exactly one error is expected. It names the card by version number FC001 and the
            // failing detail item 1.
            Assert.Equal("版本号为FC001的食品成本卡，明细项次1不满足订货标签各项次有且仅有一个条件！", Assert.Single(bad.ValidationErrors).Message);
            Assert.True(good.IsSuccess);
            Assert.Empty(good.ValidationErrors);
        }

        [Fact]
        public void PosSalesBillsPushIntoOnePickBillEach()
        {
            var host = NewHost("pos_sales_pick.sql");

            // The map's keys are the target properties read back below, and its values are the
            // source columns they are filled from.
            var result = host.Push("DE_POSSalesBill", "SP_PickMtrl", new[] { Sp + ".POSSalesBillToSPPickMtrl, " + Sp }, Rows("DE_POSSalesBill", "1", "2"),
                new Dictionary<string, string> { { "SrcBillNo", "FBILLNO" }, { "StockOrgId", "FORGID" } });

            // Two POS bills give two pick bills, in the order the rows were selected.
            Assert.Equal(new[] { "POS0001", "POS0002" }, result.TargetDataEntities.Select(b => (string)b.DataEntity["SrcBillNo"]).ToArray());
            // Each pick bill's StockOrgId comes from its source FORGID, which the script sets to
            // 1.
            Assert.All(result.TargetDataEntities, b => Assert.Equal(1L, Convert.ToInt64(b.DataEntity["StockOrgId"])));
        }

        [Fact]
        public void PurchaseReceivePushesOnlyBillsWithAQuantityNeitherStockedInNorReturned()
        {
            var host = NewHost("pur_receive_mrb.sql");

            // Two receive bills are selected, but only one pushes. Per the test's name, the other
            // has no quantity left that is neither stocked in nor returned.
            var result = host.Push("PUR_ReceiveBill", "PUR_MRB", new[] { Sp + ".PurReceiveToMRBConvertService, " + Sp }, Rows("PUR_ReceiveBill", "1", "2"),
                new Dictionary<string, string> { { "SrcBillNo", "FBILLNO" } });

            Assert.Equal(new[] { "CGSL001" }, result.TargetDataEntities.Select(b => (string)b.DataEntity["SrcBillNo"]).ToArray());
        }

        [Fact]
        public void FoodCostCardSaveRefusesAStandardWeightOtherThanTheCountedRowsInIt()
        {
            var host = NewHost("food_cost_card_save.sql");

            IOperationResult result = SaveCard(host, 300003L);

            Assert.False(result.IsSuccess);
            // Card 300003's counted rows sum to a net quantity of 150 against a standard weight of
            // 200, and the message shows both numbers.
            Assert.Equal("参与计算的物料的净料数量之和(150)不等于标准份量(200)，不能保存，请检查！", Assert.Single(result.ValidationErrors).Message);
        }

        [Fact]
        public void FoodCostCardSaveStillChecksTheWeightOfACardAfterOneWithoutCountedRowsInTheSameBatch()
        {
            var host = NewHost("food_cost_card_save.sql");
            // Card 300004 is added with a single row whose FCANCALC is 0, so it has no counted
            // rows at all.
            DBUtils.Execute(host.Context, "INSERT INTO POS_FoodMaterialDef (FID, FNUMBER, FFOODID, FUSEORGID, FCREATEORGID, FFOODWEIGHT, FWEIGHTUNIT, FISDEFAULT, FDOCUMENTSTATUS, FFORBIDSTATUS) VALUES (300004, 'FC004', 5001, 1, 1, 150, 11, 0, 'A', 'A')");
            DBUtils.Execute(host.Context, "INSERT INTO t_TALNOVEL_MaterialList (FENTRYID, FID, FMATERIALID, FUNITID, FQTY, FNETQTY, FORDERGOODS, FCANCALC, FRATIO, FREPLACEGROUP) VALUES (340001, 300004, 30001, 10, 0.12, 0.1, 1, 0, 0, 1)");

            // 300004 is listed before 300003, so the batch has to finish the card without counted
            // rows and still check the next card's weight.
            IOperationResult result = host.RunOperation(Card, "Save", new string[0], new[] { host.LoadDataEntity(Card, 300004L), host.LoadDataEntity(Card, 300003L) },
                new[] { Sp + ".Validators.FoodCostCardSaveValidator, " + Sp });

            // The messages arrive in batch order: first the missing counted materials of 300004,
            // then the 150 ≠ 200 weight of 300003.
            Assert.Equal(new[] { "未选择参与计算的物料，不能保存，请检查！", "参与计算的物料的净料数量之和(150)不等于标准份量(200)，不能保存，请检查！" },
                result.ValidationErrors.Select(v => v.Message).ToArray());
        }

        [Fact]
        public void RevenueFinancePushRefusesAShopWhoseReceivablesOrganisationHasNoStartDate()
        {
            var host = NewHost("revenue_financial.sql");

            // Pushing shop 2 throws a KDException instead of returning a result, and the message
            // names the shop "Third shop".
            var ex = Assert.Throws<KDException>(() => host.Push("JALMEREN_RevenueFinancial", "AR_OtherRecAble", new[] { Sp + ".RevenueFin2OtherRec, " + Sp },
                Rows("JALMEREN_RevenueFinancial", "2")));

            Assert.Equal("组织(Third shop)未在应收款模块初始化启用日期设置，请先进行设置", ex.Message);
        }

        /// <summary>
        /// Both the settlement and the local currency are filled from FSETTLECURRID, and the
        /// price-unit quantity comes from FESTIMATEQTY.
        /// </summary>
        private static readonly Dictionary<string, string> EstimateMap = new Dictionary<string, string>
        {
            { "Date", "FESTIMATEDATE" }, { "PurchaseOrgId", "FPURCHASEORGID" }, { "DemandOrgId", "FREQUIREORGID" }, { "SupplierId", "FSUPPLIERID" },
            { "FInStockFin.SettleCurrId", "FSETTLECURRID" }, { "FInStockFin.LocalCurrId", "FSETTLECURRID" }, { "FInStockFin.IsIncludedTax", "FISINCLUDEDTAX" },
            { "FInStockFin.ISPRICEEXCLUDETAX", "FISPRICEEXCLUDETAX" }, { "FInStockFin.ExchangeRate", "FEXCHANGERATE" },
            { "FInStockEntry.MaterialId", "FMATERIALID" }, { "FInStockEntry.PriceUnitId", "FUNITID" }, { "FInStockEntry.PriceUnitQty", "FESTIMATEQTY" },
        };

        private static Kingdee.BOS.Orm.DataEntity.DynamicObject PushEstimate(BosHost.Host host)
        {
            // Exactly one estimate row is selected, so exactly one in-stock bill is expected.
            var result = host.Push("DE_CD_EstimateGoods", "STK_InStock", new[] { Sp + ".EstimateToPurInstockGetPrice, " + Sp }, Rows("DE_CD_EstimateGoods", "1"), EstimateMap);
            return Assert.Single(result.TargetDataEntities).DataEntity;
        }

        private static Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection Of(Kingdee.BOS.Orm.DataEntity.DynamicObject bill, string entry)
        {
            return (Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection)bill[entry];
        }

        [Fact]
        public void EstimatePushedToAnInStockTakesThePricesOfTheSuppliersPriceListAndWorksOutTheAmounts()
        {
            var bill = PushEstimate(NewHost("estimate_pur_instock.sql"));

            var rows = Of(bill, "InStockEntry");
            // The first row is priced from price list entry 5011 at a tax-inclusive price of
            // 11.30.
            Assert.Equal(11.30m, Convert.ToDecimal(rows[0]["TaxPrice"]));
            Assert.Equal(5011L, Convert.ToInt64(rows[0]["PriLstEntryId"]));
            // Amount 100 plus tax 13 gives an all-in amount of 113.
            Assert.Equal(new[] { 100m, 13m, 113m }, new[] { "Amount", "TaxAmount", "AllAmount" }.Select(k => Convert.ToDecimal(rows[0][k])).ToArray());
            // The other two rows keep a price of 0, since no list entry prices them.
            Assert.Equal(0m, Convert.ToDecimal(rows[1]["TaxPrice"]));
            Assert.Equal(0m, Convert.ToDecimal(rows[2]["TaxPrice"]));
            Assert.Equal(501L, Convert.ToInt64(Of(bill, "InStockFin")[0]["PriceListId_Id"]));
            // The bill total equals the first row's 113 because the other rows add 0.
            Assert.Equal(113m, Convert.ToDecimal(Of(bill, "InStockFin")[0]["BillAllAmount"]));
        }

        [Fact]
        public void EstimatePriceIsTheListEntryInForceOnTheBillDate()
        {
            var host = NewHost("estimate_pur_instock.sql");
            // Moving the estimate date to 2024-04-10 changes which list entry is in force, giving
            // entry 5012 at 9.00 instead of 5011.
            DBUtils.Execute(host.Context, "UPDATE T_DE_EstimateGoods SET FESTIMATEDATE = '2024-04-10'");

            var rows = Of(PushEstimate(host), "InStockEntry");

            Assert.Equal(9.00m, Convert.ToDecimal(rows[0]["TaxPrice"]));
            Assert.Equal(5012L, Convert.ToInt64(rows[0]["PriLstEntryId"]));
        }

        [Fact]
        public void EstimateOfASupplierWithoutADefaultPriceListIsLeftUnpriced()
        {
            var host = NewHost("estimate_pur_instock.sql");
            // With no supplier business rows, no default price list is found, so every price stays
            // 0 and the price list id is 0.
            DBUtils.Execute(host.Context, "DELETE FROM T_BD_SUPPLIERBUSINESS");

            var bill = PushEstimate(host);

            Assert.All(Of(bill, "InStockEntry"), r => Assert.Equal(0m, Convert.ToDecimal(r["TaxPrice"])));
            Assert.Equal(0L, Convert.ToInt64(Of(bill, "InStockFin")[0]["PriceListId_Id"]));
        }
    }
}

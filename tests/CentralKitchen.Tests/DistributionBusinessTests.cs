/*
 * These tests drive the distribution business plug-ins through a host built fresh by
 * KitchenHost.New. Each test seeds tables from a SQL script, or registers form metadata parsed
 * from inline JSON, before opening a form. It then opens the form with its plug-in named as
 * "Namespace.Type, Assembly". Next it changes fields, clicks buttons or saves as a user would.
 * Finally it asserts on model values or on the text lines the view records. MonthSupplierService
 * is mapped into the service factory under the IPurchaseService key for the one test that needs
 * month-based supplier answers, and the key is pointed back afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Host;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.Contracts;
using Xunit;

namespace CentralKitchen.Tests
{
    /// <summary>033's distribution bill, list and form plug-ins (the ask-goods bill behind 046's licence check).</summary>
    public class DistributionBusinessTests
    {
        /// <summary>
        /// The namespace and the assembly share this name, so each plug-in string is built as Asm +
        /// ".Type, " + Asm, a full type name followed by its assembly.
        /// </summary>
        private const string Asm = "IxbeNo.DE.CentralDistribution.Business.PlugIn";

        [Fact]
        public void AskGoodsBillOpensViewOnlyAndLooksUpTheDispatchPriceListOfItsDate()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "ask_goods.sql");
            HostFormView view = host.OpenForm("DE_SCMS_ApplyGools", new[] { Asm + ".AskGoodsEdit, " + Asm }, OperationStatus.EDIT, 1L);
            // The bill is asked for in EDIT with primary key 1 but reports VIEW, so the plug-in
            // has turned it read-only on opening; the assertion checks the status the view ends
            // with, not the one requested.
            Assert.Equal(OperationStatus.VIEW, view.OpenParameter.Status);

            // The price list query writes the date in the context's culture: list 501 is found, its rows
            // read; the lot-related material query after it is written for SQL Server.
            Exception ex = Record.Exception(() => host.ChangeField(view, "FAppDate", new DateTime(2024, 3, 16)));
            // Record.Exception returns null when nothing throws, so NotNull shows the date change
            // went as far as a query that failed.
            Assert.NotNull(ex);
            // When the host wraps the database error, `InnerException ?? ex` reads that inner
            // message and otherwise falls back to the exception itself.
            Assert.Contains("fn_StrSplit", (ex.InnerException ?? ex).Message);
        }

        [Fact]
        public void AskGoodsBillOutsideEveryPriceListKeepsItsPrices()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "ask_goods.sql");
            HostFormView view = host.OpenForm("DE_SCMS_ApplyGools", new[] { Asm + ".AskGoodsEdit, " + Asm }, OperationStatus.EDIT, 1L);
            // The 2025 date matches none of the price lists seeded by ask_goods.sql, so no prices
            // are looked up and row 0's tax price stays 0.
            host.ChangeField(view, "FAppDate", new DateTime(2025, 3, 16));
            Assert.Equal(0m, Convert.ToDecimal(view.Model.GetValue("FTaxPrice", 0)));
        }

        [Fact]
        public void AskGoodsMaterialOnANewRowGivesTheShopsCopyOfItsDefaultVendor()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "ask_goods.sql");
            HostFormView view = host.OpenForm("DE_SCMS_ApplyGools", new[] { Asm + ".AskGoodsEdit, " + Asm }, OperationStatus.EDIT, 1L);
            // The loaded bill already has row 0, so the appended row is index 1; the material
            // change and the assertion both use that index.
            host.NewEntryRow(view, "FEntity");

            host.ChangeField(view, "FMaterialId", 3001L, 1);

            // FDefSupplierID holds a base-data object rather than an id, so its "Id" entry is
            // read; 32 is the vendor row the seed gives the shop for material 3001.
            Assert.Equal(32L, Convert.ToInt64(((Kingdee.BOS.Orm.DataEntity.DynamicObject)view.Model.GetValue("FDefSupplierID", 1))["Id"]));
        }

        [Fact]
        public void AskGoodsSumArrivalDateChangedTakesTheSupplierOfTheNewDate()
        {
            var host = KitchenHost.New();
            // The metadata declares a head and one entry, FEntity, with the material, application
            // org, arrival date, supplier and purchase price list fields the plug-in reads and
            // writes.
            FormMetadataStore.Register(FormMetadataStore.Parse("{\"Id\":\"DE_SCMH_ApplyGoodsSumSupplier\",\"Entities\":[{\"Key\":\"FBillHead\"},{\"Key\":\"FEntity\",\"Entry\":true,\"Fields\":["
                + "{\"Key\":\"FMaterialId\",\"LookUpObjectId\":\"BD_MATERIAL\"},{\"Key\":\"FApplicationOrgId\",\"LookUpObjectId\":\"ORG_Organizations\"},{\"Key\":\"FArrivalDate\",\"Type\":\"datetime\"},"
                + "{\"Key\":\"FSupplierId\",\"LookUpObjectId\":\"BD_Supplier\"},{\"Key\":\"FPurPriceList\",\"LookUpObjectId\":\"PUR_PriceCategory\"}]}]}"));
            // Each pair seeds one row of the named entry from semicolon-separated Field=value
            // settings: here a single row for org 1 arriving on 2024-03-01.
            var rows = new[] { new KeyValuePair<string, string>("FEntity", "FApplicationOrgId=1;FArrivalDate=2024-03-01") };
            HostFormView view = host.OpenForm("DE_SCMH_ApplyGoodsSumSupplier", new[] { Asm + ".AskGoodsSumEditForSupplier, " + Asm }, entryRows: rows);
            // The material is handed to the field as a BD_MATERIAL object carrying both Id and
            // msterid of 3001, not as a bare id.
            var material = new DynamicObject(new DynamicObjectType("BD_MATERIAL"));
            material["Id"] = 3001L;
            material["msterid"] = 3001L;
            ServiceFactory.RegisterService();
            // After RegisterService, the IPurchaseService key is pointed at MonthSupplierService
            // in this test assembly, so the plug-in's supplier lookup gets month-based answers.
            ServiceFactory._mapServer.Add(typeof(IPurchaseService).AssemblyQualifiedName, typeof(MonthSupplierService).FullName + ",CentralKitchen.Tests");
            try
            {
                host.ChangeField(view, "FMaterialId", material, 0);
                // Moving the arrival date to 2024-04-01 gives month 4, so GetDefaultSupplier
                // returns supplier 300 + 4 = 304 and price list 400 + 4 = 404; the March date
                // would have given 303 and 403.
                host.ChangeField(view, "FArrivalDate", new DateTime(2024, 4, 1), 0);
            }
            finally
            {
                // The finally maps the key back to the product's PurchaseService even if a field
                // change throws, because the map is static and later tests in the same process
                // would otherwise resolve the month-based service.
                ServiceFactory._mapServer.Add(typeof(IPurchaseService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.PurchaseService,IxbeNo.DE.App.Core");
            }

            // April's supplier and price list, not March's.
            Assert.Equal(304L, view.Model.GetBaseDataID("FSupplierId", 0));
            Assert.Equal(404L, view.Model.GetBaseDataID("FPurPriceList", 0));
        }

        [Fact]
        public void DamageOutStockDateClearedWithItsCurrenciesSetTakesARateOfOne()
        {
            var host = KitchenHost.New();
            // The form has a head only: a date, base currency, rate type, settlement currency and
            // exchange rate.
            FormMetadataStore.Register(FormMetadataStore.Parse("{\"Id\":\"DE_SCMH_DamageOutStockRate\",\"Entities\":[{\"Key\":\"FBillHead\",\"Fields\":[{\"Key\":\"FDate\",\"Type\":\"datetime\"},"
                + "{\"Key\":\"FBaseCurrId\",\"LookUpObjectId\":\"BD_Currency\"},{\"Key\":\"FExchangeTypeID\",\"LookUpObjectId\":\"BD_RateType\"},{\"Key\":\"FSettleCurrID\",\"LookUpObjectId\":\"BD_Currency\"},"
                + "{\"Key\":\"FExchangeRate\",\"Type\":\"decimal\"}]}]}"));
            HostFormView view = host.OpenForm("DE_SCMH_DamageOutStockRate", new[] { Asm + ".DamageOutStockEdit, " + Asm });
            // The date is set before the currencies, so all of them are filled by the time the
            // date is cleared.
            host.ChangeField(view, "FDate", new DateTime(2024, 3, 1));
            host.ChangeField(view, "FBaseCurrId", 1L);
            host.ChangeField(view, "FExchangeTypeID", 1L);
            host.ChangeField(view, "FSettleCurrID", 1L);

            // Clearing the date with null while base and settlement currency are both 1 is the
            // case under test; the plug-in then leaves an exchange rate of 1.
            host.ChangeField(view, "FDate", null);

            Assert.Equal(1m, Convert.ToDecimal(view.Model.GetValue("FExchangeRate")));
        }

        [Fact]
        public void DistributionQueryButtonShowsTheChosenShopOnly()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "distribution_query.sql");
            // FTYPE and FID name the announcement whose distribution is shown, announcement 1 from
            // distribution_query.sql.
            var parameters = new Dictionary<string, object> { { "FTYPE", "JALMEREN_Announcement" }, { "FID", "1" } };
            HostFormView view = host.OpenForm("JALMEREN_SCMS_DistributionQuery", new[] { Asm + ".DistributionQuery, " + Asm }, customParameters: parameters);
            Assert.Equal(2, view.Model.GetEntryRowCount("FEntity"));

            // FORGIDS takes the chosen org ids as a string. "3" picks one shop, and FBUTTON reruns
            // the query, so only shop S002's row and its title are left.
            host.ChangeField(view, "FORGIDS", "3");
            host.ClickButton(view, "FBUTTON");

            Assert.Equal(1, view.Model.GetEntryRowCount("FEntity"));
            Assert.Equal("S002", view.Model.GetValue("FOrgNumber", 0));
            Assert.Equal("Spring menu", view.Model.GetValue("Ftitle", 0));
        }

        [Fact]
        public void DistributionQueryFillsTheGridForAnAnnouncementTitledInTwoLanguages()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "distribution_query.sql");
            // A second language row is added for announcement 1; the grid still has two rows, one
            // per shop, so the title lookup adds no row per language.
            Kingdee.BOS.App.Data.DBUtils.Execute(host.Context, "INSERT INTO T_SCMS_Announcement_L VALUES (2, 1, 'Menu de printemps')");
            var parameters = new Dictionary<string, object> { { "FTYPE", "JALMEREN_Announcement" }, { "FID", "1" } };
            HostFormView view = host.OpenForm("JALMEREN_SCMS_DistributionQuery", new[] { Asm + ".DistributionQuery, " + Asm }, customParameters: parameters);

            Assert.Equal(2, view.Model.GetEntryRowCount("FEntity"));
        }

        [Fact]
        public void StoreReturnRowChangedByTheUserLeavesTheBillMarkedChanged()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "distribution_return.sql");
            HostFormView view = host.OpenForm("DE_SCMS_DRB", new[] { Asm + ".DistributionReturnBillEdit, " + Asm }, OperationStatus.EDIT, 1L);

            // The user edits row 0's real quantity to 3. DataChanged must stay true afterwards, so
            // nothing the plug-in does on the change may reset the model's changed flag.
            host.ChangeField(view, "FRMREALQTY", 3m, 0);

            Assert.True(view.Model.DataChanged);
        }

        [Fact]
        public void RouteRowMovesUpAndARowWithoutItsEndDateStopsTheSave()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "distribute_route.sql");
            HostFormView view = host.OpenForm("SCMS_DistributeRoute", new[] { Asm + ".DistributeRouteEdit, " + Asm }, OperationStatus.EDIT, 1L);
            // The double-click selects row 1, the row tbShiftUp moves. Afterwards "2 Side St" is
            // first and Fseq is renumbered 1, 2 in row order.
            host.DoubleClickEntryRow(view, "FDeliveryRoutesEntity", 1);
            host.ClickEntryBarItem(view, "tbShiftUp");

            Assert.Equal("2 Side St", view.Model.GetValue("FDeliveryAddress", 0));
            Assert.Equal(1, Convert.ToInt32(view.Model.GetValue("Fseq", 0)));
            Assert.Equal(2, Convert.ToInt32(view.Model.GetValue("Fseq", 1)));

            // The save returns false and records the message that row 1 needs both its valid-from
            // and valid-to dates.
            Assert.False(view.InvokeFormOperation("Save"));
            Assert.Contains(view.Records, r => r.Contains("明细第1行的有效期从、有效期至为必填项！"));
        }

        [Fact]
        public void PriceListListOpenedFromAQueryTakesItsFilterAndHidesItsButtons()
        {
            var host = KitchenHost.New();
            // Both custom parameters are passed as strings. With IsFromPriceList "True", the list
            // applies QueryFilter as its filter, recorded as "list filter: ...", and hides the two
            // split toolbar buttons.
            var parameters = new Dictionary<string, object> { { "IsFromPriceList", "True" }, { "QueryFilter", "FALLOTORGID = 2" } };
            HostFormView view = host.OpenForm("DE_SCMS_AllotPrice", new[] { Asm + ".AllotPriceList, " + Asm }, customParameters: parameters);

            Assert.Contains("list filter: FALLOTORGID = 2", view.Records);
            Assert.False(view.Controls["tbSplitNew"].Visible);
            Assert.False(view.Controls["tbSplitBussinessOpt"].Visible);
        }
    }

    /// <summary>The default supplier of an arrival date is 300 plus its month, from price list 400 plus its month.</summary>
    public class MonthSupplierService : IPurchaseService
    {
        /// <summary>
        /// These members throw NotSupportedException, so any call to them fails the test instead of
        /// returning an empty answer.
        /// </summary>
        public List<string> IsExistDefaultPriceList(Context ctx, DynamicObject priceList) { throw new NotSupportedException(); }
        public List<string> IsExistDefaultPriceList(Context ctx, object priceListID) { throw new NotSupportedException(); }
        public int UpdateSupplyDefPrice(Context ctx, DynamicObject priceList) { throw new NotSupportedException(); }

        /// <summary>
        /// Only recDate is used; material and org are ignored. Convert.ToDateTime parses it in the
        /// current culture, so "2024-04-01" gives month 4, supplier 304 and price list 404.
        /// </summary>
        public DynamicObjectCollection GetDefaultSupplier(Context ctx, int materialID, int applyOrgID, string recDate)
        {
            var row = new DynamicObject(new DynamicObjectType("PriceList"));
            row["FSUPPLIERID"] = 300L + Convert.ToDateTime(recDate).Month;
            row["FID"] = 400L + Convert.ToDateTime(recDate).Month;
            // The answer is a one-row collection of the row's own type, holding FSUPPLIERID and
            // FID.
            return new DynamicObjectCollection(row.DynamicObjectType, null, new[] { row });
        }
    }
}

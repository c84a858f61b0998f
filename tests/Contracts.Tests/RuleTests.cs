using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Host;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.Core.ExpectQty;
using IxbeNo.Core.SCM.Args;
using IxbeNo.DE.Business;
using IxbeNo.DE.Business.ExpectQty;
using IxbeNo.DE.Common;
using Xunit;

namespace Contracts.Tests
{
    /// <summary>Rules of 031 (IxbeNo.DE.Business) and 043 (IxbeNo.DE.Common) the plug-ins rest on.</summary>
    public class RuleTests
    {
        private static DynamicObject Row(string field, long? id)
        {
            var row = new DynamicObject(new DynamicObjectType("FEntity"));
            row[field] = id.HasValue ? new DynamicObject(new DynamicObjectType("BD_MATERIAL")) { ["Id"] = id.Value } : null;
            row[field + "_Id"] = id ?? 0;
            return row;
        }

        // F7 lookups leave out what the entry already holds: the clause joins an existing filter
        // with AND, empty rows add nothing, and a row holding the incoming id makes it a duplicate.
        [Fact]
        public void EntryLookupsLeaveOutChosenItemsAndDuplicatesAreFound()
        {
            var rows = new[] { Row("MaterialId", 5), Row("MaterialId", null), Row("MaterialId", 9) };
            var e = new BeforeF7SelectEventArgs("FMaterialId", 0);
            BillUtils.FilterExistingItem(rows, "MaterialId", "FMaterialId", e);
            Assert.Equal("FMaterialId NOT IN (5,9)", e.ListFilterParameter.Filter);

            var e2 = new BeforeF7SelectEventArgs("FMaterialId", 0);
            e2.ListFilterParameter.Filter = "FForbidStatus = 'A'";
            BillUtils.FilterExistingItem(rows, "MaterialId", "FMaterialId", e2);
            Assert.Equal("FForbidStatus = 'A' AND FMaterialId NOT IN (5,9)", e2.ListFilterParameter.Filter);

            var e3 = new BeforeF7SelectEventArgs("FMaterialId", 0);
            BillUtils.FilterExistingItem(new[] { Row("MaterialId", null) }, "MaterialId", "FMaterialId", e3);
            Assert.True(string.IsNullOrEmpty(e3.ListFilterParameter.Filter));

            Assert.True(BillUtils.HasExistingItem(rows, "MaterialId", new BeforeUpdateValueEventArgs("FMaterialId", 9, 1)));
            Assert.False(BillUtils.HasExistingItem(rows, "MaterialId", new BeforeUpdateValueEventArgs("FMaterialId", 7, 1)));
            Assert.False(BillUtils.HasExistingItem(rows, "MaterialId", new BeforeUpdateValueEventArgs("FMaterialId", 0, 1)));
        }

        // A cleared field (no value at all) is no duplicate, so the row may be emptied.
        [Fact]
        public void AClearedValueIsNoDuplicate()
        {
            var rows = new[] { Row("MaterialId", 5), Row("MaterialId", 9) };
            Assert.False(BillUtils.HasExistingItem(rows, "MaterialId", new BeforeUpdateValueEventArgs("FMaterialId", null, 1)));
        }

        // Validation errors become failed result lines; only warnings are shown as warnings.
        [Fact]
        public void FormatValidationErrorsBecomeFailedResultLines()
        {
            var result = new OperationResult();
            result.ValidationErrors.Add(new ValidationErrorInfo("FQty", "100", 0, 0, "E1", "quantity missing", "Save", ErrorLevel.Error));
            result.ValidationErrors.Add(new ValidationErrorInfo("FPrice", "101", 0, 0, "E2", "price is zero", "Save", ErrorLevel.Warning));
            BillUtils.GetFormatValidationInfo(result);
            Assert.Equal(new object[] { "100", "101" }, result.OperateResult.Select(r => r.PKValue));
            Assert.All(result.OperateResult, r => Assert.False(r.SuccessStatus));
            Assert.Equal(new[] { MessageType.Normal, MessageType.Warning }, result.OperateResult.Select(r => r.MessageType).ToArray());
            Assert.Equal("price is zero", result.OperateResult[1].Message);
        }

        // The purchase price list filter: every supplier sharing the given supplier's master, the
        // location only when one is given, and the tax flag quoted safely.
        [Fact]
        public void PriceListFilterIsBuiltFromItsArguments()
        {
            var arg = new PurPriceFilterArgs { SupMasterId = 12, ProviderId = 0, CurrencyId = 1, PriceType = "1", IsIncludedTax = "1' OR '1'='1", BillDate = new DateTime(2026, 3, 1) };
            string filter = IxbeNo.DE.Common.DECommon.GetPriceListFilter(arg);
            Assert.Contains("where b.fsupplierid=12)", filter);
            Assert.Contains("FCurrencyID = 1", filter);
            Assert.Contains("FIsIncludedTax='1'' OR ''1''=''1'", filter);
            Assert.DoesNotContain("FSupplierLocId", filter);

            arg.ProviderId = 30;
            Assert.EndsWith(" and FSupplierLocId = 30", IxbeNo.DE.Common.DECommon.GetPriceListFilter(arg));
        }

        private static DynamicObject Aux(string key, object value)
        {
            var o = new DynamicObject(new DynamicObjectType("BD_FLEXSITEMDETAILV"));
            o[key] = value;
            return o;
        }

        // Price lines match a bill line on the material's price-affecting auxiliary properties:
        // text properties by value, others by their base data id; a side left empty matches only
        // an empty value.
        [Fact]
        public void PriceLinesMatchOnPriceAffectingAuxiliaryProperties()
        {
            var svc = new AuxPropService();
            var text = new List<MaterialAffectPriceAuxProArg> { new MaterialAffectPriceAuxProArg { AuxPropertyId = 100001, AuxPropertyValueType = 2 } };
            var baseData = new List<MaterialAffectPriceAuxProArg> { new MaterialAffectPriceAuxProArg { AuxPropertyId = 100002, AuxPropertyValueType = 1 } };

            Assert.True(svc.MatchPriceAuxProp(null, 1, Aux("F100001", "red"), 2, Aux("F100001", "blue")));
            Assert.True(svc.MatchPriceAuxProp(text, 1, Aux("F100001", "red "), 2, Aux("F100001", " red")));
            Assert.False(svc.MatchPriceAuxProp(text, 1, Aux("F100001", "red"), 2, Aux("F100001", "blue")));
            Assert.True(svc.MatchPriceAuxProp(baseData, 1, Aux("F100002_Id", 7), 2, Aux("F100002_Id", 7)));
            Assert.False(svc.MatchPriceAuxProp(baseData, 1, Aux("F100002_Id", 7), 2, Aux("F100002_Id", 8)));
            Assert.False(svc.MatchPriceAuxProp(text, 1, Aux("F100001", "red"), 2, null));
            Assert.True(svc.MatchPriceAuxProp(text, 1, Aux("F100001", " "), 2, null));
        }

        // Moving an entry row up or down swaps it with its neighbour and keeps its values; the
        // first row does not move up.
        [Fact]
        public void EntryRowsMoveUpAndDown()
        {
            var ctx = new Context();
            var info = new BusinessInfo();
            var head = new Entity { Key = "FBillHead", DynamicObjectType = new DynamicObjectType("DE_Bill") };
            var entry = new EntryEntity { Key = "FEntity", DynamicObjectType = new DynamicObjectType("FEntity") };
            info.Entrys.Add(head);
            info.Entrys.Add(entry);
            var model = new HostFormModel(ctx, info) { DataObject = new DynamicObject(head.DynamicObjectType) };
            var rows = new DynamicObjectCollection(entry.DynamicObjectType, model.DataObject);
            foreach (string name in new[] { "A", "B", "C" }) rows.Add(new DynamicObject(entry.DynamicObjectType) { ["Name"] = name });
            model.DataObject["FEntity"] = rows;
            var view = new HostFormView(ctx, new FormMetadata { BusinessInfo = info }, new DynamicFormOpenParameter("DE_Bill", ""), model);

            model.SetEntryCurrentRowIndex("FEntity", 1);
            IxbeNo.DE.Common.DECommon.ExchangeEntryRow(view, "FEntity", false);
            Assert.Equal("ACB", string.Concat(rows.Select(r => r["Name"])));
            Assert.Equal(2, model.GetEntryCurrentRowIndex("FEntity"));

            IxbeNo.DE.Common.DECommon.ExchangeEntryRow(view, "FEntity", true);
            Assert.Equal("ABC", string.Concat(rows.Select(r => r["Name"])));

            model.SetEntryCurrentRowIndex("FEntity", 0);
            IxbeNo.DE.Common.DECommon.ExchangeEntryRow(view, "FEntity", true);
            Assert.Equal("ABC", string.Concat(rows.Select(r => r["Name"])));
        }

        // Each expected quantity plug-in declares its direction and form key exactly as its SQL
        // writes them in FTYPE and FBILLNAME (the statistics match them case-sensitively).
        [Fact]
        public void ExpectedQuantityPlugInsDeclareWhatTheirSqlReturns()
        {
            var plugIns = new AbstractExpectQtyPlugIn[] { new StoreApplyGoodsExpectQtyPlugIn(), new StoreReceiptExpectQtyPlugIn(), new StoreReturnsExpectQtyPlugIn(), new DamageOutStockExpectQtyPlugIn(), new FoodMaterialConsumeExpectQtyPlugIn() };
            foreach (var p in plugIns)
            {
                string sql = p.GetExpectQtyQuerySql();
                Assert.Contains("'" + p.ExpectType + "' FTYPE", sql);
                Assert.Contains("'" + p.FormId + "' FBILLNAME", sql);
            }
            Assert.Equal(new[] { "OUT", "IN", "OUT", "OUT", "OUT" }, plugIns.Select(p => p.ExpectType));
        }
    }
}

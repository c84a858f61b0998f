/*
 * Exercises plug-ins from the HS and SCM plug-in assemblies, each on a host built from its own
 * script. The forms covered are a food accounting error form, the food cost wizard, a refund
 * application, POS bill push, stock count input, count scheme template list and edit, a check
 * message form and a schedule list. Some generic plug-ins are attached to the DE_DemoBill form
 * because only their own behaviour is checked. Results are read from recorded messages, model
 * values and stored rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Host;
using Xunit;

namespace SupplyFinanceGroupMeal.Tests
{
    /// <summary>080's food cost accounting error form and wizard, 102's refund application, POS sales bill push, count scheme template list,
    /// stock count check message form and material consumption plan list.</summary>
    public class PlugInPartsTests
    {
        private const string Hs = "IxbeNo.DE.FIN.HS.Business.PlugIn";
        private const string Scm = "IxbeNo.DE.SCM.Business.PlugIn";

        [Fact]
        public void FoodAcctgErrorInfoFillsItsHeaderFromTheAccountingRunsDimension()
        {
            var host = TestHost.New("food_acctg_error.sql");
            // AcctgId selects accounting run 7 from the script; CheckItem selects which check is
            // reported.
            HostFormView view = host.OpenForm("JALMEREN_FIN_FoodAcctgErrorInfo", new[] { Hs + ".FoodAcctgErrorInfoEdit, " + Hs },
                customParameters: new Dictionary<string, object> { { "AcctgId", "7" }, { "CheckItem", "1" } });

            Assert.Equal(100L, Convert.ToInt64(view.Model.GetValue("FACCTORGID")));
            Assert.Equal(2024, Convert.ToInt32(view.Model.GetValue("FYEAR")));
            Assert.Equal(5, Convert.ToInt32(view.Model.GetValue("FPERIOD")));
            var rows = (Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection)view.Model.DataObject["FEntity"];
            // The run gives organisation 100, year 2024, period 5, and exactly one error row.
            Assert.Equal("本期未进行出库成本核算，请先进行出库成本核算！", rows.Single()["FDescription"]);
        }

        [Fact]
        public void FoodAcctgErrorInfoWithoutCheckItemStaysEmpty()
        {
            var host = TestHost.New("food_acctg_error.sql");
            HostFormView view = host.OpenForm("JALMEREN_FIN_FoodAcctgErrorInfo", new[] { Hs + ".FoodAcctgErrorInfoEdit, " + Hs },
                customParameters: new Dictionary<string, object> { { "AcctgId", "7" } });

            // Without CheckItem the header stays unfilled (year 0) and no rows are added.
            Assert.Equal(0, Convert.ToInt32(view.Model.GetValue("FYEAR")));
            Assert.Empty((Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection)view.Model.DataObject["FEntity"]);
        }

        [Fact]
        public void RefundApplyRefusesAQuantityAboveTheAppliedOneAndSavesWithoutEmptyRows()
        {
            var host = TestHost.New("refund_apply.sql");
            HostFormView view = host.OpenForm("DE_SCMS_RefundApply", new[] { Scm + ".RefundApplyEdit, " + Scm });
            // The applied quantity of 5 is the limit for the rows' quantities.
            host.ChangeField(view, "FRefundAppQty", 5m);
            host.NewEntryRow(view, "FEntity");
            host.NewEntryRow(view, "FEntity");

            // Row 1's quantity of 8 is above 5, so a notification is recorded.
            host.ChangeField(view, "FQty", 8m, 1);
            Assert.Contains("notification: 退款数量不可大于退款申请数量！", view.Records);
            host.ChangeField(view, "FQty", 2m, 1);
            view.InvokeFormOperation("Save");

            Assert.Equal(2m, Convert.ToDecimal(view.Model.GetValue("FQty", 0)));
            // After save, only the row with a quantity remains, and it is now at index 0.
            Assert.Equal(1, view.Model.GetEntryRowCount("FEntity"));
            Assert.Contains(view.Records, r => r.StartsWith("saved: DE_SCMS_RefundApply"));
            var row = TestHost.Row(host.Context, "SELECT FSEQ, FQTY FROM T_SCMS_REFUNDAPPLYENTRY WHERE FID = (SELECT MAX(FID) FROM T_SCMS_REFUNDAPPLY)");
            // The stored row has FSEQ 1, so the removed empty row left no gap.
            Assert.Equal(1, Convert.ToInt32(row["FSEQ"]));
            Assert.Equal(2m, Convert.ToDecimal(row["FQTY"]));
        }

        [Fact]
        public void RefundApplyWithOnlyEmptyRowsIsNotSaved()
        {
            var host = TestHost.New("refund_apply.sql");
            HostFormView view = host.OpenForm("DE_SCMS_RefundApply", new[] { Scm + ".RefundApplyEdit, " + Scm });
            host.NewEntryRow(view, "FEntity");

            // A bill whose only row is empty is refused.
            view.InvokeFormOperation("Save");

            Assert.Contains("error: 明细信息不可为空!", view.Records);
            Assert.DoesNotContain(view.Records, r => r.StartsWith("saved:"));
        }

        [Fact]
        public void PosSalesBillOnAClosedStockDateIsNotPushedThoughItsStockOrganisationHasAWarehouseForIt()
        {
            var host = TestHost.New("pos_sales_push.sql");
            HostFormView view = host.OpenForm("DE_POSSalesBill", new[] { Scm + ".POSSalesBillEdit, " + Scm }, OperationStatus.EDIT, 800001);
            var org = new Kingdee.BOS.Orm.DataEntity.DynamicObject(new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("ORG_Organizations"));
            org["Id"] = 801L;
            org["Name"] = "Shop 801";
            // Sets the organisation to 801 after loading bill 800001, so the push check uses
            // organisation 801.
            view.Model.DataObject["OrgId"] = org;

            Assert.False(view.InvokeFormOperation("Push"));
            // Push is refused because the business date is past the stock closing date.
            Assert.Contains("error: 当前单据营业日期超过当前组织的库存关账日期，不可下推！", view.Records);
        }

        [Fact]
        public void StockCountInputChecksEverySaveOfTheOpenForm()
        {
            var host = TestHost.New("count_input.sql");
            HostFormView view = host.OpenForm("STK_StockCountInput", new[] { Scm + ".StockCountInputEditExt, " + Scm }, OperationStatus.EDIT, 800001L);

            view.InvokeFormOperation("Save");
            view.InvokeFormOperation("Save");

            // Each save is held for the data check, then saved again past it.
            Assert.Equal(2, view.Records.Count(r => r.StartsWith("save cancelled:")));
            // Every save is first cancelled for the check and then saved, not only the first.
            Assert.Equal(2, view.Records.Count(r => r.StartsWith("saved:")));
        }

        [Fact]
        public void CountSchemeTemplateListSortsByCreationDateNewestFirst()
        {
            var host = TestHost.New();
            HostFormView view = host.OpenForm("DE_DemoBill", new[] { Scm + ".StockCountSchemeTempletList, " + Scm });

            // The list's sort ends with creation date descending.
            Assert.Contains(view.Records, r => r.StartsWith("list filter:") && r.EndsWith("sort:  FCreateDate DESC "));
        }

        [Fact]
        public void CheckMessageOkReturnsTrueToTheParentAndCancelOnlyCloses()
        {
            var host = TestHost.New();
            HostFormView ok = host.OpenForm("DE_DemoBill", new[] { Scm + ".StockCountCheckMessageEdit, " + Scm });
            host.ClickButton(ok, "FbtnOK");
            HostFormView cancel = host.OpenForm("DE_DemoBill", new[] { Scm + ".StockCountCheckMessageEdit, " + Scm });
            host.ClickButton(cancel, "FbtnCancel");

            // OK returns True to the parent and closes the form.
            Assert.Contains("return to parent: True", ok.Records);
            Assert.Contains(ok.Records, r => r.StartsWith("close:"));
            // Cancel closes without returning anything.
            Assert.DoesNotContain(cancel.Records, r => r.StartsWith("return to parent"));
            Assert.Contains(cancel.Records, r => r.StartsWith("close:"));
        }

        [Fact]
        public void CountSchemeTempletTakesEachSeparationRuleOnce()
        {
            var host = TestHost.New("count_templet.sql");
            HostFormView view = host.OpenForm("JALMEREN_StockCountSchemeTemplet", new[] { Scm + ".StockCountSchemeTempletEdit, " + Scm });
            host.NewEntryRow(view, "FSepEntity");
            Assert.True(host.ChangeField(view, "FSepBillItemId", "1", 0));
            host.NewEntryRow(view, "FSepEntity");

            // A second row with the same rule value is refused and an error is recorded.
            Assert.False(host.ChangeField(view, "FSepBillItemId", "1", 1));
            Assert.Contains("error: 不允许添加重复的规则选项！", view.Records);
        }

        [Fact]
        public void CountSchemeTempletClearsASeparationRowsSourceFieldWithItsRule()
        {
            var host = TestHost.New("count_templet.sql");
            HostFormView view = host.OpenForm("JALMEREN_StockCountSchemeTemplet", new[] { Scm + ".StockCountSchemeTempletEdit, " + Scm });
            host.NewEntryRow(view, "FSepEntity");
            host.ChangeField(view, "FSepBillItemId", "1", 0);

            // Clearing the rule returns true and also clears that row's source field.
            Assert.True(host.ChangeField(view, "FSepBillItemId", null, 0));
            Assert.Null(view.Model.GetValue("FSrcFieldName", 0));
        }

        [Fact]
        public void CountSchemeTempletTurnsTheFilterGridsRowsIntoItsFilterString()
        {
            var host = TestHost.New("count_templet.sql");
            HostFormView view = host.OpenForm("JALMEREN_StockCountSchemeTemplet", new[] { Scm + ".StockCountSchemeTempletEdit, " + Scm });
            host.ChangeField(view, "FFilterGrid", "[{\"FieldName\":\"FStockId\",\"Compare\":\"=\",\"Value\":\"1001\",\"Logic\":1},"
                + "{\"FieldName\":\"FMaterialId\",\"Compare\":\"LIKE\",\"Value\":\"O'K\"}]");

            // Field names are upper-cased and values quoted with inner quotes doubled. LIKE values
            // are wrapped in %, and row 1's Logic 1 joins it to the next row with OR.
            Assert.Equal("FSTOCKID = '1001' OR FMATERIALID LIKE '%O''K%'", view.Model.GetValue("FFilterString"));
            Assert.Equal(2, view.Model.GetEntryRowCount("FFilterEntity"));
            // The grid's two rows are written to the filter entry, and the rule combo lists "1"
            // and "2".
            Assert.Equal(new[] { "1", "2" }, view.GetControl<Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel.ComboFieldEditor>("FSepBillItemId").Items.Select(i => i.Value));
        }

        [Fact]
        public void ScheduleMatcustListSetsTheTickedPlansScheduleReadyAndLeavesTheOther()
        {
            var host = TestHost.New("schedule_matcust.sql");
            HostFormView view = host.OpenForm("JALMEREN_ScheduleMatcust", new[] { Scm + ".ScheduleMatcustList, " + Scm });
            // Ticks only list row "1", the schedule with FID SI1.
            host.SelectListRow(view, "1");
            host.ClickBarItem(view, "tbSetToReady");
            view.InvokeFormOperation("SetStatus");

            Assert.Equal("1", TestHost.Row(host.Context, "SELECT FSTATUS FROM T_BAS_SCHEDULEINFO WHERE FID = 'SI1'")["FSTATUS"]);
            // The ticked schedule becomes "1"; SI2 keeps its "2".
            Assert.Equal("2", TestHost.Row(host.Context, "SELECT FSTATUS FROM T_BAS_SCHEDULEINFO WHERE FID = 'SI2'")["FSTATUS"]);
        }

        [Fact]
        public void ScheduleMatcustListWithNothingTickedAsksForASelection()
        {
            var host = TestHost.New("schedule_matcust.sql");
            HostFormView view = host.OpenForm("JALMEREN_ScheduleMatcust", new[] { Scm + ".ScheduleMatcustList, " + Scm });
            host.ClickBarItem(view, "tbSetToStop");

            // With no row ticked, SetStatus returns false and asks for a selection.
            Assert.False(view.InvokeFormOperation("SetStatus"));
            Assert.Contains(view.Records, r => r.Contains("没有选择任何数据，请先选择数据！"));
        }

        [Fact]
        public void FoodCostWizardFillsTheDefaultSystemOnAChangeButNoOrganisationTheUserLacks()
        {
            var host = TestHost.New("accounting.sql");
            HostFormView view = host.OpenForm("DE_FIN_FoodCostHS", new[] { Hs + ".FoodCostHSWizard, " + Hs });
            // Changing the year fills the default system 1; afterwards the year itself reads null.
            host.ChangeField(view, "FYear", "2023");
            host.SelectF7(view, "FFinOrgID");

            Assert.Equal(1L, view.Model.GetBaseDataID("FAcctgSysId", -1));
            Assert.Null(view.Model.GetValue("FYear"));
            // The organisation lookup is limited to the filled system.
            Assert.Contains(view.Records, r => r.StartsWith("F7 list: ORG_Organizations") && r.EndsWith("E.FACCTSYSTEMID = 1)"));
        }
    }
}

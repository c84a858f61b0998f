/*
 * These tests cover the distribution plug-ins' setup and console forms. Each test opens a form on
 * a fresh host seeded by a SQL script. It then acts as a user would: saving from the toolbar,
 * opening F7 lookups, clicking grid rows and pressing buttons. Finally it checks model values or
 * the lines the view records, such as "F7 list: <form> filter: <text>", "operate result: ...",
 * "error: ..." and "message: ...". Lookup assertions compare the recorded filter text exactly,
 * spaces included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Host;
using Xunit;

namespace CentralKitchen.Tests
{
    /// <summary>033's forms: the shops' stock-up times, the order account setting and the console menu manager.</summary>
    public class DistributionFormTests
    {
        private const string Asm = "IxbeNo.DE.CentralDistribution.Business.PlugIn";

        [Fact]
        public void StockUpTimesShowEveryShopsRowAndTheSaveListsEachBadRow()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "stock_up_time.sql");
            HostFormView view = host.OpenForm("TALNOVEL_StockUpTime", new[] { Asm + ".StockUpTimeEdit, " + Asm });
            // stock_up_time.sql gives three shop rows, and row 0's stock-up time is 12.
            Assert.Equal(3, view.Model.GetEntryRowCount("FEntity"));
            Assert.Equal(12, Convert.ToInt32(view.Model.GetValue("FStockUpTime", 0)));

            // Saving runs the plug-in's checks first. Rows 3 and 1 repeat an org code and row 2's
            // time is not above 0. Because no record mentions saving, the save itself never starts
            // once a row fails.
            host.ClickBarItem(view, "tbSave");

            Assert.Contains("operate result: failed 序号3行与序号1行有重复的记录，重复的字段：组织编码！", view.Records);
            Assert.Contains("operate result: failed 序号2行，备货时长字段必须大于0！", view.Records);
            Assert.DoesNotContain(view.Records, r => r.Contains("保存"));
        }

        [Fact]
        public void StockUpTimesWithoutBadRowsGoOnToTheSave()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "stock_up_time.sql");
            HostFormView view = host.OpenForm("TALNOVEL_StockUpTime", new[] { Asm + ".StockUpTimeEdit, " + Asm });
            // Deleting the third row removes the duplicate, and setting row 1's time to "4" makes
            // it positive, so no check fails and the save goes on to the database.
            host.DeleteEntryRow(view, "FEntity", 2);
            host.ChangeField(view, "FStockUpTime", "4", 1);

            host.ClickBarItem(view, "tbSave");

            // The save's staging table statement is written for SQL Server; the form reports it.
            Assert.DoesNotContain(view.Records, r => r.StartsWith("operate result"));
            Assert.Contains(view.Records, r => r.StartsWith("error: 保存失败，原因："));
        }

        [Fact]
        public void OrderSettingOffersTheDepartmentsSetUpForTheRowsShopOnly()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "store_order_setting.sql");
            // Two order-setting rows, for shops 1 and 3; the seed sets up departments 11 and 12
            // for shop 1 and none for shop 3.
            var rows = new[] { new KeyValuePair<string, string>("FEntity", "ApplyOrgId=1"), new KeyValuePair<string, string>("FEntity", "ApplyOrgId=3") };
            HostFormView view = host.OpenForm("DE_StoreOrderSetting", new[] { Asm + ".StoreOrderSettingEdit, " + Asm }, entryRows: rows);

            host.SelectF7(view, "FApplyDepId", 0);
            host.SelectF7(view, "FApplyDepId", 1);

            // Row 0's lookup is limited to shop 1's departments, 11 and 12; row 1's shop has none,
            // so its filter is 1<>1, which matches no department.
            Assert.Contains("F7 list: BD_Department filter:  FDEPTID in (11,12) ", view.Records);
            // A shop with no departments set up can choose none.
            Assert.Contains("F7 list: BD_Department filter:  1<>1 ", view.Records);
        }

        [Fact]
        public void MenuManagerFollowsTheClickedRowsDownToTheObjects()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "menu_manager.sql");
            HostFormView view = host.OpenForm("DE_MenuManger", new[] { Asm + ".MenuMangerEdit, " + Asm });
            // On opening, the two top-class rows load, and the sub-system, function and object
            // grids fill from the first row of each level.
            Assert.Equal(2, view.Model.GetEntryRowCount("FTopClassEntity"));
            Assert.Equal("Purchase", view.Model.GetValue("FSubSystemName", 0));
            Assert.Equal("Purchase order", view.Model.GetValue("FObjectName", 0));

            // Clicking the second sub-system reloads the function grid from it, and the object
            // grid then reloads from that sub-system's first function.
            host.ClickEntryRow(view, "FSubSystemEntity", 1);
            Assert.Equal("Receipts", view.Model.GetValue("FSubFuncName", 0));
            // The objects follow to the new sub-system's first function.
            Assert.Equal("Receipt", view.Model.GetValue("FObjectName", 0));

            // Clicking the second function loads its two objects, the second being "Transfer out".
            host.ClickEntryRow(view, "FSubFuncEntity", 1);
            Assert.Equal(2, view.Model.GetEntryRowCount("FEntity"));
            Assert.Equal("Transfer out", view.Model.GetValue("FObjectName", 1));
        }

        [Fact]
        public void MaterialMappingLookupOnAGeneralRowAddedByHandOffersTheOrderableMaterials()
        {
            var host = KitchenHost.New();
            // A general row added by hand has no parent row id.
            var rows = new[] { new KeyValuePair<string, string>("FTreeEntity", "MappingType=2") };
            // MappingType=2 marks the row as a general one, and no parent row id is set on it.
            HostFormView view = host.OpenForm("DE_SCMS_MaterielMapping", new[] { Asm + ".MaterielMappingEdit, " + Asm }, entryRows: rows);

            // The lookup must go ahead; its recorded filter keeps out order-only materials and
            // admits orderable ones.
            Assert.True(host.SelectF7(view, "FMaterialId", 0));

            Assert.Contains(view.Records, r => r.StartsWith("F7 list: BD_MATERIAL filter:  FCANORDERONLY<>'1' AND FCANORDER='1' "));
        }

        [Fact]
        public void DeptStockFilterSetForTheBillTypesWarehouseFieldKeepsSnackWarehousesOut()
        {
            var host = KitchenHost.New();
            // The table is created if absent and emptied so rows left by another test do not
            // count. Its single row (status C, forbid status A) names the source warehouse field
            // for bill type ZJDB01.
            Kingdee.BOS.App.Data.DBUtils.Execute(host.Context, "CREATE TABLE IF NOT EXISTS T_DE_FilterDeptStock (FBILLTYPE VARCHAR(100), FSTOCKID VARCHAR(100), FDOCUMENTSTATUS CHAR(1), FFORBIDSTATUS CHAR(1))");
            Kingdee.BOS.App.Data.DBUtils.Execute(host.Context, "DELETE FROM T_DE_FilterDeptStock");
            Kingdee.BOS.App.Data.DBUtils.Execute(host.Context, "INSERT INTO T_DE_FilterDeptStock VALUES ('ZJDB01', 'FSrcStockId', 'C', 'A')");
            var rows = new[] { new KeyValuePair<string, string>("FBillEntry", "Qty=1") };
            HostFormView view = host.OpenForm("STK_TransferDirect", new[] { Asm + ".FilterDeptStock, " + Asm }, entryRows: rows);
            // The bill type is set on the model before the lookups, since the filter table is
            // keyed by bill type.
            view.Model.SetValue("FBillTypeID", "ZJDB01");

            host.SelectF7(view, "FSrcStockId", 0);
            host.SelectF7(view, "FDestStockId", 0);

            // Only FSrcStockId is named in the table, so its lookup excludes warehouse property 5
            // and the destination lookup's filter stays empty; records follow the order of the
            // SelectF7 calls.
            Assert.Equal(new[] { "F7 list: BD_STOCK filter:  FSTOCKPROPERTY<>'5' ", "F7 list: BD_STOCK filter: " }, view.Records.Where(r => r.StartsWith("F7 list")));
        }
    

        [Fact]
        public void CreateScopeRefusesRowsOfTheSameShopAndDepartment()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "store_order_setting.sql");
            // Both rows pair shop 1 with department 11.
            var rows = new[] { new KeyValuePair<string, string>("F_JALMEREN_CreateScopeEntity", "FOrgId_Id=1;FDepId_Id=11;Seq=1"),
                               new KeyValuePair<string, string>("F_JALMEREN_CreateScopeEntity", "FOrgId_Id=1;FDepId_Id=11;Seq=2") };
            HostFormView view = host.OpenForm("JALMEREN_CreateScope", new[] { Asm + ".CreateScopeEdit, " + Asm }, entryRows: rows);

            // FOK checks the rows first. Because the duplicate pair is reported as rows 1 and 2,
            // the process form that would start the import is never shown.
            host.ClickButton(view, "FOK");

            // Shop 1 has departments set up, so a shop and department pair may stand once only.
            Assert.Contains(view.Records, r => r.StartsWith("error: 第1,2行,组织+部门唯一！"));
            Assert.DoesNotContain(view.Records, r => r.StartsWith("show form: BOS_ProcessForm"));
        }

        [Fact]
        public void CreateScopeImportsAnAuditedStoreOrderAccountPerRow()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "store_order_setting.sql");
            var rows = new[] { new KeyValuePair<string, string>("F_JALMEREN_CreateScopeEntity", "FOrgId_Id=1;FDepId_Id=11;Seq=1"),
                               new KeyValuePair<string, string>("F_JALMEREN_CreateScopeEntity", "FOrgId_Id=1;FDepId_Id=12;Seq=2") };
            // The parent is a store order account view opened with no plug-ins; it is passed in so
            // the refresh after the import is recorded on it.
            HostFormView parent = host.OpenForm("JALMEREN_SCMS_StoreOrderAccount", new string[0]);
            HostFormView view = host.OpenForm("JALMEREN_CreateScope", new[] { Asm + ".CreateScopeEdit, " + Asm }, entryRows: rows, parent: parent);

            host.ClickButton(view, "FOK");

            // Each row's account is made in the platform's import bill view, then saved, submitted and audited;
            // with nothing reported the list is refreshed and the form closed.
            var accounts = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(host.Context,
                "SELECT FCREATEORGID, FOPENINGDEPARTMENT, FDOCUMENTSTATUS FROM T_SCMS_StoreOrderAccount ORDER BY FOPENINGDEPARTMENT");
            // Each row gives one account for shop 1, one for department 11 and one for 12, both
            // with document status C, read back ordered by department.
            Assert.Equal(new[] { "1 11 C", "1 12 C" }, accounts.Select(a => a["FCREATEORGID"] + " " + a["FOPENINGDEPARTMENT"] + " " + a["FDOCUMENTSTATUS"]));
            Assert.Contains(parent.Records, r => r.StartsWith("refresh: "));
            Assert.Contains(view.Records, r => r.StartsWith("close: "));
        }

        [Fact]
        public void PickListReadsTheShopsOfItsFilterOrOffersTheUnfinishedPick()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "pick_list.sql");
            string[] plugIn = { Asm + ".PickListEdit, " + Asm };
            var filter = new Dictionary<string, string> { { "FPickOrgId", "2" }, { "FDateType", "1" }, { "FOrgIdMul", "1,3" } };
            // Replies is keyed by form id. When the plug-in opens the report filter form, it gets
            // back the filter parameter built here: pick org 2, date type 1, shops 1 and 3.
            host.Replies["JALMEREN_PickListRptFilter"] = host.ReportFilter("JALMEREN_PickListRptFilter", filter).FilterParameter;

            // The user's latest pick is finished: the filter form's return is read, and the shops of the
            // asks it selects are queried in SQL Server's dialect (ISNULL with two arguments).
            Exception error = Assert.ThrowsAny<Exception>(() => host.OpenForm("JALMEREN_PickList", plugIn));
            Assert.Contains("ISNULL", error.Message);

            // Deleting pick 2 leaves the user's latest pick unfinished. The plug-in then asks
            // whether to enter that pick instead of opening the filter, so no form is shown.
            Kingdee.BOS.App.Data.DBUtils.Execute(host.Context, "DELETE FROM T_JALMEREN_PickList WHERE FID = 2");
            HostFormView view = host.OpenForm("JALMEREN_PickList", plugIn);
            Assert.Contains("message: 上次拣货未确认拣货完成,是否进入上次拣货?", view.Records);
            Assert.DoesNotContain(view.Records, r => r.StartsWith("show form"));
        }
    }
}

using System;
using Kingdee.BOS.Host;
using Xunit;

namespace CentralKitchen.Tests
{
    /// <summary>033's dynamic forms: the shops' stock-up times and the console menu manager.</summary>
    public class DistributionFormTests
    {
        private const string Asm = "IxbeNo.DE.CentralDistribution.Business.PlugIn";

        [Fact]
        public void StockUpTimesShowEveryShopsRowAndTheSaveListsEachBadRow()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "stock_up_time.sql");
            HostFormView view = host.OpenForm("TALNOVEL_StockUpTime", new[] { Asm + ".StockUpTimeEdit, " + Asm });
            Assert.Equal(3, view.Model.GetEntryRowCount("FEntity"));
            Assert.Equal(12, Convert.ToInt32(view.Model.GetValue("FStockUpTime", 0)));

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
            host.DeleteEntryRow(view, "FEntity", 2);
            host.ChangeField(view, "FStockUpTime", "4", 1);

            host.ClickBarItem(view, "tbSave");

            // The save's staging table statement is written for SQL Server; the form reports it.
            Assert.DoesNotContain(view.Records, r => r.StartsWith("operate result"));
            Assert.Contains(view.Records, r => r.StartsWith("error: 保存失败，原因："));
        }

        [Fact]
        public void MenuManagerFollowsTheClickedRowsDownToTheObjects()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "menu_manager.sql");
            HostFormView view = host.OpenForm("DE_MenuManger", new[] { Asm + ".MenuMangerEdit, " + Asm });
            Assert.Equal(2, view.Model.GetEntryRowCount("FTopClassEntity"));
            Assert.Equal("Purchase", view.Model.GetValue("FSubSystemName", 0));
            Assert.Equal("Purchase order", view.Model.GetValue("FObjectName", 0));

            host.ClickEntryRow(view, "FSubSystemEntity", 1);
            Assert.Equal("Receipts", view.Model.GetValue("FSubFuncName", 0));
            // The objects stay those of the function chosen first until a function row is clicked.
            Assert.Equal("Purchase order", view.Model.GetValue("FObjectName", 0));

            host.ClickEntryRow(view, "FSubFuncEntity", 1);
            Assert.Equal(2, view.Model.GetEntryRowCount("FEntity"));
            Assert.Equal("Transfer out", view.Model.GetValue("FObjectName", 1));
        }
    }
}

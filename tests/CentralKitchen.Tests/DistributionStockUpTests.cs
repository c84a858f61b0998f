/*
 * Opens the stock-up plan form with its plug-in and gives summary rows as "Key=Value;…" strings
 * for the FSummaryData entry. The tests then drive field changes and form operations and read the
 * model or the database. AssortCalculation expands the summary into the FAssortResult entry.
 * GenerateReqs turns checked result rows into machining plan or purchase requisition rows. The
 * last test packs a store return's attachments into a tar archive, then checks the offered
 * download and the export columns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Tar;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Host;
using Kingdee.BOS.Orm.DataEntity;
using Xunit;

namespace CentralKitchen.Tests
{
    /// <summary>033's stock-up plan (its calculation and the bills made from it) and the store return list's
    /// attachment archive and export.</summary>
    public class DistributionStockUpTests
    {
        private const string Asm = "IxbeNo.DE.CentralDistribution.Business.PlugIn";

        /// <summary>
        /// The script runs before the form opens, so the plug-in finds the plan data when it loads.
        /// </summary>
        private static HostFormView StockUpPlan(BosHost.Host host, params string[] summaryRows)
        {
            KitchenHost.RunSql(host.Context, "stock_up_plan.sql");
            return host.OpenForm("DE_SCMS_StockUpPlan", new[] { Asm + ".StockUpPlan, " + Asm },
                entryRows: summaryRows.Select(r => new KeyValuePair<string, string>("FSummaryData", r)));
        }

        [Fact]
        public void StockUpFromABomNeedsItsLeafMaterialsLessStockPlusSafetyStockAndScrap()
        {
            var host = KitchenHost.New();
            HostFormView view = StockUpPlan(host, "Seq=1;MaterialId=5001;BomId=400101;UnitId=10;BaseQty=10");
            // Turns on summing everything, adding safety stock and counting spoilage before the
            // calculation.
            foreach (string key in new[] { "FIsSumAll", "FIsSafeStock", "FIsSpoilage" }) host.ChangeField(view, key, "true");

            // SelectBOM opens a picker, and ReturnRows answers it with BOM 400101 before the
            // calculation runs.
            view.InvokeFormOperation("SelectBOM");
            host.ReturnRows(view, "400101");
            view.InvokeFormOperation("AssortCalculation");

            // The picked BOM's summary query is written for SQL Server; the summary row given stays and is expanded.
            Assert.Contains(view.Records, r => r.StartsWith("return failed: MySqlException"));
            Assert.Equal(2, view.Model.GetEntryRowCount("FAssortResult"));
            // Oil: 10 x 2 x 0.5 = 10, with 10 % scrap and 0.5 fixed; rice: 10 x 3 = 30, less 12 in stock, plus 5 safety stock.
            Assert.Equal(new object[] { 5003L, 11.5m, 5004L, 23m }, Enumerable.Range(0, 2)
                .SelectMany(i => new object[] { ((DynamicObject)view.Model.GetValue("FAssortMaterialID", i))["Id"], Convert.ToDecimal(view.Model.GetValue("FReqQty", i)) }));
        }

        [Fact]
        public void StockUpFromAskedGoodsPlansTheMadeMaterialsAndRequisitionsTheBoughtOnes()
        {
            var host = KitchenHost.New();
            HostFormView view = StockUpPlan(host, "Seq=1;MaterialId=5002;UnitId=10;BaseQty=4;OnlyDirect=0", "Seq=2;MaterialId=5002;UnitId=10;BaseQty=6;OnlyDirect=0",
                "Seq=3;MaterialId=5004;UnitId=10;BaseQty=2;OnlyDirect=0");
            host.ChangeField(view, "FIsSumAll", "true");
            view.InvokeFormOperation("AssortCalculation");
            // Only result rows 0 and 1 are checked, and GenerateReqs is expected to act on those.
            host.ChangeField(view, "FChkItem", "true", 0);
            host.ChangeField(view, "FChkItem", "true", 1);

            view.InvokeFormOperation("GenerateReqs");

            // Material 5002 is summed over two summary rows (4 + 6 = 10) into the machining plan.
            // Material 5004 goes to the requisition with its 2.
            Assert.Equal(10m, DBUtils.ExecuteScalar(host.Context, "SELECT FPLANQTY FROM T_CK_MachiningPlanEntry WHERE FMATERIALID = 5002", 0m));
            Assert.Equal("5004:2", string.Join(",", DBUtils.ExecuteDynamicObject(host.Context, "SELECT FMATERIALID, FREQQTY FROM T_PUR_ReqEntry WHERE FMATERIALID IN (5002, 5004)")
                .Select(r => r["FMATERIALID"] + ":" + Convert.ToDecimal(r["FREQQTY"]).ToString("0.##"))));
        }

        [Fact]
        public void StoreReturnsAttachmentsArePackedByBillNumberAndTheExportGetsAColumnPerAttachment()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "store_return.sql");
            Directory.CreateDirectory("files");
            File.WriteAllText("files/DRBF1", "photo");
            // Two attachment files are written before the list reads them for packing.
            File.WriteAllText("files/DRBF2", "note");
            // The list packs into the folder named as the code names it (the base directory's path and "tempfilePath").
            string archive = AppDomain.CurrentDomain.BaseDirectory + "tempfilePath/附件_门店退货单.tar";
            // The old archive is deleted so the archive read below must have been written by this
            // run.
            File.Delete(archive);
            HostFormView view = host.OpenForm("DE_SCMS_DRB", new[] { Asm + ".StoreReturnList, " + Asm });
            // Bill 11 is selected, then tbExcel and Export run on that selection.
            host.SelectListRow(view, "11");

            host.ClickBarItem(view, "tbExcel");
            view.InvokeFormOperation("Export");

            var names = new List<string>();
            using (var tar = new TarInputStream(File.OpenRead(archive), null))
                for (TarEntry e = tar.GetNextEntry(); e != null; e = tar.GetNextEntry()) names.Add(e.Name);
            // Entries are named after the bill number with a two-digit sequence and each file's
            // extension.
            Assert.Equal(new[] { "DRB0011_01.jpg", "DRB0011_02.pdf" }, names);
            // The download offered leads to the archive.
            string url = view.Records.Single(r => r.StartsWith("show form: BOS_FileDownload params: url=")).Substring("show form: BOS_FileDownload params: url=".Length);
            // The download URL is relative to the application's base directory.
            Assert.True(File.Exists(AppDomain.CurrentDomain.BaseDirectory + url), url);
            // The export's columns end with one column per attachment, numbered from 1.
            Assert.Contains(view.Records, r => r.StartsWith("export columns:") && r.EndsWith(", 附件1 (FENCLOSURE1), 附件2 (FENCLOSURE2)"));
        }
    }
}

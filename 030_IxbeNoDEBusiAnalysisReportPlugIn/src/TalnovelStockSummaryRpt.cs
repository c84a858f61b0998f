/*
 * Plugins for the dining material receipt/issue summary report. TalnovelStockSummaryFilter reuses
 * StockSummaryFilter unchanged. TalnovelStockSummaryRpt extends StockSummaryRpt. After binding it
 * caches whether amounts may be viewed, and it disables the split and detail-link toolbar items
 * when the first report title value contains a comma. FormatCellValue then masks the stock-gain
 * and transfer-out cost prices and amounts with asterisks for users without that permission.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn.Args;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.SCM.Stock.Report.PlugIn;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 餐饮物料收发汇总表过滤界面插件
    /// </summary>
    [Description("餐饮物料收发汇总表过滤界面插件")]
    [DisplayName("餐饮物料收发汇总表")]
    public class TalnovelStockSummaryFilter : StockSummaryFilter
    {
    }

    /// <summary>
    /// 餐饮物料收发汇总表客户端插件
    /// </summary>
    [Description("餐饮物料收发汇总表客户端插件")]
    [DisplayName("餐饮物料收发汇总表")]
    public class TalnovelStockSummaryRpt : StockSummaryRpt
    {
        /// <summary>
        /// 是否具有查看金额权限
        /// </summary>
        private bool canViewAmount;

        #region 重载方法
        /// <summary>
        /// 界面绑定完成后自动触发此操作，用于添加报表页面判断权限设置属性
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Permission is read once per binding and kept in canViewAmount. Before this runs the
            // field is false, so cells formatted earlier are masked.
            this.canViewAmount = this.IsCanViewAmount("STK_StockSummaryRpt");

            // The model is cast to ISysReportModel to reach the report titles, and the first title
            // is indexed directly, so at least one title must exist.
            ReportTitles titles = (this.View.Model as ISysReportModel).GetReportTitles();
            // A comma in the first title's value disables the previous and next split buttons and
            // the link to the detail report.
            if (titles[0].TitleValue.Contains(","))
            {
                this.View.GetMainBarItem("tbSplitPre").Enabled = false;
                this.View.GetMainBarItem("tbSplitNext").Enabled = false;
                this.View.GetMainBarItem("btnRptConnDetail").Enabled = false;
            }
        }

        /// <summary>
        /// 设置单元格格式
        /// </summary>
        public override void FormatCellValue(FormatCellValueArgs args)
        {
            base.FormatCellValue(args);
            // Users with the permission keep the base formatting in every column.
            if (!this.canViewAmount)
            {
                // Matching uses upper-cased header keys. Only these eight cost price and amount
                // columns are masked; quantities remain visible.
                switch (args.Header.Key.ToUpperInvariant())
                {
                    case "FBASEYKPRICE":                //基本单位盘盈成本价
                    case "FSTOCKYKPRICE":               //库存单位盘盈成本价
                    case "FSECYKPRICE":                 //辅助单位盘盈成本价
                    case "FYKAMOUNT":                   //盘盈成本金额
                    case "FBASEACJCPRICE":              //基本单位调出成本价
                    case "FSTOCKACJCPRICE":             //库存单位调出成本价
                    case "FSECACJCPRICE":               //辅助单位调出成本价
                    case "FACJCAMOUNT":                 //调出成本金额
                        args.FormateValue = "****";    //变成星星 ****
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion

        #region 自定义方法
        /// <summary>
        /// 设置精简列显示
        /// </summary>
        private void SetSimpleCols()
        {
            // Same column groups as the detail report's simplified list, with FBILLNAME added
            // after FBILLNO.
            List<string> listCols = new List<string>()
            {
                "FMATERIALTYPENAME","FSTOCKNAME","FMATERIALNUMBER",
                "FMATERIALNAME","FMATERIALMODEL","FAUXPROP","FLOTNO",
                "FDATE","FBILLTYPENAME","FBILLNO","FBILLNAME",
                "FBASEUNITNAME",
                "FSTOCKUNITNAME","FSECUNITNAME",
                //期初
                "FBASEQCQTY","FBASEQCPRICE","FSTOCKQCQTY","FSTOCKQCPRICE",
                "FSECQCQTY","FSECQCPRICE","FQCAMOUNT",
                //收入
                "FBASEINQTY","FBASEINPRICE","FSTOCKINQTY","FSTOCKINPRICE",
                "FSECINQTY","FSECINPRICE","FINAMOUNT",
                //发出
                "FBASEOUTQTY","FBASEOUTPRICE","FSTOCKOUTQTY","FSTOCKOUTPRICE",
                "FSECOUTQTY","FSECOUTPRICE","FOUTAMOUNT",
                //结存
                "FBASEJCQTY","FBASEJCPRICE","FSTOCKJCQTY","FSTOCKJCPRICE",
                "FSECJCQTY","FSECJCPRICE","FJCAMOUNT",
                //盘盈
                "FBASEYKQTY","FBASEYKPRICE","FSTOCKYKQTY","FSTOCKYKPRICE",
                "FSECYKQTY","FSECYKPRICE","FYKAMOUNT",
                //调拨出
                "FBASEACJCQTY","FBASEACJCPRICE","FSTOCKACJCQTY","FSTOCKACJCPRICE",
                "FSECACJCQTY","FSECACJCPRICE","FACJCAMOUNT"
            };
            var entryGrid = this.View.GetControl<EntryGrid>("FList");
            // The list becomes the simplified column set of the FList grid.
            entryGrid.SetSimplizationColumns(listCols);
        }
        #endregion
    }
}

/*
 * Plugins for the dining material receipt/issue detail report. TalnovelStockDetailFilter adds
 * nothing and reuses StockDetailFilter unchanged. TalnovelStockDetailRpt extends StockDetailRpt.
 * After data binding it checks the amount-view permission once and caches the result in
 * canViewAmount. FormatCellValue reads that flag for each cell and shows the stock-gain and
 * transfer-out cost prices and amounts as asterisks when the permission is missing.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using IxbeNo.SCM.Stock.Report.PlugIn;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 餐饮物料收发明细表过滤界面插件
    /// </summary>
    [Description("餐饮物料收发明细表过滤界面插件"),DisplayName("餐饮物料收发明细表")]
    public class TalnovelStockDetailFilter : StockDetailFilter
    {

    }

    /// <summary>
    /// 餐饮物料收发明细表客户端插件
    /// </summary>
    [Description("餐饮物料收发明细表客户端插件"),DisplayName("餐饮物料收发明细表")]
    public class TalnovelStockDetailRpt : StockDetailRpt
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
            // The permission is checked against the STK_StockSummaryRpt key. Until this line runs
            // the field is false, so any cell formatted earlier is masked.
            this.canViewAmount = this.IsCanViewAmount("STK_StockSummaryRpt");
        }

        /// <summary>
        /// 设置单元格格式
        /// </summary>
        public override void FormatCellValue(Kingdee.BOS.Core.Report.PlugIn.Args.FormatCellValueArgs args)
        {
            base.FormatCellValue(args);
            // With the permission, the base formatting is kept for every column.
            if (!this.canViewAmount)
            {
                // Header keys are upper-cased before matching. Only the eight listed cost price
                // and amount columns are masked, while quantity columns stay visible.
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
            // All keys are upper case. Descriptive columns come first, then the opening, receipt,
            // issue, closing, stock-gain and transfer-out groups. Each group has a quantity and a
            // price for the base, stock and secondary unit, plus one amount.
            List<string> listCols = new List<string>()
            {
                "FMATERIALTYPENAME","FSTOCKNAME","FMATERIALNUMBER",
                "FMATERIALNAME","FMATERIALMODEL","FAUXPROP","FLOTNO",
                "FDATE","FBILLTYPENAME","FBILLNO","FBASEUNITNAME",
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
            // The list is handed to the FList grid as its simplified column set.
            entryGrid.SetSimplizationColumns(listCols);
        }
        #endregion

    }
}

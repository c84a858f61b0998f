/*
 * Adjusts the FList grid of a report client plug-in. After the base class binds data,
 * SetSimpleCols passes a fixed list of column keys to the grid's SetSimplizationColumns.
 * SetSumRowBackcolor colours rows grey when their FORDERBY value is 100 or more and gives all
 * other rows an empty colour. It works on one row or, by default, on every row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.List;
using System.Data;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core;
using DE = IxbeNo.DE;
using BOS = Kingdee.BOS;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.SqlBuilder;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 描述：部门物料收发汇总表,动态表单插件
    /// </summary>
    [Description("部门物料收发汇总表客户端插件"), DisplayName("部门物料收发汇总表")]
    public class DeptStockSummaryRpt : AbstractSysReportPlugIn
    {
        /// <summary>
        /// 数据绑定后事件
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Runs after base.AfterBindData on every bind, so the same column list is applied
            // again each time.
            SetSimpleCols();
        }
        /// <summary>
        /// 精简列
        /// </summary>
        private void SetSimpleCols()
        {
            // The 42 keys go to the grid as one list. Each QC, IN, OUT and JC group lists the
            // BASE, STOCK and SEC quantity and price keys before its AMOUNT key.
            List<string> lstKeys = new List<string>();
            lstKeys.Add("FMATERIALTYPENAME");
            lstKeys.Add("FSTOCKNAME");
            lstKeys.Add("FMATERIALNUMBER");
            lstKeys.Add("FMATERIALNAME");
            lstKeys.Add("FMATERIALMODEL");
            lstKeys.Add("FAUXPROP");
            lstKeys.Add("FLOTNO");
            lstKeys.Add("FDATE");
            lstKeys.Add("FBILLTYPENAME");
            lstKeys.Add("FBILLNO");
            lstKeys.Add("FBILLNAME");
            lstKeys.Add("FBASEUNITNAME");
            lstKeys.Add("FSTOCKUNITNAME");
            lstKeys.Add("FSECUNITNAME");
            lstKeys.Add("FBASEQCQTY");
            lstKeys.Add("FBASEQCPRICE");
            lstKeys.Add("FSTOCKQCQTY");
            lstKeys.Add("FSTOCKQCPRICE");
            lstKeys.Add("FSECQCQTY");
            lstKeys.Add("FSECQCPRICE");
            lstKeys.Add("FQCAMOUNT");
            lstKeys.Add("FBASEINQTY");
            lstKeys.Add("FBASEINPRICE");
            lstKeys.Add("FSTOCKINQTY");
            lstKeys.Add("FSTOCKINPRICE");
            lstKeys.Add("FSECINQTY");
            lstKeys.Add("FSECINPRICE");
            lstKeys.Add("FINAMOUNT");
            lstKeys.Add("FBASEOUTQTY");
            lstKeys.Add("FBASEOUTPRICE");
            lstKeys.Add("FSTOCKOUTQTY");
            lstKeys.Add("FSTOCKOUTPRICE");
            lstKeys.Add("FSECOUTQTY");
            lstKeys.Add("FSECOUTPRICE");
            lstKeys.Add("FOUTAMOUNT");
            lstKeys.Add("FBASEJCQTY");
            lstKeys.Add("FBASEJCPRICE");
            lstKeys.Add("FSTOCKJCQTY");
            lstKeys.Add("FSTOCKJCPRICE");
            lstKeys.Add("FSECJCQTY");
            lstKeys.Add("FSECJCPRICE");
            lstKeys.Add("FJCAMOUNT");

            EntryGrid entryGrid = this.View.GetControl<EntryGrid>("FList");
            entryGrid.SetSimplizationColumns(lstKeys);
        }
        /// <summary>
        /// 设置合计行背景色
        /// </summary>
        private void SetSumRowBackcolor(int row = -1)
        {
            // A row of -1 means every entry row; any other value limits the work to that single
            // row.
            EntryGrid entryGrid = this.View.GetControl<EntryGrid>("FList");
            var isSumRow = false;
            List<KeyValuePair<int, string>> lstRowBackColor = new List<KeyValuePair<int, string>>();
            // The bounds come from row: with row = -1 and 10 entry rows the loop runs i = 0..9,
            // and with row = 3 it runs only i = 3.
            for (int i = row == -1 ? 0 : row; i < (row == -1 ? this.View.Model.GetEntryRowCount("FList") : row + 1); i++)
            {
                // An FORDERBY value of 100 or more marks a summary row; a null value converts to 0
                // and counts as a normal row.
                isSumRow = Convert.ToInt32(this.View.Model.GetValue("FORDERBY", i)) < 100 ? false : true;
                // Normal rows are still added, with an empty colour string, so every row in the
                // range is passed to SetRowBackcolor.
                lstRowBackColor.Add(new KeyValuePair<int, string>(i, isSumRow ? "#CCCCCC" : ""));//合计行颜色
            }
            // All colours are sent in a single call after the loop.
            entryGrid.SetRowBackcolor(lstRowBackColor);
        }
    }
}

/*
 * Configures the grid of the store receive-and-return summary report after data binding. Each time
 * AfterBindData runs, it passes a fixed list of column keys to the FList grid as its simplified
 * column set. A second helper reads FORDERBY from the FList rows and sets grey or default
 * background colours through the same grid, either for every row or for one row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 收退货汇总报表-客户端插件
    /// </summary>
    [Description("门店收退货汇总报表客户端插件")]
    public class SendReceiveSummaryRpt : Kingdee.BOS.Core.Report.PlugIn.AbstractSysReportPlugIn
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            // This repeats on every bind, so the simplified columns are set again whenever the
            // report data is rebound.
            this.SetSimpleCols();
        }

        private void SetSimpleCols()
        {
            // Keys are grouped as descriptive columns first, then opening, receipt, issue and
            // closing values. Each of these four groups gives quantity and price for base, stock
            // and secondary units, followed by one amount.
            List<string> cols = new List<string>();
            cols.Add("FMATERIALTYPENAME"); //类别
            cols.Add("FSTOCKNAME"); //仓库
            cols.Add("FMATERIALNUMBER");//物料编码
            cols.Add("FMATERIALNAME"); //物料
            cols.Add("FMATERIALMODEL"); //规格型号
            cols.Add("FAUXPROP"); //辅助属性
            cols.Add("FLOTNO"); //批次
            cols.Add("FDATE");//日期
            cols.Add("FBILLTYPENAME");//单据类型
            cols.Add("FBILLNO");//单据编号
            cols.Add("FBILLNAME");//单据名称
            cols.Add("FBASEUNITNAME"); //基本单位
            cols.Add("FSTOCKUNITNAME");//库存单位
            cols.Add("FSECUNITNAME");//辅助单位
            cols.Add("FBASEQCQTY"); //基本期初数量
            cols.Add("FBASEQCPRICE"); //基本期初单价
            cols.Add("FSTOCKQCQTY");//库存期初数量
            cols.Add("FSTOCKQCPRICE");  //库存期初单价
            cols.Add("FSECQCQTY");//辅助期初数量
            cols.Add("FSECQCPRICE"); //辅助期初单价
            cols.Add("FQCAMOUNT");//期初金额
            cols.Add("FBASEINQTY");//基本入库数量
            cols.Add("FBASEINPRICE");//基本入库单价
            cols.Add("FSTOCKINQTY");//库存入库数量
            cols.Add("FSTOCKINPRICE");//库存入库单价
            cols.Add("FSECINQTY");//辅助入库数量
            cols.Add("FSECINPRICE");//辅助入库单价
            cols.Add("FINAMOUNT");//入库金额
            cols.Add("FBASEOUTQTY");//基本出库数量
            cols.Add("FBASEOUTPRICE");//基本出库单价
            cols.Add("FSTOCKOUTQTY");//库存出库数量
            cols.Add("FSTOCKOUTPRICE");//库存出库单价
            cols.Add("FSECOUTQTY");//辅助出库数量
            cols.Add("FSECOUTPRICE");//辅助出库单价
            cols.Add("FOUTAMOUNT");//出库金额
            cols.Add("FBASEJCQTY");//基本结存数量
            cols.Add("FBASEJCPRICE");//基本结存单价
            cols.Add("FSTOCKJCQTY");//库存结存数量
            cols.Add("FSTOCKJCPRICE");//库存结存单价
            cols.Add("FSECJCQTY");//辅助结存数量
            cols.Add("FSECJCPRICE");//辅助结存单价
            cols.Add("FJCAMOUNT");//结存金额

            // SetSumRowBackcolor looks up the grid by this same FList key, so both helpers act on
            // this grid.
            EntryGrid entryGrid = this.View.GetControl<EntryGrid>("FList");

            entryGrid.SetSimplizationColumns(cols);
        }

        private void SetSumRowBackcolor(int row = -1)
        {
            EntryGrid entryGrid = this.View.GetControl<EntryGrid>("FList");

            bool isHiddenColumn = false; //是否灰显该行

            int startRow = 0; //开始行
            int endRow = 1;   //结束行

            List<KeyValuePair<int, string>> rowColors = new List<KeyValuePair<int, string>>();

            // The default of -1 covers rows 0 to count-1. Any other value colours just that row;
            // for example, row 5 gives startRow 5, endRow 6 and one pass. With no rows the loop is
            // skipped and an empty list is sent.
            if (row == -1)
            {
                startRow = 0;
                endRow = this.View.Model.GetEntryRowCount("FList");
            }
            else
            {
                startRow = row;
                endRow = startRow + 1;
            }

            for (int i = startRow; i < endRow; i++)
            {
                // Convert.ToInt32 turns a null value into 0, which falls in the under-100 branch
                // and leaves the row uncoloured.
                int orderby = Convert.ToInt32(this.View.Model.GetValue("FORDERBY", i));

                if (orderby < 100)
                {
                    
                    isHiddenColumn = false;

                }
                else
                {
                    isHiddenColumn = true;
                }

                // An empty colour string means no highlight. For example, FORDERBY 120 gives
                // #CCCCCC and 99 gives "".
                rowColors.Add(new KeyValuePair<int, string>(i, isHiddenColumn ? "#CCCCCC" : ""));

               
            }

           // All colours are sent to the grid in one call after the loop.
           entryGrid.SetRowBackcolor(rowColors);
        }

    }
}

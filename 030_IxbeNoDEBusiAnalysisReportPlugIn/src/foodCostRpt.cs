/*
 * Client plug-in for a report view. After data is bound, it gives the FList grid a fixed list of
 * column keys for its simplified header. It also holds a helper that paints rows gray according to
 * their FORDERBY value.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.BusinessFlow;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Log;

using Kingdee.BOS.ServiceHelper;


using IxbeNo.Core.SCM;
using IxbeNo.SCM.ServiceHelper;
using IxbeNo.SCM.App.Stock;
using IxbeNo.SCM.Stock.Report.PlugIn;
using Kingdee.BOS.Util;
using IxbeNo.FIN;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// Report-side plug-in on AbstractSysReportPlugIn; it only shapes how FList is shown.
    /// </summary>
    [Description("食品成本核算报告客户端插件")]
    [DisplayName("食品成本核算报告")]
    public class FoodCostRpt : AbstractSysReportPlugIn
    {
        /// <summary>
        /// Base binding runs first so the grid has its columns before the simplified set is
        /// applied.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            this.SetSimpleCols();
        }
        /// <summary>
        /// 简化表头
        /// </summary>
        private void SetSimpleCols()
        {
            // These 42 keys are FList column keys, rebuilt on each bind and passed together to
            // SetSimplizationColumns. Changing the simplified header means editing this list.
            List<string> lstSimpleFields = new List<string>();
            lstSimpleFields.Add("FMATERIALTYPENAME");
            lstSimpleFields.Add("FSTOCKNAME");
            lstSimpleFields.Add("FMATERIALNUMBER");
            lstSimpleFields.Add("FMATERIALNAME");
            lstSimpleFields.Add("FMATERIALMODEL");
            lstSimpleFields.Add("FAUXPROP");
            lstSimpleFields.Add("FLOTNO");
            lstSimpleFields.Add("FDATE");
            lstSimpleFields.Add("FBILLTYPENAME");
            lstSimpleFields.Add("FBILLNO");
            lstSimpleFields.Add("FBILLNAME");
            lstSimpleFields.Add("FBASEUNITNAME");
            lstSimpleFields.Add("FSTOCKUNITNAME");
            lstSimpleFields.Add("FSECUNITNAME");
            lstSimpleFields.Add("FBASEQCQTY");
            lstSimpleFields.Add("FBASEQCPRICE");
            lstSimpleFields.Add("FSTOCKQCQTY");
            lstSimpleFields.Add("FSTOCKQCPRICE");
            lstSimpleFields.Add("FSECQCQTY");
            lstSimpleFields.Add("FSECQCPRICE");
            lstSimpleFields.Add("FQCAMOUNT");
            lstSimpleFields.Add("FBASEINQTY");
            lstSimpleFields.Add("FBASEINPRICE");
            lstSimpleFields.Add("FSTOCKINQTY");
            lstSimpleFields.Add("FSTOCKINPRICE");
            lstSimpleFields.Add("FSECINQTY");
            lstSimpleFields.Add("FSECINPRICE");
            lstSimpleFields.Add("FINAMOUNT");
            lstSimpleFields.Add("FBASEOUTQTY");
            lstSimpleFields.Add("FBASEOUTPRICE");
            lstSimpleFields.Add("FSTOCKOUTQTY");
            lstSimpleFields.Add("FSTOCKOUTPRICE");
            lstSimpleFields.Add("FSECOUTQTY");
            lstSimpleFields.Add("FSECOUTPRICE");
            lstSimpleFields.Add("FOUTAMOUNT");
            lstSimpleFields.Add("FBASEJCQTY");
            lstSimpleFields.Add("FBASEJCPRICE");
            lstSimpleFields.Add("FSTOCKJCQTY");
            lstSimpleFields.Add("FSTOCKJCPRICE");
            lstSimpleFields.Add("FSECJCQTY");
            lstSimpleFields.Add("FSECJCPRICE");
            lstSimpleFields.Add("FJCAMOUNT");
            EntryGrid grid = this.View.GetControl<EntryGrid>("FList");
            grid.SetSimplizationColumns(lstSimpleFields);
        }

        /// <summary>
        /// With the default row of -1, every row from 0 to GetEntryRowCount - 1 is processed; any
        /// other value processes only that row, because iEnd is row + 1. Example: row 5 gives a
        /// range of 5 to 6.
        /// </summary>
        private void SetSumRowBackcolor(int row = -1)
        {
            EntryGrid grid = this.View.GetControl<EntryGrid>("FList");
            bool isSummaryRow = false;//是否统计行
            int iStart = row;
            int iEnd = iStart + 1;
            if (row == -1)
            {
                iStart = 0;
                iEnd = this.View.Model.GetEntryRowCount("FList");
            }
            List<KeyValuePair<int, string>> lstRowColor = new List<KeyValuePair<int, string>>();
            for (int i = iStart; i < iEnd; i++)
            {
                // A row is a summary row when FORDERBY is 100 or more; it gets #CCCCCC, and other
                // rows get an empty color. Example: 100 is gray, 99 is not. A null value converts
                // to 0 and stays uncolored.
                isSummaryRow = Convert.ToInt32(this.View.Model.GetValue("FORDERBY", i))<100?false:true;
                lstRowColor.Add(new KeyValuePair<int, string>(i, isSummaryRow ? "#CCCCCC" : ""));
            }
            // All row colors go to the grid in one call after the loop.
            grid.SetRowBackcolor(lstRowColor);
        }
    }
}

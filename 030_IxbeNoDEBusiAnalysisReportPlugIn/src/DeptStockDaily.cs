/*
 * Supplies two client plug-ins for one daily report. DeptStockDailyRpt runs on the report view
 * and, after data binding, gives the FList grid a fixed set of column keys for its simplified
 * header. DeptStockDailyFilter drives the filter form. Its organization state lives in members
 * inherited from DiningFilterCommon: selOrgId is a comma-separated id string, and dctSelOrg and
 * dctAllOrg are dictionaries keyed by Int64 id. Changing FStockOrgId rewrites selOrgId; the
 * material and stock lookups refuse to open until it is non-empty and otherwise add the
 * GetOrgFilter condition; OK runs OkValidate, which can still fill selOrgId from the form before
 * its field checks.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;

using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Report;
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
using Kingdee.BOS.Core.Validation;

using Kingdee.BOS.ServiceHelper;


using IxbeNo.Core.SCM;
using IxbeNo.SCM.ServiceHelper;
using IxbeNo.SCM.App.Stock;
using IxbeNo.SCM.Stock.Report.PlugIn;
using Kingdee.BOS.Util;
using IxbeNo.FIN;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// Report-side plug-in built on AbstractCYSysReportPlugIn; it only adjusts how the FList grid
    /// is presented.
    /// </summary>
    [Description("部门物料收发日报表客户端插件")]
    [DisplayName("部门物料收发日报表")]
    public class DeptStockDailyRpt : AbstractCYSysReportPlugIn
    {
        /// <summary>
        /// Base binding runs first so the grid already holds its columns before the simplified set
        /// is applied on each bind.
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
            // Each of the 42 keys names an FList column. The list is rebuilt on every bind and
            // passed to SetSimplizationColumns in one call, so changing the simplified header
            // means editing this list.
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
        /// Colors rows by FORDERBY. The default row of -1 covers rows 0 to GetEntryRowCount - 1;
        /// any other value covers only that row, because iEnd is row + 1. Example: row 3 gives
        /// iStart 3 and iEnd 4, so the loop runs once.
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
                // An FORDERBY of 100 or more marks a summary row, which gets #CCCCCC; below 100
                // the row gets an empty color string. Example: 99 gives no color, 100 gives gray.
                // A null value converts to 0 and counts as a normal row.
                isSummaryRow = Convert.ToInt32(this.View.Model.GetValue("FORDERBY", i)) < 100 ? false : true;
                lstRowColor.Add(new KeyValuePair<int, string>(i, isSummaryRow ? "#CCCCCC" : ""));
            }
            // All colors are sent in one call after the loop; a single-row call touches only that
            // row's entry.
            grid.SetRowBackcolor(lstRowColor);
        }
    }

    /// <summary>
    /// Filter-form plug-in. selOrgId, dctSelOrg and dctAllOrg come from DiningFilterCommon and are
    /// shared by all the handlers below as instance state.
    /// </summary>
    [DisplayName("部门物料收发日报表"), Description("部门物料收发日报表过滤界面插件")]
    public class DeptStockDailyFilter : DiningFilterCommon
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Hides the FTab_P21 tab once base loading is done.
            this.View.StyleManager.SetVisible("FTab_P21", null, false);
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // The key is upper-cased so the match ignores case; FStockOrgId, for example, matches
            // FSTOCKORGID.
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FSTOCKORGID":
                    // selOrgId is set before SetDctSelOrgId is called. The lookup handlers and
                    // OkValidate all test selOrgId, so this is where the user's organization
                    // choice reaches them.
                    selOrgId = Convert.ToString(e.NewValue);
                    SetDctSelOrgId();
                    break;
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // In a single-organization context the stock organization field is locked.
            if (!base.Context.IsMultiOrg)
            {
                this.View.StyleManager.SetEnabled("FStockOrgId", null, false);
            }
        }

        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            InitStkOrgId();
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            // Stays empty for every key except the four below, so other lookups keep their filter
            // unchanged.
            string orgFilter = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FBEGINMATERIALID":
                case "FENDMATERIALID":
                case "FBEGINSTOCKID":
                case "FENDSTOCKID":
                    // These four lookups need a chosen organization. If selOrgId is empty, the
                    // user is warned and the lookup is cancelled before any filter is built.
                    if (selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择库存组织！", "016054000000430", SubSystemType.SCM), MessageBoxType.Advise);
                        e.Cancel = true;
                        return;
                    }
                    orgFilter = GetOrgFilter();
                    break;
            }

            // The organization condition is joined with AND, so an existing filter is kept.
            // Example: an existing filter A and a condition B give "A AND B".
            if (!string.IsNullOrEmpty(orgFilter))
            {
                if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                {
                    e.ListFilterParameter.Filter = orgFilter;
                }
                else
                {
                    e.ListFilterParameter.Filter += " AND " + orgFilter;
                }
            }
        }

        /// <summary>
        /// Applies the same organization rule as BeforeF7Select when a base-data value is set by
        /// number, so both ways of filling these four fields get the same condition.
        /// </summary>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            // Only base data fields are handled; any other field gets just the base call.
            if ((e.BaseDataField is BaseDataField))
            {
                string orgFilter = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINMATERIALID":
                    case "FENDMATERIALID":
                    case "FBEGINSTOCKID":
                    case "FENDSTOCKID":
                        // Here the entry is cancelled. The method warns and returns without adding
                        // the organization condition.
                        if (selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择库存组织！", "016054000000430", SubSystemType.SCM), MessageBoxType.Advise);
                            e.Cancel = true;
                            return;
                        }
                        orgFilter = GetOrgFilter();
                        break;
                }
                // Unlike BeforeF7Select, this uses IsNullOrWhiteSpace, so a filter made only of
                // blanks is replaced rather than extended.
                if (!string.IsNullOrWhiteSpace(orgFilter))
                {
                    if (string.IsNullOrWhiteSpace(e.Filter))
                    {
                        e.Filter = orgFilter;
                    }
                    else
                    {
                        e.Filter += " AND " + orgFilter;
                    }
                }
            }
        }

        /// <summary>
        /// Only FBTNOK is checked; every other button gets just the base handling.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    string errMsg = string.Empty;
                    if (!OkValidate(out errMsg))
                    {
                        this.View.ShowMessage(errMsg, MessageBoxOptions.OK, ResManager.LoadKDString("物料收发明细表", "016054000000477", SubSystemType.SCM), MessageBoxType.Advise);
                        // Setting Cancel stops the OK action after the message is shown.
                        e.Cancel = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Collects every failed check into one message instead of stopping at the first, so errMsg
        /// may hold two lines. Returns false if any check failed.
        /// </summary>
        private bool OkValidate(out string errMsg)
        {
            bool isValidate = true;
            StringBuilder strMsg = new StringBuilder();

            #region 在组织中选择时，组织为空时取全组织
            // Runs only when selOrgId is still empty but FStockOrgId holds a value. Each
            // comma-separated id (for example 100,200) becomes an Int64 key copied from dctAllOrg
            // into dctSelOrg; ids already present are skipped.
            if (selOrgId.Length == 0 && (this.View.Model.GetValue("FStockOrgId") != null && this.View.Model.GetValue("FStockOrgId").ToString().Trim().Length > 0))
            {
                selOrgId = this.View.Model.GetValue("FStockOrgId").ToString();
                List<string> lstOrgIds = selOrgId.Split(',').ToList<string>();
                foreach (string orgId in lstOrgIds)
                {
                    if (!dctSelOrg.ContainsKey(Convert.ToInt64(orgId)))
                    {
                        dctSelOrg.Add(Convert.ToInt64(orgId), dctAllOrg[Convert.ToInt64(orgId)]);
                    }
                }
            }
            #endregion

            //分级汇总
            if (Convert.ToBoolean(this.View.Model.GetValue("FGradeSummary")) && Convert.ToString(this.View.Model.GetValue("FSummaryBasis")).Length == 0)
            {
                // Convert.ToBoolean of null is false and Convert.ToString of null is empty, so an
                // unset FSummaryBasis counts as missing whenever FGradeSummary is ticked.
                strMsg.AppendLine(ResManager.LoadKDString("勾选了[分级汇总]，则必须选择[汇总依据]。", "016054000000433", SubSystemType.SCM));
                isValidate = false;
            }
            //会计区间，结束时间比开始时间晚
            DateTime dtStart = System.DateTime.Today;
            // A missing or blank begin date, and likewise end date, falls back to today, so
            // leaving both empty passes the date check.
            if (this.View.Model.GetValue("FBeginDate") != null && this.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0)
            {
                dtStart = System.Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            }
            DateTime dtEnd = System.DateTime.Today;
            if (this.View.Model.GetValue("FEndDate") != null && this.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0)
            {
                dtEnd = System.Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            }
            // Equal dates pass; only a start later than the end fails. The message shows the end
            // date first, then the start.
            if (System.DateTime.Compare(dtStart, dtEnd) > 0)
            {
                strMsg.AppendLine(string.Format(ResManager.LoadKDString("截止日期{0}必须大于等于起始日期{1}。", "016054000000434", SubSystemType.SCM), dtEnd.ToShortDateString(), dtStart.ToShortDateString()));
                isValidate = false;
            }
            // errMsg is an empty string when every check passes.
            errMsg = strMsg.ToString();
            return isValidate;
        }
    }
}

/*
 * Filter dialog for the distribution picking report. It narrows lookups by requesting
 * organization, material category range and outgoing department. When FOUTSTOCKLINE changes or a
 * tree node is clicked, the shared OutLineOrgDictionary is cleared and rebuilt. It gets a single
 * "HAVE" entry with the organization ids of the chosen lines, or a "NULL" entry when there are
 * none, and then InitOrgId is called for FOrgId. F7 lookups and values typed by number get extra
 * filter text: organization limits from selOrgId for materials, and distribution route ids of
 * FPickOrgId for departments. The parent form's user parameter key decides which fields are
 * enabled and which titles are shown. OK checks that the begin date is not after the end date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.CommonFilter;
using System.ComponentModel;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.Common;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Resource;
using System.Data;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 配送拣货客户端过滤插件
    /// </summary>
    [DisplayName("配送拣货汇总报表")]
    [Description("配送拣货汇总报表过滤框插件")]
    public class TALNOVEL_BA_PickListRptFilter : DiningFilterCommon
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }
        /// <summary>
        /// 值改变后事件
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FORGID":
                    // selOrgId is the comma-separated id string that the F7 handlers test for
                    // emptiness before building the organization filter.
                    selOrgId = Convert.ToString(e.NewValue);
                    base.SetDctSelOrgId();
                    break;
                case "FOUTSTOCKLINE":
                    // Clearing first keeps exactly one key, "HAVE" or "NULL", in the dictionary
                    // after each change.
                    OutLineOrgDictionary.Clear();
                    if (e.NewValue != null)
                    {
                        List<long> lstStockLineId = new List<long>();
                        // A multi-select field delivers a string array and a single value
                        // otherwise; for example, {"101","102"} becomes the ids 101 and 102.
                        if (e.NewValue.GetType().Name == "String[]")
                        {
                            foreach (string item in e.NewValue as string[])
                            {
                                lstStockLineId.Add(Convert.ToInt64(item));
                            }
                        }
                        else
                        {
                            lstStockLineId.Add(Convert.ToInt64(e.NewValue));
                        }
                        // An empty string array leaves the list empty and falls through to the
                        // "NULL" entry.
                        if (lstStockLineId.Count > 0)
                        {
                            OutLineOrgDictionary.Add("HAVE", CommonServiceHelper.GetOutStockLineOrgId(Context, lstStockLineId));
                        }
                        else
                        {
                            OutLineOrgDictionary.Add("NULL", null);
                        }
                    }
                    else
                        OutLineOrgDictionary.Add("NULL", null);
                    // The base organization setup is rerun after every department change so it
                    // sees the rebuilt dictionary.
                    base.InitOrgId("FOrgId", "FOrgId");
                    break;
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            //非多组织不允许选择
            if (!Context.IsMultiOrg)
            {
                // Passing null as the row targets the header field.
                this.View.StyleManager.SetEnabled("FOrgId", null, false);
            }
            // Opened from the picking list form, the filter locks bill type and view type and
            // shows the picking list title; opened from anywhere else, it locks the stock range
            // and outgoing department and shows the report title.
            if (this.View.ParentFormView.UserParameterKey == "JALMEREN_CD_PickList")
            {
                this.View.StyleManager.SetEnabled("FSourceBillType", null, false);  //单据类型
                this.View.StyleManager.SetEnabled("FRptType", null, false);  //视图类型
                this.View.SetInnerTitle(new LocaleValue(ResManager.LoadKDString("配送拣货单过滤框", "016061000001013", SubSystemType.BI)));
                this.View.SetFormTitle(new LocaleValue(ResManager.LoadKDString("配送拣货单过滤框", "016061000001013", SubSystemType.BI)));
            }
            else
            {
                this.View.StyleManager.SetEnabled("FBeginStockId", null, false);  //起始仓库
                this.View.StyleManager.SetEnabled("FEndStockId", null, false);  //截止仓库
                this.View.StyleManager.SetEnabled("FOutStockLine", null, false);  //出货部门
                this.View.SetInnerTitle(new LocaleValue(ResManager.LoadKDString("配送拣货报表过滤框", "016061000001013", SubSystemType.BI)));
                this.View.SetFormTitle(new LocaleValue(ResManager.LoadKDString("配送拣货报表过滤框", "016061000001013", SubSystemType.BI)));
            }
        }

        public override void TreeNodeClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            OutLineOrgDictionary.Clear();
            // Reads the department selection already in the model; lines without an
            // OutStockLine_id contribute 0.
            var value = this.View.Model.GetValue("FOutStockLine") as DynamicObjectCollection;
            if (value.Count > 0)
            {
                // Same rebuild as in DataChanged, but the ids come from the model collection
                // rather than the event value.
                OutLineOrgDictionary.Add("HAVE", CommonServiceHelper.GetOutStockLineOrgId(Context, value.Select(p => p.GetDynamicValue<long>("OutStockLine_id", 0)).ToList()));
            }
            else
            {
                OutLineOrgDictionary.Add("NULL", null);
            }

            //加载组织控制
            InitOrgId("FOrgId", "FOrgId");
        }


        /// <summary>
        /// F7字段值过滤
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            // Empty category numbers leave that end of the range open.
            string strCategoryBegin = "";
            string strCategoryEnd = "";
            string strFilter = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FBEGINMATERIALID":
                case "FENDMATERIALID":          //起始/截止物料
                    // Material lookups need a requesting organization; without one, the lookup is
                    // cancelled before it opens.
                    if (selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择要货组织！", "016054000000487", SubSystemType.BI));
                        e.Cancel = true;
                        return;
                    }
                    // GetOrgFilter supplies the organization part, and the category clause is
                    // appended to it with AND.
                    strFilter = GetOrgFilter();
                    if (this.View.Model.GetValue("FBeginCategoryID") != null)
                    {
                        DynamicObject dycat = this.View.Model.GetValue("FBeginCategoryID") as DynamicObject;
                        // Single quotes are doubled because the category number is placed inside a
                        // SQL string literal.
                        strCategoryBegin = dycat["NUMBER"].ToString().Replace("'", "''");
                    }
                    if (this.View.Model.GetValue("FEndCategoryID") != null)
                    {
                        DynamicObject dycat = this.View.Model.GetValue("FEndCategoryID") as DynamicObject;
                        strCategoryEnd = dycat["NUMBER"].ToString().Replace("'", "''");
                    }
                    // Only a begin number gives FNUMBER >= begin, only an end number gives FNUMBER
                    // <= end, and both give an inclusive BETWEEN; for example, "01" and "03" keep
                    // materials in categories 01 through 03.
                    if (strCategoryBegin != "" && strCategoryEnd == "")
                        strFilter += " AND " + string.Format(" FCATEGORYID IN (SELECT FCATEGORYID FROM T_BD_MATERIALCATEGORY WHERE FNUMBER>='{0}')", strCategoryBegin);
                    else if (strCategoryBegin == "" && strCategoryEnd != "")
                        strFilter += " AND " + string.Format(" FCATEGORYID IN (SELECT FCATEGORYID FROM T_BD_MATERIALCATEGORY WHERE FNUMBER<='{0}')", strCategoryEnd);
                    else if (strCategoryBegin != "" && strCategoryEnd != "")
                        strFilter += " AND " + string.Format(" FCATEGORYID IN (SELECT FCATEGORYID FROM T_BD_MATERIALCATEGORY WHERE FNUMBER BETWEEN '{0}' AND '{1}')", strCategoryBegin, strCategoryEnd);

                    break;
                case "FOUTSTOCKLINE":                //出货部门
                    // Department lookups require a stock organization and show only the
                    // distribution routes whose FDistributeOrgId is that organization.
                    var pickOrg = this.View.Model.GetValue("FPickOrgId");    //库存组织
                    if (pickOrg == null)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择库存组织！", "016054000000488", SubSystemType.BI));
                        e.Cancel = true;
                        return;
                    }
                    long id = (pickOrg as DynamicObject).GetDynamicValue<long>("ID", 0);
                    string sql = string.Format("SELECT FID FROM t_SCMS_DistributeRoute WHERE FDistributeOrgId = {0}  ", id);
                    DynamicObjectCollection dyc = DBUtils.ExecuteDynamicObject(Context, sql);
                    if (dyc.Count > 0)
                    {
                        // Route ids are joined with commas; for example, routes 5 and 7 give " fid
                        // IN (5,7)".
                        strFilter += string.Format(" fid IN ({0})", string.Join(",", dyc.Select(p => p.GetDynamicValue<long>("FID", 0)).ToList()));
                    }
                    else
                    {
                        // "1 = 0" matches no rows, so the lookup is empty when the organization
                        // has no routes.
                        strFilter += " 1 = 0 ";
                    }
                    break;

            }
            // The extra filter is joined with AND to any existing filter, so restrictions already
            // set stay in force.
            if (!string.IsNullOrEmpty(strFilter))
            {
                if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    e.ListFilterParameter.Filter = strFilter;
                else
                    e.ListFilterParameter.Filter += " AND " + strFilter;
            }
        }

        /// <summary>
        /// F7通过编码设置字段值过滤
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            // Only base data fields are filtered; any other field passes through unchanged.
            if (e.BaseDataField is BaseDataField)
            {
                string strFiler = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINMATERIALID":            //起始物料
                    case "FENDMATERIALID":              //截止物料
                    case "FBEGINCATEGORYID":            //起始物料分类
                    case "FENDCATEGORYID":
                        // Here the message is shown and the entry is cancelled before any
                        // organization filter is added.
                        if (selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择要货组织！", "016054000000487", SubSystemType.BI));
                            e.Cancel = true;
                            return;
                        }
                        // Unlike BeforeF7Select, this path applies only the organization filter to
                        // typed numbers and no category range; it also covers the two category
                        // fields.
                        strFiler = GetOrgFilter();
                        break;
                    case "FOUTSTOCKLINE":                //出货部门
                        var pickOrg = this.View.Model.GetValue("FPickOrgId");    //库存组织
                        if (pickOrg == null)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择库存组织！", "016054000000488", SubSystemType.BI));
                            e.Cancel = true;
                            return;
                        }
                        long id = (pickOrg as DynamicObject).GetDynamicValue<long>("ID", 0);
                        string sql = string.Format("SELECT FID FROM t_SCMS_DistributeRoute WHERE FDistributeOrgId = {0}  ", id);
                        DynamicObjectCollection dyc = DBUtils.ExecuteDynamicObject(Context, sql);
                        if (dyc.Count > 0)
                        {
                            strFiler += string.Format(" fid IN ({0})", string.Join(",", dyc.Select(p => p.GetDynamicValue<long>("FID", 0)).ToList()));
                        }
                        else
                        {
                            // As in the lookup, "1 = 0" rejects any typed department when the
                            // stock organization has no routes.
                            strFiler += "  1 = 0 ";
                        }
                        break;
                }
                if (!string.IsNullOrWhiteSpace(strFiler))
                {
                    // A null or whitespace-only existing filter is replaced rather than joined
                    // with AND.
                    if (e.Filter == null || e.Filter.Trim().Equals(""))
                        e.Filter = strFiler;
                    else
                        e.Filter += " AND " + strFiler;
                }
            }
        }
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            string result;
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    result = string.Empty;//校验错误消息

                    if (!OkValidate(out result))
                    {
                        // A failed check shows the collected messages under the report caption and
                        // cancels the click, so the dialog stays open.
                        this.View.ShowMessage(result, MessageBoxOptions.OK, ResManager.LoadKDString("配送拣货报表", "016054000000489", SubSystemType.BI), MessageBoxType.Notice);
                        e.Cancel = true;//取消默认事件 
                    }
                    break;
            }
        }
        /// <summary>
        /// 过滤条件输入正确性验证
        /// </summary>
        /// <param name="errMsg">输出为string</param>
        /// <returns>bool</returns>
        private bool OkValidate(out string errMsg)
        {
            bool result = true;
            StringBuilder strError = new StringBuilder();

            //1.起始日期不能大于截止日期
            DateTime beginDate = System.DateTime.Now;
            // Missing or blank dates fall back to the current date and time.
            var beginDateValue = this.View.Model.GetValue("FBeginDate");
            if (beginDateValue != null)
            {
                if (beginDateValue.ToString().Trim().Length > 0)
                {
                    beginDate = Convert.ToDateTime(beginDateValue);
                }
            }
            DateTime endDate = System.DateTime.Now;
            var endDateValue = this.View.Model.GetValue("FEndDate");
            if (endDateValue != null)
            {
                if (endDateValue.ToString().Trim().Length > 0)
                {
                    endDate = Convert.ToDateTime(endDateValue);
                }
            }
            // This is the only rule here: an end date equal to the begin date passes, while a
            // later begin date and time fails.
            if (beginDate.CompareTo(endDate) > 0)
            {
                strError.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期。", "016054000000429", SubSystemType.BI));
                result = false;
            }
            errMsg = strError.ToString();
            return result;
        }

    }
}

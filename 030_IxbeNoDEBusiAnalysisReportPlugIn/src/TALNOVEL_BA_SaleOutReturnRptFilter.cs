/*
 * Handles events for a sale-organisation report filter dialog on top of DiningFilterCommon.
 * Changing FSaleOrgId stores the value in the inherited selOrgId and calls SetDctSelOrgId, and the
 * lookups rely on that state. Material pickers require an organisation and get the GetOrgFilter()
 * condition plus an optional material-category range taken from the two category fields. Typed
 * material or category numbers get only the organisation condition. OK runs OkValidate on the date
 * range and cancels the click when the range is reversed.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using System;
using System.ComponentModel;
using System.Text;
using BOS = Kingdee.BOS;
using DE = IxbeNo.DE;


namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("配送销售出/退库汇总报表过滤框插件")]
    [DisplayName("配送销售出/退库汇总报表")]
    public class TALNOVEL_BA_SaleOutReturnRptFilter : DiningFilterCommon
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// 数据改变插件
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FSALEORGID":
                    // Convert.ToString maps a cleared (null) value to an empty string, which the
                    // Length checks below read as no sale organisation chosen.
                    selOrgId = Convert.ToString(e.NewValue);
                    SetDctSelOrgId();
                    break;
            }
        }
        public override void BeforeFilterGridF7Select(BeforeFilterGridF7SelectEventArgs e)
        {
            base.BeforeFilterGridF7Select(e);
        }
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // In a single-organisation context the sale organisation field is disabled after the
            // base class has bound data.
            if (!this.Context.IsMultiOrg)
            {
                this.View.StyleManager.SetEnabled("FSaleOrgId", null, false);
            }
        }
        /// <summary>
        /// 树型列表节点点击事件
        /// </summary>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // InitSaleOrgId is called after the base handler, on every tree node click.
            this.InitSaleOrgId();
        }

        /// <summary>
        /// 单据F7自定义过滤条件
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            string matCategoryNumberBegin = string.Empty;//起始物料分类编码
            string matCategoryNumberEnd = string.Empty;//截止物料分类编码
            string orgFilter = string.Empty;//销售组织过滤条件
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FBEGINMATERIALID":
                case "FENDMATERIALID":
                    // Both material pickers are cancelled with a notice while no sale organisation
                    // is chosen.
                    if (selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择销售组织！", "016054000000487", SubSystemType.MFG), MessageBoxType.Notice);
                        e.Cancel = true;
                        return;
                    }
                    orgFilter = GetOrgFilter();
                    // Each category bound is read only when its field holds a value. Its NUMBER
                    // has single quotes doubled, so a number a'b is embedded in the SQL literal as
                    // a''b.
                    if (this.View.Model.GetValue("FBeginCategoryID") != null)
                    {
                        DynamicObject dyItem = this.View.Model.GetValue("FBeginCategoryID") as DynamicObject;
                        matCategoryNumberBegin = dyItem["NUMBER"].ToString().Replace("'", "''");
                    }
                    if (this.View.Model.GetValue("FEndCategoryID") != null)
                    {
                        DynamicObject dyItem = this.View.Model.GetValue("FEndCategoryID") as DynamicObject;
                        matCategoryNumberEnd = dyItem["NUMBER"].ToString().Replace("'", "''");
                    }
                    // Three cases build the category condition: begin only gives FNUMBER >= begin,
                    // end only gives FNUMBER <= end, and both give BETWEEN begin AND end. With
                    // neither bound, nothing is added. Numbers compare as strings, so with begin
                    // '01' and end '02' the number '015' falls inside the range.
                    if (matCategoryNumberBegin != "" && matCategoryNumberEnd == "")
                    {
                        orgFilter += " AND " + string.Format(" FCATEGORYID IN (SELECT FCATEGORYID FROM T_BD_MATERIALCATEGORY WHERE FNUMBER>='{0}')", matCategoryNumberBegin);
                    }
                    else if (matCategoryNumberBegin == "" && matCategoryNumberEnd != "")
                    {
                        orgFilter += " AND " + string.Format(" FCATEGORYID IN (SELECT FCATEGORYID FROM T_BD_MATERIALCATEGORY WHERE FNUMBER<='{0}')", matCategoryNumberEnd);
                    }
                    else if (matCategoryNumberBegin != "" && matCategoryNumberEnd != "")
                    {
                        orgFilter += " AND " + string.Format(" FCATEGORYID IN (SELECT FCATEGORYID FROM T_BD_MATERIALCATEGORY WHERE FNUMBER BETWEEN '{0}' AND '{1}')", matCategoryNumberBegin, matCategoryNumberEnd);
                    }
                    break;
            }
            // Appending with AND keeps an existing picker filter X, which becomes "X AND " plus
            // the combined organisation and category condition.
            if (!string.IsNullOrEmpty(orgFilter))
            {
                if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                {
                    e.ListFilterParameter.Filter = orgFilter; ;
                }
                else
                {
                    e.ListFilterParameter.Filter += $" AND {orgFilter}";
                }
            }
        }

        /// <summary>
        /// 基础资料录入自定义过滤条件
        /// </summary>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            // The type test also rejects null, so only base-data fields are filtered here.
            if (e.BaseDataField is BaseDataField)
            {
                string orgIdFilter = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINMATERIALID":
                    case "FENDMATERIALID":
                    // Category fields get only the organisation condition here; the category range
                    // above is applied to the material pickers alone.
                    case "FBEGINCATEGORYID":
                    case "FENDCATEGORYID":
                        if (selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择销售组织！", "016054000000487", SubSystemType.MFG), MessageBoxType.Notice);
                            e.Cancel = true;
                            return;
                        }
                        orgIdFilter = GetOrgFilter();
                        break;
                }
                // Whitespace-only filters count as empty, so the condition replaces them instead
                // of being appended after " AND ".
                if (!string.IsNullOrWhiteSpace(orgIdFilter))
                {
                    if (string.IsNullOrWhiteSpace(e.Filter))
                    {
                        e.Filter = orgIdFilter;
                    }
                    else
                    {
                        e.Filter += $" AND {orgIdFilter}";
                    }
                }
            }
        }
        /// <summary>
        /// 菜单项点击事件
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    string errMessage = string.Empty;
                    // The error text is shown under the report title, and cancelling the click
                    // stops the OK action.
                    if (!this.OkValidate(out errMessage))
                    {
                        this.View.ShowMessage(errMessage, MessageBoxOptions.OK, ResManager.LoadKDString("配送销售出/退库汇总报表", "016054000000489", SubSystemType.MFG), MessageBoxType.Notice);
                        e.Cancel = true;
                        return;
                    }
                    break;
            }
        }
        /// <summary>
        /// 校验过滤条件是否允许参与取数
        /// </summary>
        private bool OkValidate(out string errMsg)
        {
            bool result = true;
            StringBuilder strMsg = new StringBuilder();

            // An empty date defaults to DateTime.Now. With both dates empty, beginDate is read
            // first, so it is not after endDate and the check passes. A future begin date with no
            // end date fails.
            DateTime beginDate = DateTime.Now;
            if (this.View.Model.GetValue("FBeginDate") != null && this.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0) beginDate = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            DateTime endDate = DateTime.Now;
            if (this.View.Model.GetValue("FEndDate") != null && this.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0) endDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            if (DateTime.Compare(beginDate, endDate) > 0)
            {
                strMsg.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期。", "016054000000429", SubSystemType.MFG));
                result = false;
            }

            // errMsg is always assigned and is empty when the range passes.
            errMsg = strMsg.ToString();
            return result;
        }
    }
}

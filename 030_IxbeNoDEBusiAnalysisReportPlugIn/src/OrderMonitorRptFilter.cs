/*
 * Drives the filter dialog of a store ordering monitor report. It limits two lookups by the chosen
 * organisation and checks the date range on OK. DataChanged stores the FStockOrgId value in the
 * inherited selOrgId and calls SetDctSelOrgId. The FOutStockLineId lookup is refused while
 * selOrgId is empty and is otherwise limited by status and by the ids in selOrgId, cleaned through
 * GetSafeOrgIds. The FOrgId lookup goes through the private GetOrgFilter, which narrows the
 * organisations in dctAllOrg to those owning the FOutStockLineId rows already chosen, using
 * CommonServiceHelper for that mapping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Common;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 描  述: 门店订货情况监控表过滤框插件
    /// </summary>
    [Description("门店订货情况监控表过滤框插件"), DisplayName("门店订货情况监控表")]
    public class OrderMonitorRptFilter : DiningFilterCommon
    {
        #region 表单绑定数据后触发
        /// <summary>
        /// 表单绑定数据后触发
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }
        #endregion

        #region 数据改变触发
        /// <summary>
        /// 数据改变触发
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Field keys are compared upper-cased, so each case label must be written in capitals.
            switch (e.Field.Key.ToUpperInvariant())
            {
                //库存组织
                case "FSTOCKORGID":
                    // Convert.ToString gives an empty string for a null value. Clearing the
                    // organisation therefore leaves selOrgId empty, and the FOutStockLineId
                    // lookups are refused until one is chosen again.
                    selOrgId = Convert.ToString(e.NewValue);
                    base.SetDctSelOrgId();
                    break;
                default:
                    break;
            }
        }
        #endregion
        #region 绑定数据后触发
        /// <summary>
        /// 绑定数据后触发
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // In a single-organisation account the stock organisation field is disabled; in
            // multi-organisation accounts it stays editable.
            if (base.Context.IsMultiOrg == false)
            {
                this.View.StyleManager.SetEnabled("FStockOrgId", null, false);
            }
        }
        #endregion
        #region TreeNode单击事件
        /// <summary>
        /// TreeNode单击事件
        /// </summary>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            #region 初始化单据类型的组织的默认值，原值是当前登录的组织
            // Called after the base handler on every tree node click, so the organisation is
            // initialised again each time the user switches node.
            InitStkOrgId();
            #endregion
        }
        #endregion

        #region 单据体F7选择之前发生
        /// <summary>
        ///单据体F7选择之前发生
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            string Filter = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FOUTSTOCKLINEID":
                    // Picking these rows needs an organisation first. The F7 is cancelled and the
                    // method returns before any filter is set.
                    if (this.selOrgId.Length == 0)
                    {
                        this.View.ShowMessage("请先选择配送组织！");
                        e.Cancel = true; return;
                    }
                    else
                    {
                        // Lists only rows with FDOCUMENTSTATUS 'C' and FFORBIDSTATUS 'A' whose
                        // FDistributeOrgId is among the selected ids. The ids pass through
                        // GetSafeOrgIds, so only numeric entries reach the SQL text.
                        Filter = string.Format(" FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' AND FDistributeOrgId IN ({0}) ", this.GetSafeOrgIds());
                    }
                    break;
                case "FORGID":
                    // No selected organisation is required here. The one-argument private overload
                    // is called, not the inherited parameterless one, and it hands back the empty
                    // Filter when no organisation is left.
                    Filter = this.GetOrgFilter(Filter);
                    break;
                default:
                    break;
            }
            // The new condition is joined with AND onto the list's existing filter. Existing A
            // plus new B gives "A AND B"; an empty existing filter just becomes B.
            if (!string.IsNullOrEmpty(Filter))
            {
                if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                {
                    e.ListFilterParameter.Filter = Filter;
                }
                else
                {
                    e.ListFilterParameter.Filter += " AND " + Filter;
                }
            }
        }
        #endregion
        #region 辅助资料、基础资料F7根据编码设值前事件
        /// <summary>
        /// 辅助资料、基础资料F7根据编码设值前事件
        /// </summary>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            // Applies the same rules when a number is typed rather than picked, so both ways of
            // entering a value are limited alike.
            base.BeforeSetItemValueByNumber(e);
            // Only base data fields are handled; other field types get just the base processing.
            if (e.BaseDataField is BaseDataField)
            {
                string Filter = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FOUTSTOCKLINEID":
                        if (this.selOrgId.Length == 0)
                        {
                            this.View.ShowMessage("请先选择配送组织！");
                            e.Cancel = true; return;
                        }
                        else
                        {
                            Filter = string.Format(" FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' AND FDistributeOrgId IN ({0}) ", this.GetSafeOrgIds());
                        }
                        break;
                    case "FORGID":
                        Filter = this.GetOrgFilter(Filter);
                        break;
                    default:
                        break;
                }
                // IsNullOrWhiteSpace means an existing filter made only of spaces is replaced
                // rather than appended to.
                if (!string.IsNullOrWhiteSpace(Filter))
                {
                    if (string.IsNullOrWhiteSpace(e.Filter))
                    {
                        e.Filter = Filter;
                    }
                    else
                    {
                        e.Filter += " AND " + Filter;
                    }
                }
            }
        }
        #endregion
        #region 按钮事件
        /// <summary>
        /// 按钮事件
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            switch (e.Key.ToUpperInvariant())
            {
                //确定
                case "FBTNOK":
                    string errMsg = string.Empty;
                    // On failure the message is shown and Cancel is set, so the OK click does not
                    // go on with an invalid date range.
                    if (!this.OkValidate(out errMsg))
                    {
                        this.View.ShowMessage(errMsg, MessageBoxOptions.OK, "门店订货情况监控表");
                        e.Cancel = true; return;
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion
        #region 私有方法
        #region 确定按钮验证
        /// <summary>
        /// 确定按钮验证
        /// </summary>
        /// <param name="errMsg">输出信息</param>
        /// <returns>验证结果</returns>
        private bool OkValidate(out string errMsg)
        {
            bool success = true;
            StringBuilder sbErrMsg = new StringBuilder();
            // A missing or blank date counts as the current time. An empty begin date with an end
            // date of yesterday fails; equal dates pass.
            DateTime beginDate = System.DateTime.Now;
            if (this.View.Model.GetValue("FBeginDate") != null && this.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0)
            {
                beginDate = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            }
            // When both dates are blank, begin is read from the clock before end, so the check
            // passes.
            DateTime endDate = System.DateTime.Now;
            if (this.View.Model.GetValue("FEndDate") != null && this.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0)
            {
                endDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            }
            if (DateTime.Compare(beginDate, endDate) > 0)
            {
                sbErrMsg.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期。", "016054000000429", SubSystemType.NONE));
                success = false;
            }
            // errMsg is an empty string when validation succeeds.
            errMsg = sbErrMsg.ToString();
            return success;
        }
        #endregion

        #region 获取组织过滤条件
        /// <summary>
        /// 获取组织过滤条件
        /// </summary>
        private string GetOrgFilter(string Filter)
        {
            // Starts from every key of dctAllOrg, so when no rows are chosen the filter lists all
            // of those organisations, for example " FOrgId IN (1,2,3)".
            List<long> outStockOrgIds = this.dctAllOrg.Keys.ToList();//子系统下的全部库存组织
            DynamicObjectCollection outStockLinesCols = this.Model.GetValue("FOutStockLineId") as DynamicObjectCollection;//分录行
            // When rows are chosen, each row's OutStockLineId_Id (0 when missing) is mapped to its
            // organisation and only organisations in both sets remain. Keys {1,2,3} and line
            // organisations {2,5} leave {2}; Intersect also drops duplicates.
            if (outStockLinesCols.Count > 0)
            {
                List<long> lines = outStockLinesCols.Select(p => CommonExpand.GetDynamicValue<long>(p, "OutStockLineId_Id", 0)).ToList();//外购入库单分录内码集合
                List<long> orgIds = CommonServiceHelper.GetOutStockLineOrgId(this.Context, lines);//已选分录所属的组织内码集合
                outStockOrgIds = outStockOrgIds.Intersect(orgIds).ToList();
            }
            // If nothing remains, for instance when no chosen row belongs to an organisation in
            // dctAllOrg, the incoming Filter is returned unchanged and no organisation condition
            // is added.
            if (outStockOrgIds.Count > 0)
            {
                Filter = string.Format(" FOrgId IN ({0})", string.Join(",", outStockOrgIds));//已选择的组织集合
            }
            return Filter;
        }
        #endregion

        #region 获取已选组织内码
        /// <summary>
        /// 获取已选组织内码，仅保留数值
        /// </summary>
        private string GetSafeOrgIds()
        {
            long orgId;
            // Splits selOrgId on commas, trims each part and keeps only parts that parse as long,
            // then joins them back with commas: "100, 101,x" becomes "100,101". orgId only
            // receives TryParse's output and is not read.
            return string.Join(",", this.selOrgId.Split(',').Select(p => p.Trim()).Where(p => long.TryParse(p, out orgId)));
        }
        #endregion

        #endregion
    }
}

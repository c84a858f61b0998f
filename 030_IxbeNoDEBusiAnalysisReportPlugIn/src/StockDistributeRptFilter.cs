/*
 * Filter-form handlers for a stock distribution report, built on DiningFilterCommon, whose
 * selOrgId string, dctSelOrg and dctAllOrg collections and helper methods they share. Changing
 * FApplyOrgId stores the new value in selOrgId and calls SetDctSelOrgId, and tree clicks call
 * InitStkOrgId. Lookups for the begin and end material and stock fields, whether by list selection
 * or by typed number, are refused while selOrgId is empty. Otherwise they get the inherited
 * organization filter, joined to any existing filter with AND. Clicking FBTNOK runs OkValidate,
 * which can fill selOrgId from FStockOrgId and checks the summary basis and date order; on failure
 * the click is cancelled with a message.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Metadata;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("物料存储分布情况过滤界面插件")]
    public class StockDistributeRptFilter : DiningFilterCommon
    {
        /// <summary>
        /// Subsystem argument for every ResManager.LoadKDString call in this class.
        /// </summary>
        private const SubSystemType ResourceSubSystem = (SubSystemType)13;

        /// <summary>
        /// 界面加载
        /// </summary>
        /// <param name="e"></param>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ////隐藏参数选项卡下的页签
            this.View.StyleManager.SetVisible("FTab_P21", null, false);
        }
        /// <summary>
        /// 当字段值发生变化后触发此事件
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Field keys are upper-cased with the invariant culture, so the case label matches
            // however the key is cased; only FAPPLYORGID is handled.
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FAPPLYORGID": //主营业务组织
                    // Convert.ToString turns a cleared (null) value into an empty string. Clearing
                    // the organization therefore leaves selOrgId with length 0, and the material
                    // and stock lookups below refuse to open until an organization is chosen
                    // again.
                    this.selOrgId = Convert.ToString(e.NewValue);
                    this.SetDctSelOrgId();
                    break;
            }
        }
        /// <summary>
        /// 绑定数据之后触发的事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            if (!base.Context.IsMultiOrg)
            {
                this.View.StyleManager.SetEnabled("FApplyOrgId", null, false); // 当为单组织时，设置主营业务组织不可修改
            }
        }
        /// <summary>
        /// 树单击事件
        /// </summary>
        /// <param name="e"></param>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            this.InitStkOrgId();
        }
        /// <summary>
        /// F7选择基础资料之前触发
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            string filter = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FBEGINMATERIALID":
                case "FENDMATERIALID":
                case "FBEGINSTOCKID":
                case "FENDSTOCKID":
                    // All four lookup fields share one guard: while selOrgId is empty, a message
                    // is shown and e.Cancel stops the list from opening.
                    if (this.selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择库存组织！", "016054000000430", ResourceSubSystem, new object[0]));
                        e.Cancel = true;
                        return;
                    }
                    filter = this.GetOrgFilter();
                    break;
                default:
                    break;
            }
            // The organization condition is added to any filter already on the list rather than
            // replacing it: an existing filter A becomes A AND the organization filter, and an
            // empty filter is simply set to it.
            if (!string.IsNullOrEmpty(filter))
            {
                if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                {
                    e.ListFilterParameter.Filter = filter;
                }
                else
                {
                    e.ListFilterParameter.Filter += " AND " + filter;
                }
            }
        }
        /// <summary>
        /// 根据编码设置基础资料字段值前触发
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            if (e.BaseDataField is BaseDataField)
            {
                string filter = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINMATERIALID":
                    case "FENDMATERIALID":
                    case "FBEGINSTOCKID":
                    case "FENDSTOCKID":
                        // With no organisation chosen, a message is shown and the typed number is
                        // cancelled.
                        if (this.selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择库存组织！", "016054000000430", ResourceSubSystem, new object[0]));
                            e.Cancel = true;
                            return;
                        }
                        filter = base.GetOrgFilter();
                        break;

                    default:
                        break;
                }
                // Unlike the F7 path, this check uses IsNullOrWhiteSpace, so an existing filter
                // made only of spaces is replaced rather than extended.
                if (!string.IsNullOrWhiteSpace(filter))
                {
                    if (string.IsNullOrWhiteSpace(e.Filter))
                    {
                        e.Filter = filter;
                    }
                    else
                        e.Filter += " AND " + filter;
                }
            }
        }
        /// <summary>
        /// 单击按钮之后触发
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    string errMsg = string.Empty;
                    // OkValidate reports every failed check at once through errMsg. Cancelling the
                    // click keeps the filter form open so the values can be corrected.
                    if (!this.OkValidate(out errMsg))
                    {
                        this.View.ShowMessage(errMsg, MessageBoxOptions.OK, ResManager.LoadKDString("配送毛利率报表", "016054000000431", ResourceSubSystem, new object[0]));
                        e.Cancel = true;
                        return;
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 确认验证
        /// </summary>
        /// <param name="errMsg">错误信息</param>
        /// <returns></returns>
        private bool OkValidate(out string errMsg)
        {
            // Each failed check appends one line to sb and clears erVali, so later checks still
            // run and the message lists every problem found.
            bool erVali = true;
            var sb = new StringBuilder();
            //当直接点击确定时，加载库存组织
            if (this.selOrgId.Length == 0 && this.View.Model.GetValue("FStockOrgId") != null && this.View.Model.GetValue("FStockOrgId").ToString().Trim().Length > 0)
            {
                this.selOrgId = this.View.Model.GetValue("FStockOrgId").ToString();
                // FStockOrgId is read as a comma-separated id list. For example, "100,101" splits
                // into two pieces, and each is converted with Convert.ToInt64 and copied from
                // dctAllOrg into dctSelOrg unless already present. A piece that is not a whole
                // number makes Convert.ToInt64 throw.
                var orgIds = this.selOrgId.Split(',').ToList<string>();
                foreach (string org in orgIds)
                {
                    if (!this.dctSelOrg.ContainsKey(Convert.ToInt64(org)))
                    {
                        this.dctSelOrg.Add(Convert.ToInt64(org), this.dctAllOrg[Convert.ToInt64(org)]);
                    }
                }
            }
            //验证基础属性信息
            //分级汇总时汇总依据必须录入
            if (Convert.ToBoolean(this.View.Model.GetValue("FGradeSummary")) && Convert.ToString(this.View.Model.GetValue("FSummaryBasis")).Length == 0)
            {
                sb.AppendLine(ResManager.LoadKDString("勾选了[分级汇总]，则必须选择[汇总依据]。", "016054000000433", ResourceSubSystem, new object[0]));
                erVali = false;
            }
            ////结束日期必须大于等于开始日期
            DateTime startDate = DateTime.Today;
            if (this.View.Model.GetValue("FBeginDate") != null && this.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0)
            {
                startDate = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            }
            DateTime endDate = DateTime.Today;
            if (this.View.Model.GetValue("FEndDate") != null && this.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0)
            {
                endDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            }
            // Only a start date strictly later than the end date fails; equal dates pass.
            if (DateTime.Compare(startDate, endDate) > 0)
            {
                // The format arguments are the end date for {0} and the start date for {1}, both
                // printed with ToShortDateString in the current culture.
                sb.AppendLine(string.Format(ResManager.LoadKDString("截止日期{0}必须大于等于起始日期{1}。", "016054000000434", ResourceSubSystem, new object[0]), endDate.ToShortDateString(), startDate.ToShortDateString()));
                erVali = false;
            }
            // errMsg is always assigned, and it is an empty string when every check passed.
            errMsg = sb.ToString();
            return erVali;
        }
    }
}

/*
 * Drives the filter dialog of the supplier inbound direct-transfer summary. Changes to
 * FPurchaseOrgId are stored in the inherited selOrgId after the base change handling has run, and
 * SetDctSelOrgId is called next. Tree-node clicks re-run InitPurOrgId. The organisation field is
 * disabled when the context is not multi-organisation. OK is refused only when the begin date is
 * later than the end date.
 */
using System;
using System.Text;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using IxbeNo.SCM.Stock.Report.PlugIn;
using Kingdee.BOS.Core.DynamicForm; 

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 供应商入库直拨汇总表过滤条件插件
    /// </summary>
    [Description("供应商入库直拨汇总表过滤条件框插件")]
    public class ProviderInDirectSumRptFilter : DiningFilterCommon
    {
        /// <summary>
        /// 参数初始化处理
        /// </summary>
        /// <param name="e"></param>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FPURCHASEORGID":
                    // A null new value becomes an empty string. selOrgId is assigned before
                    // SetDctSelOrgId is called.
                    base.selOrgId = Convert.ToString(e.NewValue);
                    this.SetDctSelOrgId();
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
            if (!base.Context.IsMultiOrg)
            {
                // In a single-organisation context the user cannot change the purchasing
                // organisation.
                View.StyleManager.SetEnabled("FPurchaseOrgId", null, false);
            }
        }

        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            this.InitPurOrgId();
        }

        /// <summary>
        /// 按钮单击处理
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            switch (Convert.ToString(e.Key).ToUpperInvariant())
            {
                case "FBTNOK":
                    var vMsg = string.Empty;
                    if (!this.OkValidate(out vMsg))
                    {
                        this.View.ShowMessage(vMsg, MessageBoxOptions.OK, "供应商入库直拨汇总表，过滤条件校验不通过！", MessageBoxType.Notice);
                        // Cancelling the OK click stops it from going on while the date check
                        // fails.
                        e.Cancel = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// 点击确定按钮前检验过滤条件的输入
        /// </summary>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        private bool OkValidate(out string errMsg)
        {
            var retVal = true;
            var sbErrMsg = new StringBuilder();

            // Blank or missing dates default to the current time. The end default is read later,
            // so two blank dates pass the check below.
            var dtBegin = DateTime.Now;
            if (this.View.Model.GetValue("FBeginDate") != null &&
                !this.View.Model.GetValue("FBeginDate").ToString().Trim().Length.Equals(0))
            {
                dtBegin = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            }

            var dtEnd = DateTime.Now;
            if (this.View.Model.GetValue("FEndDate") != null &&
                !this.View.Model.GetValue("FEndDate").ToString().Trim().Length.Equals(0))
            {
                dtEnd = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            }

            // This is the only check here: there is no organisation requirement and no month
            // limit, unlike the monthly price report.
            if (DateTime.Compare(dtBegin, dtEnd) > 0)
            {
                sbErrMsg.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期。", "004024030000919", SubSystemType.SCM));
                retVal = false;
            }
            // errMsg is empty when the check passes.
            errMsg = sbErrMsg.ToString();
            return retVal;
        }
    }
}

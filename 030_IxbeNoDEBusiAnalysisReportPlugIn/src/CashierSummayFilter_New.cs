/*
 * Filter-form client plug-in for the cashier summary report, built on DiningFilterCommon. Choosing
 * organisations in FOrgIdMul updates the shared selOrgId string, calls SetDctSelOrgId and copies
 * the selected ids into FOrgId. Date, period, floor, room and station lookups and typed numbers
 * are refused until an organisation is chosen, and typed numbers also receive the GetOrgFilter
 * condition. When OK is clicked, OkValidate first rebuilds selOrgId and dctSelOrg from FOrgId if
 * selOrgId is still empty. It then checks the graded-summary option and the date range, and
 * reports every failure in one message.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("收银员汇总报表过滤客户端插件（新）")]
    public class CashierSummayFilter_New : DiningFilterCommon
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// 数据更新事件
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            // Here the base handler runs before selOrgId changes, so it still sees the previous
            // selection.
            base.DataChanged(e);
            string propertyName = e.Field.Key.ToUpperInvariant();
            DynamicObjectCollection orgData;
            switch (propertyName)
            {
                #region 切换组织
                case "FORGIDMUL":
                    // The new value becomes a comma list: {"100","101"} gives "100,101", a single
                    // value gives its ToString(), and null gives an empty string.
                    selOrgId = e.NewValue == null ? string.Empty : (e.NewValue.GetType().Name == "String[]" ? string.Join(",", ((string[])e.NewValue)) : e.NewValue.ToString());
                    // SetDctSelOrgId is called only after selOrgId holds the new list.
                    SetDctSelOrgId();
                    orgData = (DynamicObjectCollection)this.View.Model.GetValue("FOrgIdMul");
                    // FOrgId is set to the FOrgIdMul_Id of each selected row joined by commas,
                    // e.g. "100,101".
                    this.View.Model.SetValue("FOrgId", string.Join(",", orgData.Select(x => x["FOrgIdMul_Id"])));
                    break;
                    #endregion
            }

        }

        /// <summary>
        /// 视图绑定值完成后事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // In a single-organisation context the organisation picker is disabled.
            if (!this.Context.IsMultiOrg)
            {
                this.View.StyleManager.SetEnabled("FOrgIdMul", null, false);
            }
        }

        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            InitMultOrgId(true);
        }

        /// <summary>
        /// F7选择前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            string filterStr = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    // The existing list filter is kept and the organisation limit is appended with
                    // AND, e.g. "A" and lstOrg {1, 2} give "A AND  FORGID IN (1,2)".
                    if (!String.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter += " AND ";
                    }
                    e.ListFilterParameter.Filter += string.Format(" FORGID IN ({0})", string.Join(",", lstOrg));
                    break;
                case "FBEGINDATE":
                case "FENDDATE":
                case "FBEGINPERIODID":
                case "FENDPERIODID":
                case "FBEGINFLOORID":
                case "FENDFLOORID":
                case "FBEGINROOMID":
                case "FENDROOMID":
                case "FBEGINSTATIONID":
                case "FENDSTATIONID":
                    // In the F7 path these ten fields are only gated; no organisation condition is
                    // added to the list filter.
                    if (selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "", SubSystemType.REPORTCENTER), MessageBoxType.Notice);
                        e.Cancel = true;
                    }
                    break;
            }

        }

        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);

            if (e.BaseDataField is Kingdee.BOS.Core.Metadata.FieldElement.BaseDataField)
            {
                string filterStr = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINDATE":
                    case "FENDDATE":
                    case "FENDCASHIERID":
                    case "FBEGINPERIODID":
                    case "FENDPERIODID":
                    case "FBEGINFLOORID":
                    case "FENDFLOORID":
                    case "FBEGINROOMID":
                    case "FENDROOMID":
                    case "FBEGINSTATIONID":
                    case "FENDSTATIONID":
                        // Eleven keys, including FENDCASHIERID, are gated here, and each one that
                        // passes gets the GetOrgFilter condition.
                        if (selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "", SubSystemType.REPORTCENTER), MessageBoxType.Notice);
                            // Shows the notice, cancels the typed value and returns without touching e.Filter.
                            e.Cancel = true;
                            return;
                        }
                        filterStr = GetOrgFilter();
                        break;
                }
                // Keys outside the case list leave filterStr empty, so e.Filter is left as it was.
                if (!string.IsNullOrWhiteSpace(filterStr))
                {
                    if (string.IsNullOrWhiteSpace(e.Filter))
                    {
                        e.Filter = filterStr;
                    }
                    else
                    {
                        e.Filter = e.Filter + " AND " + filterStr;
                    }
                }
            }
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);

            switch (e.Key.ToUpperInvariant())
            {
                // Only the OK button is validated; a failure shows the collected messages and
                // cancels the click.
                case "FBTNOK":
                    {
                        string errMsg = string.Empty;
                        if (!OkValidate(out errMsg))
                        {
                            this.View.ShowMessage(errMsg, MessageBoxOptions.OK, ResManager.LoadKDString("收银员汇总报表", "", SubSystemType.REPORTCENTER), MessageBoxType.Notice);
                            e.Cancel = true;
                        }
                    }
                    break; ;
            }
        }
        /// <summary>
        /// 单据提交前要进行主动验证
        /// </summary>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        private bool OkValidate(out string errMsg)
        {
            bool isOk = true;
            StringBuilder strBuilder = new StringBuilder();
            // If selOrgId is still empty but FOrgId holds ids, selOrgId is taken from FOrgId. Each
            // id is then added to dctSelOrg with its entry from dctAllOrg, so the two stay in
            // step.
            if (selOrgId.Length == 0
                && this.View.Model.GetValue("FOrgId") != null
                && this.View.Model.GetValue("FOrgId").ToString().Trim().Length > 0)
            {
                this.selOrgId = this.View.Model.GetValue("FOrgId").ToString();
                // Ids are split on commas and converted with Convert.ToInt64, so "100,101" gives
                // keys 100 and 101. A repeated id such as "100,100" is added only once because of
                // the ContainsKey check. A non-numeric part makes Convert.ToInt64 throw
                // FormatException.
                List<string> selOrgIdList = selOrgId.Split(',').ToList();
                foreach (string i in selOrgIdList)
                {
                    if (!dctSelOrg.ContainsKey(Convert.ToInt64(i)))
                    {
                        dctSelOrg.Add(Convert.ToInt64(i), dctAllOrg[Convert.ToInt64(i)]);
                    }
                }
            }
            // A summary basis is required only when graded summary is ticked. A null
            // FSummaryBasis counts as empty.
            if (Convert.ToBoolean(this.View.Model.GetValue("FGradeSummary")) && Convert.ToString(this.View.Model.GetValue("FSummaryBasis")).Length == 0)
            {
                strBuilder.AppendLine(ResManager.LoadKDString("勾选了[分级汇总]，则必须选择[汇总依据]。", "016054000000433", SubSystemType.HS));
                isOk = false;
            }
            //判断起始日期要小于截止日期
            DateTime beginDate = DateTime.Today;
            if (this.View.Model.GetValue("FBeginDate") != null && this.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0)
            {
                beginDate = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            }

            DateTime endDate = DateTime.Today;
            if (this.View.Model.GetValue("FEndDate") != null && this.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0)
            {
                endDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            }

            // Equal dates pass. On failure, the message is filled with both dates formatted by
            // ToShortDateString.
            if (DateTime.Compare(beginDate, endDate) > 0)
            {
                strBuilder.AppendLine(string.Format(ResManager.LoadKDString("截止日期{0}必须大于等于起始日期{1}。", "016054000000434", SubSystemType.HS),
                    beginDate.ToShortDateString(), endDate.ToShortDateString()));
                isOk = false;
            }
            // Each failed check adds its own line, so a missing summary basis and a reversed range
            // are reported together.
            errMsg = strBuilder.ToString();
            return isOk;
        }
    }
}

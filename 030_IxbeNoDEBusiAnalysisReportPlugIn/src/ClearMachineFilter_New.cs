/*
 * Filter-form client plug-in for the clear-machine shift report, built on DiningFilterCommon.
 * Choosing organisations in FOrgIdMul updates selOrgId, calls SetDctSelOrgId and mirrors the ids
 * into FOrgId. Date, floor and station lookups and typed numbers are refused while selOrgId is
 * empty. FREPORTTYPEID enables FBeginMoreCont only for report type "2" and clears it for any other
 * type, and AfterBindData starts that field disabled. OkValidate can rebuild selOrgId and
 * dctSelOrg from FOrgId, then requires an organisation, a summary basis when graded summary is
 * ticked, and a begin date not later than the end date.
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
    [Description("清机转更报表过滤客户端插件（新）")]
    public class ClearMachineFilter_New : DiningFilterCommon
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
            // The base handler runs first, before selOrgId reflects the new value.
            base.DataChanged(e);
            string propertyName = e.Field.Key.ToUpperInvariant();
            DynamicObjectCollection orgData;
            switch (propertyName)
            {
                #region 切换组织
                case "FORGIDMUL":
                    // The new value is stored as a comma list: a string[] {"5","6"} gives "5,6",
                    // another value gives its ToString(), and null gives an empty string.
                    selOrgId = e.NewValue == null ? string.Empty : (e.NewValue.GetType().Name == "String[]" ? string.Join(",", ((string[])e.NewValue)) : e.NewValue.ToString());
                    // SetDctSelOrgId runs only once selOrgId already holds the new list.
                    SetDctSelOrgId();
                    orgData = (DynamicObjectCollection)this.View.Model.GetValue("FOrgIdMul");
                    // FOrgId is rebuilt by joining each selected row's FOrgIdMul_Id with commas.
                    this.View.Model.SetValue("FOrgId", string.Join(",", orgData.Select(x => x["FOrgIdMul_Id"])));
                    break;
                #endregion
                case "FREPORTTYPEID":
                    // The new value is compared as text, so both the number 2 and the string "2"
                    // enable FBeginMoreCont. Any other type disables the field and clears it to an
                    // empty string, so no value is left over after switching away from type "2".
                    if ("2" == e.NewValue.ToString())
                    {
                        this.View.StyleManager.SetEnabled("FBeginMoreCont", null, true);
                    }
                    else
                    {
                        this.View.StyleManager.SetEnabled("FBeginMoreCont", null, false);
                        this.View.Model.SetValue("FBeginMoreCont", "");
                    }
                    break;
            }

        }

        /// <summary>
        /// 菜单事件
        /// </summary>
        /// <param name="e"></param>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            InitMultOrgId(true);
        }

        /// <summary>
        /// 视图绑定值完成后事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // With a single organisation the FOrgIdMul picker is disabled.
            if (!this.Context.IsMultiOrg)
            {
                this.View.StyleManager.SetEnabled("FOrgIdMul", null, false);
            }
            // FBeginMoreCont always starts disabled after binding. In this class only a later
            // change of FREPORTTYPEID to "2" enables it.
            this.View.StyleManager.SetEnabled("FBeginMoreCont", null, false);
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
                    // The organisation limit is appended to any existing list filter with AND,
                    // e.g. "A" and lstOrg {5} give "A AND  FORGID IN (5)".
                    if (!String.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter += " AND ";
                    }
                    e.ListFilterParameter.Filter += string.Format(" FORGID IN ({0})", string.Join(",", lstOrg));
                    break;
                case "FBEGINDATE":
                case "FENDDATE":
                case "FBEGINFLOORID":
                case "FENDFLOORID":
                case "FBEGINSTATIONID":
                case "FENDSTATIONID":
                    // These six F7 lookups are only gated; with an organisation chosen they open
                    // with their list filter unchanged.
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
                    case "FBEGINFLOORID":
                    case "FENDFLOORID":
                    case "FBEGINSTATIONID":
                    case "FENDSTATIONID":
                        // Typed numbers for the same six keys are gated, and once allowed they get
                        // the GetOrgFilter condition.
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
                // Other keys leave filterStr empty, and a blank e.Filter is replaced rather than
                // prefixed with AND.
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
                // Only FBTNOK is validated. Failure shows all collected messages and cancels the
                // click.
                case "FBTNOK":
                    {
                        string errMsg = string.Empty;
                        if (!OkValidate(out errMsg))
                        {
                            this.View.ShowMessage(errMsg, MessageBoxOptions.OK, ResManager.LoadKDString("清机转更报表", "", SubSystemType.REPORTCENTER), MessageBoxType.Notice);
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

            // When selOrgId is empty but FOrgId holds ids, selOrgId is taken from FOrgId and
            // dctSelOrg is filled with each id's entry from dctAllOrg.
            if (this.selOrgId.Length == 0
                && this.View.Model.GetValue("FOrgId") != null
                && this.View.Model.GetValue("FOrgId").ToString().Trim().Length > 0)
            {
                this.selOrgId = this.View.Model.GetValue("FOrgId").ToString();
                // "5,6" gives keys 5 and 6; a repeated id such as "5,5" is added once thanks to
                // ContainsKey. A non-numeric part makes Convert.ToInt64 throw FormatException.
                List<string> selOrgIdList = selOrgId.Split(',').ToList();
                foreach (string i in selOrgIdList)
                {
                    if (!dctSelOrg.ContainsKey(Convert.ToInt64(i)))
                    {
                        dctSelOrg.Add(Convert.ToInt64(i), dctAllOrg[Convert.ToInt64(i)]);
                    }
                }
            }
            // This check runs after the rebuild, so organisations present only in FOrgId still
            // satisfy it. Only when both selOrgId and FOrgId are empty is the query refused.
            if (selOrgId.Length == 0)
            {
                strBuilder.AppendLine(ResManager.LoadKDString("请至少选择一个组织来进行报表查询。", "", SubSystemType.REPORTCENTER));
                isOk = false;
            }
            // A summary basis is required only when graded summary is ticked. FSummaryBasis is
            // read with Convert.ToString, so a null value counts as empty.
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

            // Equal dates pass. On failure, both dates are written into the message with
            // ToShortDateString.
            if (DateTime.Compare(beginDate, endDate) > 0)
            {
                strBuilder.AppendLine(string.Format(ResManager.LoadKDString("截止日期{0}必须大于等于起始日期{1}。", "016054000000434", SubSystemType.HS),
                    beginDate.ToShortDateString(), endDate.ToShortDateString()));
                isOk = false;
            }
            // errMsg holds one line for each failed check, so an empty organisation, a missing
            // summary basis and a reversed range can all be reported at once.
            errMsg = strBuilder.ToString();
            return isOk;
        }
    }
}

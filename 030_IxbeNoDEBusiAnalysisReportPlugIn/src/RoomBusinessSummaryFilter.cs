/*
 * Drives the filter dialog of the room business summary report, where several organisations can be
 * chosen at once. Changes to FOrgIdMul turn the selection into a comma-separated selOrgId, call
 * SetDctSelOrgId and copy the chosen IDs into FOrgId. The organisation lookup is limited to the
 * IDs in lstOrg. The date, floor, room-type and room fields are refused while no organisation is
 * chosen, and typed numbers for them also get GetOrgFilter's condition. OK runs OkValidate, which
 * may rebuild the selection from FOrgId before checking the summary options and the date order.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 房台营业汇总报表过滤客户端插件
    /// </summary>
    [Description("房台营业汇总报表过滤客户端插件")]
    public class RoomBusinessSummaryFilter : DiningFilterCommon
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
            // The base change handling runs before selOrgId is updated here.
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    // 这一行是这么来的 (0,1,2),这一行是组合起来的
                    selOrgId = e.NewValue == null ? string.Empty : (e.NewValue.GetType().Name == "String[]" ? string.Join(",", (e.NewValue as string[])) : e.NewValue.ToString());
                    // A string array such as {"1","2"} becomes "1,2"; any other value uses its
                    // ToString, and null becomes empty. SetDctSelOrgId is called once selOrgId
                    // holds the new list.
                    this.SetDctSelOrgId();
                    var orgIds = this.View.Model.GetValue("FOrgIdMul") as DynamicObjectCollection;
                    // FOrgId receives the FOrgIdMul_Id of each selected item joined by commas. For
                    // example, IDs 100 and 101 give "100,101", and OkValidate later reads this
                    // value back.
                    this.View.Model.SetValue("FOrgId", string.Join(",", orgIds.Select(x => x["FOrgIdMul_Id"])));
                    break;
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            if (!base.Context.IsMultiOrg)
            {
                // In a single-organisation context the user cannot change the organisation
                // selection.
                View.StyleManager.SetEnabled("FOrgIdMul", null, false);
            }
        }

        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // After the base tree-node handling, the multi-organisation selection is initialised
            // again, with the flag set to true.
            this.InitMultOrgId(true);
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);

            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    // 组织过滤~不可修改
                    if (!string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        // An existing lookup filter gets AND appended first, so the IN clause
                        // narrows it. For example, lstOrg holding 100 and 101 adds " FORGID IN
                        // (100,101)".
                        e.ListFilterParameter.Filter += " AND ";
                    }
                    e.ListFilterParameter.Filter += string.Format(" FORGID IN ({0})", string.Join(",", lstOrg));
                    break;
                case "FBEGINDATE":
                case "FENDDATE":
                case "FBEGINFLOORID":
                case "FENDFLOORID":
                case "FBEGINROOMTYPEID":
                case "FENDROOMTYPEID":
                case "FBEGINROOMID":
                case "FENDROOMID":
                    // These lookups are only blocked when no organisation is chosen. Unlike the
                    // typed-number path below, no organisation condition is added to the lookup
                    // filter.
                    if (selOrgId.Length == 0)
                    {
                        View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "", SubSystemType.DC));
                        e.Cancel = true;
                        return;
                    }
                    break;
            }
        }

        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            if (e.BaseDataField is BaseDataField)
            {
                string includeAuthOrg = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINDATE":
                    case "FENDDATE":
                    case "FBEGINFLOORID":
                    case "FENDFLOORID":
                    case "FBEGINROOMTYPEID":
                    case "FENDROOMTYPEID":
                    case "FBEGINROOMID":
                    case "FENDROOMID":
                        // Typed numbers with no organisation show a message and are cancelled.
                        // Otherwise the organisation filter is ANDed on.
                        if (selOrgId.Length == 0)
                        {
                            View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "", SubSystemType.DC));
                            e.Cancel = true;
                            return;
                        }
                        includeAuthOrg = this.GetOrgFilter();
                        break;
                }
                // Whitespace-only strings count as empty, so nothing is appended unless
                // GetOrgFilter returned a condition.
                if (!string.IsNullOrWhiteSpace(includeAuthOrg))
                {
                    if (string.IsNullOrWhiteSpace(e.Filter))
                    {
                        e.Filter = includeAuthOrg;
                    }
                    else
                    {
                        e.Filter += " AND " + includeAuthOrg;
                    }
                }
            }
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
                    string errMsg = string.Empty;
                    if (!this.OkValidate(out errMsg))
                    {
                        this.View.ShowMessage(errMsg, MessageBoxOptions.OK,
                            ResManager.LoadKDString("房台营业汇总报表", "", SubSystemType.DC), MessageBoxType.Notice);
                        // Cancelling the OK click stops it from going on while any check fails.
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
            bool isValid = true;
            var sbErrMsg = new StringBuilder();

            //查询组织
            if (this.selOrgId.Length == 0 && this.View.Model.GetValue("FOrgId") != null &&
                !this.View.Model.GetValue("FOrgId").ToString().Trim().Length.Equals(0))
            {
                // When selOrgId is empty but FOrgId holds a list, the selection is restored from
                // FOrgId. For example, "100,101" is split, each ID is parsed as Int64, and each is
                // added to dctSelOrg from dctAllOrg unless already present. No error is raised for
                // an empty organisation selection.
                this.selOrgId = this.View.Model.GetValue("FOrgId").ToString();
                var orgList = selOrgId.Split(',').ToList();
                foreach (var item in orgList)
                {
                    if (!this.dctSelOrg.ContainsKey(Convert.ToInt64(item)))
                    {
                        this.dctSelOrg.Add(Convert.ToInt64(item), this.dctAllOrg[Convert.ToInt64(item)]);
                    }
                }
            }

            //是否分级汇总
            if (Convert.ToBoolean(this.View.Model.GetValue("FGradeSummary")) == true &&
                Convert.ToString(this.View.Model.GetValue("FSummaryBasis")).Length == 0)
            {
                // Grade summary needs a summary basis. Convert.ToString turns a missing basis into
                // an empty string, which fails this check.
                sbErrMsg.AppendLine(ResManager.LoadKDString("勾选了[分级汇总]，则必须选择[汇总依据]。", "016054000000433", SubSystemType.BD));
                isValid = false;
            }

            //起始日期
            var dtBegin = DateTime.Today;
            // Missing dates default to today at midnight, so two blank dates are equal and pass
            // the order check.
            if (this.View.Model.GetValue("FBeginDate") != null &&
                !this.View.Model.GetValue("FBeginDate").ToString().Trim().Length.Equals(0))
            {
                dtBegin = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            }

            //截止日期
            var dtEnd = DateTime.Today;
            if (this.View.Model.GetValue("FEndDate") != null &&
                !this.View.Model.GetValue("FEndDate").ToString().Trim().Length.Equals(0))
            {
                dtEnd = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            }

            if (DateTime.Compare(dtBegin, dtEnd) > 0)
            {
                // The message names both dates in the current culture's short date format, end
                // first and then begin, matching the placeholders.
                sbErrMsg.AppendLine(
                    string.Format(ResManager.LoadKDString("截止日期{0}必须大于等于起始日期{1}。", "016054000000434", SubSystemType.BD),
                        dtEnd.ToShortDateString(), dtBegin.ToShortDateString()));
                isValid = false;
            }

            // errMsg is empty when every check passes.
            errMsg = sbErrMsg.ToString();
            return isValid;
        }
    }
}

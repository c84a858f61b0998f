/*
 * Filter-form plug-in for a cashier detail report, built on the inherited DiningFilterCommon state
 * (selOrgId, lstOrg, dctSelOrg, dctAllOrg). A change to the multi-select organisation field
 * rewrites selOrgId, runs the inherited SetDctSelOrgId, then copies the chosen ids into FOrgId as
 * a comma list. Later lookups for date, floor, room and food fields read selOrgId to refuse work
 * until an organisation is chosen. The OK button runs OkValidate, which can rebuild selOrgId from
 * FOrgId before it checks the summary options and the date range.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;



namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("收银员明细报表过滤客户端插件（新）")]
    public class CashierDetailFilter_New : DiningFilterCommon
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    // A multi-select sends a string[], which is joined with commas, so
                    // {"100","101"} gives "100,101". Any other value uses ToString, and null gives
                    // an empty string, which the later Length checks treat as no organisation.
                    selOrgId = e.NewValue == null ? string.Empty : (e.NewValue.GetType().Name == "String[]" ?
                        string.Join(",", (string[])e.NewValue) : e.NewValue.ToString());
                    SetDctSelOrgId();
                    // Each row of the collection supplies its FOrgIdMul_Id, and these are written
                    // to FOrgId as one comma list for OkValidate to read back.
                    DynamicObjectCollection objc = this.View.Model.GetValue("FOrgIdMul") as DynamicObjectCollection;
                    this.View.Model.SetValue("FOrgId", string.Join(",", objc.Select(x => x["FOrgIdMul_Id"])));
                    break;
                default:
                    // Other fields need nothing beyond the base handling that has already run.
                    return;
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // With a single organisation the multi-organisation field is disabled, so selOrgId
            // changes only through the other inherited paths.
            if (!this.Context.IsMultiOrg)
            {
                this.View.StyleManager.SetEnabled("FOrgIdMul", null, false);
            }
        }

        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // The base tree handling runs first, and then the inherited organisation setup is
            // repeated with true.
            this.InitMultOrgId(true);
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    // Any filter already on the picker is kept and joined with AND, so the
                    // organisation limit narrows it instead of replacing it.
                    if (!string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter += " AND ";
                    }

                    // The picker lists only the ids in the inherited lstOrg; for ids 1 and 2 this
                    // adds " FORGID IN (1,2)".
                    e.ListFilterParameter.Filter += string.Format(@" FORGID IN ({0})", string.Join(",", lstOrg));
                    break;
                case "FBEGINDATE":
                case "FENDDATE":
                case "FBEGINFLOORID":
                case "FENDFLOORID":
                case "FBEGINROOMID":
                case "FENDROOMID":
                case "FBEGINFOODDEPTID":
                case "FENDFOODDEPTID":
                case "FBEGINFOODKINDID":
                case "FENDFOODKINGID":
                case "FBEGINFOODGROUPID":
                case "FENDFOODGROUPID":
                    // These pickers open only after an organisation is chosen; with an empty
                    // selOrgId the list is cancelled after the message.
                    if (this.selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！"), MessageBoxType.Error);
                        e.Cancel = true;
                    }
                    break;
                default:
                    return;
            }
        }

        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            // Only base data fields get the organisation limit, and other field types pass through
            // unchanged.
            if (e.BaseDataField is BaseDataField)
            {
                string orgFilter = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINDATE":
                    case "FENDDATE":
                    case "FBEGINFLOORID":
                    case "FENDFLOORID":
                    case "FBEGINROOMID":
                    case "FENDROOMID":
                    case "FBEGINFOODDEPTID":
                    case "FENDFOODDEPTID":
                    case "FBEGINFOODKINDID":
                    case "FENDFOODKINGID":
                    case "FBEGINFOODGROUPID":
                    case "FENDFOODGROUPID":
                        // Typing a number into one of these fields without an organisation shows the
                        // message and cancels the number lookup, so it never runs without the
                        // organisation filter.
                        if (this.selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！"), MessageBoxType.Error);
                            e.Cancel = true;
                            return;
                        }
                        // The organisation condition comes from the inherited GetOrgFilter and is
                        // merged into the lookup filter below.
                        orgFilter = this.GetOrgFilter();
                        break;
                    default:
                        break;
                }
                // orgFilter stays empty for keys outside the list, so their filter is left alone;
                // otherwise "A=1" becomes "A=1 AND " plus the organisation condition.
                if (!string.IsNullOrWhiteSpace(orgFilter))
                {
                    if (string.IsNullOrWhiteSpace(e.Filter))
                    {
                        e.Filter = orgFilter;
                    }
                    else
                    {
                        e.Filter = e.Filter + " AND " + orgFilter;
                    }
                }
            }
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    string errMsg = string.Empty;
                    // All validation messages appear in one error box, and cancelling the click
                    // keeps the filter form open.
                    if (!this.OkValidate(out errMsg))
                    {
                        this.View.ShowMessage(errMsg, Kingdee.BOS.Core.DynamicForm.MessageBoxOptions.OK,
                            ResManager.LoadKDString("收银员明细报表"), Kingdee.BOS.Core.DynamicForm.MessageBoxType.Error);

                        e.Cancel = true;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        ///校验过滤条件
        /// </summary>
        private bool OkValidate(out string errMsg)
        {
            bool ret = true;
            StringBuilder strErrMsg = new StringBuilder();
            // When selOrgId is empty but FOrgId holds a comma list, selOrgId is restored from it.
            // Each id must convert to Int64 and be a key of dctAllOrg, and ids already in
            // dctSelOrg are skipped.
            if (this.selOrgId.Length == 0 && (this.View.Model.GetValue("FOrgId") != null && this.View.Model.GetValue("FOrgId").ToString().Trim().Length > 0))
            {
                this.selOrgId = this.View.Model.GetValue("FOrgId").ToString();
                List<string> orgList = selOrgId.Split(',').ToList<string>();
                foreach (var org in orgList)
                {
                    if (!dctSelOrg.ContainsKey(Convert.ToInt64(org)))
                    {
                        dctSelOrg.Add(Convert.ToInt64(org), dctAllOrg[Convert.ToInt64(org)]);
                    }
                }
            }
            // Grade summary needs a summary basis; an unset basis converts to an empty string and
            // fails.
            if (Convert.ToBoolean(this.View.Model.GetValue("FGradeSummary")) && Convert.ToString(this.View.Model.GetValue("FSummaryBasis")).Length == 0)
            {
                strErrMsg.AppendLine(ResManager.LoadKDString("勾选了[分级汇总]，则必须选择[汇总依据]。", "016054000000433", SubSystemType.DE));
                ret = false;
            }
            // A date left blank counts as today, so a blank begin date with yesterday as the end
            // date fails the check below.
            DateTime beginDate = DateTime.Today, endDate = DateTime.Today;
            if (this.View.Model.GetValue("FBeginDate") != null && this.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0)
            {
                beginDate = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));

            }
            if (this.View.Model.GetValue("FEndDate") != null && this.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0)
            {
                endDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            }

            // Equal dates pass, and only a begin date later than the end date is rejected.
            if (DateTime.Compare(beginDate, endDate) > 0)
            {
                strErrMsg.AppendLine(string.Format(ResManager.LoadKDString("截止日期{0}必须大于等于起始日期{1}。", "016054000000434", SubSystemType.DE), endDate.ToShortDateString(), beginDate.ToShortDateString()));
                ret = false;
            }
            // Each failed rule adds its own line to the message, and a single failure is enough to
            // return false.
            errMsg = strErrMsg.ToString();
            return ret;

        }
    }
}

/*
 * Drives the filter dialog of a food sales summary report and keeps the multi-select organization
 * field in step with the inherited selection state. A change to FOrgIdMul sets selOrgId, calls
 * SetDctSelOrgId and copies the selected ids into FOrgId as a comma list. Lookups on the begin/end
 * range fields only refuse to open until an organization is chosen, while numbers typed into range
 * fields also get the GetOrgFilter text. On OK, OkValidate can rebuild the selection from FOrgId,
 * then checks the summary basis and the date range.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.QueryElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using System.Data;
using IxbeNo.DE.Core;
using IxbeNo.DE.Common;
namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 食品销售汇总报表过滤客户端插件（新）
    /// </summary>
    [Description("食品销售汇总报表过滤客户端插件（新）")]
    public class FoodSalesSummaryFilter_New : DiningFilterCommon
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
                    // A string array from the multi-select is joined with commas, so {"100","101"}
                    // gives "100,101". Any other value is converted with ToString, and null gives
                    // an empty string.
                    string orgid = e.NewValue == null ? string.Empty : (e.NewValue.GetType().Name == "String[]" ? string.Join(",", (string[])(e.NewValue)) : e.NewValue.ToString());
                    selOrgId = orgid;
                    SetDctSelOrgId();
                    // The FOrgIdMul_Id of every selected row is written to FOrgId as a comma list,
                    // which OkValidate falls back on. FORGID has no case in this switch, so the
                    // write is not handled again here.
                    var fOrgIdMul = this.View.Model.GetValue("FOrgIdMul") as DynamicObjectCollection;
                    this.View.Model.SetValue("FOrgId", string.Join(",", fOrgIdMul.Select(x => x["FOrgIdMul_Id"])));
                    break;
                default:
                    break;
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // A single-organization context disables the multi-select.
            if (!this.Context.IsMultiOrg)
            {
                this.View.StyleManager.SetEnabled("FOrgIdMul", null, false);
            }
        }

        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // Each tree node click re-runs the inherited multi-organization setup with true.
            InitMultOrgId(true);
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            string orgFilter = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    // Only ids in the inherited lstOrg are offered, ANDed onto any existing
                    // filter. With lstOrg holding 1 and 2 and no prior filter, the text is "
                    // FORGID IN (1,2)".
                    if (!string.IsNullOrEmpty(e.ListFilterParameter.Filter)) { e.ListFilterParameter.Filter += " AND "; }
                    e.ListFilterParameter.Filter += string.Format(" FORGID IN ({0})", string.Join(",", lstOrg));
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
                case "FBEGINPERIODID":
                case "FENDPERIODID":
                    // For these range fields the lookup only checks that an organization is chosen
                    // and cancels otherwise. It adds no organization text to the list filter.
                    if (selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "", SubSystemType.BusiAnalysis), MessageBoxType.Notice);
                        e.Cancel = true;
                    }
                    break;
                default:
                    break;
            }
        }

        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            BaseDataField bf = e.BaseDataField as BaseDataField;
            // Only base-data fields are handled; other fields keep their filter unchanged.
            if (bf != null)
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
                        // With no organization the method cancels the entry and returns after the
                        // message.
                        if (selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "", SubSystemType.BusiAnalysis), MessageBoxType.Notice);
                            e.Cancel = true;
                            return;
                        }
                        else
                        {
                            // The GetOrgFilter text is built only after an organization exists.
                            // This key set takes the FOODGROUP pair where the lookup takes the
                            // PERIOD pair.
                            orgFilter = this.GetOrgFilter();
                        }
                        break;
                }
                // The organization text becomes the whole filter when e.Filter is blank, and is
                // joined with AND otherwise.
                if (!string.IsNullOrWhiteSpace(orgFilter))
                {
                    if (string.IsNullOrWhiteSpace(e.Filter)) { e.Filter = orgFilter; } else { e.Filter += " AND " + orgFilter; }
                }
            }
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    string strMsg = string.Empty;
                    // A failed check shows the collected messages under the report title and
                    // cancels the OK click.
                    if (!OkValidate(out strMsg))
                    {
                        this.View.ShowMessage(strMsg, MessageBoxOptions.OK, ResManager.LoadKDString("食品销售汇总报表", "", SubSystemType.BusiAnalysis), MessageBoxType.Notice);
                        e.Cancel = true;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 报表过滤的校验
        /// </summary>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        private bool OkValidate(out string errMsg)
        {
            bool isValid = true;
            StringBuilder errorMsg = new StringBuilder();
            // With selOrgId empty, a comma list left in FOrgId is reused. For example, "100,101"
            // becomes the selection, and keys 100 and 101 are added to dctSelOrg from dctAllOrg
            // unless already present. No error is raised when no organization is found.
            if (selOrgId.Length == 0)
            {
                if (this.View.Model.GetValue("FOrgId") != null && this.View.Model.GetValue("FOrgId").ToString().Trim().Length > 0)
                {
                    selOrgId = this.View.Model.GetValue("FOrgId").ToString();
                    var lst = selOrgId.Split(new char[] { ',' }).ToList();
                    foreach (var d in lst)
                    {
                        if (!dctSelOrg.ContainsKey(Convert.ToInt64(d)))
                        {
                            dctSelOrg.Add(Convert.ToInt64(d), dctAllOrg[Convert.ToInt64(d)]);
                        }
                    }
                }
            }

            // A checked grade summary requires a summary basis; a null basis converts to an empty
            // string and so fails as well.
            if (Convert.ToBoolean(this.View.Model.GetValue("FGradeSummary")) && Convert.ToString(this.View.Model.GetValue("FSummaryBasis")).Length == 0)
            {
                errorMsg.AppendLine(ResManager.LoadKDString("勾选了[分级汇总]，则必须选择[汇总依据]。", "016054000000433", SubSystemType.DINING));
                isValid = false;
            }

            // Blank dates default to today at midnight, so two blank dates are equal and pass.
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

            // A begin on day 10 with an end on day 5 gives a positive Compare. The message then
            // shows the end date first and the begin date second, both in short date form.
            if (DateTime.Compare(beginDate, endDate) > 0)
            {
                errorMsg.AppendLine(string.Format(ResManager.LoadKDString("截止日期{0}必须大于等于起始日期{1}。", "016054000000434", SubSystemType.DINING), endDate.ToShortDateString(), beginDate.ToShortDateString()));
                isValid = false;
            }

            errMsg = errorMsg.ToString();
            return isValid;
        }
    }
}

/*
 * Drives the filter dialog of a food sales ranking report and keeps the multi-select organization
 * field in step with the inherited selection state. A change to FOrgIdMul sets selOrgId, calls
 * SetDctSelOrgId and copies the selected ids into FOrgId as a comma list. The begin/end range
 * fields refuse lookups and typed numbers until an organization is chosen; otherwise they AND in
 * the text from GetOrgFilter. On OK, OkValidate can rebuild the selection from FOrgId when
 * selOrgId is still empty.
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
    /// 食品销售排行过滤客户端插件（新）
    /// </summary>
    [Description("食品销售排行过滤客户端插件（新）")]
    public class DE_TALNOVEL_FoodSaleRankingFilter_New : DiningFilterCommon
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
                    // The new value may arrive as a string array or as a single value. An array
                    // such as {"100","101"} becomes "100,101", and null becomes an empty string.
                    string orgid = e.NewValue == null ? string.Empty : (e.NewValue.GetType().Name == "String[]" ? string.Join(",", (string[])(e.NewValue)) : e.NewValue.ToString());
                    selOrgId = orgid;
                    SetDctSelOrgId();
                    // FOrgId receives the FOrgIdMul_Id of each selected row joined with commas, so
                    // it mirrors the multi-select for OkValidate to read back. This switch has no
                    // case for FORGID, so that write is not handled again here.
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
            // With a single organization the multi-select is disabled.
            if (!this.Context.IsMultiOrg)
            {
                this.View.StyleManager.SetEnabled("FOrgIdMul", null, false);
            }
        }

        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // Re-runs the inherited multi-organization setup, passing true, each time a tree node
            // is clicked.
            InitMultOrgId(true);
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            string orgFilter = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    // The organization lookup is narrowed to the ids in the inherited lstOrg and
                    // joined onto any existing filter with AND. With lstOrg holding 1 and 2 and an
                    // existing filter "A=1", the result is "A=1 AND  FORGID IN (1,2)".
                    if (!string.IsNullOrEmpty(e.ListFilterParameter.Filter)) { e.ListFilterParameter.Filter += " AND "; }
                    e.ListFilterParameter.Filter += string.Format(" FORGID IN ({0})", string.Join(",", lstOrg));
                    break;
                case "FBEGINFOODNUMBER":
                case "FENDFOODNUMBER":
                case "FBEGINDEPTNUMBER":
                case "FENDDEPTNUMBER":
                case "FBEGINFOODCATEGORY":
                case "FENDFOODCATEGORY":
                case "FBEGINTABLENUMBERR":
                case "FENDTABLENUMBER":
                case "FBEGINFLOORNUMBER":
                case "FENDFLOORNUMBER":
                case "FBEGINTIME":
                case "FENDTIME":
                case "FBEGINBILLTYPENUMBER":
                case "FENDBILLTYPENUMBER":
                    ((ListShowParameter)e.DynamicFormShowParameter).IsIsolationOrg = false;
                    // With no organization chosen, the lookup is cancelled and the method returns
                    // before any filter is changed.
                    if (selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "", SubSystemType.BusiAnalysis), MessageBoxType.Notice);
                        e.Cancel = true;
                        return;
                    }
                    else
                    {
                        orgFilter = this.GetOrgFilter();
                    }
                    break;
                default:
                    break;
            }

            // The organization text is added only for the range fields. It becomes the whole
            // filter when the filter is empty, and is joined with AND otherwise.
            if (!string.IsNullOrEmpty(orgFilter))
            {
                if (string.IsNullOrEmpty(e.ListFilterParameter.Filter)) { e.ListFilterParameter.Filter = orgFilter; } else { e.ListFilterParameter.Filter += " AND " + orgFilter; }
            }
        }

        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            BaseDataField bf = e.BaseDataField as BaseDataField;
            // Only base-data fields are handled; for any other field the number filter is left as
            // it is.
            if (bf != null)
            {
                string orgFilter = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINFOODNUMBER":
                    case "FENDFOODNUMBER":
                    case "FBEGINDEPTNUMBER":
                    case "FENDDEPTNUMBER":
                    case "FBEGINFOODCATEGORY":
                    case "FENDFOODCATEGORY":
                    case "FBEGINTABLENUMBERR":
                    case "FENDTABLENUMBER":
                    case "FBEGINFLOORNUMBER":
                    case "FENDFLOORNUMBER":
                    case "FBEGINTIME":
                    case "FENDTIME":
                    case "FBEGINBILLTYPENUMBER":
                    case "FENDBILLTYPENUMBER":
                        // For number entry an empty selection shows a message and cancels the
                        // entry.
                        if (selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "", SubSystemType.BusiAnalysis), MessageBoxType.Notice);
                            e.Cancel = true;
                            return;
                        }
                        else
                        {
                            // The organization text is built only once a selection exists. It is
                            // joined onto e.Filter the same way the lookup filter is.
                            orgFilter = this.GetOrgFilter();
                        }
                        break;
                }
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
                        this.View.ShowMessage(strMsg, MessageBoxOptions.OK, ResManager.LoadKDString("食品销售排行报表", "", SubSystemType.BusiAnalysis), MessageBoxType.Notice);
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
            // When selOrgId is empty but FOrgId still holds a comma list, that list becomes the
            // selection. For example, "100,101" sets selOrgId and adds keys 100 and 101 to
            // dctSelOrg, each mapped to its dctAllOrg entry; ids already present are skipped.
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

            // An empty organization is not reported here. Grade summary needs a summary basis, and
            // because Convert.ToString turns a null basis into an empty string, a missing basis
            // also fails.
            if (Convert.ToBoolean(this.View.Model.GetValue("FGradeSummary")) && Convert.ToString(this.View.Model.GetValue("FSummaryBasis")).Length == 0)
            {
                errorMsg.AppendLine(ResManager.LoadKDString("勾选了[分级汇总]，则必须选择[汇总依据]。", "016054000000433", SubSystemType.DINING));
                isValid = false;
            }

            errMsg = errorMsg.ToString();
            return isValid;
        }
    }
}

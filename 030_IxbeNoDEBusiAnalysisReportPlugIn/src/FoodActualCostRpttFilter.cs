/*
 * Filter-form plugin for a food real-time cost report, built on organization state shared through
 * `DiningFilterCommon`: `selOrgId`, `dctSelOrg`, `dctAllOrg`, `lstOrg`. Choosing organizations in
 * the `FOrgIdMul` multi-select rebuilds `selOrgId` and copies the chosen ids into `FOrgId`.
 * Lookups and typed-in codes for the food, department, category, material and number range fields
 * are refused until an organization is chosen. Otherwise they get an extra filter clause from
 * `GetOrgFilter`. The OK button runs `OkValidate`, which can rebuild the organization state from
 * `FOrgId` and cancels the OK when validation fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.SCM.Stock.Report.PlugIn;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 食品实时成本报表过滤客户端插件
    /// </summary>
    [Description("食品实时成本分析报表过滤客户端插件")]
    public class FoodActualCostRpttFilter : DiningFilterCommon
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// Only the organization multi-select gets extra handling; every other field goes through
        /// base handling alone.
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);

            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    // A null value becomes an empty string. A string array is joined with commas,
                    // so ["100","101"] becomes "100,101", and any other value uses `ToString`. The
                    // array case is detected by type name.
                    selOrgId = e.NewValue == null ? string.Empty : (e.NewValue.GetType().Name == "String[]" ?
                        string.Join(",", ((IEnumerable<string>)e.NewValue).Select(x => x.ToString()).ToArray()) : e.NewValue.ToString());
                    // Runs only after `selOrgId` already holds the new selection.
                    SetDctSelOrgId();
                    // Copies the id of each selected row into `FOrgId` as a comma list, for
                    // example "100,101". `OkValidate` reads this value later when `selOrgId` is
                    // empty.
                    DynamicObjectCollection orgIdMulColl = (DynamicObjectCollection)this.View.Model.GetValue("FOrgIdMul");
                    this.View.Model.SetValue("FOrgId", string.Join(",", orgIdMulColl.Select(x => x["FOrgIdMul_Id"])));

                    break;
                default:
                    break;
            }
        }


        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);


            // Without multi-organization mode, the organization multi-select is disabled.
            if (!base.Context.IsMultiOrg)
            {
                this.View.StyleManager.SetEnabled("FOrgIdMul", null, false);
            }
        }

        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // After base handling of the tree click, the multi-organization selection is
            // initialized again with the flag set to true.
            this.InitMultOrgId(true);
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            string errmsg = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    // The organization lookup is limited to ids in `lstOrg`, joined to any
                    // existing filter with AND. For example, ids 100 and 101 give " FORGID IN
                    // (100,101)".
                    if (!string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter += " AND ";
                    }
                    e.ListFilterParameter.Filter += string.Format(" FORGID IN ({0})", string.Join(",", lstOrg));
                    break;
                case "FBEGINFOODNUMBER":
                case "FENDFOODNUMBER":
                case "FBEGINDEPTNUMBER":
                case "FENDDEPTNUMBER":
                case "FBEGINFOODCATEGORY":
                case "FENDFOODCATEGORY":
                case "FBEGINMATERIALID":
                case "FENDMATERIALID":
                case "FBEGINNUMBER":
                case "FENDNUMBER":
                    ((ListShowParameter)e.DynamicFormShowParameter).IsIsolationOrg = false;

                    // Range-field lookups switch off organization isolation for the list, then
                    // require a selection. With none, the user sees a message and the lookup is
                    // cancelled. Otherwise the clause from `GetOrgFilter` is kept.
                    if (selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！",""));
                        e.Cancel = true;
                        return;
                    }
                    else
                    {
                        errmsg = GetOrgFilter();
                        break;
                    }
                default:
                    break;
            }


            // `errmsg` holds a filter clause despite its name. It becomes the whole filter when
            // none exists, or is joined on with AND.
            if (!string.IsNullOrEmpty(errmsg))
            {
                if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                {
                    e.ListFilterParameter.Filter = errmsg;
                }
                else
                {
                    e.ListFilterParameter.Filter = e.ListFilterParameter.Filter + " AND " + errmsg;
                }
            }
        }

       /// <summary>
       /// BeforeSetItemValueByNumber
       /// </summary>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            // Applies only when the field is a base-data field, and covers the same range keys as
            // the lookup handler above.
            if (e.BaseDataField is BaseDataField)
            {
                string errmsg = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINFOODNUMBER":
                    case "FENDFOODNUMBER":
                    case "FBEGINDEPTNUMBER":
                    case "FENDDEPTNUMBER":
                    case "FBEGINFOODCATEGORY":
                    case "FENDFOODCATEGORY":
                    case "FBEGINMATERIALID":
                    case "FENDMATERIALID":
                    case "FBEGINNUMBER":
                    case "FENDNUMBER":
                        // Typed-in codes also need an organization. Here the message is shown and
                        // the entry is cancelled, and no organization filter is added.
                        if (selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", ""));
                            e.Cancel = true;
                            return;
                        }
                        else
                        {
                            errmsg = GetOrgFilter();
                            break;
                        }
                    default:
                        break;
                }

                // Uses a whitespace check, unlike the empty check in the lookup handler, so a
                // blank existing filter is replaced rather than joined.
                if (!string.IsNullOrWhiteSpace(errmsg))
                {
                    if (string.IsNullOrWhiteSpace(e.Filter))
                        e.Filter = errmsg;
                    else
                        e.Filter = e.Filter + " AND " + errmsg;
                }
            }
        }
   

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            string errMsg;
            switch (e.Key.ToUpperInvariant())
            {
                // A failed validation shows its messages and cancels the OK, so the filter is not
                // accepted.
                case "FBTNOK":
                    errMsg = string.Empty;
                    if (!OkValidate(out errMsg))
                    {
                        this.View.ShowMessage(errMsg, MessageBoxOptions.OK, ResManager.LoadKDString("食品实时成本报表",""), MessageBoxType.Notice);
                        e.Cancel = true;
                    }
                    break;
            }

        }

        /// <summary>
        /// 食品实时成本报表确定验证
        /// </summary>
        private bool OkValidate(out string errMsg)
        {
            bool result = true;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // When no selection was captured but `FOrgId` holds ids, `selOrgId` and `dctSelOrg`
            // are rebuilt from it. Each id is parsed as Int64, and a non-numeric id throws. The
            // `ContainsKey` check keeps `Add` from failing on ids already present.
            if (selOrgId.Length == 0 && this.View.Model.GetValue("FOrgId") != null && this.View.Model.GetValue("FOrgId").ToString().Trim().Length > 0)
            {
                selOrgId = this.View.Model.GetValue("FOrgId").ToString();
                List<string> lstSelOrgId = selOrgId.Split(',').ToList();
                foreach (string strOrgId in lstSelOrgId)
                {
                    if (!dctSelOrg.ContainsKey(Convert.ToInt64(strOrgId)))
                    {
                        dctSelOrg.Add(Convert.ToInt64(strOrgId), dctAllOrg[Convert.ToInt64(strOrgId)]);
                    }
                }
            }
            // If grade summary is ticked, a summary basis must also be chosen. A null
            // FSummaryBasis counts as empty.
            if (Convert.ToBoolean(this.View.Model.GetValue("FGradeSummary")) && Convert.ToString(this.View.Model.GetValue("FSummaryBasis")).Length == 0)
            {
                sb.AppendLine(ResManager.LoadKDString("勾选了[分级汇总]，则必须选择[汇总依据]。", "016054000000433", SubSystemType.FIN));
                result = false;
            }

            // Each message ends with a line break from `AppendLine`. With no failures the text is
            // empty and the result stays true.
            errMsg = sb.ToString();
            return result;
        }
    }
}

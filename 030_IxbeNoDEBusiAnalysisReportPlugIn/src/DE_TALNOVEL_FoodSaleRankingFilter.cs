/*
 * Client plug-in for the food sale ranking report's filter form, built on DiningFilterCommon,
 * whose inherited organisation state (selOrgId, dctSelOrg, dctAllOrg, lstOrg) the handlers here
 * read and write. Choosing organisations in FOrgIdMul updates selOrgId and copies the chosen ids
 * into FOrgId as a comma-joined list. Range lookups and typed-in numbers for items, departments,
 * categories, tables, floors, times and bill types are refused until an organisation is chosen.
 * Once one is chosen, they get the inherited org filter ANDed onto their filter. Pressing OK runs
 * OkValidate, which can restore the selection from FOrgId and stops the action when grade summary
 * is ticked without a summary basis.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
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
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("食品销售排行过滤客户端插件")]
    public class DE_TALNOVEL_FoodSaleRankingFilter: DiningFilterCommon
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // The key is upper-cased with the invariant culture so the upper-case case labels
            // match whatever casing the field key has.
            string key = e.Field.Key.ToUpperInvariant();
            switch (key)
            {
                case "FORGIDMUL":
                    // NewValue can arrive as a string[] of ids or as a single value. An array such
                    // as {"101","102"} becomes "101,102", and null becomes an empty string, which
                    // the Length == 0 checks below treat as no organisation chosen.
                    selOrgId = e.NewValue == null ? string.Empty : (e.NewValue.GetType().Name == "String[]" ? string.Join(",", (string[])e.NewValue) : e.NewValue.ToString())  ;
                    SetDctSelOrgId();
                    // 汇总字段设值
                    DynamicObjectCollection dyOrgids= (DynamicObjectCollection)View.Model.GetValue("FOrgIdMul");
                    // Each row of the multi-org collection contributes its FOrgIdMul_Id, so rows
                    // with ids 101 and 102 set FOrgId to "101,102". OkValidate reads this string
                    // back when selOrgId is empty.
                    View.Model.SetValue("FOrgId", string.Join(",", dyOrgids.Select(x=> x["FOrgIdMul_Id"])));

                    break;
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // In a single-organisation context the multi-org field is disabled, so the selection
            // cannot be changed.
            if (!Context.IsMultiOrg)
            {
                this.View.StyleManager.SetEnabled("FOrgIdMul", null, false);
            }
        }
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            InitMultOrgId(true);
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            var strOrgFilter = string.Empty;
            // The organisation picker is limited to the ids in lstOrg. The range fields first
            // require a chosen organisation and then take GetOrgFilter's clause.
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    // " AND " is added only when a filter already exists, so the clause never
                    // starts with AND. For example, lstOrg {1,2} appends " FORGID IN (1,2)".
                    if (!string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                        e.ListFilterParameter.Filter += " AND ";
                    e.ListFilterParameter.Filter += string.Format(" FORGID IN ({0})", string.Join<long>(",", lstOrg));
                    break;
                // 起止品项
                // 起止部门
                // 起止类别
                // 起止餐桌
                // 起止菜层
                // 起止时间
                case "FBEGINFOODNUMBER":
                case "FENDFOODNUMBER":
                case "FBEGINDEPTNUMBER":
                case "FENDDEPTNUMBER":
                case "FBEGINFOODCATEGORY":
                case "FENDFOODCATEGORY":
                case "FBEGINTABLENUMBER":
                case "FENDTABLENUMBER":
                case "FBEGINFLOORNUMBER":
                case "FENDFLOORNUMBER":
                case "FBEGINTIME":
                case "FENDTIME":
                case "FBEGINBILLTYPENUMBER":
                case "FENDBILLTYPENUMBER":
                    ((ListShowParameter)e.DynamicFormShowParameter).IsIsolationOrg = false;
                    // The return also skips the filter merge at the end, so a cancelled lookup
                    // gets no clause.
                    if (selOrgId.Length == 0)
                    {
                        View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "", SubSystemType.SolMgr), MessageBoxType.Advise);
                        e.Cancel = true;
                        return;
                    }
                    strOrgFilter = GetOrgFilter();
                    break;
            }

            // strOrgFilter stays empty for FORGIDMUL and for unlisted fields, so only the range
            // lookups get the extra clause, ANDed onto any existing filter.
            if (!string.IsNullOrEmpty(strOrgFilter))
            {
                if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                {
                    e.ListFilterParameter.Filter = strOrgFilter;
                }
                else
                {
                    e.ListFilterParameter.Filter += " AND " + strOrgFilter;
                }
            }
        }
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);

            // Only base data fields are checked; any other field keeps the base handler's
            // behaviour unchanged.
            if (e.BaseDataField is BaseDataField)
            {
                var strOrgFilter = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    // 起止品项
                    // 起止部门
                    // 起止类别
                    // 起止餐桌
                    // 起止菜层
                    // 起止时间
                    case "FBEGINFOODNUMBER":
                    case "FENDFOODNUMBER":
                    case "FBEGINDEPTNUMBER":
                    case "FENDDEPTNUMBER":
                    case "FBEGINFOODCATEGORY":
                    case "FENDFOODCATEGORY":
                    case "FBEGINTABLENUMBER":
                    case "FENDTABLENUMBER":
                    case "FBEGINFLOORNUMBER":
                    case "FENDFLOORNUMBER":
                    case "FBEGINTIME":
                    case "FENDTIME":
                    case "FBEGINBILLTYPENUMBER":
                    case "FENDBILLTYPENUMBER":
                        // Here the entry is cancelled: the message is shown and no org filter is
                        // added.
                        if (selOrgId.Length == 0)
                        {
                            View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "", SubSystemType.SolMgr), MessageBoxType.Advise);
                            e.Cancel = true;
                            return;
                        }
                        strOrgFilter = GetOrgFilter();
                        break;
                }

                // This is the same merge as the lookup path but on e.Filter and with
                // IsNullOrWhiteSpace, so a filter of only spaces is replaced rather than appended
                // to.
                if (!string.IsNullOrWhiteSpace(strOrgFilter))
                {
                    if (string.IsNullOrWhiteSpace(e.Filter))
                    {
                        e.Filter = strOrgFilter;
                    }
                    else
                    {
                        e.Filter += " AND " + strOrgFilter;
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
                    var VerResult = string.Empty;
                    // When validation fails, every collected message is shown in one box titled
                    // with the report name, and e.Cancel stops the OK action.
                    if (!OkValidate(out VerResult))
                    {
                        View.ShowMessage(VerResult,MessageBoxOptions.OK, ResManager.LoadKDString("食品销售排行报表", "", SubSystemType.SolMgr), MessageBoxType.Advise);
                        e.Cancel = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns true only when every check passes. errMsg gets one line per failed check and is
        /// empty when none failed.
        /// </summary>
        private bool OkValidate(out string errMsg)
        {
            var IsSure = true;
            var strMsg = new StringBuilder();
            // If selOrgId is empty but FOrgId holds ids such as "101,102", selOrgId is taken from
            // FOrgId. Each id not yet in dctSelOrg is added with its dctAllOrg entry, so every id
            // must be numeric and present in dctAllOrg.
            if (selOrgId.Length == 0 && View.Model.GetValue("FOrgId") != null && View.Model.GetValue("FOrgId").ToString().Trim().Length > 0)
            {
                selOrgId = View.Model.GetValue("FOrgId").ToString();
                var orgIdArr = selOrgId.Split(',').ToList();
                foreach (var orgId in orgIdArr)
                {
                    if (!dctSelOrg.ContainsKey(Convert.ToInt64(orgId)))
                    {
                        dctSelOrg.Add(Convert.ToInt64(orgId), dctAllOrg[Convert.ToInt64(orgId)]);
                    }
                }
            }
            // 校验
            // 1/ [分级汇总]勾选了，是否选择 [汇总依据]
            if (Convert.ToBoolean(View.Model.GetValue("FGradeSummary")) && Convert.ToString(View.Model.GetValue("FSummaryBasis")).Length == 0)
            {
                strMsg.AppendLine(ResManager.LoadKDString("勾选了[分级汇总]，则必须选择[汇总依据]。", "016054000000433", SubSystemType.BOS));
                IsSure = false;
            }
            errMsg = strMsg.ToString();
            return IsSure;
        }

    }
}

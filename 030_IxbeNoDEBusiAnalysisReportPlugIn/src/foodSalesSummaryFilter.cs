/*
 * Filter dialog for the food sales summary report, built on DiningFilterCommon, whose selOrgId,
 * dctSelOrg, dctAllOrg and lstOrg hold the organization selection. Choosing organizations in the
 * multi-select FOrgIdMul updates selOrgId, refreshes the base's selected set, and copies the
 * chosen ids into FOrgId as comma-separated text. The date, floor, room, food department, food
 * kind, period and food group pickers then need a selection, and typed-number entry is also
 * narrowed with base.GetOrgFilter. On OK, OkValidate rebuilds the selection from FOrgId when
 * selOrgId is empty, then checks the grade-summary option and the date range.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 食品销售汇总报表过滤客户端插件
    /// </summary>
    [Description("食品销售汇总报表过滤客户端插件")]

    public class FoodSalesSummaryFilter : DiningFilterCommon
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        //当值改变事件
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    // A null value gives an empty string, a string array is joined with commas,
                    // and anything else uses ToString. For example, {"101","102"} becomes 101,102.
                    this.selOrgId = e.NewValue == null ? string.Empty : (e.NewValue.GetType().Name == "String[]" ?
                        string.Join(",", (string[])e.NewValue) : e.NewValue.ToString());
                    this.SetDctSelOrgId();
                    // The ids are read back from the field's collection through FOrgIdMul_Id and
                    // stored in FOrgId, which OkValidate uses to rebuild the selection.
                    DynamicObjectCollection orgs = (DynamicObjectCollection)this.View.Model.GetValue("FOrgIdMul");
                    this.View.Model.SetValue("FOrgId", string.Join(",", orgs.Select(x => x["FOrgIdMul_Id"])));
                    break;
            }
        }


        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            if (!this.Context.IsMultiOrg)
            {
                // In a single-organization context, the organization multi-select is locked.
                this.View.StyleManager.SetEnabled("FOrgIdMul", null, false);
            }
        }


        //树形
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // The base tree handler runs before the multi-organization list is initialized with
            // true.
            base.InitMultOrgId(true);
        }

        //选择前事件
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            string routeIdfilter = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    // The organization picker lists only ids in lstOrg. For example, lstOrg 1 and
                    // 2 gives FORGID IN (1,2), joined with AND to any existing filter.
                    if (!string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter += " AND ";
                    }
                    e.ListFilterParameter.Filter += string.Format(" FORGID IN ({0})", string.Join(",", lstOrg));
                    return;
                // These pickers get no extra filter here, only the check that an organization is
                // chosen; every other key returns untouched.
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
                    break;
                default:
                    return;
            }
            if (this.selOrgId.Length == 0)
            {
                // A missing organization cancels the picker with a notice.
                this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "", (SubSystemType)11, new object[0]), MessageBoxType.Notice);
                e.Cancel = true;
            }
        }

        //基础资料选择前事件处理
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            if (e.BaseDataField as BaseDataField != null)
            {
                string otherFilter = string.Empty;
                // This list contains the food group fields instead of the period fields. For these
                // keys an organization is required, and the base organization filter is applied.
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
                        if (this.selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "", (SubSystemType)11, new object[0]), MessageBoxType.Notice);
                            e.Cancel = true;
                            return;
                        }
                        otherFilter = base.GetOrgFilter();
                        break;
                }
                // The clause replaces a blank filter or joins an existing one with AND. Keys
                // outside the list leave otherFilter empty and the filter unchanged.
                if (!string.IsNullOrWhiteSpace(otherFilter))
                {
                    if (string.IsNullOrWhiteSpace(e.Filter))
                    {
                        e.Filter = otherFilter;
                        return;
                    }
                    e.Filter += " AND " + otherFilter;
                }
            }
        }

        //按钮点击事件
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    string errMsg = string.Empty;
                    // A failed check shows the collected messages under the report title and
                    // cancels OK.
                    if (!this.OkValidate(out errMsg))
                    {
                        this.View.ShowMessage(errMsg, MessageBoxOptions.OK, ResManager.LoadKDString("食品销售汇总报表", "", (SubSystemType)11, new object[0]), MessageBoxType.Notice);
                        e.Cancel = true;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 校验过滤条件
        /// </summary>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        private bool OkValidate(out string errMsg)
        {
            bool result = true;
            StringBuilder sb = new StringBuilder();
            // When DataChanged never set selOrgId, the comma text in FOrgId is used instead. For
            // example, 100,200 sets selOrgId to 100,200 and adds keys 100 and 200 to dctSelOrg
            // with their dctAllOrg entries, skipping ids already present.
            if (this.selOrgId.Length == 0)
            {
                if (this.View.Model.GetValue("FOrgId") != null && this.View.Model.GetValue("FOrgId").ToString().Trim().Length > 0)
                {
                    this.selOrgId = this.View.Model.GetValue("FOrgId").ToString();
                    List<string> lstOrgId = this.selOrgId.Split(',').ToList();
                    foreach (string id in lstOrgId)
                    {
                        if (!this.dctSelOrg.ContainsKey(Convert.ToInt64(id)))
                        {
                            this.dctSelOrg.Add(Convert.ToInt64(id), this.dctAllOrg[Convert.ToInt64(id)]);
                        }
                    }
                }
            }

            // Grade summary needs a summary basis; the check fails when the box is ticked and the
            // basis text is empty.
            if (Convert.ToBoolean(this.View.Model.GetValue("FGradeSummary"))
                && Convert.ToString(this.View.Model.GetValue("FSummaryBasis")).Length == 0)
            {
                sb.AppendLine(ResManager.LoadKDString("勾选了[分级汇总]，则必须选择[汇总依据]。", "016054000000433", SubSystemType.HR, new object[0]));
                result = false;
            }
            // Blank dates default to today. So a begin date after today with no end date fails;
            // for example, a begin date of tomorrow is compared against an end date of today.
            DateTime beginDate = DateTime.Today, endDate = DateTime.Today;
            if (this.View.Model.GetValue("FBeginDate") != null && this.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0)
            {
                beginDate = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            }
            if (this.View.Model.GetValue("FEndDate") != null && this.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0)
            {
                endDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            }
            if (DateTime.Compare(beginDate, endDate) > 0)
            {
                sb.AppendLine(string.Format(ResManager.LoadKDString("截止日期{0}必须大于等于起始日期{1}。", "016054000000434", SubSystemType.HR, new object[0]), beginDate.ToShortDateString(), endDate.ToShortDateString()));
                result = false;
            }

            // All failed checks come back together as one multi-line message.
            errMsg = sb.ToString();
            return result;
        }

      


    }
}

/*
 * Handles the filter form of the bill food detail report. It keeps the chosen organizations in
 * selOrgId, uses them to limit lookups, and checks the date range before the filter is accepted.
 * Picking organizations in FOrgIdMul updates selOrgId and mirrors the ids into FOrgId. The floor,
 * cancel and room fields then refuse any lookup or typed value until an organization is chosen.
 * Date shortcut buttons and organization setup come from DiningFilterCommon, whose ButtonClick
 * runs before the OK check here.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.FIN.ServiceHelper;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 账单食品明细查询报表客户端插件
    /// </summary>
    [Description("账单食品明细查询报表客户端插件")]
    public class BillFoodQueryFilter : DiningFilterCommon
    {
        #region 多组织报表过滤事件
        /// <summary>
        /// OnLoad事件处理
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }
        //树节点单击
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // Reloads the permitted organization list and, while FOrgIdMul is still empty, may
            // preset it to the current organization after the user switches tree nodes.
            this.InitMultOrgId(true);
        }

        /// <summary>
        /// DataChanged事件处理
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            var key = e.Field.Key.ToUpperInvariant();
            switch (key)
            {
                case "FORGIDMUL":
                    // The new value may arrive as a string array or as a single value, and both
                    // become a comma list. For example, ids 100 and 200 give "100,200", which
                    // later goes into IN (...) clauses.
                    selOrgId = e.NewValue == null ? string.Empty : (e.NewValue.GetType().Name == "String[]" ? string.Join(",", (string[])e.NewValue) : e.NewValue.ToString());
                    // The ids are read again from the model's collection and written to FOrgId as
                    // a comma list, so FOrgId holds the same selection as FOrgIdMul.
                    DynamicObjectCollection dyCol = this.View.Model.GetValue("FOrgIdMul") as DynamicObjectCollection;
                    this.View.Model.SetValue("FOrgId", string.Join(",", dyCol.Select(x => x["FOrgIdMul_Id"]).ToArray()));
                    break;
            }
            // The base handler runs only after selOrgId has been updated, so it sees the new
            // selection.
            base.DataChanged(e);
        }

        /// <summary>
        /// BeforeF7Select事件处理
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            string filter = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    // Adds to any existing list filter with AND rather than replacing it, so the
                    // organization limit only narrows the choices. With permitted organizations 1
                    // and 2 it adds " FORGID IN (1,2)".
                    if (!string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter += " AND ";
                    }
                    e.ListFilterParameter.Filter += string.Format(" FORGID IN ({0})", string.Join(",", lstOrg));
                    break;
                case "FBEGINFLOORNUMBER":
                case "FENDFLOORNUMBER":
                case "FBEGINCANCELNUMB":
                case "FENDCANCELNUMBER":
                case "FBEGINROOMNNUMBER":
                case "FENDROOMNNUMBER":
                    // These fields are looked up per organization, so without a selection the
                    // lookup is stopped before it opens.
                    if (selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016054000000403", SubSystemType.INVENTORY));
                        e.Cancel = true;
                        return;
                    }
                    // The organization filter is only added when it is not blank, joined with AND
                    // to any filter already set.
                    filter = GetOrgFilter();
                    if (!string.IsNullOrWhiteSpace(filter))
                    {
                        e.ListFilterParameter.Filter += (string.IsNullOrEmpty(e.ListFilterParameter.Filter) ? "" : " AND ") + filter;
                    }
                    break;
                case "FBEGINBILLNUMBER":
                    // Bill number fields open a purchase order list limited to the selected
                    // organizations; the chosen order's number is written back when that list
                    // closes.
                    this.SetBillNo("FBEGINBILLNUMBER", "PUR_PurchaseOrder");
                    break;
                case "FENDBILLNUMBER":
                    this.SetBillNo("FENDBILLNUMBER", "PUR_PurchaseOrder");
                    break;

            }
        }

        /// <summary>
        /// BeforeSetItemValueByNumber
        /// </summary>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);

            // Only base data fields get the organization checks; typed values for other field
            // types pass through unchanged.
            if (e.BaseDataField is BaseDataField)
            {
                string filter = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINFLOORNUMBER":
                    case "FENDFLOORNUMBER":
                    case "FBEGINCANCELNUMB":
                    case "FENDCANCELNUMBER":
                    case "FBEGINROOMNNUMBER":
                    case "FENDROOMNNUMBER":
                        if (selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016054000000403", SubSystemType.INVENTORY));
                            // Cancels the typed value, so it is not set without the
                            // organization filter.
                            e.Cancel = true;
                            return;
                        }
                        filter = GetOrgFilter();
                        break;
                    case "FBEGINBILLNUMBER":
                        this.SetBillNo("FBEGINBILLNUMBER", "PUR_PurchaseOrder");
                        break;
                    case "FENDBILLNUMBER":
                        this.SetBillNo("FENDBILLNUMBER", "PUR_PurchaseOrder");
                        break;
                    default:
                        break;
                }
                // Combines with any filter already on the event, so both conditions apply to the
                // typed number.
                if (!string.IsNullOrWhiteSpace(filter))
                {
                    if (string.IsNullOrWhiteSpace(e.Filter))
                    {
                        e.Filter = filter;
                    }
                    else
                    {
                        e.Filter += " AND " + filter;
                    }
                }
            }

        }
        #endregion

        /// <summary>
        /// ButtonClick事件处理
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);

            switch (e.Key.ToUpperInvariant())
            {
                // The base class has already handled date shortcut buttons. For OK, an invalid
                // range shows the collected errors under the report title, and cancelling stops
                // the OK action.
                case "FBTNOK":
                    string errMsg = string.Empty;
                    if (!OkValidate(out errMsg))
                    {
                        base.View.ShowMessage(errMsg, MessageBoxOptions.OK, ResManager.LoadKDString("账单食品明细查询", "016054000000435", SubSystemType.INVENTORY));
                        e.Cancel = true;
                        return;
                    }
                    break;
            }
        }


        #region 单据体校验
        private bool OkValidate(out string errMsg)
        {
            bool successful = true;
            StringBuilder errors = new StringBuilder();

            // A blank date counts as the current time. Leaving both blank passes, because the
            // begin time is taken first; a blank end with a future begin date fails.
            DateTime dtmBeginDate = DateTime.Now;
            if (base.View.Model.GetValue("FBeginDate") != null && base.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0)
            {
                dtmBeginDate = (Convert.ToDateTime(base.View.Model.GetValue("FBeginDate")));
            }
            DateTime dtmEndDate = DateTime.Now;
            if (base.View.Model.GetValue("FEndDate") != null && base.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0)
            {
                dtmEndDate = (Convert.ToDateTime(base.View.Model.GetValue("FEndDate")));
            }
            // Equal dates are allowed; only a begin later than the end adds the message and fails.
            if (DateTime.Compare(dtmBeginDate, dtmEndDate) > 0)
            {
                errors.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期。", "016054000000429", SubSystemType.INVENTORY));
                successful = false;
            }
            errMsg = errors.ToString();
            return successful;
        }
        #endregion


    }
}

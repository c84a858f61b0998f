/*
 * Filter-form plug-in for the bill settlement query, built on DiningFilterCommon for the
 * organisation state (selOrgId, lstOrg) and its helpers. Choosing organisations in the
 * multi-select FOrgIdMul stores them in selOrgId and copies their ids into FOrgId. Floor, station,
 * cashier and room lookups, whether opened with F7 or filled by a typed number, are refused with a
 * notice while selOrgId is empty. The organisation picker is limited to the ids in lstOrg, and
 * bill number fields go through SetBillNo. Pressing FBTNOK runs OkValidate and cancels the click
 * when the date range is reversed.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("账单结算查询过滤界面端插件")]
    public class BillSettleQueryFilter : DiningFilterCommon
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // After the base tree-node handling, InitMultOrgId is called with true on every node
            // click.
            InitMultOrgId(true);
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            // Keys are upper-cased so the case labels match however the field key is spelled in
            // metadata.
            string controlName = e.Field.Key.ToUpperInvariant();
            switch (controlName)
            {
                case "FORGIDMUL":
                    // A multi-select value that arrives as a string array is joined with commas,
                    // so {"1","2"} gives "1,2". A null value gives an empty string, which the
                    // later Length checks treat as no organisation chosen.
                    this.selOrgId = e.NewValue == null ? string.Empty : (e.NewValue.GetType().Name == "String[]" ? string.Join(",", (string[])e.NewValue) : e.NewValue.ToString());
                    DynamicObjectCollection entityItem = (DynamicObjectCollection)this.View.Model.GetValue("FOrgIdMul");
                    // FOrgId receives the FOrgIdMul_Id of each selected row, joined with commas,
                    // so it mirrors the multi-select in a single value.
                    this.View.Model.SetValue("FOrgId", string.Join(",", from x in entityItem select x["FOrgIdMul_Id"]));
                    break;
            }
            // The base handler runs after selOrgId and FOrgId have been updated, so it sees the
            // new values.
            base.DataChanged(e);
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    // An existing filter gets " AND " appended first, so the organisation
                    // condition narrows it instead of replacing it. With an empty filter the
                    // condition stands alone.
                    if (!string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter += " AND ";
                    }
                    e.ListFilterParameter.Filter += string.Format(" FORGID IN ({0})", string.Join(",", this.lstOrg));
                    break;
                case "FBEGINFLOORID":
                case "FENDFLOORID":
                case "FBEGINSTATIONID":
                case "FENDSTATIONID":
                case "FBEGINFCASHIERID":
                case "FENDCASHIERID":
                case "FBEGINROOMNID":
                case "FENDROOMID":
                    // Begin and end lookups share this check; cancelling the event stops the
                    // lookup from opening.
                    if (this.selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016054000000403", SubSystemType.BASE, new object[0]), MessageBoxType.Notice);
                        e.Cancel = true;
                    }
                    break;
                case "FBEGINBILLNUMBER":
                    // Both bill number lookups pass the same form id to SetBillNo and add no
                    // filter here.
                    SetBillNo("FBEGINBILLNUMBER", "PUR_PurchaseOrder");
                    break;
                case "FENDBILLNUMBER":
                    SetBillNo("FENDBILLNUMBER", "PUR_PurchaseOrder");
                    break;
            }

        }

        /// <summary>
        /// 编号类基础资料，赋值之前，为其F7设置过滤条件
        /// </summary>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);

            // Only base-data fields are filtered; any other field gets the base handling alone.
            if ((e.BaseDataField is BaseDataField) == false)
            {
                return;
            }
            string finalFilter = string.Empty;

            switch (e.BaseDataFieldKey.ToUpperInvariant())
            {
                case "FBEGINFLOORNUMBER":
                case "FENDFLOORNUMBER":
                    if (this.selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016054000000403", SubSystemType.BASE, new object[0]), MessageBoxType.Notice);
                        // With no organisation chosen, the message is shown and the typed number is
                        // cancelled.
                        e.Cancel = true;
                        // The return skips the filter merge below, so a cancelled entry gets no
                        // extra filter.
                        return;
                    }
                    finalFilter = GetOrgFilter();
                    break;
                case "FBEGINBILLNUMBER":
                    SetBillNo(e.BaseDataFieldKey.ToUpperInvariant(), "PUR_PurchaseOrder");
                    break;
                case "FENDBILLNUMBER":
                    SetBillNo(e.BaseDataFieldKey.ToUpperInvariant(), "PUR_PurchaseOrder");
                    break;
                case "FBEGINROOMNNUMBER":
                case "FENDROOMNNUMBER":
                    if (this.selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016054000000403", SubSystemType.BASE, new object[0]), MessageBoxType.Notice);
                        e.Cancel = true;
                        return;
                    }
                    finalFilter = GetOrgFilter();
                    break;
                // Any field not listed leaves e.Filter as the base handler set it.
                default:
                    return;
            }
            // The organisation filter is joined to an existing filter with AND, or used alone when
            // there is none. An empty finalFilter, as in the bill number cases, changes nothing.
            if (!string.IsNullOrWhiteSpace(finalFilter))
            {
                e.Filter = string.IsNullOrWhiteSpace(e.Filter) ? finalFilter : e.Filter + " AND " + finalFilter;
            }

        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            string buttonKey = e.Key.ToUpperInvariant();
            if (buttonKey != null)
            {
                // Only the FBTNOK button is validated; every other button goes through the base
                // handler alone.
                if (!(buttonKey == "FBTNOK"))
                {
                    return;
                }
                string errMsg = string.Empty;
                if (!this.OkValidate(out errMsg))
                {
                    this.View.ShowMessage(errMsg, MessageBoxOptions.OK, ResManager.LoadKDString("账单查询", "016054000000436", SubSystemType.BASE, new object[0]), MessageBoxType.Notice);
                    // Cancelling the click stops the OK action after the message has been shown.
                    e.Cancel = true;
                    return;
                }
            }
        }

        /// <summary>
        /// A blank or missing date defaults to the current time. So a begin date later than now
        /// with a blank end date fails. Leaving both blank passes, because beginDate is read first
        /// and can be no later than endDate. The method returns false with the message text in
        /// errMsg; when the dates are valid, errMsg is empty.
        /// </summary>
        private bool OkValidate(out string errMsg)
        {
            bool isValid = true;
            StringBuilder errors = new StringBuilder();
            DateTime beginDate = DateTime.Now;
            if (this.View.Model.GetValue("FBeginDate") != null && this.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0)
            {
                beginDate = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            }
            DateTime endDate = System.DateTime.Now;
            if (this.View.Model.GetValue("FEndDate") != null && this.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0)
            {
                endDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            }
            if (DateTime.Compare(beginDate, endDate) > 0)
            {
                errors.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期。", "016054000000429", SubSystemType.BASE, new object[0]));
                isValid = false;
            }

            errMsg = errors.ToString();
            return isValid;
        }
    }
}

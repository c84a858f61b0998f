/*
 * Validates and narrows the bill-query filter form. When the multi-organisation field changes,
 * DataChanged records the chosen organisation ids in selOrgId and copies the selected entries into
 * FOrgId. The floor, station, cashier and room pickers and number lookups refuse to run while
 * selOrgId is empty. Once an organisation is chosen, number lookups get the filter from
 * GetOrgFilter appended, and the organisation picker itself is limited to the ids in lstOrg.
 * Pressing OK runs OkValidate, which rejects a begin date later than the end date and cancels the
 * click.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;

using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Util;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;

using System.ComponentModel;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 账单查询过滤
    /// </summary>
    [Description("账单查询过滤客户端插件")]
    public class BillQueryFilter : DiningFilterCommon
    {
        /// <summary>
        /// 加载事件
        /// </summary>
        /// <param name="e"></param>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// 树节点点击后
        /// </summary>
        /// <param name="e"></param>
        public override void TreeNodeClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.TreeNodeArgs e)
        {
            //先父类
            base.TreeNodeClick(e);
            //执行本类组织范围初始化
            this.InitMultOrgId(true);
        }

        /// <summary>
        /// Keeps selOrgId and FOrgId in step with the multi-organisation field, then lets the base
        /// class handle the change; other fields go straight to the base.
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            string itemKey = e.Field.Key.ToUpperInvariant();
            DynamicObjectCollection d;
            switch (itemKey)
            {
                case "FORGIDMUL":
                    // e.NewValue may be null, a string array or a single value. Null gives an
                    // empty string, which the picker checks below treat as no organisation; an
                    // array such as {"1","2"} becomes "1,2"; anything else uses ToString.
                    this.selOrgId = e.NewValue == null ? string.Empty : (e.NewValue.GetType().Name == "String[]" ? string.Join(",", (string[])e.NewValue) : e.NewValue.ToString());
                    // FOrgId is rebuilt from the collection now held by FOrgIdMul rather than from
                    // e.NewValue, joining each entry's FOrgIdMul_Id with commas; entries with ids
                    // 101 and 102 give "101,102".
                    d = (DynamicObjectCollection)View.Model.GetValue("FOrgIdMul"); this.View.Model.SetValue("FOrgId", string.Join(",", d.Select(x => x["FOrgIdMul_Id"])));
                    break;
                default:
                    break;
            }
            // The base handler runs last, after selOrgId and FOrgId have been updated.
            base.DataChanged(e);
        }

        /// <summary>
        /// Shapes or blocks the F7 pickers before they open.
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    // An existing picker filter is kept and joined with AND, so the organisation
                    // restriction narrows it rather than replacing it.
                    if (!string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter += " AND ";
                    }
                    // Limits the organisation picker to the ids in lstOrg; lstOrg holding 1 and 2
                    // gives " FORGID IN (1,2)".
                    e.ListFilterParameter.Filter += string.Format(" FORGID IN ({0})", string.Join(",", this.lstOrg));
                    break;
                case "FBEGINFLOORID":
                case "FENDFLOORID":
                case "FBEGINSTATIONID":
                case "FENDSTATIONID":
                case "FBEGINFCASHIERID":
                case "FBEGINROOMNID":
                case "FENDROOMID":
                    // These pickers depend on an organisation; with none chosen the user is told
                    // to pick one and the picker is cancelled.
                    if (this.selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016054000000403", Kingdee.BOS.Resource.SubSystemType.DE));
                        e.Cancel = true;
                        return;
                    }
                    break;
                case "FBEGINBILLNUMBER":
                    // Both bill-number pickers pass their own field key and the PUR_PurchaseOrder
                    // form id to SetBillNo.
                    this.SetBillNo("FBEGINBILLNUMBER", "PUR_PurchaseOrder");
                    break;
                case "FENDBILLNUMBER":
                    this.SetBillNo("FENDBILLNUMBER", "PUR_PurchaseOrder");
                    break;
            }
        }

        /// <summary>
        /// Handles values typed straight into base-data fields, applying the same organisation rule
        /// as the pickers.
        /// </summary>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);

            BaseDataField baseDataField = e.BaseDataField as BaseDataField;
            // Only base-data fields get the organisation check and filter; anything else passes
            // through untouched.
            if (baseDataField != null)
            {
                string orgFilter = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINFLOORNUMBER":
                    case "FENDFLOORNUMBER":
                    case "FBEGINSTATIONNUMBER":
                    case "FENDSTATIONNUMBER":
                    case "FBEGINFCASHIERNUMBER":
                    case "FENDCASHIERNUMBER":
                    case "FBEGINROOMNNUMBER":
                    case "FENDROOMNNUMBER":
                        // When typing a number directly with no organisation, the message is shown and
                        // the lookup is cancelled, as the picker is.
                        if (this.selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016054000000403", Kingdee.BOS.Resource.SubSystemType.DE));
                            e.Cancel = true;
                            return;
                        }
                        // Reached only once an organisation is selected, so the lookup is scoped
                        // to it.
                        orgFilter = GetOrgFilter();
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

                // orgFilter stays empty for the bill-number and default cases, leaving e.Filter as
                // it was. Otherwise it becomes the whole filter, or is joined with AND onto an
                // existing one.
                if (!string.IsNullOrWhiteSpace(orgFilter))
                {
                    if (string.IsNullOrWhiteSpace(e.Filter))
                    {
                        e.Filter = orgFilter;
                    }
                    else
                    {
                        e.Filter += " AND " + orgFilter;
                    }
                }

            }

        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);

            string sMessage;
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    sMessage = string.Empty;
                    // A failed check shows all collected messages in one notice box titled with
                    // the bill-query caption. It then cancels the click, so the OK action does not
                    // go ahead.
                    if (!this.OkValidate(out sMessage))
                    {
                        this.View.ShowMessage(sMessage, Kingdee.BOS.Core.DynamicForm.MessageBoxOptions.OK,
                            ResManager.LoadKDString("账单查询", "016054000000436", Kingdee.BOS.Resource.SubSystemType.DE), MessageBoxType.Notice);
                        e.Cancel = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns false with the messages in errMsg when the date range is inverted; otherwise
        /// returns true with an empty errMsg.
        /// </summary>
        private bool OkValidate(out string errMsg)
        {
            bool retValue = true;
            StringBuilder strErr = new StringBuilder();

            // A missing or blank date falls back to the current time, so one date may be left
            // empty. A begin date later than now with no end date fails, and so does an end date
            // earlier than now with no begin date.
            DateTime dBegin = DateTime.Now;
            if (View.Model.GetValue("FBeginDate") != null && (View.Model.GetValue("FBeginDate").ToString()).Trim().Length > 0)
            {
                dBegin = Convert.ToDateTime(View.Model.GetValue("FBeginDate"));
            }

            DateTime dEnd = DateTime.Now;
            if (View.Model.GetValue("FEndDate")!=null&&( View.Model.GetValue("FEndDate").ToString()).Trim().Length > 0)
            {
                dEnd = Convert.ToDateTime(View.Model.GetValue("FEndDate"));
            }

            // Equal dates pass. A begin date one day after the end date makes Compare return a
            // positive value and adds the message.
            if (DateTime.Compare(dBegin, dEnd) > 0)
            {
                strErr.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期。", "016054000000429", Kingdee.BOS.Resource.SubSystemType.DE));
                retValue = false;
            }
 
            errMsg = strErr.ToString();
            return retValue;
        }
    }
}

/*
 * Client-side plug-in for the bill query filter form, built on DiningFilterCommon, from which it
 * uses the organization state selOrgId and lstOrg and the helpers InitMultOrgId, GetOrgFilter and
 * SetBillNo. Choosing organizations in FOrgIdMul stores them as a comma-joined string in selOrgId
 * and mirrors their ids into FOrgId. Pickers and typed numbers for floor, station, cashier and
 * room fields are refused while selOrgId is empty, and typed numbers for those fields get an
 * organization filter appended. The OK button is cancelled when the begin date is later than the
 * end date.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Util;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.DynamicForm;
using System.Data;
using Kingdee.BOS.Orm.DataEntity;
using System.Linq.Expressions;
using System.Security.Cryptography;
using Kingdee.BOS.App;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.List;
using System.Text;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 账单查询过滤客户端插件
    /// </summary>
    [Description("账单查询过滤客户端插件（新）")]
    public class BillQueryFilter_New : DiningFilterCommon
    {
        /// <summary>
        /// Sets FStartDateKey and FEndDateKey to FBeginDate and FEndDate before any handler runs.
        /// These are the same two keys that OkValidate reads directly.
        /// </summary>
        public BillQueryFilter_New() : base()
        {
            this.FStartDateKey = "FBeginDate";
            this.FEndDateKey = "FEndDate";
        }

        /// <summary>
        /// 初始化界面元素
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            //构造多组织过滤
            this.InitMultOrgId(true);
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    // Null becomes an empty string, a string array is joined with commas, and any
                    // other value uses ToString. For example, {"1","2"} gives "1,2". An empty
                    // result is what makes the lookup handlers below refuse dependent fields.
                    this.selOrgId = e.NewValue == null ? string.Empty : (e.NewValue.GetType().Name == "String[]" ? string.Join(",", (string[])e.NewValue) : e.NewValue.ToString());
                    DynamicObjectCollection dataCol = (DynamicObjectCollection)this.View.Model.GetValue("FOrgIdMul");
                    // FOrgId is rebuilt from the model's current collection: the FOrgIdMul_Id of
                    // each entry, comma-joined. It is not built from e.NewValue.
                    this.View.Model.SetValue("FOrgId", string.Join(",", dataCol.Select(x => x["FOrgIdMul_Id"])));
                    break;
            }
            // The base handler runs only after selOrgId and FOrgId have been updated above.
            base.DataChanged(e);
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            switch (e.FieldKey.ToUpperInvariant())
            {
                // Limits the organization picker to the ids in lstOrg. When a filter already
                // exists, the new condition is joined with AND; for example, "A" and ids 1,2 give
                // "A AND  FORGID IN (1,2)".
                case "FORGIDMUL":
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
                case "FBEGINROOMNID":
                case "FENDROOMID":
                    // Until an organization is chosen, these pickers show the message and are
                    // cancelled. When one is chosen they open with no extra filter from here.
                    if (selOrgId.Length == 0)
                    {
                        View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016054000000403", SubSystemType.BOS));
                        e.Cancel = true;
                    }
                    return;
                // Bill number pickers pass their own field key and the form id PUR_PurchaseOrder
                // to SetBillNo, and the picker is not cancelled.
                case "FBEGINBILLNUMBER":
                    SetBillNo("FBEGINBILLNUMBER", "PUR_PurchaseOrder");
                    break;
                case "FENDBILLNUMBER":
                    SetBillNo("FENDBILLNUMBER", "PUR_PurchaseOrder");
                    break;
            }


        }

        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            // Only base data fields are handled; any other field type gets just the base handling.
            if (e.BaseDataField is BaseDataField)
            {
                var orgFilter = string.Empty;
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
                        // Typing a number with no organization shows the message and cancels the
                        // lookup before any organization filter is added, as the picker does.
                        if (selOrgId.Length == 0)
                        {
                            View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016054000000403", SubSystemType.BOS));
                            e.Cancel = true;
                            return;
                        }
                        // Only these number fields get an organization filter. For every other
                        // case orgFilter stays empty, so e.Filter is left unchanged below.
                        orgFilter = GetOrgFilter();
                        break;
                    case "FBEGINBILLNUMBER":
                        SetBillNo("FBEGINBILLNUMBER", "PUR_PurchaseOrder");
                        break;
                    case "FENDBILLNUMBER":
                        SetBillNo("FENDBILLNUMBER", "PUR_PurchaseOrder");
                        break;
                }

                if (!string.IsNullOrWhiteSpace(orgFilter))
                {
                    // A blank existing filter is replaced by orgFilter. Otherwise the two are
                    // joined with AND; for example, "X" becomes "X AND " followed by orgFilter.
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


            // Only the OK button, FBTNOK in any letter case, is validated; other keys get base
            // handling only.
            switch (e.Key.ToUpperInvariant())
            {
                // 确定按钮
                case "FBTNOK":
                    var errMsg = string.Empty;
                    // On failure the collected messages are shown in a notice box titled with the
                    // bill query caption. Setting e.Cancel then stops the OK action.
                    if (!this.OkValidate(out errMsg))
                    {
                        //弹出错误
                        this.View.ShowMessage(errMsg, MessageBoxOptions.OK, ResManager.LoadKDString("账单查询", "016054000000436", SubSystemType.BOS), MessageBoxType.Notice);
                        // 取消操作
                        e.Cancel = true;
                    }


                    break;
            }



        }


        /// <summary>
        /// 确定按钮调用前面验证数据
        /// </summary>
        /// <returns></returns>
        private Boolean OkValidate(out string errMsg)
        {

            bool result = true;
            StringBuilder sbInfo = new StringBuilder();
            //获得起始日期
            DateTime dtBeginDate = DateTime.Now;
            // A missing or blank begin date falls back to the current time, and the end date below
            // does the same. DateTime.Now is read for the begin date first, so when both are blank
            // the begin value is not later than the end value and the check passes. With only a
            // future begin date set, the check fails.
            if (this.View.Model.GetValue("FBeginDate") != null && this.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0)
            {
                dtBeginDate = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            }
            //获得截止日期
            DateTime dtEndDate = DateTime.Now;
            if (this.View.Model.GetValue("FEndDate") != null && this.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0)
            {
                dtEndDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            }

            // 1 判断日期
            if (DateTime.Compare(dtBeginDate, dtEndDate) > 0)
            {
                // Each failed check adds one line to sbInfo. Equal dates pass, because only a
                // positive Compare result fails.
                sbInfo.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期。", "016054000000429", SubSystemType.BOS));
                result = false;
            }

            // errMsg is assigned on every path and is empty when validation passes.
            errMsg = sbInfo.ToString();
            return result;
        }
    }
}

/*
 * Filter-form client plug-in for the bill settlement report, built on DiningFilterCommon. Picking
 * organisations in FOrgIdMul fills the shared selOrgId string and rebuilds FOrgId from the
 * selected rows. The FOrgIdMul lookup itself is limited to the ids in lstOrg. Floor, station,
 * cashier and room lookups are blocked with a notice while selOrgId is empty, and typed floor and
 * room numbers also get the GetOrgFilter condition. When OK is clicked, OkValidate rejects a begin
 * date later than the end date.
 */
using System;
using System.Linq;
using System.Text;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using System.ComponentModel;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.List;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("账单结算查询过滤界面端插件（新）")]
    public class BillSettleQueryFilter_New : DiningFilterCommon
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        //菜单选择事件
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            InitMultOrgId(true);
        }

        /// <summary>
        /// 数据更新事件
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            // Upper-casing lets one label match the key in any casing, e.g. FOrgIdMul matches
            // FORGIDMUL.
            string propertyName = e.Field.Key.ToUpperInvariant();
            DynamicObjectCollection orgData;
            switch (propertyName)
            {
                #region 切换组织
                case "FORGIDMUL":
                    // A string[] selection such as {"7","8"} is stored as "7,8", any other value
                    // as its ToString(), and null as an empty string. An empty string is what the
                    // gating checks below test for.
                    selOrgId = e.NewValue == null ? string.Empty : (e.NewValue.GetType().Name == "String[]" ? string.Join(",", ((string[])e.NewValue)) : e.NewValue.ToString());
                    orgData = (DynamicObjectCollection)this.View.Model.GetValue("FOrgIdMul");
                    // FOrgId mirrors the multi-select rows: each row's FOrgIdMul_Id is joined with
                    // commas, so rows 7 and 8 give "7,8".
                    this.View.Model.SetValue("FOrgId", string.Join(",", orgData.Select(x => x["FOrgIdMul_Id"])));
                    break;
                    #endregion
            }
            // The base handler runs after both selOrgId and FOrgId hold the new selection.
            base.DataChanged(e);
        }

        /// <summary>
        /// F7选择前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            string filterStr = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    // The organisation limit is appended to any existing list filter with AND. For
                    // example, "A" and lstOrg {3} give "A AND  FORGID IN (3)".
                    if (!String.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter += " AND ";
                    }
                    e.ListFilterParameter.Filter += string.Format(" FORGID IN ({0})", string.Join(",", lstOrg));
                    break;
                case "FBEGINFLOORID":
                case "FENDFLOORID":
                case "FBEGINSTATIONID":
                case "FENDSTATIONID":
                case "FBEGINFCASHIERID":
                case "FENDCASHIERID":
                case "FBEGINROOMNID":
                case "FENDROOMID":
                    // These eight lookups are only gated. Once an organisation is chosen they open
                    // with their list filter unchanged, because this branch adds no condition.
                    if (selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016054000000403", SubSystemType.HS), MessageBoxType.Notice);
                        e.Cancel = true;
                    }
                    break;
                #region 起始账单编码
                case "FBEGINBILLNUMBER":
                    // Bill number bounds go to SetBillNo with their own key and do not touch the
                    // list filter.
                    SetBillNo("FBEGINBILLNUMBER", "PUR_PurchaseOrder");
                    break;
                #endregion
                #region 截至账单编码
                case "FENDBILLNUMBER":
                    SetBillNo("FENDBILLNUMBER", "PUR_PurchaseOrder");
                    break;
                default:
                    return;
                     #endregion
            }
        }

        /// <summary>
        /// 设置辅助工具（F7）标准过滤条件
        /// </summary>
        /// <param name="e"></param>
        /// <remarks>此方法不能对UI模型所包含的属性字段进行赋值</remarks>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);

            // Non-base-data fields skip the whole block below.
            if (e.BaseDataField is Kingdee.BOS.Core.Metadata.FieldElement.BaseDataField)
            {
                string filterStr = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINFLOORNUMBER":
                    case "FENDFLOORNUMBER":
                    case "FBEGINROOMNNUMBER":
                    case "FENDROOMNNUMBER":
                        // Only the floor and room number keys are gated and filtered here. The
                        // bill number keys and the default reach the block below with filterStr
                        // still empty.
                        if (selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016054000000403", SubSystemType.HS), MessageBoxType.Notice);
                            // Shows the notice, cancels the typed value and returns without changing e.Filter.
                            e.Cancel = true;
                            return;
                        }
                        filterStr = GetOrgFilter();
                        break;
                    case "FBEGINBILLNUMBER":
                        SetBillNo("FBEGINBILLNUMBER", "PUR_PurchaseOrder");
                        break;
                    case "FENDBILLNUMBER":
                        SetBillNo("FENDBILLNUMBER", "PUR_PurchaseOrder");
                        break;
                    default:
                        break;
                }
                if (!string.IsNullOrWhiteSpace(filterStr))
                {
                    // A blank filter is replaced, so it never starts with AND; otherwise the
                    // organisation condition is appended to what is already there.
                    if (string.IsNullOrWhiteSpace(e.Filter))
                    {
                        e.Filter = filterStr;
                    }
                    else
                    {
                        e.Filter = e.Filter + " AND " + filterStr;
                    }
                }
            }
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);

            switch (e.Key.ToUpperInvariant())
            {
                // Only FBTNOK is validated; all other buttons are left to the base handler.
                case "FBTNOK":
                    {
                        string errMsg = string.Empty;
                        if (!OkValidate(out errMsg))
                        {
                            this.View.ShowMessage(errMsg, MessageBoxOptions.OK, ResManager.LoadKDString("账单查询", "016054000000436", SubSystemType.HS), MessageBoxType.Notice);
                            e.Cancel = true;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 单据提交前要进行主动验证
        /// </summary>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        private bool OkValidate(out string errMsg)
        {
            #region 判断起始日期要小于截止日期
            bool isOk = true;
            StringBuilder strBuilder = new StringBuilder();
            // Blank or missing dates default to DateTime.Now with its time of day. A blank begin
            // date and an end date set to an earlier day therefore fail the check.
            DateTime beginDate = DateTime.Now;
            if (this.View.Model.GetValue("FBeginDate") != null && this.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0)
            {
                beginDate = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            }

            DateTime endDate = DateTime.Now;
            if (this.View.Model.GetValue("FEndDate") != null && this.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0)
            {
                endDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            }

            // Only begin later than end fails, so a range of a single moment passes.
            if (DateTime.Compare(beginDate, endDate) > 0)
            {
                strBuilder.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期。", "016054000000429", SubSystemType.HS));
                isOk = false;
            }
            // errMsg is empty when the range is valid, and holds one line otherwise.
            errMsg = strBuilder.ToString();
            return isOk;
            #endregion

        }
    }
}

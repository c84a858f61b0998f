/*
 * Filter-form client plug-in for the bill food detail report, built on DiningFilterCommon. The
 * constructor points the base class's scene start and end keys at FBeginDate and FEndDate, the
 * same two fields OkValidate compares when OK is clicked. Choosing organisations in FOrgIdMul
 * stores their ids in the shared selOrgId string and copies them into FOrgId. The floor, cancel
 * and room lookups and typed numbers are then refused while selOrgId is empty, and otherwise get
 * the GetOrgFilter condition. Bill number fields are handed to SetBillNo instead of being filtered
 * here.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("账单食品明细查询报表客户端插件（新）")]
    public class BillFoodQueryFilter_New : DiningFilterCommon
    {
        public BillFoodQueryFilter_New()
            : base()
        {
            // 场景起始时间、场景截止时间一定要用上!
            this.FStartDateKey = "FBeginDate";
            this.FEndDateKey = "FEndDate";
        }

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
            // Keys are upper-cased so the case labels match whatever casing the metadata uses,
            // e.g. FOrgIdMul becomes FORGIDMUL.
            string propertyName = e.Field.Key.ToUpperInvariant();
            DynamicObjectCollection orgData;
            switch (propertyName)
            {
                #region 切换组织
                case "FORGIDMUL":
                    // selOrgId holds the new selection as a comma list. A string[] {"100","101"}
                    // becomes "100,101", any other value becomes its ToString(), and null becomes
                    // an empty string. The lookup handlers below treat an empty string as no
                    // organisation chosen.
                    selOrgId = e.NewValue == null ? string.Empty : (e.NewValue.GetType().Name == "String[]" ? string.Join(",", ((string[])e.NewValue)) : e.NewValue.ToString());
                    orgData = (DynamicObjectCollection)this.View.Model.GetValue("FOrgIdMul");
                    // FOrgId is rebuilt from the rows of the multi-select collection by joining
                    // each row's FOrgIdMul_Id, so two rows with ids 1 and 2 give "1,2".
                    this.View.Model.SetValue("FOrgId", string.Join(",", orgData.Select(x => x["FOrgIdMul_Id"])));
                    break;
                    #endregion
            }
            // The base handler runs only after selOrgId and FOrgId have been updated, so it
            // already sees the new selection.
            base.DataChanged(e);
        }

        /// <summary>
        /// F7选择前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            string filterStr = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                #region 组织编码
                case "FORGIDMUL":
                    // Any existing list filter text is kept and joined with AND. With an existing
                    // filter "A" and lstOrg {1, 2} the result is "A AND  FORGID IN (1,2)"; with no
                    // existing filter it is just " FORGID IN (1,2)".
                    if (!String.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter += " AND ";
                    }
                    e.ListFilterParameter.Filter += string.Format(" FORGID IN ({0})", string.Join(",", lstOrg));
                    break;
                    #endregion
                #region 楼层编码|包厢号
                case "FBEGINFLOORNUMBER":
                case "FENDFLOORNUMBER":
                case "FBEGINCANCELNUMB":
                case "FENDCANCELNUMBER":
                case "FBEGINROOMNNUMBER":
                case "FENDROOMNNUMBER":
                    // In this class selOrgId is set only when FOrgIdMul changes. Until an
                    // organisation has been chosen, these six lookups are cancelled with a notice
                    // instead of opening.
                    if (selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016054000000403", SubSystemType.HS), MessageBoxType.Notice);
                        e.Cancel = true;
                    }
                    else
                    {
                        filterStr = GetOrgFilter();
                        // An empty or blank organisation filter leaves the lookup's list filter as
                        // it was.
                        if (!string.IsNullOrWhiteSpace(filterStr))
                        {
                            if (!String.IsNullOrEmpty(e.ListFilterParameter.Filter))
                            {
                                e.ListFilterParameter.Filter += " AND ";
                            }
                            e.ListFilterParameter.Filter += filterStr;
                        }
                    }
                    break;
                #endregion
                #region 起始账单编码
                case "FBEGINBILLNUMBER":
                    // Each bill number bound is passed to SetBillNo with its own field key, and
                    // nothing is added to the list filter here.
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

            // Only base-data fields are handled; for any other field type nothing happens after
            // the base call.
            if (e.BaseDataField is Kingdee.BOS.Core.Metadata.FieldElement.BaseDataField)
            {
                string filterStr = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    #region 楼层编码|包厢号|销售收银台编码
                    case "FBEGINFLOORNUMBER":
                    case "FENDFLOORNUMBER":
                    case "FBEGINCANCELNUMB":
                    case "FENDCANCELNUMBER":
                    case "FBEGINROOMNNUMBER":
                    case "FENDROOMNNUMBER":
                        // Shows the notice, cancels the typed value and returns without adding a
                        // filter to e.Filter.
                        if (selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016054000000403", SubSystemType.HS), MessageBoxType.Notice);
                            e.Cancel = true;
                            return;
                        }
                        // filterStr is filled only for these six keys. The bill number cases and
                        // the default leave it empty, so the block below adds nothing for them.
                        filterStr = GetOrgFilter();
                        break;
                    #endregion
                    #region 起始账单编码
                    case "FBEGINBILLNUMBER":
                        SetBillNo("FBEGINBILLNUMBER", "PUR_PurchaseOrder");
                        break;
                    #endregion
                    #region 截至账单编码
                    case "FENDBILLNUMBER":
                        SetBillNo("FENDBILLNUMBER", "PUR_PurchaseOrder");
                        break;
                    #endregion
                    default:
                        break;
                }
                if (!string.IsNullOrWhiteSpace(filterStr))
                {
                    // A blank e.Filter is replaced outright, so it never starts with AND;
                    // otherwise the condition is appended, e.g. "X" becomes "X AND " followed by
                    // filterStr.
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

        /// <summary>
        /// 按钮点击事件
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);

            switch (e.Key.ToUpperInvariant())
            {
                // Only the OK button is validated; other button keys pass through after the base
                // handler.
                case "FBTNOK":
                    {
                        string errMsg = string.Empty;
                        if (!OkValidate(out errMsg))
                        {
                            this.View.ShowMessage(errMsg, MessageBoxOptions.OK, ResManager.LoadKDString("账单食品明细查询", "016054000000435", SubSystemType.HS), MessageBoxType.Notice);
                            // The messages are shown first, then the click is cancelled so the OK
                            // action does not go ahead with an invalid range.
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
            // A missing or blank date falls back to DateTime.Now, including the time of day. With
            // FBeginDate blank and FEndDate set to any earlier day, the begin value is the later
            // one and validation fails.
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

            // Equal dates pass, because only a positive Compare result is treated as an error.
            if (DateTime.Compare(beginDate, endDate) > 0)
            {
                strBuilder.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期。", "016054000000429", SubSystemType.HS));
                isOk = false;
            }
            // errMsg is always assigned; it is an empty string when the date check passed.
            errMsg = strBuilder.ToString();
            return isOk;
            #endregion
        }
    }
}

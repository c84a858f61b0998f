/*
 * Filters a cost-tracing report by one or more organizations and limits base-data lookups to them.
 * Changing the multi-org field updates selOrgId as a comma list and mirrors the selected row ids
 * into FOrgId. Lookups on the multi-org field are limited to the ids in lstOrg. Range fields for
 * department, food kind, food, material and number need an org first; both their F7 selectors and
 * typed numbers then get the inherited GetOrgFilter condition joined with AND. OK is cancelled
 * when the business date range is reversed.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 食品成本追溯报表过滤插件
    /// </summary>
    [Description("食品成本追溯报表过滤插件")]
    public class FoodCostAscendFilter : DiningFilterCommon
    {
        /// <summary>
        /// 视图初启
        /// </summary>
        /// <param name="e"></param>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// 字段值改变
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            string propertyName = e.Field.Key.ToUpperInvariant();
            switch (propertyName)
            {
                case "FORGIDMUL": //选择组织

                    // NewValue may be null, a string array or a single value. For example,
                    // ["101","102"] becomes "101,102", and null becomes empty, which later blocks
                    // the range lookups.
                    this.selOrgId = e.NewValue == null ? string.Empty : (e.NewValue.GetType().Name == "String[]" ? string.Join(",", (string[])e.NewValue) : e.NewValue.ToString());
                    this.SetDctSelOrgId();

                    // The selected rows are read back from the model and their FOrgIdMul_Id values
                    // are joined into FOrgId, so FOrgId holds the same selection as a comma list.
                    DynamicObjectCollection dyColl = (DynamicObjectCollection)(this.View.Model.GetValue("FOrgIdMul"));
                    this.View.Model.SetValue("FOrgId", string.Join(",", dyColl.Select(x => x["FOrgIdMul_Id"])));
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        ///打开物料、订单客户、供应商等基础资料F7之前触发的事件
        /// </summary>
        public override void BeforeFilterGridF7Select(BeforeFilterGridF7SelectEventArgs e)
        {
            base.BeforeFilterGridF7Select(e);
        }

        /// <summary>
        /// 单据加载后
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            if (!base.Context.IsMultiOrg)
            {
                // In a single-organization context the multi-org field is disabled.
                this.View.StyleManager.SetEnabled("FOrgIdMul", null, false);
            }
        }

        /// <summary>
        /// 单击树形控件的节点事件
        /// </summary>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // Every node click re-runs the inherited InitMultOrgId with true.
            this.InitMultOrgId(true);
        }

        /// <summary>
        /// 打开某一编码类型的F7之前触发的事件
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            // Holds the org condition to append after the switch. It stays empty for other fields
            // and when the lookup is cancelled.
            string strOrgFilter = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    // The org list is joined to any existing filter with AND. If lstOrg holds 101
                    // and 102, this adds FORGID IN (101,102).
                    if (!String.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter += " AND ";
                    }
                    e.ListFilterParameter.Filter += string.Format(" FORGID IN ({0})", string.Join(",", this.lstOrg));
                    break;
                case "FDEPTFROM":
                case "FDEPTTO":
                case "FFOODKINDFROM":
                case "FFOODKINDTO":
                case "FFOODFROM":
                case "FFOODTO":
                case "FMATERIALFROM":
                case "FMATERIALTO":
                case "FBEGINNUMBER":
                case "FENDNUMBER":
                    ((ListShowParameter)e.DynamicFormShowParameter).IsIsolationOrg = false;
                    if (selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "004024030000910", SubSystemType.BASE), MessageBoxType.Notice);
                        e.Cancel = true;
                        break;
                    }

                    strOrgFilter = base.GetOrgFilter();
                    break;
                default:
                    break;
            }

            // The org condition becomes the whole filter when none was set, otherwise it is
            // appended with AND.
            if (!string.IsNullOrEmpty(strOrgFilter))
            {
                if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                {
                    e.ListFilterParameter.Filter = strOrgFilter;
                }
                else
                {
                    e.ListFilterParameter.Filter += string.Format(" AND {0}", strOrgFilter);
                }
            }
        }

        /// <summary>
        ///根据编码设置基础资料字段值之前触发的事件
        /// </summary>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);

            if (e.BaseDataField is BaseDataField)
            {
                string strOrgFilter = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FDEPTFROM":
                    case "FDEPTTO":
                    case "FFOODKINDFROM":
                    case "FFOODKINDTO":
                    case "FFOODFROM":
                    case "FFOODTO":
                    case "FMATERIALFROM":
                    case "FMATERIALTO":
                    case "FBEGINNUMBER":
                    case "FENDNUMBER":
                        // As on the F7 path, typing a number without an org shows the notice and
                        // cancels. No org filter is added in that case.
                        if (selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "004024030000910", SubSystemType.BASE), MessageBoxType.Notice);
                            e.Cancel = true;
                            break;
                        }

                        // The same inherited condition as the F7 path, so typed numbers match what
                        // the selector would offer.
                        strOrgFilter = base.GetOrgFilter();

                        break;
                    default:
                        break;
                }

                // Unlike the F7 path, a filter holding only whitespace counts as empty here and is
                // replaced rather than extended.
                if (!string.IsNullOrWhiteSpace(strOrgFilter))
                {
                    if (string.IsNullOrWhiteSpace(e.Filter))
                    {
                        e.Filter = strOrgFilter;
                    }
                    else
                    {
                        e.Filter += string.Format(" AND {0}", strOrgFilter);
                    }
                }
            }
        }


        /// <summary>
        ///按钮事件：对报表查询方案进行操作 
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);

            string key = e.Key.ToUpperInvariant();
            string strMessage = string.Empty;
            switch (key)
            {
                case "FBTNOK":
                    // A failed check cancels the OK and shows the collected message. Success adds
                    // no further step here.
                    if (!this.OkValidate(out strMessage))
                    {
                        this.View.ShowMessage(strMessage, MessageBoxOptions.OK, "食品成本追溯报表，过滤条件校验不通过！", MessageBoxType.Notice);
                        e.Cancel = true;
                    }
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// 过滤界面校验
        /// </summary>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        private bool OkValidate(out string errMsg)
        {
            bool result = true;
            StringBuilder errBuilder = new StringBuilder();

            // A missing date defaults to now. A future begin date with the end date left empty
            // therefore fails, because end becomes now.
            DateTime beginDate = System.DateTime.Now;
            if (this.View.Model.GetValue("FBusinessDateFrom") != null &&
             this.View.Model.GetValue("FBusinessDateFrom").ToString().Trim().Length > 0)
            {
                beginDate = Convert.ToDateTime(this.View.Model.GetValue("FBusinessDateFrom"));
            }

            DateTime endDate = System.DateTime.Now;
            if (this.View.Model.GetValue("FBusinessDateTo") != null &&
                            this.View.Model.GetValue("FBusinessDateTo").ToString().Trim().Length > 0)
            {
                endDate = Convert.ToDateTime(this.View.Model.GetValue("FBusinessDateTo"));
            }

            // Equal dates pass; only a begin date after the end date adds the error.
            if (DateTime.Compare(beginDate, endDate) > 0)
            {
                errBuilder.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期。", "004024030000919", SubSystemType.BASE));
                result = false;
            }

            errMsg = errBuilder.ToString();
            return result;
        }
    }
}

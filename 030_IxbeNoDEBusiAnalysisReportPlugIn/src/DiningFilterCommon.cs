/*
 * Provides shared logic for dining report filter forms: date shortcut buttons, organization setup,
 * and organization-limited bill lookups. The chosen organizations are held in selOrgId, a comma
 * list that SetBillNo and the purchase and distribute filter helpers insert into SQL IN clauses.
 * lstOrg holds the organizations the user may pick. Subclasses call InitOrgId for a
 * single-organization combo, which sets selOrgId to the current organization, or InitMultOrgId for
 * the multi-select FOrgIdMul field. Date buttons write through SetShopDate into the fields named
 * by FStartDateKey and FEndDateKey.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 点餐公共报表
    /// </summary>
    public class DiningFilterCommon : DERptFilterCommom
    {
        /// <summary>
        /// Model key of the range start that SetShopDate writes; the constructor sets it to
        /// FBeginDate.
        /// </summary>
        public string FStartDateKey
        {
            get;
            set;
        }
        public string FEndDateKey
        {
            get;
            set;
        }

        /// <summary>
        /// 添加时分钟
        /// </summary>
        public bool AppendDateMinutes
        {
            get;
            set;
        }

        public DiningFilterCommon() : base()
        {
            this.FStartDateKey = "FBeginDate";
            this.FEndDateKey = "FEndDate";
            // With AppendDateMinutes false, shortcut end dates are plain dates. When it is true,
            // most of them become the last second of the period, e.g. 23:59:59 on the final day.
            this.AppendDateMinutes = false;
        }

        /// <summary>
        /// Ids of organizations permitted on the parent form. The list stays empty until InitOrgId
        /// or InitMultOrgId runs with a parent view, and subclasses restrict the organization
        /// lookup to it.
        /// </summary>
        protected List<long> lstOrg = new List<long>();
        protected void InitOrgId()
        {
            base.InitOrgId("FOrgId", "FOrgId");
            // Without multi-organization use the combo is disabled, leaving the current
            // organization fixed.
            if (!base.Context.IsMultiOrg)
            {
                this.View.StyleManager.SetEnabled("FOrgId", null, false);
            }
            if (this.View.ParentFormView != null)
            {
                lstOrg = GetPermissionOrg(this.View.ParentFormView.BillBusinessInfo.GetForm().Id);
            }
            List<EnumItem> orgList = GetOrganization(this.View.Context);
            ComboFieldEditor cbOrg = this.View.GetFieldEditor<ComboFieldEditor>("FOrgId", 0);
            cbOrg.SetComboItems(orgList);

            // Defaults the combo to the current organization and keeps selOrgId in step with it,
            // so organization-filtered lookups work before the user changes anything.
            this.View.Model.SetValue("FOrgId", base.Context.CurrentOrganizationInfo.ID);
            this.View.UpdateView("FOrgId");
            this.selOrgId = base.Context.CurrentOrganizationInfo.ID.ToString();
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            // Both dates start at the first day of this month. The month cases build on that
            // value, and the other cases overwrite both dates.
            DateTime today = DateTime.Now.Date;
            DateTime beginDate = new DateTime(today.Year, today.Month, 1);
            DateTime endDate = new DateTime(today.Year, today.Month, 1);
            int diff = (int)today.DayOfWeek;
            switch (e.Key.ToUpper())
            {
                case "FBTNYESTERDAY":
                    beginDate = today.AddDays(-1);
                    // With AppendDateMinutes the end is today's midnight minus one second, i.e.
                    // 23:59:59 yesterday; otherwise begin and end are the same date.
                    endDate = AppendDateMinutes ? today.AddSeconds(-1) : beginDate;
                    break;
                case "FBTNTODAY":
                    beginDate = today;
                    endDate = AppendDateMinutes ? today.AddDays(1).AddSeconds(-1) : today;
                    break;
                // Weeks run Monday to Sunday, and diff is 0 on Sunday, so Sunday needs its own
                // offset. On a Wednesday (diff 3) begin is today minus 9 days, last week's Monday.
                // On a Sunday it is today minus 13 days, also the previous week's Monday.
                case "FBTNLASTWEEK":
                    if (today.DayOfWeek.ToString() != "Sunday")
                        beginDate = today.AddDays(-diff - 6).Date;
                    else
                        beginDate = today.AddDays(-diff - 13).Date;

                    endDate = beginDate.AddDays(6);
                    break;
                // On a Wednesday, 1 - 3 = -2 gives this Monday; on a Sunday, minus 6 days gives
                // the Monday that starts the week ending today. The end is begin plus 6 days, a
                // plain date even when AppendDateMinutes is set.
                case "FBTNCURRENTWEEK":
                    if (today.DayOfWeek.ToString() != "Sunday")
                        beginDate = today.AddDays(1 - diff).Date;
                    else
                        beginDate = today.AddDays(-6 - diff).Date;

                    endDate = beginDate.AddDays(6);
                    break;
                case "FBTNLASTMONTH":
                    // One month before the first of this month is the first of last month. The end
                    // is the day before the first of this month, or that day's last second.
                    beginDate = beginDate.AddMonths(-1);
                    endDate = AppendDateMinutes ? endDate.AddSeconds(-1) : endDate.AddDays(-1);
                    break;
                case "FBTNCURRENTMONTH":
                    // The end is the day before the first of next month, i.e. the last day of this
                    // month, or that day's last second.
                    endDate = AppendDateMinutes ? beginDate.AddMonths(1).AddSeconds(-1) : beginDate.AddMonths(1).AddDays(-1);
                    break;
                case "FBTNLASTYEAR":
                    beginDate = new DateTime(today.Year - 1, 1, 1);
                    endDate = AppendDateMinutes ? new DateTime(today.Year, 1, 1).AddSeconds(-1) : new DateTime(today.Year, 1, 1).AddDays(-1);
                    break;
                default:
                    // Other buttons, such as an OK button, leave the date fields untouched.
                    return;
            }

            this.SetShopDate(beginDate, endDate);
        }

        protected void SetShopDate(DateTime beginDate, DateTime endDate)
        {
            this.View.Model.SetValue(this.FStartDateKey, beginDate);
            this.View.Model.SetValue(this.FEndDateKey, endDate);
        }

        protected void InitMultOrgId(bool initOrgIdMul = true)
        {
            if (this.View.ParentFormView != null)
            {
                lstOrg = GetPermissionOrg(this.View.ParentFormView.BillBusinessInfo.GetForm().Id);
            }

            var orgIdObj = this.Model.GetValue("FOrgIdMul");
            // Presets only when asked and nothing is selected yet. The current organization is
            // chosen only if its function ids contain 101, but it is recorded in dctSelOrg either
            // way.
            if (initOrgIdMul && (ObjectUtils.IsNullOrEmpty(orgIdObj) || (orgIdObj as DynamicObjectCollection).Count == 0))//初始化时多组织判断
            {
                if (base.Context.CurrentOrganizationInfo.FunctionIds.Contains(101L))
                {
                    this.View.Model.SetValue("FOrgIdMul", base.Context.CurrentOrganizationInfo.ID);
                    this.selOrgId = base.Context.CurrentOrganizationInfo.ID.ToString();
                }
                if (!this.dctSelOrg.ContainsKey(base.Context.CurrentOrganizationInfo.ID))
                {
                    this.dctSelOrg.Add(base.Context.CurrentOrganizationInfo.ID, base.Context.CurrentOrganizationInfo.Name);
                }
            }
            else
            {
                // Otherwise the existing selection is read out as ids and set back as a string
                // array, which the FOrgIdMul handler in BillFoodQueryFilter joins into a comma
                // list.
                List<string> orgList = new List<string>();
                foreach (DynamicObject item in orgIdObj as DynamicObjectCollection)
                {
                    orgList.Add(item["FOrgIdMul_Id"].ToString());
                }
                this.View.Model.SetValue("FOrgIdMul", orgList.ToArray());
            }

            this.View.UpdateView("FOrgIdMul");
        }


        #region 采购组织和收款分发组织过滤
        protected string GetPurchaseOrgFilter()
        {
            string filter = string.Empty;
            // For selOrgId "100,200" this yields " FBizOrgId IN(100,200) "; GetDistributeOrgFilter
            // does the same on FCDORGID.
            filter = string.Format(" FBizOrgId IN({0}) ", this.selOrgId);
            return filter;
        }
        protected string GetDistributeOrgFilter()
        {
            string filter = string.Empty;
            filter = string.Format(" FCDORGID IN({0}) ", this.selOrgId);
            return filter;
        }
        #endregion

        /// <summary>
        /// 订单号
        /// </summary>
        /// <param name="fieldKey"></param>
        /// <param name="formID"></param>
        protected void SetBillNo(string fieldKey, string formID = "PUR_PurchaseOrder")
        {
            ListShowParameter listPara = new ListShowParameter();
            ListRegularFilterParameter filterParameter = new ListRegularFilterParameter();
            // The list shows only bills of the selected organizations, one row at a time, in
            // lookup mode so rows are returned rather than opened.
            filterParameter.Filter = string.Format(" FORGID IN ({0})", selOrgId);
            listPara.Height = 600;
            listPara.Width = 800;
            listPara.FormId = formID;
            listPara.MultiSelect = false;
            listPara.IsShowApproved = true;
            listPara.IsShowUsed = true;
            listPara.ParentPageId = this.View.PageId;
            listPara.PageId = Guid.NewGuid().ToString();
            listPara.IsLookUp = true;
            listPara.ListFilterParameter = filterParameter;
            this.View.ShowForm(listPara, result =>
            {
                // ReturnData is null when the list closes without a selection, and then the field
                // keeps its value.
                if (result.ReturnData != null)
                {
                    ListSelectedRowCollection selectedRows = (ListSelectedRowCollection)result.ReturnData;
                    foreach (ListSelectedRow listSelectedRow in selectedRows)
                    {
                        if (listSelectedRow.Selected)
                        {
                            var id = Convert.ToInt64(listSelectedRow.PrimaryKeyValue);
                            // The key is turned into a bill number by a separate query and written
                            // to row 0 of fieldKey.
                            this.View.Model.SetValue(fieldKey, GetBillNo(id, formID), 0);
                        }
                    }
                }
            });
        }
        protected string GetBillNo(long Id, string formID = "PUR_PurchaseOrder")
        {
            string billNo = string.Empty;
            // Keys of zero or less return an empty string without querying. Otherwise only FBILLNO
            // of the row whose FID equals Id is read; for example, Id 1001 gives the filter
            // "FID=1001 ".
            if (Id > 0)
            {
                List<SelectorItemInfo> filedList = new List<SelectorItemInfo>();
                filedList.Add(new SelectorItemInfo("FBILLNO"));
                QueryBuilderParemeter paramter = new QueryBuilderParemeter()
                {
                    FormId = formID,
                    FilterClauseWihtKey = string.Format("FID={0} ", Id),
                    SelectItems = filedList,
                };
                DynamicObjectCollection dyns = QueryServiceHelper.GetDynamicObjectCollection(this.Context, paramter);
                billNo = dyns[0]["FBILLNO"].ToString();
            }
            return billNo;
        }


    }
}

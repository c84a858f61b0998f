/*
 * Drives the filter dialog of the distribution gross profit report: it fills the sale-organization
 * and receiving-organization combos, limits the department and material pickers to the chosen sale
 * organizations, and blocks OK when the dates are reversed. A tree node click runs InitSalOrgId
 * and then InitRecOrgId. Each one first loads the permitted organization ids into lstSalOrg, which
 * GetOrganization turns into its FORGID filter, so the permission lookup has to come before the
 * query. BeforeF7Select and BeforeSetItemValueByNumber both get their clause from GetFieldFilter.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
	/// <summary>
	/// 配送毛利润表过滤界面插件
	/// </summary>
	[Description("配送毛利润表过滤界面插件"), DisplayName("配送毛利润表")]
	public class DistributionGrossProfitRFilter : AbstractCommonFilterPlugIn
	{
		/// <summary>
		/// Organization ids the user may use on the parent report form. Both init methods overwrite
		/// it, and GetOrganization reads it to build its filter.
		/// </summary>
		List<long> lstSalOrg = new List<long>();

		List<long> filterOrgId = new List<long>();


		public override void AfterBindData(EventArgs e)
		{
			// The two organization combos can be edited only in a multi-organization context.
			this.View.StyleManager.SetEnabled("FSaleOrgList", null, base.Context.IsMultiOrg);
			this.View.StyleManager.SetEnabled("FRecOrgList", null, base.Context.IsMultiOrg);
		}

		public override void BeforeF7Select(BeforeF7SelectEventArgs e)
		{
			string filter = string.Empty;
			string upperInvariant = e.FieldKey.ToUpperInvariant();
			if (upperInvariant != null)
			{
				// Only the two department fields and the two material fields get the
				// sale-organization restriction; every other picker keeps its filter unchanged.
				if (!(upperInvariant == "FPSDEPARTFROM") && !(upperInvariant == "FPSDEPARTTO") && !(upperInvariant == "FMATERIALIDFROM") && !(upperInvariant == "FMATERIALIDTO"))
				{
					return;
				}
			}
			else
			{
				return;
			}
			if (this.GetFieldFilter(e.FieldKey, out filter))
			{
				// An empty list filter is replaced outright; a non-empty one is kept, and the
				// organization clause is joined to it with AND.
				if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
				{
					e.ListFilterParameter.Filter = filter;
					return;
				}
				IRegularFilterParameter @static = e.ListFilterParameter;
				@static.Filter = @static.Filter + " AND " + filter;
			}
		}

		public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
		{
			string filter = string.Empty;
			string upperInvariant = e.BaseDataFieldKey.ToUpperInvariant();
			if (upperInvariant != null)
			{
				if (!(upperInvariant == "FPSDEPARTFROM") && !(upperInvariant == "FPSDEPARTTO") && !(upperInvariant == "FMATERIALIDFROM") && !(upperInvariant == "FMATERIALIDTO"))
				{
					return;
				}
			}
			else
			{
				return;
			}
			if (this.GetFieldFilter(e.BaseDataFieldKey, out filter))
			{
				if (string.IsNullOrEmpty(e.Filter))
				{
					// When e.Filter is null or empty, appending gives just the organization
					// clause, the same result as assigning it.
					e.Filter += filter;
					return;
				}
				e.Filter = e.Filter + " AND " + filter;
			}
		}

		public override void ButtonClick(ButtonClickEventArgs e)
		{
			if (e.Key == "FBTNOK")
			{
				this.CheckRight(e);
			}
		}

		public override void TreeNodeClick(TreeNodeArgs e)
		{
			// Sale organizations load before receiving organizations; both calls overwrite
			// lstSalOrg and add to filterOrgId.
			this.InitSalOrgId();
			this.InitRecOrgId();
		}

		private bool GetFieldFilter(string fieldKey, out string filter)
		{
			filter = "";
			// The combo value is pasted as text into an IN list. If it holds 100001,100002, the
			// filter becomes FUseOrgId in (100001,100002). An empty selection leaves filter empty,
			// and the method returns false.
			string selSaleOrgStr = Convert.ToString(this.Model.GetValue("FSaleOrgList"));
			if (string.IsNullOrWhiteSpace(fieldKey))
			{
				return false;
			}
			string upperInvariant = fieldKey.ToUpperInvariant();
			if (upperInvariant != null)
			{
				if ((upperInvariant == "FPSDEPARTFROM" || upperInvariant == "FPSDEPARTTO" || upperInvariant == "FMATERIALIDFROM" || upperInvariant == "FMATERIALIDTO") && !string.IsNullOrWhiteSpace(selSaleOrgStr))
				{
					filter = " FUseOrgId  in (" + selSaleOrgStr + ")";
				}
			}
			return !string.IsNullOrWhiteSpace(filter);
		}

		private void InitSalOrgId()
		{
			if (this.View.ParentFormView != null)
			{
				// With no parent view, lstSalOrg keeps its earlier contents, which start out
				// empty.
				lstSalOrg = this.GetPermissionOrg(this.View.ParentFormView.BillBusinessInfo.GetForm().Id);
			}
			List<EnumItem> lstOrg = this.GetOrganization(this.View.Context, true);
			ComboFieldEditor cmb = this.View.GetFieldEditor<ComboFieldEditor>("FSaleOrgList", 0);
			cmb.SetComboItems(lstOrg);
			object billValue = this.Model.GetValue("FSaleOrgList");
			// A default is written only when nothing is chosen yet and the current organization's
			// function ids include 101.
			if (ObjectUtils.IsNullOrEmpty(billValue) && base.Context.CurrentOrganizationInfo.FunctionIds.Contains(101L))
			{
				this.View.Model.SetValue("FSaleOrgList", base.Context.CurrentOrganizationInfo.ID);
			}
		}

		private void InitRecOrgId()
		{
			if (this.View.ParentFormView != null)
			{
				lstSalOrg = this.GetPermissionOrg(this.View.ParentFormView.BillBusinessInfo.GetForm().Id);
			}
			List<EnumItem> lstOrg = this.GetOrganization(this.View.Context, false);
			ComboFieldEditor cmb = this.View.GetFieldEditor<ComboFieldEditor>("FRecOrgList", 0);
			cmb.SetComboItems(lstOrg);
			object billValue = this.Model.GetValue("FRecOrgList");
			// Unlike the sale combo, this one falls back to the current organization whenever it
			// is empty, with no function check.
			if (ObjectUtils.IsNullOrEmpty(billValue))
			{
				this.View.Model.SetValue("FRecOrgList", base.Context.CurrentOrganizationInfo.ID);
			}
		}

		private List<long> GetPermissionOrg(string formId)
		{
			// Builds the permission object from the parent form's id, its permission-control flag
			// and its subsystem, then asks the permission service which organizations it allows
			// for the fixed permission item id.
			BusinessObject busObj = new BusinessObject
			{
				Id = formId,
				PermissionControl = this.View.ParentFormView.BillBusinessInfo.GetForm().SupportPermissionControl,
				SubSystemId = this.View.ParentFormView.Model.SubSytemId
			};
			return PermissionServiceHelper.GetPermissionOrg(base.Context, busObj, "6e44119a58cb4a8e86f6c385e14a17ad");
		}

		protected List<EnumItem> GetOrganization(Context ctx, bool IsSaleOrg)
		{
			List<EnumItem> lstItems = new List<EnumItem>();
			List<SelectorItemInfo> lstSelSeletor = new List<SelectorItemInfo>();
			lstSelSeletor.Add(new SelectorItemInfo("FORGID"));
			lstSelSeletor.Add(new SelectorItemInfo("FNUMBER"));
			lstSelSeletor.Add(new SelectorItemInfo("FNAME"));
			// With lstSalOrg holding 1 and 2, the filter is FORGID in (1,2); with it empty, the
			// filter is FORGID = -1.
			string strFilter = this.GetInFilter("FORGID", this.lstSalOrg);
			if (IsSaleOrg)
			{
				// Sale combos add a test on the function list, giving FORGID in (1,2) AND
				// FORGFUNCTIONS LIKE '%101%'.
				strFilter += string.Format(" AND FORGFUNCTIONS LIKE '%{0}%' ", 101L.ToString());
			}
			QueryBuilderParemeter para = new QueryBuilderParemeter
			{
				FormId = "ORG_Organizations",
				SelectItems = lstSelSeletor,
				FilterClauseWihtKey = strFilter
			};
			DynamicObjectCollection objs = QueryServiceHelper.GetDynamicObjectCollection(base.Context, para, null);
			foreach (DynamicObject item in objs)
			{
				// Each row becomes a combo item whose id and value are both the organization id
				// and whose caption is the name in the user's locale.
				EnumItem enumItem = new EnumItem(new DynamicObject(EnumItem.EnumItemType));
				enumItem.EnumId = item["FORGID"].ToString();
				enumItem.Value = item["FORGID"].ToString();
				enumItem.Caption = new LocaleValue(item["FName"].ToString(), base.Context.UserLocale.LCID);
				filterOrgId.Add(Convert.ToInt64(enumItem.EnumId));
				lstItems.Add(enumItem);
			}
			return lstItems;
		}

		private string GetInFilter(string key, List<long> valList)
		{
			if (valList == null || ListUtils.IsEmpty(valList))
			{
				return string.Format("{0} = {1} ", key, -1);
			}
			return string.Format("{0} in ({1})", key, string.Join(",", valList));
		}

		private void CheckRight(ButtonClickEventArgs e)
		{
			StringBuilder sb = new StringBuilder();
            DateTime FDateFrom = DateTime.Now;
            // Convert.ToDateTime turns a null field into DateTime.MinValue, so a blank date counts
            // as the earliest possible date.
            FDateFrom = Convert.ToDateTime(this.View.Model.GetValue("FDateFrom"));
            DateTime FDateTo = DateTime.Now;
            FDateTo = Convert.ToDateTime(this.View.Model.GetValue("FDateTo"));
            if (DateTime.Compare(FDateFrom, FDateTo) > 0)
            {
                sb.AppendLine(ResManager.LoadKDString("单据日期不能大于目标日期!", "016054000000499", SubSystemType.HR, new object[0]));
            }

            // Any collected message cancels the OK click and shows the text in an advisory error
            // box.
            if (sb.Length > 0)
			{
				e.Cancel = true;
				this.View.ShowErrMessage(sb.ToString(), ResManager.LoadKDString("过滤条件格式错误！", "016054000000501", SubSystemType.HR, new object[0]), MessageBoxType.Advise);
			}
		}
	}
}

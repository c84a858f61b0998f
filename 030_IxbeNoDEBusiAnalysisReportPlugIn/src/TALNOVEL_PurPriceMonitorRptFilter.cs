/*
 * Filter dialog for the purchase price monitoring report, built on DiningFilterCommon, which holds
 * the selected organization text selOrgId and supplies the organization filter. Changing
 * FPurchaseOrgId stores the new value and refreshes the base's selected-organization data. The
 * begin and end material pickers, whether opened as a list or filled by typed number, then refuse
 * to run until an organization is chosen, and they are narrowed with base.GetOrgFilter. The list
 * picker can also be limited to one material category.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;
using System.Text;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
	/// <summary>
	/// 采购价格监控报表过滤插件
	/// </summary>
	[Description("采购价格监控报表过滤框插件"), DisplayName("采购价格监控报表")]
	public class TALNOVEL_PurPriceMonitorRptFilter : DiningFilterCommon
	{
		public override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

		//当值改变事件
		public override void DataChanged(DataChangedEventArgs e)
		{
			base.DataChanged(e);
			string upperInvariant = e.Field.Key.ToUpperInvariant();
			if (upperInvariant != null && upperInvariant == "FPURCHASEORGID")
			{
				// Convert.ToString turns a cleared field into an empty string. The material
				// pickers then stop with a notice until an organization is chosen again.
				this.selOrgId = Convert.ToString(e.NewValue);
				base.SetDctSelOrgId();
			}
		}

		//选择前事件
		public override void BeforeFilterGridF7Select(BeforeFilterGridF7SelectEventArgs e)
		{
			base.BeforeFilterGridF7Select(e);
		}

		//绑定后事件
		public override void AfterBindData(EventArgs e)
		{
			base.AfterBindData(e);
			if (!this.Context.IsMultiOrg)
			{
				// In a single-organization context, the purchase organization field is locked.
				this.View.StyleManager.SetEnabled("FPurchaseOrgId", null, false);
			}
		}

		//树形
		public override void TreeNodeClick(TreeNodeArgs e)
		{
			base.TreeNodeClick(e);
			// The base tree handler runs first, and then the purchase organization list is
			// initialized.
			base.InitPurOrgId();
		}

		public override void BeforeF7Select(BeforeF7SelectEventArgs e)
		{
			base.BeforeF7Select(e);
			string filter = string.Empty;
			string endCatNum = string.Empty;
			string routeIdfilter = string.Empty;
			string rgId = string.Empty;
			DynamicObject tempDy;
			string upperInvariant = e.FieldKey.ToUpperInvariant();
			if (upperInvariant != null && (upperInvariant == "FBEGINMATERIALID" || upperInvariant == "FENDMATERIALID"))
			{
				// With no organization chosen, the picker is cancelled and no filter is added.
				if (this.selOrgId.Length == 0)
				{
					this.View.ShowMessage(ResManager.LoadKDString("请先选择采购组织！", "016054000000490", SubSystemType.HR, new object[0]), MessageBoxType.Notice);
					e.Cancel = true;
					return;
				}
				routeIdfilter = base.GetOrgFilter();
				if (this.View.Model.GetValue("FBeginCategoryID") != null)
				{
					tempDy = (this.View.Model.GetValue("FBeginCategoryID") as DynamicObject);
					filter = tempDy["NUMBER"].ToString();
				}
				if (this.View.Model.GetValue("FEndCategoryID") != null)
				{
					tempDy = (this.View.Model.GetValue("FEndCategoryID") as DynamicObject);
					endCatNum = tempDy["NUMBER"].ToString();
				}
				// The category clause is added only when a begin category is set and the end
				// category is empty. Single quotes are doubled, so A'1 becomes FNUMBER='A''1'.
				if (filter != "" && endCatNum == "")
				{
					routeIdfilter += " AND " + string.Format(" FCATEGORYID IN (SELECT FCATEGORYID FROM T_BD_MATERIALCATEGORY WHERE FNUMBER='{0}')", filter.Replace("'", "''"));
				}
			}
			// The clause is used as it is when the list has no filter, or joined after the
			// existing one with AND. For other fields, routeIdfilter stays empty and the list
			// filter is untouched.
			if (!string.IsNullOrEmpty(routeIdfilter))
			{
				if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
				{
					e.ListFilterParameter.Filter = routeIdfilter;
				}
				else
				{
					IRegularFilterParameter listFilterParameter = e.ListFilterParameter;
					listFilterParameter.Filter = listFilterParameter.Filter + " AND " + routeIdfilter;
				}
			}
		}

		//基础资料选择前事件处理
		public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
		{
			base.BeforeSetItemValueByNumber(e);
			// Only base-data fields are handled; other field kinds pass through after the base
			// handler.
			if (e.BaseDataField is BaseDataField)
			{
				string otherFilter = string.Empty;
				string upperInvariant = e.BaseDataFieldKey.ToUpperInvariant();
				if (upperInvariant != null && (upperInvariant == "FBEGINMATERIALID" || upperInvariant == "FENDMATERIALID"))
				{
					// Typed-number entry gets the same organization check. This event is
					// cancelled here and returns with the filter left unchanged.
					if (this.selOrgId.Length == 0)
					{
						this.View.ShowMessage(ResManager.LoadKDString("请先选择采购组织！", "016054000000490", SubSystemType.HR, new object[0]), MessageBoxType.Notice);
						e.Cancel = true;
						return;
					}
					otherFilter = base.GetOrgFilter();
				}
				// The organization clause replaces a blank filter or is joined to an existing one
				// with AND.
				if (!string.IsNullOrWhiteSpace(otherFilter))
				{
					if (string.IsNullOrWhiteSpace(e.Filter))
					{
						e.Filter = otherFilter;
						return;
					}
					e.Filter = e.Filter + " AND " + otherFilter;
				}
			}
		}

		//按钮点击事件
		public override void ButtonClick(ButtonClickEventArgs e)
		{
			base.ButtonClick(e);
			string upperInvariant = e.Key.ToUpperInvariant();
			// On OK, a failed OkValidate shows its message under the report title and cancels the
			// click.
			if (upperInvariant != null && upperInvariant == "FBTNOK")
			{
				string errMsg = string.Empty;
				if (!this.OkValidate(out errMsg))
				{
					this.View.ShowMessage(errMsg, MessageBoxOptions.OK, ResManager.LoadKDString("采购价格监控报表", "016054000000491", SubSystemType.HR, new object[0]), MessageBoxType.Notice);
					e.Cancel = true;
				}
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
			errMsg = sb.ToString();
			return result;
		}
	}
}

/*
 * Filter dialog for a report, built on DiningFilterCommon and sharing its selOrgId state. A change
 * to the apply organization stores the chosen value in selOrgId. Material and department lookups
 * depend on that value. While it is empty they show a notice and cancel. Otherwise they have the
 * inherited organization filter ANDed onto their own filter. Pressing OK runs a date-range check
 * and cancels the click when the begin date falls after the end date.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Resource;
using System;
using System.ComponentModel;
using System.Text;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
	[Description("要货申请汇总报表过滤条件框插件")]
    public class AppGoodsSumRptFilter : DiningFilterCommon
	{
		public override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

		/// <summary>
		/// Only a change to FApplyOrgId writes selOrgId, then calls SetDctSelOrgId.
		/// Convert.ToString turns a cleared (null) value into an empty string, which re-arms the
		/// "select an organization first" notice in the lookup handlers.
		/// </summary>
		public override void DataChanged(DataChangedEventArgs e)
		{
			base.DataChanged(e);
			string fieldKey = ((AbstractElement)e.Field).Key.ToUpperInvariant();
			if (fieldKey != null)
			{
				if (!(fieldKey == "FDISPATCHORGID"))
				{
				if (!(fieldKey == "FAPPLYORGID"))
					{
						return;
					}
					this.selOrgId = Convert.ToString(e.NewValue);
					this.SetDctSelOrgId();
				}
			}
		}

		public override void BeforeFilterGridF7Select(BeforeFilterGridF7SelectEventArgs e)
		{
			base.BeforeFilterGridF7Select(e);
		}

		/// <summary>
		/// Outside a multi-organization context, both organization fields are disabled after
		/// binding so the user cannot edit them.
		/// </summary>
		public override void AfterBindData(EventArgs e)
		{
			base.AfterBindData(e);
			if (!base.Context.IsMultiOrg)
			{
				this.View.StyleManager.SetEnabled("FDispatchOrgId", null, false);
				this.View.StyleManager.SetEnabled("FApplyOrgId", null, false);
			}
		}

		/// <summary>
		/// After the base handling, InitOrgId is called for the dispatch and the apply organization
		/// field, each with an empty first argument.
		/// </summary>
		public override void TreeNodeClick(TreeNodeArgs e)
		{
			base.TreeNodeClick(e);
			base.InitOrgId("", "FDispatchOrgId");
			base.InitOrgId("", "FApplyOrgId");
		}

		/// <summary>
		/// Guards the lookup list of the begin and end material fields. With no organization chosen
		/// it shows a notice and cancels the lookup; otherwise it takes the organization filter
		/// from GetOrgFilter.
		/// </summary>
		public override void BeforeF7Select(BeforeF7SelectEventArgs e)
		{
			base.BeforeF7Select(e);
			string orgFilter = string.Empty;
			string fieldKey = e.FieldKey.ToUpperInvariant();
			if (fieldKey != null)
			{
				if (fieldKey == "FBEGINMATERIALID" || fieldKey == "FENDMATERIALID")
				{
					if (this.selOrgId.Length == 0)
					{
						this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016054000000403", SubSystemType.INV, new object[0]), MessageBoxType.Notice);
						e.Cancel = true;
						return;
					}
					orgFilter = this.GetOrgFilter();
				}
			}
			// An empty list filter is replaced by the organization filter. A non-empty filter X
			// becomes "X AND orgFilter", so both conditions must hold.
			if (!string.IsNullOrEmpty(orgFilter))
			{
				if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
				{
					e.ListFilterParameter.Filter = orgFilter;
					return;
				}
				IRegularFilterParameter listFilterParameter = e.ListFilterParameter;
				listFilterParameter.Filter = listFilterParameter.Filter + " AND " + orgFilter;
			}
		}

		public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
		{
			base.BeforeSetItemValueByNumber(e);
			// Runs the same guard when a number is typed straight into a base-data field, and here
			// it also covers the begin and end department fields.
			if (e.BaseDataField is BaseDataField)
			{
				string orgFilter = string.Empty;
				string fieldKey = e.BaseDataFieldKey.ToUpperInvariant();
				if (fieldKey != null)
				{
					if (fieldKey == "FBEGINMATERIALID" || fieldKey == "FENDMATERIALID" || fieldKey == "FBEGINDEPTID" || fieldKey == "FENDDEPTID")
					{
						// With no organization chosen, a notice is shown and the typed number is
						// cancelled.
						if (this.selOrgId.Length == 0)
						{
							this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016054000000403", SubSystemType.INV, new object[0]), MessageBoxType.Notice);
							e.Cancel = true;
							return;
						}
						orgFilter = base.GetOrgFilter();
					}
				}
				// Whitespace-only filters count as empty here, unlike the IsNullOrEmpty tests in
				// BeforeF7Select.
				if (!string.IsNullOrWhiteSpace(orgFilter))
				{
					if (string.IsNullOrWhiteSpace(e.Filter))
					{
						e.Filter = orgFilter;
						return;
					}
					e.Filter = e.Filter + " AND " + orgFilter;
				}
			}
		}

		/// <summary>
		/// Only FBTNOK is validated. On failure the collected messages are shown under a localized
		/// title and the click is cancelled.
		/// </summary>
		public override void ButtonClick(ButtonClickEventArgs e)
		{
			base.ButtonClick(e);
			string buttonKey = e.Key.ToUpperInvariant();
			if (buttonKey != null)
			{
				if (!(buttonKey == "FBTNOK"))
				{
					return;
				}
				string arg = string.Empty;
				if (!this.OkValidate(out arg))
				{
					this.View.ShowMessage(arg, MessageBoxOptions.OK, ResManager.LoadKDString("要货申请汇总报表，过滤条件校验不通过！", "016054000000427", SubSystemType.INV, new object[0]), MessageBoxType.Notice);
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// A missing or blank date falls back to DateTime.Now. If both dates are blank, begin is
		/// read first and so is not later than end, and the check passes. If only the end date is
		/// set, to yesterday, begin becomes now, is later than end, and the check fails. errMsg
		/// holds one line per failed rule and is empty on success.
		/// </summary>
		private bool OkValidate(out string errMsg)
		{
			bool result = true;
			StringBuilder errors = new StringBuilder();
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
			if (DateTime.Compare(beginDate, endDate) > 0)
			{
				errors.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期。", "016054000000429", SubSystemType.INV, new object[0]));
				result = false;
			}
			errMsg = errors.ToString();
			return result;
		}
	}
}

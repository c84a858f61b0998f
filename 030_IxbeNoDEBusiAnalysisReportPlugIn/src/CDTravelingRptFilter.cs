/*
 * Filter dialog for a report, built on DiningFilterCommon and sharing its selOrgId state. Choosing
 * the shop organization stores it in selOrgId. The begin and end material lookups depend on that
 * value. They refuse to open or resolve a typed number while it is empty, and otherwise add the
 * inherited organization filter to their own. OK is accepted only when the begin date is not after
 * the end date.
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
	[Description("配送在途差异表过滤条件框插件")]
    public class CDTravelingRptFilter : DiningFilterCommon
	{
		public override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

		/// <summary>
		/// Only FShopOrgId updates selOrgId and then calls SetDctSelOrgId. Because Convert.ToString
		/// maps null to an empty string, clearing the field makes the material guards fire again.
		/// </summary>
		public override void DataChanged(DataChangedEventArgs e)
		{
			base.DataChanged(e);
			string fieldKey = ((AbstractElement)e.Field).Key.ToUpperInvariant();
			if (fieldKey != null)
			{
				if (!(fieldKey == "FCDORGID"))
				{
				if (!(fieldKey == "FSHOPORGID"))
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
		/// Without multi-organization support, the two organization fields are disabled once data
		/// is bound.
		/// </summary>
		public override void AfterBindData(EventArgs e)
		{
			base.AfterBindData(e);
			if (!base.Context.IsMultiOrg)
			{
				this.View.StyleManager.SetEnabled("FCDOrgId", null, false);
				this.View.StyleManager.SetEnabled("FShopOrgId", null, false);
			}
		}

		public override void TreeNodeClick(TreeNodeArgs e)
		{
			base.TreeNodeClick(e);
			base.InitOrgId("", "FCDOrgId");
			base.InitOrgId("", "FShopOrgId");
		}

		/// <summary>
		/// For the two material fields, an empty selOrgId yields a notice and a cancelled lookup.
		/// Otherwise GetOrgFilter supplies the condition that is merged below.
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
						this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "004024030000910", SubSystemType.BD, new object[0]), MessageBoxType.Notice);
						e.Cancel = true;
						return;
					}
					orgFilter = this.GetOrgFilter();
				}
			}
			// The organization filter either becomes the whole list filter or is appended as
			// "existing AND orgFilter", so an existing filter is narrowed and never dropped.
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

		/// <summary>
		/// Same guard for a number typed into a field. Unlike the lookup path, blank and
		/// whitespace-only filters are both treated as empty, and only the material fields are
		/// covered.
		/// </summary>
		public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
		{
			base.BeforeSetItemValueByNumber(e);
			if (e.BaseDataField is BaseDataField)
			{
				string orgFilter = string.Empty;
				string fieldKey = e.BaseDataFieldKey.ToUpperInvariant();
				if (fieldKey != null)
				{
					if (fieldKey == "FBEGINMATERIALID" || fieldKey == "FENDMATERIALID")
					{
						// With no organization chosen, a notice is shown and the typed number is
						// cancelled.
						if (this.selOrgId.Length == 0)
						{
							this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "004024030000910", SubSystemType.BD, new object[0]), MessageBoxType.Notice);
							e.Cancel = true;
							return;
						}
						orgFilter = base.GetOrgFilter();
					}
				}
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
		/// Reacts to FBTNOK alone. A failed validation shows the messages with a fixed,
		/// non-localized title and cancels the click.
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
				string str = string.Empty;
				if (!this.OkValidate(out str))
				{
					this.View.ShowMessage(str, MessageBoxOptions.OK, "配送在途差异表，过滤条件校验不通过！", MessageBoxType.Notice);
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Each blank or missing date becomes DateTime.Now. Begin is read before end, so two blank
		/// dates pass, while a blank begin with an end of yesterday fails. Failures add one line
		/// each to errMsg.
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
				errors.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期。", "004024030000919", SubSystemType.BD, new object[0]));
				result = false;
			}
			errMsg = errors.ToString();
			return result;
		}
	}
}

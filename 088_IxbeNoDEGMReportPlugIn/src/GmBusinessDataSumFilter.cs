/*
 * Filter form for the business summary report. After binding, it fills an empty organisation field
 * with the current organisation. On OK it cancels submission with a notice unless an organisation
 * and both business dates are set. All other keys go to the base quick-date handling, and any
 * exception during the checks is shown and cancels the click.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.GM.Report.PlugIn
{
	[Description("团餐营业汇总报表过滤框表单插件")]
	public class GmBusinessDataSumFilter : GMNewReportControlFilter
	{
		public override void AfterBindData(EventArgs e)
		{
			DynamicObjectCollection orgRows = this.View.Model.GetValue("FOrgid") as DynamicObjectCollection;
			if (orgRows == null || orgRows.Count == 0)
			{
				// Only a blank field is filled, so an organisation value that is already bound is
				// kept.
				InitOrgId();
			}
            base.AfterBindData(e);
		}

		public override void ButtonClick(ButtonClickEventArgs e)
		{
			try
			{
                string key = e.Key.ToUpperInvariant();
                if(key != null && key == "FBTNOK")
				{
					DynamicObjectCollection orgRows = this.View.Model.GetValue("FOrgid") as DynamicObjectCollection;
					if (orgRows.Count == 0)
					{
						this.View.ShowMessage("组织过滤条件不能为空!", MessageBoxType.Notice);
						e.Cancel = true;
						return;
					}
					if (this.View.Model.GetValue("FBeginDate") == null || this.View.Model.GetValue("FEndDate") == null)
					{
						this.View.ShowMessage("营业日期起始、结束不能为空!", MessageBoxType.Notice);
						e.Cancel = true;
						return;
					}
				}
			}
			catch (Exception ex)
			{
				this.View.ShowErrMessage(ex.Message, "", MessageBoxType.Notice);
				e.Cancel = true;
				return;
			}
			base.ButtonClick(e);
		}

		private void InitOrgId()
		{
			try
			{
                var orgArray = new object[] { this.Context.CurrentOrganizationInfo.ID};
				// Row 0 of the organisation field receives the current organisation ID. Any
				// failure is reported, but binding continues.
				this.View.Model.SetItemValueByID("FOrgid", orgArray, 0);
			}
			catch (Exception ex)
			{
				this.View.ShowErrMessage(string.Format("默认组织赋值出错,详情：{0}", ex.Message), "", MessageBoxType.Notice);
			}
		}
	}
}

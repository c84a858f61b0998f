/*
 * Filter form for the business detail report. After binding, it fills an empty organisation field
 * with the current organisation and loads the FIndicatorsClass drop-down from assistant data. On
 * OK it cancels submission with a notice unless an organisation and both business dates are set.
 * Other keys go to the base quick-date handling.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.GM.Report.PlugIn
{
	[Description("团餐营业明细报表过滤框表单插件")]
	public class GmBusinessDataDetailFilter : GMNewReportControlFilter
	{
		public override void AfterBindData(EventArgs e)
		{
			DynamicObjectCollection orgRows = this.View.Model.GetValue("FOrgid") as DynamicObjectCollection;
			if (orgRows == null || orgRows.Count == 0)
			{
				InitOrgId();
			}
            // This runs on every bind, so the drop-down items are rebuilt each time.
            InitIndicatorsClass();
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
			// This line is reached only when the checks pass or when the key is not OK.
			base.ButtonClick(e);
		}

		private void InitOrgId()
		{
			try
            {
                var orgArray = new object[] { this.Context.CurrentOrganizationInfo.ID};
				// Puts the current organisation's ID into row 0 of the multi-select organisation
				// field.
				this.View.Model.SetItemValueByID("FOrgid", orgArray, 0);
			}
			catch (Exception ex)
			{
				this.View.ShowErrMessage(string.Format("默认组织赋值出错,详情：{0}", ex.Message), "", MessageBoxType.Notice);
			}
		}

		private void InitIndicatorsClass()
		{
			// Selects the entry IDs and captions of two assistant data groups in the user's
			// language, sorted by number. The LCID is an integer formatted into the query text.
			string sqlBuilder = string.Format(
				@"SELECT a.FENTRYID,b.FDATAVALUE FROM T_BAS_ASSISTANTDATAENTRY a
                                        INNER JOIN T_BAS_ASSISTANTDATAENTRY_L b ON a.FENTRYID=b.FENTRYID
                                        WHERE fid IN ('5dae568da3928a', '5da7c7f4d69151')
                                        AND b.FLOCALEID={0}
                                        ORDER BY FNUMBER", Context.UserLocale.LCID);
			ComboFieldEditor comboFieldEditor = this.View.GetControl<ComboFieldEditor>("FIndicatorsClass");
			List<EnumItem> enumItemList = new List<EnumItem>();
			DynamicObjectCollection bas = DBUtils.ExecuteDynamicObject(this.Context, sqlBuilder, null, null, CommandType.Text, new SqlParam[0]);
			// With no rows returned, the combo keeps its existing items.
			if (bas.Count() == 0)
			{
				return;
			}
			foreach (var t in bas)
			{
				// The entry ID serves as both the enum ID and the stored value, and the localized
				// text becomes the caption.
				EnumItem item = new EnumItem
				{
					EnumId = t["FENTRYID"].ToString(),
					Value = t["FENTRYID"].ToString(),
					Caption = new LocaleValue(t["FDATAVALUE"].ToString())
				};
				enumItemList.Add(item);
            }
            comboFieldEditor.SetComboItems(enumItemList);
			// Refreshes the control so the new items appear on the form.
			this.View.UpdateView("FIndicatorsClass");
		}
	}
}

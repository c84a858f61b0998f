/*
 * Keeps FNumerator and FDenominator editable only while FRadioGroup holds "Meanwhile", checking
 * this once after data binding and again whenever that field changes.
 */
using System;
using System.ComponentModel;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
	[Description("营销中心系统参数")]
	public class CRMYXZXSystemParameterEdit : DEAbstractDynamicFormPlugIn
	{
		/// <summary>
		/// Runs after the model's values are bound, so a saved "Meanwhile" choice opens with both
		/// fields already enabled.
		/// </summary>
		public override void AfterBindData(EventArgs e)
		{
			base.AfterBindData(e);

			if(this.View.Model.GetValue("FRadioGroup").ToString() == "Meanwhile") // "Meanwhile"
			{
				this.View.GetControl("FNumerator").Enabled = true;
				this.View.GetControl("FDenominator").Enabled = true;
			}else
			{
				this.View.GetControl("FNumerator").Enabled = false;
				this.View.GetControl("FDenominator").Enabled = false;
			}
		}

		public override void DataChanged(DataChangedEventArgs e)
		{
			base.DataChanged(e);
			// Upper-casing makes the key comparison case-insensitive, so "FRadioGroup" matches
			// "FRADIOGROUP".
			var key = e.Field.Key.ToUpper();

			// Changes to any other field leave both controls as they were.
			if (!(key == "FRADIOGROUP"))
			{
				return;
			}

			if(this.View.Model.GetValue("FRadioGroup").ToString() == "Meanwhile") // "Meanwhile"
			{
				this.View.GetControl("FNumerator").Enabled = true;
				this.View.GetControl("FDenominator").Enabled = true;
			}else
			{
				this.View.GetControl("FNumerator").Enabled = false;
				this.View.GetControl("FDenominator").Enabled = false;
			}
		}
	}
}

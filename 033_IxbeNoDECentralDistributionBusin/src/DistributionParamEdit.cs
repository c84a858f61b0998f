/*
 * Drives the distribution parameter form. On bind it hides four controls and sets the day-count
 * field's state from its checkbox, and it does the same again whenever that checkbox changes. A
 * save is blocked when the checkbox is on but the day count is not positive.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using System;
using System.ComponentModel;
using System.Text;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("配送管理系统参数表单插件")]
    public class DistributionParamEdit : AbstractDynamicFormPlugIn
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            //隐藏动态表单的[可售量控制分组标题][扣除保质期临期天数的库存可用量][天数][配送成功自动生成同步单据标签]控件
            View.GetControl("F_JALMEREN_GropTitle").Visible = false;
            View.GetControl("FChkSaleCountDay").Visible = false;
            View.GetControl("FSaleCountDay").Visible = false;
            View.GetControl("F_JALMEREN_Label").Visible = false;            
            // This runs even though both controls are hidden, so an unticked stored value still
            // clears the day count on bind.
            SetControlStatus("FChkSaleCountDay", "FSaleCountDay");
        }
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key)
            {
                case "FChkSaleCountDay":
                    SetControlStatus("FChkSaleCountDay", "FSaleCountDay");
                    break;
            }
        }
        /// <summary>
        /// When the checkbox named by chkKey is off, the field named by cbKey is cleared and
        /// disabled; when it is on, the field is enabled and keeps its value.
        /// </summary>
        private void SetControlStatus(string chkKey, string cbKey)
        {
            bool chkValue = Convert.ToBoolean(View.Model.GetValue(chkKey));
            if (!chkValue)
            {
                View.Model.SetValue(cbKey, "");
            }
            View.GetControl(cbKey).SetCustomPropertyValue("disabled", !chkValue);
        }
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
        }
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            // Only the SAVE operation is checked; if Validate fails, the operation is cancelled
            // before it runs.
            var operationCode = e.Operation.FormOperation.Operation.ToUpperInvariant();
            switch (operationCode)
            {
                case "SAVE":                   
                    if (!this.Validate())
                    {                        
                        e.Cancel = true;
                        return;
                    }
                    break;
            }
        }
        public bool Validate()
        {
            StringBuilder sb = new StringBuilder();            
            bool FChkSaleCountDay = Convert.ToBoolean(View.Model.GetValue("FChkSaleCountDay"));
            // With the box ticked, a day count of 0 blocks the save and 7 passes; with it
            // unticked, the count is not checked.
            int FSaleCountDay = Convert.ToInt32(View.Model.GetValue("FSaleCountDay"));
            if (FChkSaleCountDay == true && FSaleCountDay <= 0)
            {
                sb.AppendLine(string.Format($"已启用[可售量控制]中的[扣除保质期临期天数的库存可用量]，天数为必录项，请重新输入！"));
            }
            // Any collected message is shown as one error and makes Validate return false.
            if (sb.Length > 0)
            {
                View.ShowErrMessage(sb.ToString());
                return false;
            }
            else
                return true;
        }
    }
}

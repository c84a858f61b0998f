/*
 * Rebuilds the payment parameter grid whenever the store organization multi-select changes,
 * writing one row per selected organization id.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("门店移动订货参数设置表单插件")]
    public class OrderParampayEdit : AbstractDynamicFormPlugIn
    {
        string selOrgId = string.Empty;
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // The field key is upper-cased, so the match ignores the key's case.
            switch (e.Field.Key.ToUpper())
            {
                case "FORGID":
                    //门店组织多选返回的是数据，类型为string[]，转成以,分割的字符串
                    selOrgId = string.Join(",", (String[])e.NewValue);
                    // An empty selection leaves the existing grid rows untouched rather than
                    // clearing them.
                    if (selOrgId.Length > 0)
                    {
                        BindDataEntryOrderParam(selOrgId);
                    }
                    break;
            }
        }

        /// <summary>
        /// 绑定支付项目明细数据
        /// </summary>
        private void BindDataEntryOrderParam(string selOrgId) {
            // The rebuild is bracketed by BeginIniti and EndIniti, and the grid is refreshed only
            // after EndIniti.
            View.Model.BeginIniti();

            //清除之前的分录数据，然后挨着挨着的往里面写
            View.Model.DeleteEntryData("F_JALMEREN_Paymentparameter");

            // Rows are written by index from 0, which relies on the grid having just been emptied.
            // For example, "101,102" gives row 0 with org 101 and row 1 with org 102.
            string[] orgIds = selOrgId.Split(',');
            for (int i = 0; i < orgIds.Length; i++)
            {
                View.Model.CreateNewEntryRow("F_JALMEREN_Paymentparameter");
                View.Model.SetItemValueByID("FpayItemOrgName", orgIds[i], i);
            }

            View.Model.EndIniti();
            View.UpdateView("F_JALMEREN_Paymentparameter");
        }
    }
}

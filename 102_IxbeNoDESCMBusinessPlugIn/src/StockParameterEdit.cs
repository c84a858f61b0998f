/*
 * Parameter form for store stock management in which each of nine checkbox fields controls whether
 * a paired combo box can be edited. After data binding every pair is synced once, so loaded values
 * take effect. Afterwards DataChanged re-syncs only the pair whose checkbox changed.
 * SetControlEnable is the one place that reads a checkbox and sets its combo's "disabled"
 * property, so a new pair must be added in both AfterBindData and DataChanged.
 */
using Kingdee.BOS.App;
using Kingdee.BOS.Cache;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Contracts;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    /// <summary>
    /// 门店库存管理系统参数表单插件
    /// </summary>
    [Description("门店库存管理系统参数表单插件")]
    public class StockParameterEdit : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 加载之后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            // This runs after the model holds the loaded parameter values, so the combo states
            // match them when the form opens.
            base.AfterBindData(e);
            //调拨入库单
            SetControlEnable("FchkAllotReceipt", "FcbAllotReceipt");
            //直接调拔
            SetControlEnable("FChkTransferDirect", "FcbTransferDirect");
            //移库入库
            SetControlEnable("FchkTransFerin", "FcbTransFerin");
            //移库出库
            SetControlEnable("FchkTransFerout", "FcbTransFerout");
            //餐饮杂项出库
            SetControlEnable("FchkDamageOutStock", "FcbDamageOutStock");
            //小票下推食品经营报损单
            SetControlEnable("FchkFoodDamage", "FcbFoodDamage");
            //小票下推食品销售清单
            SetControlEnable("FchkPOSSalesBill", "FcbPOSSalesBill");
            //食品销售清单下推食品经营登记单登记单
            SetControlEnable("FIsPushSPMATCUST", "FcbSalesBillPushSPMATCUST");
            //餐饮杂项出库单下推食品经营登记单
            SetControlEnable("FIsFoodDamagePush", "FcbFoodDamagePushSPMATCUST");
        }
        /// <summary>
        /// 数据变更后触发
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Only checkbox keys are matched; changes to the combo boxes or other fields leave the
            // enable state as it is.
            switch (e.Field.Key)
            {
                case "FchkAllotReceipt":
                    SetControlEnable("FchkAllotReceipt", "FcbAllotReceipt");
                    break;
                case "FChkTransferDirect":
                    SetControlEnable("FChkTransferDirect", "FcbTransferDirect");
                    break;
                case "FchkTransFerin":
                    SetControlEnable("FchkTransFerin", "FcbTransFerin");
                    break;
                case "FchkTransFerout":
                    SetControlEnable("FchkTransFerout", "FcbTransFerout");
                    break;
                case "FchkDamageOutStock":
                    SetControlEnable("FchkDamageOutStock", "FcbDamageOutStock");
                    break;
                case "FchkFoodDamage":
                    SetControlEnable("FchkFoodDamage", "FcbFoodDamage");
                    break;
                case "FchkPOSSalesBill":
                    SetControlEnable("FchkPOSSalesBill", "FcbPOSSalesBill");
                    break;
                case "FIsPushSPMATCUST":
                    SetControlEnable("FIsPushSPMATCUST", "FcbSalesBillPushSPMATCUST");
                    break;
                case "FIsFoodDamagePush":
                    SetControlEnable("FIsFoodDamagePush", "FcbFoodDamagePushSPMATCUST");
                    break;
            }
        }
        
        /// <summary>
        /// 设置界面下拉框启禁用
        /// </summary>
        /// <param name="chkKey">CheckBox的key</param>
        /// <param name="cbKey">ComboBox的key</param>
        private void SetControlEnable(string chkKey, string cbKey) {
            // Convert.ToBoolean turns a null model value into false, so an unset checkbox disables
            // its combo.
            bool chkisTrue = Convert.ToBoolean(this.View.Model.GetValue(chkKey));
            // The client "disabled" property is set to the inverse of the checkbox: checked
            // enables the combo, unchecked disables it. The combo's stored value is not cleared.
            this.View.GetControl(cbKey).SetCustomPropertyValue("disabled", !chkisTrue);
        }

    }
}

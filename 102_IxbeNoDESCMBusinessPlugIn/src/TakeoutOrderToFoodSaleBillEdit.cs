/*
 * Dialog form that creates food sales lists from takeout orders for one business date. OK calls
 * FoodSalesBillServiceHelper.CreateFoodSalesBillFromTakeoutOrder with FDate and reports the
 * service's result. Cancel returns "Cancel" to a parent window if there is one and then closes. An
 * exception on either path is shown as an error message instead of being propagated.
 */
using System;
using System.ComponentModel;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using IxbeNo.DE.Common.BusinessEntity;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.CommonFilter;
using IxbeNo.DE.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Core.Metadata.FormElement;
using System.ComponentModel.Design;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.List.PlugIn;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    /// <summary>
    /// 外卖订单生成食品销售清单表单插件
    /// </summary>
    [Description("外卖订单生成食品销售清单表单插件")]
    public class TakeoutOrderToFoodSaleBillEdit : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 按钮点击事件
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            try
            {
                switch (e.Key.ToUpperInvariant())
                {
                    case "FBTNOK":
                        // An empty date stops before the service is called, and the dialog stays
                        // open for the user to pick one.
                        if (this.View.Model.GetValue("FDate") == null)
                        {
                            View.ShowMessage("请选择营业日期！", MessageBoxType.Advise);
                            return;
                        }
                        DateTime businessDate = Convert.ToDateTime(this.View.Model.GetValue("FDate"));
                        ResponseInfo responseInfo = FoodSalesBillServiceHelper.CreateFoodSalesBillFromTakeoutOrder(Context, businessDate);
                        // The success message shows the date as yyyy-MM-dd; on failure the
                        // service's ReturnValue is shown as the error text. The dialog stays open
                        // in both cases.
                        if (responseInfo.Result)
                        {
                            View.ShowMessage($"营业日期【{businessDate.ToString("yyyy-MM-dd")}】的外卖订单生成食品销售清单成功！");
                        }
                        else
                        {
                            View.ShowMessage($"{responseInfo.ReturnValue}", MessageBoxType.Error);
                        }
                        break;
                    case "FBTNCANCEL":
                        // Only forms opened from a parent receive the "Cancel" return value; forms
                        // opened on their own just close.
                        if (View.ParentFormView != null)
                        {
                            View.ReturnToParentWindow("Cancel");
                        }
                        View.Close();
                        break;
                    default:
                        break;

                }
            }
            catch (Exception ex)
            {
                // A null exception message is replaced by an empty string before display.
                View.ShowErrMessage(ex.Message ?? "", "", MessageBoxType.Error);
                return;
            }
        }

    }
}

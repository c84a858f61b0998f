/*
 * List button handler that publishes the selected barcode rules to a merchant platform. It
 * collects the selected primary keys, reads the platform access parameters, gets a token and posts
 * the keys, showing a warning, notice or error for each outcome.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;


namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("食品条码规则列表插件")]
    public class FoodBarCodeRuleList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey)
            {
                // The bar item key is matched case-sensitively here.
                case "tbSendCustomerPlatform":
                    this.SyncToPosOnline();
                    break;
            }
        }

        private void SyncToPosOnline()
        {
            int[] posOnlinePkItems = null;
            int selectedRowsCount = 0;
            string warnInfo = string.Empty;
            if (this.ListView.SelectedRowsInfo != null && this.ListView.SelectedRowsInfo.Count() > 0)
            {
                // Primary keys are parsed as int and passed to the post call as an array.
                posOnlinePkItems = this.ListView.SelectedRowsInfo.Select(r => int.Parse(r.PrimaryKeyValue)).ToArray();
                selectedRowsCount = posOnlinePkItems.Count();
            }
            // With nothing selected, a warning is shown and no platform call is made.
            if (selectedRowsCount == 0)
            {
                warnInfo = "请选择需发布到商户平台的食品条码规则！";
                this.View.ShowWarnningMessage(warnInfo);
                return;
            }

            try
            {
                //获取服务器接入参数
                PlatformAccessParamInfo accessParameter = CommonServiceHelper.GetPlatformAccessParameter(Context);
                string errInfo = string.Empty;

                // An empty token counts as failure, and the error text the helper wrote into
                // errInfo is shown.
                string token = YunDianTongPosOnlineServiceHelper.GetPortalToken(Context, accessParameter, ref errInfo);
                if (string.IsNullOrWhiteSpace(token))
                {
                    this.View.ShowErrMessage(errInfo);
                    return;
                }
                else
                {
                    // The same errInfo is passed on, and on success any text it holds is appended
                    // to the notice.
                    if (YunDianTongPosOnlineServiceHelper.PostFoodBarCodeRule(Context, posOnlinePkItems, token, accessParameter, ref errInfo))
                    {
                        this.View.ShowMessage("发布成功！" + errInfo, MessageBoxType.Notice);
                    }
                    else
                    {
                        this.View.ShowErrMessage("发布失败！" + errInfo);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from reading parameters, getting the token or posting is shown as
                // a message instead of propagating.
                this.View.ShowErrMessage("发布异常！" + ex.Message);
                return;
            }
        }
    }
}

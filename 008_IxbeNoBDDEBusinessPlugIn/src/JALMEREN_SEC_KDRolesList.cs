/*
 * Publishes the selected role rows from a list to a POS online system when the
 * "tbSendCustomerPlatform" toolbar button is clicked. The selected primary keys are parsed as
 * integers, and a portal token is fetched with the platform access parameters. The ids and token
 * are then posted through YunDianTongPosOnlineServiceHelper. Only when that post reports success
 * are the rows' FHasSendPlatform flags set to 1 by a direct SQL update. Token failures, post
 * failures and exceptions are all reported to the user through the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Log;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.BD.DE.Business.PlugIn
{
    /// <summary>
    /// 食神角色列表插件
    /// </summary>
    [Description("食神角色列表插件")]
    public class JALMEREN_SEC_KDRolesList:AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // Only this one key is handled; any other button does nothing beyond the base
            // handling.
            switch (e.BarItemKey)
            {
                case "tbSendCustomerPlatform":// 点单平台，发布角色信息到POS在售系统
                    SyncToPosOnline();
                    break;
            }
        }

        /// <summary>
        /// 发布角色信息到POS在售系统
        /// </summary>
        private void SyncToPosOnline()
        {
            // 获取选中的角色信息
            var foodIdArr = default(int[]);
            var successTotal = 0;
            var failTotal = 0;
            var resultMsg = string.Empty;
            if (ListView.SelectedRowsInfo != null && ListView.SelectedRowsInfo.Count() > 0)
            {
                // Each primary key must be an integer string. Parsing happens here, before the try
                // block below, so a non-numeric key throws out of this method instead of reaching
                // the catch.
                foodIdArr = ListView.SelectedRowsInfo.Select(r => int.Parse(r.PrimaryKeyValue)).ToArray();
                successTotal = foodIdArr.Count();
            }
            // successTotal holds the count of selected ids at this point, so zero means nothing
            // was selected. The method warns and stops before any remote call.
            if (successTotal == 0)
            {
                resultMsg = "请选择需发布到商户平台的角色！";
                this.View.ShowWarnningMessage(resultMsg);
                return;
            }
            // 获取鉴权信息
            try
            {
                var accessParameter = CommonServiceHelper.GetPlatformAccessParameter(this.Context);
                var errMsg = string.Empty;
                // errMsg is passed by ref. When the returned token is blank, whatever errMsg holds
                // is shown and publishing stops.
                var posToken = YunDianTongPosOnlineServiceHelper.GetPortalToken(this.Context, accessParameter, ref errMsg);
                if (string.IsNullOrWhiteSpace(posToken))
                {
                    this.View.ShowErrMessage(errMsg);
                    return;
                }
                // 请求POS发布角色
                var isSuccess = YunDianTongPosOnlineServiceHelper.PostRoleToPosOnLine(this.Context, foodIdArr, posToken, accessParameter, ref errMsg);
                if (isSuccess)
                {
                    // 更新已发布平台状态
                    this.UpdateSyncPlatformStatus(foodIdArr.ToList(), 1);
                    this.View.ShowMessage($"发布成功！{errMsg}", MessageBoxType.Advise);
                }
                else
                {
                    this.View.ShowErrMessage($"发布失败！{errMsg}");
                }
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage($"发布异常！{ex.Message}");
            }
        }

		/// <summary>
		/// 更新角色信息已发布平台的状态
		/// </summary>
		/// <param name="foodIdList">角色ID列表</param>
		/// <param name="status">发布状态 1-已发布、其他-未发布</param>
		private void UpdateSyncPlatformStatus(List<int> foodIdList, int status)
        {
            // For example, ids [3, 7] and status 1 give "UPDATE t_SEC_role SET FHasSendPlatform =
            // 1 WHERE FROLEID IN (3,7)". The caller reaches this point only with a non-empty list.
            var updatefoodSql = $"UPDATE t_SEC_role SET FHasSendPlatform = {status} WHERE FROLEID IN ({string.Join(",", foodIdList)})";
            DBServiceHelper.Execute(this.Context, updatefoodSql);
        }
    }
}

/*
 * List plug-in for POS rooms that publishes the selected rows to two outside targets from toolbar
 * buttons. The sync button checks a custom permission, fetches the CRM access parameter and a
 * token, and hands the selected rows to POSRoomServiceHelper.SyncToO2O, showing its error text on
 * failure. The customer-platform button runs SyncToPosOnline. That method logs in with the
 * platform parameters and posts the room ids through PostRoom. Only when PostRoom reports success
 * does it set FHasSendPlatform to 1 on those rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("房台信息列表插件")]
    public class POSRoomList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            // Keys are upper-cased with the invariant culture, so button keys match whatever their
            // case.
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBSYNCTOO2O":
                    // The permission check comes before any parameter, token or service call, so a
                    // refused user causes no outside calls.
                    if (!DECommon.CustomBarItemHasPermission(this, e))
                    {
                        this.View.ShowMessage("您没有“房台信息”的“同步O2O”权限！");
                        return;
                    }
                    var errMessage = string.Empty;
                    var parameter = CommonServiceHelper.GetCRMAccessParameter(this.Context);
                    var token = CommonServiceHelper.GetToken(this.Context, parameter);
                    var succ = POSRoomServiceHelper.SyncToO2O(this.Context, this.ListView.SelectedRowsInfo, parameter.Url, token, out errMessage);
                    if (!succ)
                    {
                        this.View.ShowWarnningMessage(errMessage);
                        return;
                    }
                    this.View.ShowMessage("发布成功！");
                    break;
                case "TBSENDCUSTOMERPLATFORM":
                    this.SyncToPosOnline();
                    break;
            }
        }

        private void SyncToPosOnline()
        {
            int[] selectPKIds = null;
            int count = 0;
            var message = string.Empty;
            if (this.ListView.SelectedRowsInfo != null && this.ListView.SelectedRowsInfo.Count() > 0)
            {
                // Each PrimaryKeyValue must parse as an Int32; this runs before the try block, so
                // a parse error is not reported by the handler below.
                selectPKIds = this.ListView.SelectedRowsInfo.Select(r => int.Parse(r.PrimaryKeyValue)).ToArray();
                count = selectPKIds.Count();
            }
            if (count == 0)
            {
                message = "请选择需发布房台！";
                this.View.ShowWarnningMessage(message);
                return;
            }

            try
            {
                var platformParameter = CommonServiceHelper.GetPlatformAccessParameter(this.Context);
                var loginMessage = string.Empty;
                // An empty or whitespace token means the login failed, and loginMessage, filled by
                // reference, carries the reason shown.
                string token = YunDianTongPosOnlineServiceHelper.GetPortalToken(this.Context, platformParameter, ref loginMessage);
                if (string.IsNullOrWhiteSpace(token))
                {
                    this.View.ShowErrMessage(loginMessage, "");
                    return;
                }
                // The status is written only after PostRoom returns true; on false the database is
                // left as it was and the helper's message is appended to the failure text.
                if (YunDianTongPosOnlineServiceHelper.PostRoom(this.Context, selectPKIds, token, platformParameter, ref message))
                {
                    UpdateSyncPlatformStatus(selectPKIds.ToList(), 1);
                    this.View.ShowMessage("发布成功！" + message);
                }
                else
                {
                    this.View.ShowErrMessage("发布失败！" + message, "");
                }
            }
            catch (Exception ex)
            {
                // Errors from the parameter fetch, login, post or status update all end here and
                // are shown as an error, not rethrown.
                this.View.ShowErrMessage("发布异常！" + ex.Message, "");
            }
        }


        /// <summary>
        /// 更新发布平台状态
        /// </summary>
        /// <param name="orgIdList"></param>
        /// <param name="status">0 默认，1 已发布 2 发布不成功</param>
        private void UpdateSyncPlatformStatus(List<int> orgIdList, Int32 status)
        {
            // Callers pass only non-empty lists; ids 3 and 7 with status 1 give "UPDATE POS_Rooms
            // SET FHasSendPlatform = 1 WHERE FID IN (3,7)".
            string sql = string.Format(@"UPDATE POS_Rooms SET FHasSendPlatform = {0} WHERE FID IN ({1})",
                status, string.Join(",", orgIdList));

            DBServiceHelper.Execute(this.Context, sql);
        }
    }
}

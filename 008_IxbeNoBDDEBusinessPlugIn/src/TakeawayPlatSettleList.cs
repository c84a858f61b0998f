/*
 * Publishes the selected takeaway platform settlement records to the merchant platform from a list
 * toolbar button. It reads the selected keys and warns when none are chosen. It then fetches
 * access parameters and a portal token and posts the ids with that token. On success it sets
 * FHasSendPlatform to 1 in T_TALNOVEL_TAKEAWAYSETTLE for the same ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using System.ComponentModel;
using IxbeNo.DE.Common;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.BD.DE.Business.PlugIn
{
    [Description("外卖平台结算方式列表插件")]
    public class TakeawayPlatSettleList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // The base handler runs first for every bar key; only tbSendCustomerPlatform adds
            // behaviour here.
            base.BarItemClick(e);
            switch (e.BarItemKey)
            {
                case "tbSendCustomerPlatform":      // 发布到商户后台
                    SyncToPosOnline();
                    break;
            }
        }

        private void SyncToPosOnline()
        {
            int[] idArray = null;
            int count = 0;
            string errMsg = string.Empty;
            if (this.ListView.SelectedRowsInfo != null && this.ListView.SelectedRowsInfo.Count() > 0)
            {
                idArray = this.ListView.SelectedRowsInfo.Select(r => int.Parse(r.PrimaryKeyValue)).ToArray();
                count = idArray.Count();
            }

            // A null or empty selection both leave count at 0 and end here with a warning.
            if (count == 0)
            {
                errMsg = "请选择需发布到商户平台的外卖平台结算方式！";
                this.View.ShowWarnningMessage(errMsg);
                return;
            }

            try
            {
                var accessParamInfo = CommonServiceHelper.GetPlatformAccessParameter(this.Context);
                string msg = string.Empty;
                string token = YunDianTongPosOnlineServiceHelper.GetPortalToken(this.Context, accessParamInfo, ref msg);
                // A blank token stops here and shows whatever message the token helper wrote into
                // msg.
                if (string.IsNullOrWhiteSpace(token))
                {
                    this.View.ShowErrMessage(msg);
                    return;
                }

                if (YunDianTongPosOnlineServiceHelper.PostTakeawaySettleToPosOnLine(Context, idArray, token, accessParamInfo, ref msg))
                {
                    // Reached only on a true result, so a failure or an exception leaves the flag
                    // unchanged.
                    UpdateSyncPlatformStatus(idArray.ToList(), 1);
                    this.View.ShowMessage("发布成功！" + msg);
                }
                else
                {
                    this.View.ShowErrMessage("发布失败！" + msg);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the token request, the post or the status update all end here,
                // showing the exception text.
                this.View.ShowErrMessage("发布失败！" + ex.Message);
            }
        }

        /// <summary>
        /// 发布成功修改状态
        /// </summary>
        /// <param name="foodIdList"></param>
        /// <param name="status"></param>
        private void UpdateSyncPlatformStatus(List<int> foodIdList, int status)
        {
            // For example, ids 4 and 9 give SET FHasSendPlatform = 1 WHERE fid IN (4,9).
            string updateSql = string.Format("UPDATE T_TALNOVEL_TAKEAWAYSETTLE SET FHasSendPlatform = {0} WHERE fid IN ({1})", status, string.Join(",", foodIdList));
            DBServiceHelper.Execute(this.Context, updateSql);
        }
    }
}

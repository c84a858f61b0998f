/*
 * Publishes the selected cancel reasons to the merchant platform when the TBSENDCUSTOMERPLATFORM
 * toolbar button is pressed. It collects the selected primary keys, reads the platform access
 * parameters, gets a portal token, and posts the ids through YunDianTongPosOnlineServiceHelper. If
 * the post succeeds, FHasSendPlatform is set to 1 on those POS_Cause rows.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.List.PlugIn;
using System.ComponentModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("取消原因列表插件")]
    public class CancelReasonList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // Keys are upper-cased before matching.
            switch (e.BarItemKey.ToUpper())
            {
                case "TBSENDCUSTOMERPLATFORM":
                    SyncToPosOnline();
                    break;
            }
        }


        /// <summary>
        /// 将选择的取消原因发布到商户平台
        /// </summary>
        private void SyncToPosOnline()
        {
            // 获取选择的PK
            int[] selectedIds = null;
            int rowCount = 0;
            string msg = string.Empty;
            if (this.ListView.SelectedRowsInfo != null && this.ListView.SelectedRowsInfo.Count() > 0)
            {
                // Primary keys are parsed with int.Parse, so each selected key must be an integer
                // string.
                selectedIds = this.ListView.SelectedRowsInfo.Select(r => int.Parse(r.PrimaryKeyValue)).ToArray();
                rowCount = selectedIds.Count();
            }

            // 没有选择记录
            if (rowCount == 0)
            {
                // With nothing selected the user gets a warning and nothing is sent.
                msg = "请选择需发布到商户平台的营业设置！";
                View.ShowWarnningMessage(msg);
                return;
            }

            try
            {
                var op = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetPlatformAccessParameter(this.Context);
                string message = string.Empty;
                var token = IxbeNo.DE.TALNOVEL.ServiceHelper.YunDianTongPosOnlineServiceHelper.GetPortalToken(this.Context, op, ref message);
                // An empty or whitespace token stops the publish and shows the text that
                // GetPortalToken wrote into message through ref.
                if (string.IsNullOrWhiteSpace(token))
                {
                    View.ShowErrMessage(message);
                    return;
                }
                // The same message variable receives the post's result text, which is shown after
                // both success and failure.
                if (IxbeNo.DE.TALNOVEL.ServiceHelper.YunDianTongPosOnlineServiceHelper.PostPosCauseToPosOnLine(this.Context, selectedIds, token, op, ref message))
                {
                    // 回读发布状态
                    this.UpdateSyncPlatformStatus(selectedIds.ToList(), 1);
                    View.ShowMessage($"发布成功！{message}");
                }
                else
                {
                    View.ShowErrMessage($"发布失败！{message}");
                }
            }
            catch (Exception ex)
            {
                // Any exception during parameter lookup, token, post or status update ends here as
                // an error box.
                View.ShowErrMessage($"发布异常！{ex.Message}");
            }
        }


        /// <summary>
        /// 更新单据状态
        /// </summary>
        /// <param name="idList"></param>
        /// <param name="status"></param>
        private void UpdateSyncPlatformStatus(List<int> idList, int status)
        {
            // Builds the statement from integers only. For example, ids 5 and 7 with status 1 give
            // "UPDATE POS_Cause SET FHasSendPlatform = 1 WHERE FID IN (5,7)". The list is never
            // empty, because the caller returns early when nothing is selected.
            string updateSql = string.Format("UPDATE POS_Cause SET FHasSendPlatform = {0} WHERE FID IN ({1})", status, string.Join(",", idList));
            Kingdee.BOS.ServiceHelper.DBServiceHelper.Execute(this.Context, updateSql);
        }

    }
}

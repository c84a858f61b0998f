/*
 * Publishes selected food subgroups from a list view to an online ordering platform. A click on
 * tbSendCustomerPlatform takes the integer primary keys of the selected rows and gets a portal
 * token using the platform access parameters. It then posts the groups and afterwards their foods,
 * both with that same token. A failure at either step shows an error and stops before anything is
 * marked. When both posts get past their failure checks, the selected rows get FHasSendPlatform
 * set to 1 in Pos_FoodGroup.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 食品小类列表插件
    /// </summary>
    [Description("食品小类列表插件")]
    public class POSFoodGroupList : Kingdee.BOS.Core.List.PlugIn.AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            switch (e.BarItemKey)
            {
                case "tbSendCustomerPlatform":
                    {
                        SyncToPosOnline();
                    }
                    break;
            }
        }

        /// <summary>
        /// 小类发布到点餐
        /// </summary>
        private void SyncToPosOnline()
        {
            int[] selectedRow = null;
            int selectedRowCount = 0;
            string msg = string.Empty;
            //获取选择行主键
            if (this.ListView.SelectedRowsInfo != null && this.ListView.SelectedRowsInfo.Count() > 0)
            {
                // Primary keys are parsed as int, the type that the post helpers and the status
                // update take.
                selectedRow = this.ListView.SelectedRowsInfo.Select(r => int.Parse(r.PrimaryKeyValue)).ToArray();
                selectedRowCount = selectedRow.Count();
            }

            // With no rows selected a warning is shown and no platform call is made.
            if (selectedRowCount == 0)
            {
                msg = "请选择需发布到商户平台的食品小类！";
                this.View.ShowWarnningMessage(msg);
                return;
            }
            StringBuilder strMsg = new StringBuilder();
            try
            {
                PlatformAccessParamInfo platformInfo = CommonServiceHelper.GetPlatformAccessParameter(this.Context);
                string reMsg = string.Empty;
                // reMsg is passed by ref to each helper and supplies the text shown on failure.
                string token = YunDianTongPosOnlineServiceHelper.GetPortalToken(this.Context, platformInfo, ref reMsg);//调用接口获取 token
                if (string.IsNullOrWhiteSpace(token))
                {
                    // Without a token nothing can be posted, so the helper's message is shown and
                    // the method ends.
                    this.View.ShowErrMessage(reMsg, "");
                    return;
                }
                strMsg.Append("食品小类发布：");
                //小类食品同步
                if (!YunDianTongPosOnlineServiceHelper.PostFoodGroupToPosOnLine(this.Context, selectedRow, token, platformInfo, ref reMsg))
                {
                    strMsg.AppendLine($"发布失败！{reMsg}");
                    this.View.ShowErrMessage(strMsg.ToString(), "");
                    return;
                }
                strMsg.AppendLine($"已发布成功!{reMsg}");
                strMsg.Append("小类食品发布：");
                int result = YunDianTongPosOnlineServiceHelper.PostFoodGroupFoodToPosOnLine(this.Context, selectedRow, token, platformInfo, ref reMsg);
                // A result of 0 (no foods to post) or 1 (success) continues to the status update,
                // while -1 shows the error and returns; any other value also falls through to the
                // update.
                switch (result)
                {
                    case 0:
                        strMsg.AppendLine("无小类食品发布");
                        break;
                    case -1:
                        strMsg.AppendLine($"发布失败！{reMsg}");
                        this.View.ShowErrMessage(strMsg.ToString(), "");
                        return;
                    case 1:
                        strMsg.AppendLine($"发布成功{reMsg}");
                        break;
                }
                //设置数据发布点餐状态
                this.UpdateSyncPlatformStatus(selectedRow.ToList(), 1); 
            }
            catch (Exception ex)
            {
                // An exception from the token or post calls lands here, so the status update is
                // skipped.
                this.View.ShowErrMessage($"发布失败！{ex.Message}", "");
            }
        }
        /// <summary>
        /// 设置发布线上状态
        /// </summary>
        /// <param name="idList"></param>
        /// <param name="status"></param>
        private void UpdateSyncPlatformStatus(List<int> idList, int status)
        {
            // Ids are joined into the IN list, e.g. [3, 7] gives "WHERE FID IN (3,7)"; the only
            // caller passes a non-empty list.
            string strSql = string.Format("UPDATE Pos_FoodGroup SET FHasSendPlatform = {0} WHERE FID IN ({1})", status, string.Join(",", idList));
            DBServiceHelper.Execute(base.Context, strSql);
        }
    }
}

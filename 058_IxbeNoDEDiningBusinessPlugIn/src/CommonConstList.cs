/*
 * Publishes the selected common default items to the merchant platform when the
 * tbSendCustomerPlatform toolbar button is pressed. After checking that rows are selected and that
 * the Cloud URL, user and password are configured, it gets a portal token and posts the ids
 * through YunDianTongPosOnlineServiceHelper.PostCommonConst. If the post succeeds,
 * FHasSendPlatform is set to 1 on the matching T_TALNOVEL_CommonConst rows. Errors thrown while
 * publishing are reported in an error box.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.SqlBuilder;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 常用默认项插件
    /// </summary>
    public class CommonConstList : AbstractListPlugIn
    {

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // The key is matched with its exact case.
            switch (e.BarItemKey)
            {
                case "tbSendCustomerPlatform":
                    SyncToPosOnline();
                    break;
            }
        }


        private void SyncToPosOnline()
        {
            // 获取选择的PK
            int[] selectedIds = null;
            int rowCount = 0;
            string msg = string.Empty;
            if (this.ListView.SelectedRowsInfo != null && this.ListView.SelectedRowsInfo.Count() > 0)
            {
                // Each selected primary key must be an integer string for int.Parse to succeed.
                selectedIds = this.ListView.SelectedRowsInfo.Select(r => int.Parse(r.PrimaryKeyValue)).ToArray();
                rowCount = selectedIds.Count();
            }

            // 没有选择记录
            if (rowCount == 0)
            {
                // With no rows selected the user gets a warning and nothing is sent.
                msg = "请选择需发布到商户平台的常用默认项！";
                View.ShowWarnningMessage(msg);
                return;
            }

            //查询已经同步过的常用信息
            QueryBuilderParemeter qp = new QueryBuilderParemeter();
            qp.FormId = this.View.BillBusinessInfo.GetForm().Id;
            qp.SelectItems = Kingdee.BOS.Core.Metadata.SelectorItemInfo.CreateItems("FNumber,FDocumentStatus,FForbidStatus");
            qp.FilterClauseWihtKey = $"FID in ({string.Join(",", this.ListView.SelectedRowsInfo.GetPrimaryKeyValues())})";
            
            // 同步到平台
            try
            {
                var op = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetPlatformAccessParameter(this.Context);
                // If any of CloudUrl, CloudUser or CloudUserPassWord is blank, the user is asked
                // to configure the parameters and no token is requested.
                if (string.IsNullOrWhiteSpace(op.CloudUrl) || string.IsNullOrWhiteSpace(op.CloudUser) || string.IsNullOrWhiteSpace(op.CloudUserPassWord))
                {
                    View.ShowErrMessage("请配置参数【金蝶食神开发者参数设置】【Cloud参数配置】");
                    return;
                }
                string message = string.Empty;
                // An empty token stops the publish and shows the text that GetPortalToken put into
                // message.
                var token = IxbeNo.DE.TALNOVEL.ServiceHelper.YunDianTongPosOnlineServiceHelper.GetPortalToken(this.Context, op, ref message);
                if (string.IsNullOrWhiteSpace(token))
                {
                    View.ShowErrMessage(message);
                    return;
                }

                // The post writes its result text into message, which is appended to the success
                // or failure text.
                if (IxbeNo.DE.TALNOVEL.ServiceHelper.YunDianTongPosOnlineServiceHelper.PostCommonConst(this.Context, selectedIds, token, op, ref message))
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
                View.ShowErrMessage($"发布异常！{ex.Message}");
            }
        }


        /// <summary>
        /// 更新单据状态
        /// </summary>
        /// <param name="orgIdList"></param>
        /// <param name="status"></param>
        private void UpdateSyncPlatformStatus(List<int> orgIdList, int status)
        {
            // For example, ids 3 and 9 with status 1 give "UPDATE T_TALNOVEL_CommonConst SET
            // FHasSendPlatform = 1 WHERE FID IN (3,9)". Only integers go into the statement.
            string updateSql = string.Format("UPDATE T_TALNOVEL_CommonConst SET FHasSendPlatform = {0} WHERE FID IN ({1})", status, string.Join(",", orgIdList));
            Kingdee.BOS.ServiceHelper.DBServiceHelper.Execute(this.Context, updateSql);
        }
    }
}

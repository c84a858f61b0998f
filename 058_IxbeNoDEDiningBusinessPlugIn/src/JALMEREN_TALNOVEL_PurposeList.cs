/*
 * Publishes the selected store permission items to the merchant platform from a toolbar button.
 * BarItemClick sends tbSendCustomerPlatform to SyncToPosOnline. That method collects the selected
 * keys and gets a portal token from the platform access parameters. With that token it first posts
 * the permission items, then the role and permission mappings. FHasSendPlatform in SYS_Purpose is
 * set only after both posts succeed. The first failure shows the message built so far and stops.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 描述：食神门店权限项列表插件
    /// </summary>
    [Description("食神门店权限项列表插件")]
    public class JALMEREN_TALNOVEL_PurposeList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey)
            {
                case "tbSendCustomerPlatform":
                    SyncToPosOnline();
                    break;
            }
        }
        private void SyncToPosOnline()
        {
            int[] sucessorKeyIds = null;
            int recordCount = 0;
            string msgTitle = string.Empty;
            if (ListView.SelectedRowsInfo != null && ListView.SelectedRowsInfo.Count() > 0)
            {
                // Primary keys are parsed as int, so they must be numeric strings.
                sucessorKeyIds = ListView.SelectedRowsInfo.Select(r => int.Parse(r.PrimaryKeyValue)).ToArray();
                recordCount = sucessorKeyIds.Count();
            }
            // Covers both a null and an empty selection.
            if (recordCount == 0)
            {
                msgTitle = "请选择需发布到商户平台的门店权限项！";
                this.View.ShowWarnningMessage(msgTitle);
                return;
            }
            try
            {
                PlatformAccessParamInfo platformAccessParamInfo = CommonServiceHelper.GetPlatformAccessParameter(this.Context);
                string errMessage = string.Empty;
                StringBuilder message = new StringBuilder();
                // The helper fills errMessage by ref. An empty token means nothing is posted, and
                // that text is shown.
                string token = YunDianTongPosOnlineServiceHelper.GetPortalToken(this.Context, platformAccessParamInfo, ref errMessage);
                if (string.IsNullOrWhiteSpace(token))
                {
                    this.View.ShowErrMessage(errMessage);
                    return;
                }
                message.Append("门店权限项发布：");
                // The same token and errMessage are reused for both posts. Any text left in
                // errMessage is also appended on success.
                if (!YunDianTongPosOnlineServiceHelper.PostPurposeToPosOnLine(this.Context, sucessorKeyIds, token, platformAccessParamInfo, ref errMessage))
                {
                    message.AppendLine("发布失败！" + errMessage);
                    this.View.ShowErrMessage(message.ToString());
                    return;
                }
                else
                {
                    message.AppendLine("已发布成功!" + errMessage);
                }
                message.Append("角色门店权限项关系发布：");
                // Runs only after the permission items were posted. If this step fails, that first
                // post stays done but no status is written.
                if (!YunDianTongPosOnlineServiceHelper.PostPosRolePurpMapHasPermissionToPosOnLine(this.Context, sucessorKeyIds, token, platformAccessParamInfo, ref errMessage))
                {
                    message.AppendLine("发布失败！" + errMessage);
                    this.View.ShowErrMessage(message.ToString());
                    return;
                }
                else
                {
                    // Status 1 is written only once both posts have succeeded.
                    UpdateSyncPlatformStatus(sucessorKeyIds.ToList(), 1);
                    message.AppendLine("已发布成功" + errMessage);
                }
                
                this.View.ShowMessage(message.ToString());
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage("发布失败！" + ex.Message);
            }
        }

        /// <summary>
        /// 修改门店权限项是否已发布状态
        /// </summary>
        /// <param name="orgIdList"></param>
        /// <param name="status"></param>
        private void UpdateSyncPlatformStatus(List<int> orgIdList, int status)
        {
            // The list holds selected SYS_Purpose FID values. For example, [3,7] with status 1
            // gives "... FHasSendPlatform = 1 WHERE FID IN (3,7)".
            string sql = $@"UPDATE SYS_Purpose SET FHasSendPlatform = {status} WHERE FID IN ({string.Join(",", orgIdList)})";
            DBServiceHelper.Execute(this.Context, sql);
        }
    }
}

/*
 * List plug-in for departments that publishes the selected rows to an external merchant platform
 * through YunDianTongPosOnlineServiceHelper. The tbSendCustomerPlatform button collects the
 * selected primary keys, gets the platform parameters and a portal token, and posts the
 * departments. On success it sets FHasSendPlatform to 1 for those ids with a direct SQL update. A
 * failure shows errorMessage, and an exception shows its message.
 */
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
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.BD.DE.Business.PlugIn
{
    // 部门列表插件
    /// <summary>
    /// 基础资料- 部门列表插件 食神版
    /// </summary>
    [Description("食神部门列表插件")]
    public class DE_BD_DepartmentList : AbstractListPlugIn
    {
        /// <summary>
        /// 菜单
        /// </summary>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            // Unlike the other list plug-in, the key is compared with its exact case.
            switch (e.BarItemKey)
            {
                case "tbSendCustomerPlatform":  // 发布到商户平台
                    {
                        this.SyncToPosOnline();
                        break;
                    }
            }
        }

        // 同步部门到POSOnline商户平台
        private void SyncToPosOnline()
        {
            int[] foodIdArray = null;
            int count = 0;
            string msg = string.Empty;
            if (this.ListView.SelectedRowsInfo != null && this.ListView.SelectedRowsInfo.Count() > 0)
            {
                // Primary keys are parsed with int.Parse, so the ids sent and updated are ints.
                foodIdArray = this.ListView.SelectedRowsInfo.Select(r => int.Parse(r.PrimaryKeyValue)).ToArray();
                count = foodIdArray.Count();
            }

            if (count == 0)
            {
                msg = "请选择需发布到商户平台的角色！";
                this.View.ShowWarnningMessage(msg, string.Empty, MessageBoxOptions.OK, null, MessageBoxType.Notice);
                return;
            }

            try
            {
                PlatformAccessParamInfo paramInfo = CommonServiceHelper.GetPlatformAccessParameter(this.Context);

                string errorMessage = string.Empty;
                string portalToken = YunDianTongPosOnlineServiceHelper.GetPortalToken(this.Context, paramInfo, ref errorMessage);
                // An empty or blank token stops the flow and shows the text that GetPortalToken
                // wrote into errorMessage.
                if (string.IsNullOrWhiteSpace(portalToken))
                {
                    this.View.ShowErrMessage(errorMessage);
                    return;
                }

                // The same errorMessage variable is passed on and appended to both the success and
                // the failure message.
                if(YunDianTongPosOnlineServiceHelper.PostDeptToPosOnLine(this.Context, foodIdArray, portalToken, paramInfo, ref errorMessage))
                {
                    // The status is written only after the post returns true, so a failed post
                    // leaves the flag untouched.
                    this.UpdateSyncPlatformStatus(foodIdArray.ToList(), 1);
                    this.View.ShowMessage("发布成功！" + errorMessage);
                }
                else
                    this.View.ShowErrMessage("发布失败！" + errorMessage);
            }
            catch(Exception ex)
            {
                this.View.ShowErrMessage("发布异常！" + ex.Message);
            }
        }

        // 更新同步平台状态
        private void UpdateSyncPlatformStatus(List<int> foodIdList, int status)
        {
            // Ids 12 and 15 with status 1 give "... SET FHasSendPlatform = 1 WHERE FDEPTID IN
            // (12,15)". The list is never empty here, because a count of 0 returns earlier.
            string sql = string.Format(@"UPDATE T_BD_DEPARTMENT SET FHasSendPlatform = {0} WHERE FDEPTID IN ({1})",
                status, String.Join(",", foodIdList));

            DBServiceHelper.Execute(this.Context, sql);
        }
    }
}

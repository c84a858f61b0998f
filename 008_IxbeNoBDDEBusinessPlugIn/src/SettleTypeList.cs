/*
 * Adds two publish commands to the settlement type list. One sends the selected records to the
 * merchant platform; the other first checks a custom permission and then sends them to O2O. Both
 * turn the selected primary keys into ints and stop with a warning when nothing is selected. They
 * then call a service helper that reports back through a ref message, and on success mark the same
 * rows in T_BD_SETTLETYPE with status 1. A failed call or an exception shows an error and leaves
 * the rows unmarked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.Common;
using IxbeNo.DE.FIN.ServiceHelper;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.BD.DE.Business.PlugIn
{
    [Description("结算方式维护单据列表插件")]
    public class SettleTypeList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Bar keys other than these two do nothing here, and base.BarItemClick is not called.
            switch (e.BarItemKey)
            {
                case "tbSendCustomerPlatform":      // 发布到商户后台
                    SyncToPosOnline();
                    break;

                case "tbSyncToO2O":     // 发布（新餐饮订单平台）
                    // Without the custom permission the handler returns before it reads any
                    // selection.
                    if (!DECommon.CustomBarItemHasPermission(this, e))
                    {
                        this.View.ShowMessage("您没有“结算方式”的“同步O2O”权限！");
                        return;
                    }
                    SyncToO2O();                    
                    break;
            }
        }

        /// <summary>
        /// 发布结算方式到O2O
        /// </summary>
        private void SyncToO2O()
        {
            int[] idArray = null;
            int count = 0;
            string errMsg = string.Empty;
            if (this.ListView.SelectedRowsInfo != null && this.ListView.SelectedRowsInfo.Count() > 0)
            {
                // int.Parse runs before the try block, so a key that is not numeric throws out of
                // this method instead of reaching the catch below.
                idArray = this.ListView.SelectedRowsInfo.Select(r => int.Parse(r.PrimaryKeyValue)).ToArray();
                count = idArray.Count();
            }
            // count stays 0 whether the selection is null or empty, so this one check covers both
            // cases.
            if (count == 0)
            {
                errMsg = "请选择需发布到O2O的结算方式！";
                this.View.ShowWarnningMessage(errMsg);
                return;
            }
            try
            {
                string msg = string.Empty;
                // The helper fills msg, and its text is added to both the success and the failure
                // message.
                if (SettleTypeServiceHelper.PostBlncDataToO2O(this.Context, idArray, ref msg))
                {
                    // Status is written only after the helper reports success, so a post that
                    // fails or throws leaves FHASSENDO2O as it was.
                    UpdateSyncO2OStatus(idArray.ToList(), 1);
                    this.View.ShowMessage("发布成功！" + msg);
                }
                else
                {
                    this.View.ShowErrMessage("发布失败！" + msg);
                }
            }
            catch(Exception ex)
            {
                this.View.ShowErrMessage("发布异常！" + ex.Message);
            }
        }

        /// <summary>
        /// 发布结算方式到商户平台
        /// </summary>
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

            if (count == 0)
            {
                errMsg = "请选择需发布到商户平台的结算方式！";
                this.View.ShowWarnningMessage(errMsg);
                return;
            }

            try
            {
                // The access parameters are read once and passed to both the token request and the
                // post.
                var accessParamInfo = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetPlatformAccessParameter(this.Context);
                string msg = string.Empty;
                string token = YunDianTongPosOnlineServiceHelper.GetPortalToken(this.Context, accessParamInfo, ref msg);
                // A token that is empty or only whitespace ends the publish with the helper's
                // message, and no post is made.
                if (string.IsNullOrWhiteSpace(token))
                {
                    this.View.ShowErrMessage(msg);
                    return;
                }

                if(YunDianTongPosOnlineServiceHelper.PostBlncToPosOnLine(Context, idArray, token, accessParamInfo, ref msg))
                {
                    // Every id in idArray is marked once the helper returns true.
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
                this.View.ShowErrMessage("发布异常！" + ex.Message);

            }
            
        }

        /// <summary>
        /// 发布成功修改状态
        /// </summary>
        /// <param name="idList"></param>
        /// <param name="status"></param>
        private void UpdateSyncPlatformStatus(List<int> idList, int status)
        {
            // Builds an IN list from the ids; for example, ids 3 and 5 with status 1 give SET
            // FHasSendPlatform = 1 WHERE FID IN (3,5).
            string updateSql = string.Format("UPDATE T_BD_SETTLETYPE SET FHasSendPlatform = {0} WHERE FID IN ({1})", status, string.Join(",", idList));
            DBServiceHelper.Execute(this.Context, updateSql);
        }

        private void UpdateSyncO2OStatus(List<int> idList, int status)
        {
            // Same pattern as UpdateSyncPlatformStatus, but sets FHASSENDO2O.
            string updateSql = string.Format("UPDATE T_BD_SETTLETYPE SET FHASSENDO2O = {0} WHERE FID IN ({1})", status, string.Join(",", idList));
            DBServiceHelper.Execute(this.Context, updateSql);
        }
    }
}

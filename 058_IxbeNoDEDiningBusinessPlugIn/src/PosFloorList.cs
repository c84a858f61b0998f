/*
 * List plug-in for floors that publishes the selected floors to the POS online platform and marks
 * them as sent. The toolbar handler runs the base logic first, then starts publishing. The publish
 * step reads platform parameters, fetches a portal token and posts the floor ids. After a
 * successful post it updates FHasSendPlatform in POS_FLOOR with a direct SQL statement. Failures
 * and exceptions are reported to the user as messages rather than thrown.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
namespace IxbeNo.DE.Dining.Business.PlugIn
{
     [Description("楼层列表插件")]
    public class PosFloorList : Kingdee.BOS.Core.List.PlugIn.AbstractListPlugIn
    {
         #region 按钮栏点击事件

         public override void BarItemClick(BarItemClickEventArgs e)
         {
             // Base handling runs before the switch, so publishing happens after the platform's
             // own processing of the click.
             base.BarItemClick(e);//一定要执行，才会进入服务端调用
             switch (e.BarItemKey)
             {
                 case "tbSendCustomerPlatform":
                     SyncToPosOnline();
                     break;
                 default:
                     break;
             }
         }

         /// <summary>
         /// 执行同步PosOnline操作
         /// </summary>
         private void SyncToPosOnline()
         {
             #region  取需要发布的数据

             int[] floorPKValArr = null;
           
             int rowCount = 0;
             string tipStr = string.Empty;

             if (ListView.SelectedRowsInfo != null && ListView.SelectedRowsInfo.Count() > 0)
             {
                 // Primary keys are parsed with int.Parse before the try block, so a key that is
                 // not an integer throws out of this method instead of being shown as a publish
                 // error.
                 floorPKValArr = ListView.SelectedRowsInfo.Select(r => int.Parse(r.PrimaryKeyValue)).ToArray();
                 rowCount = floorPKValArr.Count();
             }

             if (rowCount == 0)
             {
                 tipStr = "请选择需发布楼层！";
                 this.View.ShowWarnningMessage(tipStr);
                 return;
             }

             #endregion

             try
             {
                 #region  发布到PosOnline
                 //发布
                 var paramInfo = CommonServiceHelper.GetPlatformAccessParameter(this.Context);
                 var errInfo = string.Empty;
                 // errInfo is passed by ref and filled by the helper, then reused for the message
                 // in every branch below.
                 var portalToken =YunDianTongPosOnlineServiceHelper.GetPortalToken(this.Context, paramInfo,ref errInfo);
                 // Without a token the floors are not posted and no status is changed.
                 if (string.IsNullOrWhiteSpace(portalToken))
                 {
                     this.View.ShowErrMessage(errInfo);
                     return;
                 }

                 if (YunDianTongPosOnlineServiceHelper.PostFloor(this.Context, floorPKValArr, portalToken, paramInfo,ref errInfo))
                 {
                     // Status is set only after PostFloor returns true, and to 1 for every
                     // selected floor.
                     this.UpdateSyncPlatformStatus(floorPKValArr.ToList(), 1);//更新为已发布
                     this.View.ShowMessage(string.Format("发布成功！{0}",errInfo));
                 }
                 else
                 {
                     this.View.ShowErrMessage(string.Format("发布失败！{0}",errInfo));
                 }
                 #endregion
             }
             catch (Exception ex)             {

                 this.View.ShowErrMessage(string.Format("发布异常！{0}",ex.Message));
             }

         }

         /// <summary>
         /// 更新服务器的“已发布PosOnline”备案状态
         /// </summary>
         /// <param name="orgIdList">已成功发布的楼层内码列表</param>
         /// <param name="status">备案状态</param>
         private void UpdateSyncPlatformStatus(List<int> orgIdList, int status)
         {
             // The list holds floor ids despite its name, and it is never empty here because the
             // caller returns when no row is selected. For example, ids [3, 7] with status 1 give
             // "UPDATE POS_FLOOR SET FHasSendPlatform = 1 WHERE FID IN (3,7)".
             string sql = string.Format(
@"UPDATE POS_FLOOR SET FHasSendPlatform = {0} WHERE FID IN ({1})",
             status,
             string.Join(",", orgIdList));

             Kingdee.BOS.ServiceHelper.DBServiceHelper.Execute(this.Context, sql);
         } 
         #endregion
    }
}

/*
 * Adds two toolbar actions to the customer discount preference scheme list. Forbid runs a check
 * first and cancels the click when the check returns true. Publish sends the selected schemes to
 * the merchant platform. It refuses when two selected rows share a use organization, gets the
 * platform access parameters and a portal token, posts the scheme IDs, and on success marks those
 * rows as sent with a direct SQL update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using IxbeNo.DE.App.Core;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using System.ComponentModel;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 【用户自定义】客户折扣优惠方案列表插件
    /// </summary>
    [Description("客户折扣优惠方案列表插件")]
    public class CRMDiscPrefSchemeNormalList : AbstractListPlugIn
    {
        /// <summary>
        /// 单据列表工具栏按钮点击事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            // The key is upper-cased, so the button keys match in any letter case.
            string barItemKey = e.BarItemKey.ToUpperInvariant();
            switch (barItemKey)
            {
                case "TBFORBID":
                    // A true result cancels the forbid; the arguments are the table, the field key
                    // and the scheme display name shown in messages.
                    e.Cancel = this.ValidateSchemaInList("T_CRM_Normal_DiscPrefScheme", 
                        "FNORMALDISCPREFSCHEME", "客户折扣优惠方案");
                    break;
                case "TBSENDCUSTOMERPLATFORM":
                    // 发布商城
                    this.SyncToPosOnline();
                    break;
                default:
                    break; ;
            }
        }

        private void SyncToPosOnline()
        {
            int[] idList = null;
            int count = 0;
            string errorInfo = string.Empty;
            // With no selection, count stays 0 and the warning below is shown.
            if (ListView.SelectedRowsInfo != null && ListView.SelectedRowsInfo.Count() > 0)
            {
                // hasIdList records the org IDs already seen, and repeatOrg collects the names of
                // orgs seen again. For example, rows for orgs A, B and A give repeatOrg {A}, so
                // the publish is refused.
                HashSet<string> hasIdList = new HashSet<string>();
                HashSet<string> repeatOrg = new HashSet<string>();
                foreach (ListSelectedRow row in ListView.SelectedRowsInfo)
                {
                    DynamicObject useOrg = row.DataRow["FUseOrgId_Ref"] as DynamicObject;
                    string useOrgId = useOrg["Id"].ToString();
                    string useOrgName = useOrg["Name"].ToString();
                    if (hasIdList.Contains(useOrgId) == false)
                    {
                        hasIdList.Add(useOrgId);
                    }
                    else if (repeatOrg.Contains(useOrgName) == false)
                    {
                        repeatOrg.Add(useOrgName);
                    }
                }

                if (repeatOrg.Count > 0)
                {
                    StringBuilder strBuild = new StringBuilder("每个门店只能发布一个客户折扣优惠方案！");
                    strBuild.AppendLine();
                    strBuild.AppendFormat("重复门店：{0}", string.Join(",", repeatOrg.ToArray()));
                    errorInfo = strBuild.ToString();
                    this.View.ShowWarnningMessage(errorInfo, string.Empty, MessageBoxOptions.OK, null, MessageBoxType.Warn);
                    return;
                }

                // Primary keys are parsed as integers; a non-numeric key throws here, outside the
                // try block below.
                idList = (from r in ListView.SelectedRowsInfo
                          select int.Parse(r.PrimaryKeyValue)).ToArray();
                count = idList.Count();
            }

            if (count == 0)
            {
                errorInfo = "请选择需发布到商户平台的客户折扣优惠方案！";
                this.View.ShowWarnningMessage(errorInfo,
                    string.Empty,
                    MessageBoxOptions.OK,
                    null,
                    MessageBoxType.Warn);
                return;
            }

            try
            {
                // errmsg is passed by ref, and each helper call may fill it with the text shown to
                // the user.
                PlatformAccessParamInfo param = CommonServiceHelper.GetPlatformAccessParameter(base.Context);
                string errmsg = string.Empty;
                string temporaryToken = YunDianTongPosOnlineServiceHelper.GetPortalToken(base.Context, param, ref errmsg);
                // Without a token nothing is posted and the helper's message is shown.
                if (string.IsNullOrWhiteSpace(temporaryToken))
                {
                    this.View.ShowErrMessage(errmsg);
                    return;
                }
                // Status is updated only when the post reports success, so failed schemes stay
                // unmarked.
                if (YunDianTongPosOnlineServiceHelper.PostDiscPrefSchemeToPosOnLine(base.Context, idList, temporaryToken, param,
                    ref errmsg))
                {
                    // 发布成功后 发布成功的方案才能进入【优惠过程卡】等后续的操作
                    this.UpdateSyncPlatformStatus(idList.ToList(), 1);                        
                    // errmsg is appended even on success, so notes from the helper reach the user.
                    this.View.ShowMessage(string.Concat("发布成功！", errmsg));
                }
                else
                {
                    this.View.ShowErrMessage(string.Concat("发布失败！", errmsg));
                }
            }
            catch (Exception ex)
            {
                // Any exception from reading the parameters, getting the token, posting or
                // updating the status is shown as a publish failure, even when the post itself has
                // already succeeded.
                this.View.ShowErrMessage(string.Concat("发布失败！", ex.Message));
            }
        }

        private void UpdateSyncPlatformStatus(List<int> idList, int status)
        {
            // For example, ids [101, 102] and status 1 build "UPDATE ... SET FHasSendPlatform = 1
            // WHERE FID IN (101,102)". The list must not be empty, and the caller only passes a
            // list with at least one ID.
            string sqlText = string.Format("UPDATE T_CRM_Normal_DiscPrefScheme SET FHasSendPlatform = {0} WHERE FID IN ({1})",
                status, string.Join(",", idList));
            DBServiceHelper.Execute(base.Context, sqlText);
        }
    }
}

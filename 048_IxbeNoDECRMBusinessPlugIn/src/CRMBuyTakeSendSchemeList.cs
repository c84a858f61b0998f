/*
 * Adds two toolbar actions to the food buy-and-send scheme list. Forbid is cancelled when a shared
 * helper reports that the scheme is still referenced. Publish checks the selected rows, gets a
 * portal token, posts the chosen scheme ids to the online platform, and marks them as sent on
 * success. Each path that stops early shows a warning or error instead of publishing.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.Common.BusinessEntity;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("食品买送方案列表插件")]
    public class CRMBuyTakeSendSchemeList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            switch (e.BarItemKey.ToUpperInvariant())
            {
                // e.Cancel takes the helper's result directly, so a true result stops the forbid
                // operation.
                case "TBFORBID":
                    // 校验方案是否被门店引用
                    e.Cancel = this.ValidateSchemaInList(
                        "T_CRM_BuySendScheme",
                        "FBUYTAKESENDSCHEME",
                        "食品买送方案"
                        );
                    break;

                case "TBSENDCUSTOMERPLATFORM":
                    //调用云店通平台发布方法
                    SyncToPosOnline();
                    break;
            }
        }


        /// <summary>
        /// Rules, in order: at least one row selected, no use organization appearing twice, a valid
        /// token, then a successful post before the sent flag is written.
        /// </summary>
        private void SyncToPosOnline()
        {
            int[] ids = null;
            // Stays 0 when nothing is selected, which sends control to the warning below.
            int count = 0;

            string s = string.Empty;
            if (this.ListView.SelectedRowsInfo != null && Enumerable.Count<ListSelectedRow>(this.ListView.SelectedRowsInfo) > 0)
            {
                // Keyed by organization id to detect repeats.
                var selectedOrgIds = new HashSet<string>();
                // Despite the name, this holds organization names; the set keeps each repeated
                // store once, e.g. rows for A, A, A, B yield just A's name.
                var repeatedOrgIds = new HashSet<string>();

                ((IEnumerable<ListSelectedRow>)this.ListView.SelectedRowsInfo).Select(r => r.DataRow["FUSEORGID"].ToString()).ToArray();

                foreach (var row in (IEnumerable<ListSelectedRow>)this.ListView.SelectedRowsInfo)
                {
                    var org = (DynamicObject)row.DataRow["FUseOrgId_Ref"];
                    string id = org["Id"].ToString();
                    string name = org["Name"].ToString();

                    if (!selectedOrgIds.Contains(id))
                    {
                        selectedOrgIds.Add(id);
                    }
                    else if (!repeatedOrgIds.Contains(name))
                    {
                        repeatedOrgIds.Add(name);
                    }
                }

                // A single repeated store aborts the whole publish, so no scheme is sent.
                if (repeatedOrgIds.Count > 0 )
                {
                    StringBuilder sb = new StringBuilder("每个门店只能发布一个食品买送方案！");
                    sb.AppendLine();
                    sb.AppendFormat("重复门店：{0}", string.Join(",", repeatedOrgIds.ToArray()));
                    s = sb.ToString();
                    this.View.ShowWarnningMessage(s);
                    return;
                }

                // Primary keys are parsed as int before the try block, so a key that is not an
                // integer throws here rather than showing a publish-failed message.
                ids = ((IEnumerable<ListSelectedRow>)this.ListView.SelectedRowsInfo).Select(r => int.Parse(r.PrimaryKeyValue)).ToArray();
                count = ids.Count();
            }
            if (count == 0)
            {
                s = "请选择需发布到商户平台的食品买送方案！";
                this.View.ShowWarnningMessage(s);
                return;
            }

            try
            {
                var bizParam = CommonServiceHelper.GetPlatformAccessParameter(this.Context);
                string errMsg = string.Empty;
                // errMsg is passed by ref so the helper can report why no token came back.
                var portalToken = YunDianTongPosOnlineServiceHelper.GetPortalToken(this.Context, bizParam, ref errMsg);
                if (string.IsNullOrWhiteSpace(portalToken))
                {
                    this.View.ShowErrMessage(errMsg);
                    return;
                }

                // The same errMsg is appended to both the success and the failure message, so
                // helper notes show in either case.
                if (YunDianTongPosOnlineServiceHelper.PostBuySendScheme(
                    this.Context, ids, portalToken, bizParam, ref errMsg
                    ))
                {
                    // Only a successful post marks every sent id as published with status 1.
                    this.UpdateSyncPlatformStatus(ids.ToList(), 1);

                    this.View.ShowMessage("发布成功！" + errMsg);
                }
                else
                {
                    this.View.ShowErrMessage("发布失败！" + errMsg);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the token call, the post or the status update are all reported
                // as a failed publish.
                this.View.ShowErrMessage("发布失败！" + ex.Message);
            }
        }

        private void UpdateSyncPlatformStatus(List<int> idList, int status)
        {
            // Ids are joined into the IN list, e.g. [3, 7] gives FID IN (3,7); the list is never
            // empty because an empty selection returns earlier.
            string sql =
                string.Format("UPDATE T_CRM_BuySendScheme SET FHasSendPlatform = {0} WHERE FID IN ({1})", status, string.Join(",", idList));
            DBServiceHelper.Execute(this.Context, sql);
        }
    }
}

/*
 * Business-setting list plugin that works in one of two modes, chosen by the IsFromCover open
 * parameter. In cover mode, AfterBindData stores the SourceID parameter and hides nearly every
 * toolbar button. It leaves tbCoverUpdate, which sends the selected keys and that source id to the
 * cover service. In normal mode tbCoverUpdate is hidden, tbCover opens the DE_TALNOVEL_Cover form
 * for the focused row, and tbSendCustomerPlatform publishes the selected settings to the O2O
 * platform with a portal token, then marks them as sent in pos_sysset.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    public class BusinessSettingList : AbstractListPlugIn
    {
        private bool isCover = false;
        private string sQueryPage = "";
        private long lSourceID;
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            object obj = ((DynamicFormOpenParameter)ListView.OpenParameter).GetCustomParameter("IsFromCover");
            if(obj != null)
            {
                // Only the text "True", in any letter case, turns on cover mode; any other value
                // leaves isCover false.
                isCover = StringUtils.EqualsIgnoreCase(obj.ToString(), "True");
            }
            if(isCover)
            {
                // Cover mode requires a SourceID parameter whose text parses as a long;
                // CoverBusiness later passes lSourceID to the cover service.
                lSourceID = long.Parse(((DynamicFormOpenParameter)ListView.OpenParameter).GetCustomParameter("SourceID").ToString());
                View.GetMainBarItem("tbFilter").Visible = false;
                View.GetMainBarItem("tbSplitNew").Visible = false;
                View.GetMainBarItem("tbView").Visible = false;
                View.GetMainBarItem("tbModify").Visible = false;
                View.GetMainBarItem("tbDelete").Visible = false;
                View.GetMainBarItem("tbSubmit").Visible = false;
                View.GetMainBarItem("tbSplitApprove").Visible = false;
                View.GetMainBarItem("tbSplitForbid").Visible = false;
                View.GetMainBarItem("tbSplitAllocate").Visible = false;
                View.GetMainBarItem("tbSplitIssue").Visible = false;
                View.GetMainBarItem("tbSplitPrint").Visible = false;
                View.GetMainBarItem("tbCover").Visible = false;
                View.GetMainBarItem("tbInputAndOutPut").Visible = false;
                View.GetMainBarItem("tbInput").Visible = false;
                View.GetMainBarItem("tbAccessory").Visible = false;
                View.GetMainBarItem("tbRefresh").Visible = false;
                View.GetMainBarItem("tbPara").Visible = false;
                // In cover mode tbCoverUpdate is the only button this branch makes visible.
                View.GetMainBarItem("tbCoverUpdate").Visible = true;
            }
            else
            {
                // Outside cover mode lSourceID is never set, so the cover-update button is hidden.
                View.GetMainBarItem("tbCoverUpdate").Visible = false;
            }

        }


        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // Upper-casing the key lets the uppercase case labels match keys such as tbCover
            // whatever their letter case.
            string strKey = e.BarItemKey.ToUpper();

            switch (strKey)
            {
                case "TBCOVER"://覆盖
                    ShowCover("DE_TALNOVEL_Cover");
                    break;
                case "TBCOVERUPDATE":
                    CoverBusiness();
                    break;
                case "TBSENDCUSTOMERPLATFORM": // 云店通 -- 批量下发营业设置到O2O
                    SyncToPosOnline();
                    break;
                default:

                    break;
            }
            


        }

        private void CoverBusiness()
        {

            string strPKIDs = "";
            var selectedRows = ListView.SelectedRowsInfo;
            var aryPKID = selectedRows.GetPrimaryKeyValues();
            // Without a selection the user is warned and the service is not called.
            if (aryPKID == null || aryPKID.Length == 0)
            {
                View.ShowWarnningMessage("请选择需覆盖的营业设置！", "");
                return;
            }
            // Keys are joined with commas in selection order: keys 3, 7 and 9 give "3,7,9", and a
            // single key gives "3".
            strPKIDs = aryPKID[0];
            for (var i = 1; i < aryPKID.Length; i++)
            {
                strPKIDs += "," + aryPKID[i];
            }
            var selectRowIds = (ListView as IAbstractListView).SelectedRowsInfo;
            // The service receives the source id from the open parameter together with the joined
            // target keys.
            IxbeNo.DE.TALNOVEL.ServiceHelper.BusinessSettingListServiceHelper.CoverBusiness(this.View.Context, lSourceID, strPKIDs);
        }

        private void ShowCover(String formID)
        {
            DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
            showParameter.MultiSelect = false;
            showParameter.ParentPageId = this.View.PageId;
            showParameter.FormId = formID;
            // SourceID is the primary key of the focused row only, not of every selected row.
            showParameter.CustomParams.Add("SourceID", ListView.CurrentSelectedRowInfo.PrimaryKeyValue.ToString());
            // AfterShowLock runs when the cover form closes.
            this.View.ShowForm(showParameter, new Action<FormResult>(this.AfterShowLock));
        }

        protected void AfterShowLock(FormResult result)
        {
            // Only when the cover form hands back data does the list reload and the parent view
            // receive the RefreshSumFormPage custom event; a close without return data does
            // nothing.
            if (result.ReturnData != null)
            {
                View.Refresh();
                ((IDynamicFormViewService)this.View.ParentFormView).CustomEvents(sQueryPage, "RefreshSumFormPage", "");
            }

        }


        /// <summary>
        /// 发布营业设置到O2O
        /// </summary>
        private void SyncToPosOnline()
        {
            // 所有已选择的营业设置
            int[] ints = null;
            int selectCount = 0;
            string msgTips = string.Empty;
            if (ListView.SelectedRowsInfo != null && ListView.SelectedRowsInfo.Count() > 0)
            {
                // Primary keys are parsed as int, so each selected key must be integer text; this
                // parse runs before the try block.
                ints = ListView.SelectedRowsInfo.Select(r => int.Parse(r.PrimaryKeyValue)).ToArray<int>();
                selectCount = ints.Count();
            }

            // With nothing selected the user is warned and nothing is published.
            if (selectCount == 0)
            {
                msgTips = "请选择需发布到商户平台的营业设置！";
                View.ShowWarnningMessage(msgTips, "");
                return;
            }

            try
            {
                // The platform access parameters feed both the token request and the publish call.
                PlatformAccessParamInfo platParaInfo = CommonServiceHelper.GetPlatformAccessParameter(this.Context);

                string msg = string.Empty;
                // A blank token means failure, and msg, filled through ref, carries the reason
                // shown to the user.
                var tokenStr = YunDianTongPosOnlineServiceHelper.GetPortalToken(this.Context, platParaInfo, ref msg);
                if (string.IsNullOrWhiteSpace(tokenStr))
                {
                    View.ShowErrMessage(msg, "", MessageBoxType.Advise);
                    return; // 获取token失败，退出
                }
                // 发布到O2O平台
                if (YunDianTongPosOnlineServiceHelper.PostShopBusinessSetToPosOnLine(this.Context, ints, tokenStr, platParaInfo, ref msg))
                {
                    // FHasSendPlatform is set to 1 only after the publish call reports success; on
                    // failure or exception the rows keep their previous value.
                    UpdateSyncPlatformStatus(ints.ToList(), 1);
                    View.ShowMessage("发布成功！" + msg, MessageBoxType.Advise);
                }
                else
                {
                    View.ShowErrMessage("发布失败！" + msg, "", MessageBoxType.Advise);
                }
            }
            catch (Exception ex)
            {
                // An exception from the parameter lookup, token request, publish or status update
                // is shown as a message instead of propagating.
                View.ShowErrMessage("发布异常！" + ex.Message, "", MessageBoxType.Advise);
            }

        }

        /// <summary>
        /// 更新FHasSendPlatform状态
        /// </summary>
        /// <param name="orgIdList">机构ID列表</param>
        /// <param name="status">1 已发布到平台  0  未发布到平台</param>
        private void UpdateSyncPlatformStatus(List<int> orgIdList, int status)
        {
            // The list holds the selected rows' primary keys, matched against FID; for keys 5 and
            // 8 with status 1 this builds UPDATE pos_sysset SET FHasSendPlatform = 1 WHERE FID IN
            // (5,8).
            string strSql = string.Format("UPDATE pos_sysset SET FHasSendPlatform = {0} WHERE FID IN ({1})", status, string.Join(",", orgIdList));
            DBServiceHelper.Execute(this.Context, strSql);
        }
    }
}

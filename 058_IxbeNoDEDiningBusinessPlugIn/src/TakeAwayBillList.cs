/*
 * List plugin for the takeaway bill list. Before the form opens, it passes the open arguments to
 * DECommon.VirifyWMDDGLFeature. Toolbar clicks either open the download form as a modal child, or
 * open the account-record list in a new main tab filtered to the selected bills. Both download
 * buttons register AfterShowLock, so closing the modal child triggers the list's own refresh
 * button. Errors thrown while a click is handled are shown to the user in an error box and are not
 * raised further.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.List;
using IxbeNo.DE.Business;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Validation;
using IxbeNo.DE.Common;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.App;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.JSON;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using System.Data;
using Kingdee.BOS;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("美团/饿了么外卖账单列表插件")]
    public class TakeAwayBillList : AbstractListPlugIn
    {
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);
            IxbeNo.DE.Business.DECommon.VirifyWMDDGLFeature(e);
        }
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            try
            {
                // The key is upper-cased before matching, so a key in any casing matches the
                // upper-case case labels below.
                switch (e.BarItemKey.ToUpperInvariant())
                {
                    case "TBDOWNLOADBILL":
                        {
                            var showPara = new DynamicFormShowParameter();
                            showPara.ParentPageId = View.PageId;
                            showPara.OpenStyle.ShowType = ShowType.Modal;
                            // Each show gets a new sequential GUID as its page id, so repeated
                            // opens of the same form get distinct pages.
                            showPara.PageId = SequentialGuid.NewGuid().ToString();
                            showPara.FormId = "JALMEREN_TakeAwayBillDownload";
                            View.ShowForm(showPara, AfterShowLock);
                            break;
                        }
                    case "TBDOWNLOADORDER":
                        {
                            var showPara = new DynamicFormShowParameter();
                            showPara.ParentPageId = View.PageId;
                            showPara.OpenStyle.ShowType = ShowType.Modal;
                            showPara.PageId = SequentialGuid.NewGuid().ToString();
                            showPara.FormId = "JALMEREN_TakeAwayBillDownload";
                            // This is the same form as the bill download; only the caption
                            // differs, so one form serves both buttons.
                            showPara.Caption = "下载外卖订单";
                            View.ShowForm(showPara, AfterShowLock);
                            break;
                        }
                    case "TBCHECKRECORD":
                        {
                            var showPara = new ListShowParameter();
                            showPara.FormId = "JALMEREN_AccountRecord";
                            showPara.OpenStyle.ShowType = ShowType.MainNewTabPage;
                            showPara.PageId = SequentialGuid.NewGuid().ToString();

                            var rows = ListView.SelectedRowsInfo;

                            // With nothing selected, the click is cancelled after the notice and
                            // no tab is opened; break then leaves the switch.
                            if (rows.Count <= 0)
                            {
                                View.ShowErrMessage("请选择账单！", "", MessageBoxType.Notice);
                                e.Cancel = true;
                                break;
                            }

                            // 拼接对账查询的过滤条件
                            var curRows = rows.GetPrimaryKeyValues();

                            // Only the first selected row decides the mode. Rows without an entry
                            // key come from the header-level list, so the filter maps the selected
                            // bill ids through the entry ids of the WeChatOriginalList tables to
                            // FPOSID. Otherwise the selected entry ids are matched to FPOSID
                            // directly. Ids are quoted with single quotes doubled, and null
                            // becomes an empty string; e.g. ids 1001 and 10'2 give
                            // ('1001','10''2').
                            if (ObjectUtils.IsNullOrEmpty(rows[0].EntryEntityKey))
                            {
                                showPara.ListFilterParameter.Filter = $@"Fid IN (SELECT DISTINCT a.fid FROM T_TALNOVEL_AccountRecord  a 
                                                           LEFT JOIN  T_TALNOVEL_AccountRecordEntry b ON a.fid=b.fid 
                                                          WHERE b.FPOSID IN (SELECT d.FEntryID FROM T_TALNOVEL_WeChatOriginalList c
                                                        LEFT JOIN T_TALNOVEL_WeChatOriginalListEntity d ON c.fid=d.FID
                                                        WHERE c.FID IN ('{string.Join("','", curRows.Select(id => (id ?? "").Replace("'", "''")).ToList())}')))";

                            }
                            else
                            {
                                var entryRows = rows.GetEntryPrimaryKeyValues();
                                showPara.ListFilterParameter.Filter = $@"Fid IN (SELECT DISTINCT a.fid FROM T_TALNOVEL_AccountRecord  a 
                                                                    LEFT JOIN  T_TALNOVEL_AccountRecordEntry b ON a.fid=b.fid 
                                                           WHERE b.FPOSID IN ('{string.Join("','", entryRows.Select(id => (id ?? "").Replace("'", "''")).ToList())}'))";
                            }
                            // The list is opened with IsIsolationOrg off, and the record filter
                            // built above is its only selection.
                            showPara.IsIsolationOrg = false;
                            View.ShowForm(showPara);
                            break;
                        }
                    default:
                        break;

                }
            }
            catch (Exception ex)
            {
                // Any exception from the cases above ends here, and a null message is shown as an
                // empty string.
                View.ShowErrMessage(ex.Message ?? "", "", MessageBoxType.Error);
            }
        }
        /// <summary>
        /// 弹出页面回调刷新账单列表
        /// </summary>
        protected void AfterShowLock(FormResult result)
        {
            ((IDynamicFormViewService)View).MainBarItemClick("tbRefresh");
        }
    }
}

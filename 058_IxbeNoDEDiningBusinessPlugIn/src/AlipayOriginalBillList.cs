/*
 * List plug-in for Alipay reconciliation flow bills with two buttons. TBDOWNLOADPAYSTREAM opens
 * the JALMEREN_TALNOVEL_PAYWATER form in a new main tab, and AfterShowLock refreshes this list
 * when that form returns. TBCHECKRECORD opens a floating JALMEREN_AccountRecord list filtered to
 * records whose entry FPOSID matches Alipay entry ids from the selection, whether whole bills or
 * single entries were selected.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 支付宝支付对账流水单单据列表插件
    /// </summary>
    [Description("支付宝支付对账流水单单据列表插件")]
    public class AlipayOriginalBillList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            try
            {
                switch (e.BarItemKey.ToUpperInvariant())
                {
                    case "TBDOWNLOADPAYSTREAM":
                        DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
                        // Setting the parent page ties the opened form to this list's page.
                        showParameter.ParentPageId = this.View.PageId;
                        showParameter.OpenStyle.ShowType = ShowType.MainNewTabPage;
                        showParameter.PageId = SequentialGuid.NewGuid().ToString();
                        showParameter.FormId = "JALMEREN_TALNOVEL_PAYWATER";//付款流水单
                        // The callback runs when the opened form closes, so the refresh comes
                        // after the download form is done.
                        this.View.ShowForm(showParameter, new Action<FormResult>(this.AfterShowLock));
                        break;
                    case "TBCHECKRECORD":
                        //查看对账表(对账成功和对账失败)
                        ListShowParameter listShow = new ListShowParameter();
                        listShow.FormId = "JALMEREN_AccountRecord";
                        listShow.OpenStyle.ShowType = ShowType.Floating;
                        listShow.PageId = SequentialGuid.NewGuid().ToString();
                        ListSelectedRowCollection SelectedRows = this.ListView.SelectedRowsInfo;
                        // With nothing selected the click is cancelled; break still reaches the
                        // base handler below.
                        if (SelectedRows.Count <= 0)
                        {
                            e.Cancel = true;
                            break;
                        }
                        string[] primaryKeyValues = SelectedRows.GetPrimaryKeyValues();
                        //FPOSID
                        if (ObjectUtils.IsNullOrEmpty(SelectedRows[0].EntryEntityKey))
                        {
                            listShow.ListFilterParameter.Filter = string.Format(@"Fid IN (SELECT DISTINCT a.fid FROM T_TALNOVEL_AccountRecord  a 
                                                           LEFT JOIN  T_TALNOVEL_AccountRecordEntry b ON a.fid=b.fid 
                                                          WHERE b.FPOSID IN (SELECT d.FEntryID FROM T_TALNOVEL_AlipayOriginalList c
                                                        LEFT JOIN T_TALNOVEL_AlipayOriginalListEntity d ON c.fid=d.FID
                                                        WHERE c.FID IN ({0})))", string.Join(",", primaryKeyValues.Where(k => k != null && k.All(char.IsDigit)).ToList()));
                        }
                        else
                        {
                            // Entry-level selection: the selected entry ids are matched directly,
                            // each quoted with its single quotes doubled.
                            string[] entryPrimaryKeyValues = SelectedRows.GetEntryPrimaryKeyValues();
                            listShow.ListFilterParameter.Filter = string.Format(@"Fid IN (SELECT DISTINCT a.fid FROM T_TALNOVEL_AccountRecord  a 
                                                                    LEFT JOIN  T_TALNOVEL_AccountRecordEntry b ON a.fid=b.fid 
                                                           WHERE b.FPOSID IN ('{0}'))", string.Join("','", entryPrimaryKeyValues.Select(k => k.Replace("'", "''")).ToList()));
                        }

                        // Organization isolation is off so the filter alone decides which account
                        // records show.
                        listShow.IsIsolationOrg = false;
                        this.View.ShowForm(listShow);
                        break;
                }
                base.BarItemClick(e);
            }
            catch (Exception ex)
            {
                // Exceptions from either button are shown as an error message.
                this.View.ShowErrMessage(ex.Message ?? "", "", MessageBoxType.Error);
            }
        }

        #region 付款流水
        /// <summary>
        /// Clicks tbReflesh on the main bar so the list reloads after the download form closes.
        /// </summary>
        protected void AfterShowLock(FormResult result)
        {
            ((IDynamicFormViewService)this.View).MainBarItemClick("tbReflesh");
        }
        #endregion
    }
}

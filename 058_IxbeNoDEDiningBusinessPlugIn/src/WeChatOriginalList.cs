/*
 * Handles two toolbar buttons on the WeChat pay reconciliation list. One opens a floating form,
 * and when that form closes AfterShowLock presses the list's refresh button. The other opens the
 * account record list in a new tab. That list is filtered by SQL built either from the selected
 * header ids or from the selected entry ids, depending on where the selection was made. Any
 * exception is shown to the user as an error message.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;
using System;
using System.ComponentModel;
using System.Linq;
/// <summary>
/// 微信支付对账明细表单列表插件
/// </summary>
namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 微信支付对账流水单单据列表插件
    /// </summary>
    [Description("微信支付对账流水单单据列表插件")]
    public class WeChatOriginalList : AbstractListPlugIn
    {
        /// <summary>
        /// 单据对象事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            ListShowParameter param = new ListShowParameter();
            ListSelectedRowCollection selectedRowInfo = null;
            DynamicFormShowParameter dynamicFormShowParameter = null;
            try
            {
                // Keys are upper-cased, so the match ignores case.
                switch (e.BarItemKey.ToUpperInvariant())
                {
                    case "TBDOWNLOADPAYSTREAM"://微信对账单下载
                        dynamicFormShowParameter = new DynamicFormShowParameter();
                        dynamicFormShowParameter.ParentPageId = this.View.PageId;
                        dynamicFormShowParameter.OpenStyle.ShowType = ShowType.Floating;
                        dynamicFormShowParameter.PageId = SequentialGuid.NewGuid().ToString();
                        dynamicFormShowParameter.FormId = "JALMEREN_TALNOVEL_PAYWATER";
                        // AfterShowLock is the close callback, so the list reloads after the
                        // floating form returns.
                        this.View.ShowForm(dynamicFormShowParameter, this.AfterShowLock);
                        break;
                    case "TBCHECKRECORD"://查看对账单
                        param.FormId = "JALMEREN_AccountRecord";//要打开的单据FormID为对账单
                        param.OpenStyle.ShowType = ShowType.MainNewTabPage;//在一个新页签窗口中打开
                        param.PageId = SequentialGuid.NewGuid().ToString();
                        //当前单据的选中行信息
                        selectedRowInfo = this.ListView.SelectedRowsInfo;
                        // With nothing selected the click is cancelled and no list opens. The
                        // break only leaves the switch, so base.BarItemClick still runs.
                        if (selectedRowInfo.Count <= 0)
                        {
                            e.Cancel = true;
                            break;
                        }
                        //获取当前单据体选中行集合
                        var curSelectId = selectedRowInfo.GetPrimaryKeyValues();
                        //判断是否为单击的单据体进入单据体下方按钮
                        // true 单击的是非单据体的地方 false 点击的单据体
                        if (ObjectUtils.IsNullOrEmpty(selectedRowInfo[0].EntryEntityKey))
                        {
                            // Only ids that parse as long are joined. For example, "100", "abc"
                            // and "101" become "100,101".
                            param.ListFilterParameter.Filter = string.Format(@"Fid IN (SELECT DISTINCT a.fid FROM T_TALNOVEL_AccountRecord  a 
                                                           LEFT JOIN  T_TALNOVEL_AccountRecordEntry b ON a.fid=b.fid 
                                                          WHERE b.FPOSID IN (SELECT d.FEntryID FROM T_TALNOVEL_WeChatOriginalList c
                                                        LEFT JOIN T_TALNOVEL_WeChatOriginalListEntity d ON c.fid=d.FID
                                                        WHERE c.FID IN ({0})))", string.Join(",", curSelectId.Where(id => { long value; return long.TryParse(id, out value); }).ToList()));
                        }
                        else
                        {
                            //获取体子单据单据体选中行集合
                            var entrySelectId = selectedRowInfo.GetEntryPrimaryKeyValues();
                            // Entry ids are quoted and any single quote is doubled. For example,
                            // 12 and 13 become '12','13', and a null id becomes ''.
                            param.ListFilterParameter.Filter = string.Format(@"Fid IN (SELECT DISTINCT a.fid FROM T_TALNOVEL_AccountRecord  a 
                                                                    LEFT JOIN  T_TALNOVEL_AccountRecordEntry b ON a.fid=b.fid 
                                                           WHERE b.FPOSID IN ('{0}'))", String.Join("','", entrySelectId.Select(id => (id ?? string.Empty).Replace("'", "''")).ToList()));
                        }

                        // Organization isolation is switched off for the opened list.
                        param.IsIsolationOrg = false;//是否权限隔离
                        //打开新页签
                        this.View.ShowForm(param);
                        break;
                    default:
                        break;
                }
                // Runs after every key, including a cancelled click.
                base.BarItemClick(e);
            }
            catch (Exception ex)
            {
                // A null message is shown as an empty string.
                View.ShowErrMessage(ex.Message ?? "");
            }
        }
        /// <summary>
        ///  子窗口关闭后刷新列表
        /// </summary> 
        protected void AfterShowLock(FormResult result)
        {
            ((IDynamicFormViewService)this.View).MainBarItemClick("tbReflesh");
        }

    }

}

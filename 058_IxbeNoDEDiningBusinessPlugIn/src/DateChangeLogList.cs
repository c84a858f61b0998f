/*
 * List plug-in over the data-exchange monitor table T_DTS_TRANSMONITOR. Every load runs a batch
 * that recomputes the fisequal flag and the Chinese table name for all rows. The tbRevise button
 * opens a modal form, DateChangeLogRevise, which returns "orgId|date|orgNumber". That string is
 * split and passed to DateChangeLogEditServiceHelper.Revise. The tbRedirectDataReload button opens
 * a reset form in a new tab and refreshes the list when that form closes.
 */
using System;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using System.ComponentModel;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("数据交换监控日志插件")]
    public class DateChangeLogList : AbstractListPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.SetFNumber();
        }
        /// <summary>
        /// 修正差异数/检查标识
        /// </summary>
        public void SetFNumber()
        {
            StringBuilder strSql = new StringBuilder();
            // Rows whose shop and cloud counts differ get fisequal=1, and the next statement sets
            // 0 where they match. Example: 10 against 8 gives 1, and 10 against 10 gives 0.
            strSql.AppendFormat(@"update T_DTS_TRANSMONITOR set fisequal=1 where ftmid not in (select ftmid from T_DTS_TRANSMONITOR where FShopDataCount-FCloudDataCount=0 ) ;");
            strSql.AppendFormat(@"update T_DTS_TRANSMONITOR set fisequal=0 where ftmid  in (select ftmid from T_DTS_TRANSMONITOR where FShopDataCount-FCloudDataCount=0 ) ;");
            // The CASE has no ELSE, so a table name not listed gets a NULL Chinese name.
            strSql.Append(@"update T_DTS_TRANSMONITOR set ftablenamecn = (case ftablename when 'POS_Bill' then '销售账单' when 'POS_BillBalance' then '支付明细' when 'POS_BillFood' then '账单食品明细' when 'POS_BillFoodFeel' then '账单食品口味明细' when 'POS_BillInvoice' then '账单发票' end);");
            // The three statements go as one batch against the whole table each time the list
            // loads.
            DBServiceHelper.Execute(this.View.Context, strSql.ToString());
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey)
            {
                case "tbRevise"://修正Cloud数据条数
                    Revise(e);
                    break;
                case "tbRedirectDataReload":
                    DynamicFormShowParameter parameter = new DynamicFormShowParameter();
                    parameter.FormId = "JALMEREN_ExchangeDataReset";
                    parameter.OpenStyle.ShowType = ShowType.MainNewTabPage;
                    // A fresh sequential GUID as the page id opens a separate page on each click.
                    parameter.PageId = SequentialGuid.NewGuid().ToString();
                    this.View.ShowForm(parameter, new Action<FormResult>((result) =>
                    {
                        // The list is refreshed whenever the reset form closes, whatever it
                        // returns.
                        this.View.Refresh();
                    }));
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 修正云端数据条数
        /// </summary>
        /// <param name="e"></param>
        private void Revise(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter parameter = new DynamicFormShowParameter();
            parameter.FormId = "JALMEREN_DateChangeLogRevise";
            parameter.OpenStyle.ShowType = ShowType.Modal;
            this.View.ShowForm(parameter, new Action<FormResult>((result) =>
            {
                if (result.ReturnData != null)
                {
                    // A string that does not split into exactly three parts skips the revise, but
                    // the list is still refreshed below.
                    string[] paraArr = result.ReturnData.ToString().Split(new char[] { '|' });
                    if (paraArr.Length == 3)
                    {
                        int orgIds = Convert.ToInt32(paraArr[0]);

                        // The dialog sends the date as yyyy-MM-dd, which Convert.ToDateTime reads
                        // back here.
                        DateTime StartDate = Convert.ToDateTime(paraArr[1]);
                        string orgName = paraArr[2];
                        //操作
                        if (DateChangeLogEditServiceHelper.Revise(this.Context, orgIds, StartDate))
                        {
                            string message = string.Format("组织【{0}】营业日期【{1}】更新数据成功！", orgName, StartDate.ToShortDateString());
                            this.View.ShowMessage(message, MessageBoxType.Notice);
                            this.ListView.Refresh();
                        }
                        else
                        {
                            string message = string.Format("更新数据失败！", orgName, StartDate.ToShortDateString());
                            this.View.ShowMessage(message, MessageBoxType.Advise);
                        }
                    }
                }

                // Also runs when the dialog was closed without data, as on Cancel.
                this.View.Refresh();
            }));
        }
    }
}

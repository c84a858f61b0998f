/*
 * Two list plug-ins, both marked obsolete, that refresh comparison flags in the database whenever
 * their list loads. The amount log sets fisequal to 0 for POS_TrunEndDataCount rows whose view
 * entry has bill and pay amounts equal to the cloud amounts, and to 1 for all other rows. The data
 * log does the same for T_DTS_TRANSMONITOR, comparing shop and cloud record counts, and also fills
 * in Chinese table names. Its tbRevise button opens a modal revise form, parses the "id|date|shop"
 * string that comes back, calls the revise service, reports the outcome and refreshes.
 */
using System;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Log;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// POS销售单不同日期金额对账 事件
    /// </summary>
    [Obsolete("使用DateChangeAmtLogList")]
    public class DateChangeAmtLogEdit:AbstractListPlugIn
    {

         public override void OnLoad(EventArgs e)
        {          
            base.OnLoad(e); 
            // Runs on every load, so the flags are recomputed each time the list opens.
            SetFNumber();
        }

         public void SetFNumber()
         {
             string sSql = "";
             // Rows with no matching entry in the view, including fids missing from the view
             // altogether, get 1.
             sSql = string.Format(@"update POS_TrunEndDataCount set fisequal=1 where fid not in (select fid from V_TALNOVEL_DataChangeAmtLog where FBillamt=Fcloudbillamt and fpayamt=FcloudFTotal) ;");
             sSql += string.Format(@"update POS_TrunEndDataCount set fisequal=0 where fid in (select fid from V_TALNOVEL_DataChangeAmtLog where FBillamt=Fcloudbillamt and fpayamt=FcloudFTotal) ;");
             // Both UPDATE statements are sent as one batch in a single Execute call.
             DBServiceHelper.Execute(this.View.Context, sSql);
         } 
    }


    /// <summary>
    /// POS不同日期的数据比较 事件
    /// </summary>
    [Obsolete("使用DateChangeLogList")]
    public class DateChangeLogEdit : AbstractListPlugIn
    {
         public override void OnLoad(EventArgs e)
         {          
            base.OnLoad(e); 
            SetFNumber();
         }

         public void SetFNumber()
         {
             string sSql = "";

             // Rows whose counts are equal get 0 and all others get 1. A null count keeps a row
             // out of the subquery, so that row gets 1.
             sSql = string.Format(@"update T_DTS_TRANSMONITOR set fisequal=1 where ftmid not in (select ftmid from T_DTS_TRANSMONITOR where FShopDataCount-FCloudDataCount=0 ) ;");
             sSql += string.Format(@"update T_DTS_TRANSMONITOR set fisequal=0 where ftmid  in (select ftmid from T_DTS_TRANSMONITOR where FShopDataCount-FCloudDataCount=0 ) ;");
             // The CASE has no ELSE, so any table name not listed sets ftablenamecn to NULL.
             sSql += "update T_DTS_TRANSMONITOR set ftablenamecn = (case ftablename when 'POS_Bill' then '销售账单' "
                               + " when 'POS_BillBalance' then '支付明细'"
                               + " when 'POS_BillFood' then '账单食品明细'"
                               + " when 'POS_BillFoodFeel' then '账单食品口味明细'"
                               + " when 'POS_BillInvoice' then '账单发票' end);";
             DBServiceHelper.Execute(this.View.Context, sSql);
         }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey)
            {
                case "tbRevise":
                    Revise(e);
                    break;
            }
        }

        private void Revise(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter param=new DynamicFormShowParameter();
            param.FormId = "JALMEREN_DateChangeLogRevise";
            param.OpenStyle.ShowType = ShowType.Modal;
            this.View.ShowForm(param, new Action<FormResult>(delegate(FormResult result)
            {
                if (result.ReturnData != null)
                {
                    // The revise form must return exactly three '|'-separated parts. Any other
                    // shape is ignored silently, but the view is still refreshed.
                    string[] data = result.ReturnData.ToString().Split('|');
                    if (data.Length == 3)
                    {
                        // Convert.ToInt32 and Convert.ToDateTime throw a FormatException if the
                        // returned parts are not a number and a date.
                        int FTMID = Convert.ToInt32(data[0]);
                        DateTime date = Convert.ToDateTime(data[1]);
                        string shopnumber = data[2];
                        // Only the id and date go to the service. The shop number is used only in
                        // the success message.
                        bool isRevised = DateChangeLogEditServiceHelper.Revise(this.Context, FTMID,date);
                        if (isRevised ==true)
                        {
                            string message = string.Format(@"组织【{0}】营业日期【{1}】更新数据成功！",shopnumber, date.ToShortDateString());
                            this.View.ShowMessage(message , MessageBoxType.Advise);
                            ListView.Refresh(); 
                        }
                        else
                        {
                            string message = string.Format(@"更新数据失败！",shopnumber, date.ToShortDateString());
                            this.View.ShowMessage(message, MessageBoxType.Error);
                        }
                    }
                }
                // Runs whether or not any data came back or the revise succeeded.
                View.Refresh();
            }));
        }
    }
}

/*
 * Backs the data-exchange amount monitoring log list. Each time the list loads, it recomputes the
 * fisequal flag on POS_TrunEndDataCount. Its tbRedirectDataReload button opens the
 * JALMEREN_ExchangeDataReset form modally and refreshes the list when that form closes.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("数据交换金额监控日志插件")]
    public class DateChangeAmtLogList : AbstractListPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The flag is recomputed on every load.
            SetFNumber();
        }

        public void SetFNumber()
        {
            //比较总笔数及金额是否相同，不同的核对标记更新为1，相同的更新为0
            string sql = string.Format(@"update POS_TrunEndDataCount set fisequal=1 where fid not in (select fid from V_TALNOVEL_DataChangeAmtLog where FBillamt=Fcloudbillamt and fpayamt=FcloudFTotal) ;");
            sql += string.Format(@"update POS_TrunEndDataCount set fisequal=0 where fid in (select fid from V_TALNOVEL_DataChangeAmtLog where FBillamt=Fcloudbillamt and fpayamt=FcloudFTotal) ;");
            // Both updates run in one call, so every row ends with either 0 or 1.
            Kingdee.BOS.ServiceHelper.DBServiceHelper.Execute(this.View.Context, sql);

        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey)
            {
                case "tbRedirectDataReload":
                    {
                        var para = new DynamicFormShowParameter();
                        para.FormId = "JALMEREN_ExchangeDataReset";
                        para.OpenStyle.ShowType = ShowType.Modal;
                        // A new sequential GUID gives each opened form its own page id.
                        para.PageId = Kingdee.BOS.Util.SequentialGuid.NewGuid().ToString();
                        // The callback refreshes the list after the modal form returns, whatever
                        // its result.
                        this.View.ShowForm(para, result => { this.View.Refresh(); });
                        break;
                    }
            }
        }
    }
}

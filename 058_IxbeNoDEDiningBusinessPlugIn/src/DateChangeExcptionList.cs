/*
 * Backs the data-exchange error log list. Its tbRedirectDataReload button opens the
 * JALMEREN_ExchangeDataReset form modally under a new page id and refreshes the list once that
 * form closes.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using System.ComponentModel;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("数据交换错误日志插件")]
    public class DateChangeExcptionList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // The key is matched with its exact case.
            switch (e.BarItemKey)
            {
                case "tbRedirectDataReload":
                    {
                        var para = new DynamicFormShowParameter();
                        para.FormId = "JALMEREN_ExchangeDataReset";
                        para.OpenStyle.ShowType = ShowType.Modal;
                        para.PageId = Kingdee.BOS.Util.SequentialGuid.NewGuid().ToString();
                        this.View.ShowForm(para, result => { this.View.Refresh(); });
                        break;
                    }
            }
        }
    }
}

/*
 * Dialog logic that turns the takeaway orders of one business date into store takeaway recorded
 * entries. On OK it requires a date, stops if entries for that date already exist, fetches the
 * orders and passes them to the add service, reporting each outcome in a message. Cancel returns
 * to the parent and closes the dialog. Any exception thrown by these steps is caught and shown as
 * an error message.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.TALNOVEL.ServiceHelper;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("外卖订单生成门店外卖入账信息表单插件")]
    public class TakeoutOrderToTakeoutRecordedEdit : AbstractDynamicFormPlugIn
    {
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            try
            {
                switch (e.Key.ToUpperInvariant())
                {
                    case "FBTNOK"://确定
                        if (this.View.Model.GetValue("FDate") == null)
                        {
                            this.View.ShowMessage("请选择营业日期！", MessageBoxType.Advise);
                            return;
                        }
                        // The date goes to the existence check as yyyy-MM-dd text but to the order
                        // fetch as a DateTime.
                        DateTime date = Convert.ToDateTime(this.View.Model.GetValue("FDate"));
                        //如果已经生成了当天的门店外卖入账信息，则提示门店外卖入账信息已生成，无法重新生成
                        var isExist = TakeAwayDownloadServiceHelper.IsExistTakeoutRecordedData(Context, date.ToString("yyyy-MM-dd"));
                        // A true Result means entries already exist. ReturnValue holds the text
                        // shown to the user, and generation stops.
                        if (isExist.Result)
                        {
                            this.View.ShowMessage($"{isExist.ReturnValue}", MessageBoxType.Advise);
                            return;
                        }
                        //获取外卖订单
                        var result = TakeAwayDownloadServiceHelper.GetTakeoutOrder(Context, date);
                        if (!result.Result)
                        {
                            this.View.ShowMessage($"{result.ReturnValue}", MessageBoxType.Advise);
                            return;
                        }
                        //生成门店外卖入账信息
                        var addResult = TakeAwayBillServiceHelper.AddTakeoutRecorded(Context, (DynamicObjectCollection)result.ReturnValue);
                        if (addResult.Result)
                        {
                            this.View.ShowMessage(string.Format("营业日期【{0}】的外卖订单生成门店外卖入账信息成功！", date.ToString("yyyy-MM-dd")),
                                MessageBoxType.Notice);
                        }
                        else
                        {
                            this.View.ShowMessage(string.Format("营业日期【{0}】的外卖订单生成门店外卖入账信息失败！原因：{1}！", date.ToString("yyyy-MM-dd"), addResult.ReturnValue),
                                MessageBoxType.Error);
                        }
                        break;
                    case "FBTNCANCEL"://取消
                        //如果用当前界面呼出对话框，则要通过如下方式返回
                        if (this.View.ParentFormView != null)
                        {
                            // "Cancel" is returned as the result to the parent. Close runs whether
                            // or not there is a parent.
                            this.View.ReturnToParentWindow("Cancel");
                        }
                        this.View.Close();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                View.ShowErrMessage(ex.Message ?? "");
            }

        }

    }
}

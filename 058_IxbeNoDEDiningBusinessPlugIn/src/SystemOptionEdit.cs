/*
 * Checks a system option's text value against its declared type before the bill is saved.
 * FValueType picks the rule: 1 must pass StringHelper.IsInteger, 2 IsDouble, 3 IsDate, and 5
 * accepts only the text 1 or 0; any other type is saved unchecked. On a failed check it shows the
 * localized message and cancels the save.
 */
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using IxbeNo.DE.Business;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    //选项配置单 BOS 插件
    public class SystemOptionEdit : AbstractBillPlugIn
    {
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            // Both fields are read as text, and FValueType must parse as an int or Convert throws.
            int valueType = System.Convert.ToInt32(this.View.Model.GetValue("FValueType").ToString());
            string content = this.View.Model.GetValue("FStrValue").ToString();
            string errMsg = "";
            switch (valueType)
            {
                case 1:
                    if (!StringHelper.IsInteger(content))
                    {
                        errMsg = ResManager.LoadKDString("数据值应为整型！", "016035000000017", SubSystemType.POS);
                    }
                    break;
                case 2:
                    if (!StringHelper.IsDouble(content))
                    {
                        errMsg = ResManager.LoadKDString("数据值应为浮点型！", "016035000000018", SubSystemType.POS);
                    }
                    break;
                case 3:
                    if (!StringHelper.IsDate(content))
                    {
                        errMsg = ResManager.LoadKDString("数据值应为日期型！(YYYY-MM-DD)", "016035000000019", SubSystemType.POS);
                    }
                    break;
                case 5:
                    if (content != "1" && content != "0")
                    {
                        errMsg = ResManager.LoadKDString("数据值应为布尔型（1:是 或 0:否）！", "016035000000020", SubSystemType.POS);
                    }
                    break;
            }
            // Each case sets errMsg at most once, so only one message is shown, and e.Cancel stops
            // the save.
            if (errMsg != "")
            {
                this.View.ShowErrMessage(errMsg, errMsg, Kingdee.BOS.Core.DynamicForm.MessageBoxType.Error);
                e.Cancel = true;
            }
        }
    }
}

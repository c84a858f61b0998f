/*
 * A dialog plug-in for choosing a push method: OK reads FRadioGroup as a string, returns it to the
 * parent view and closes, while Cancel closes without returning a value.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Business.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using IxbeNo.DE.CentralKitchen.ServiceHelper;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 备料清单选择推送方式插件
    /// </summary>
    public class DE_ChoosePushWayEdit : AbstractDynamicFormPlugIn
    {
        public override void ButtonClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            //关闭事件
            switch (e.Key.ToUpperInvariant())
            {
                // Keys are compared after ToUpperInvariant, so these case labels must stay upper
                // case.
                case "FBTNOK":
                    string val = this.View.Model.GetValue("FRadioGroup").ToString();
                    // With no parent view, OK neither returns the choice nor closes the dialog.
                    if (this.View.ParentFormView != null)
                    {
                        this.View.ReturnToParentWindow(val);
                        this.View.Close();
                    }
                    break;
                case "FBTNCANCEL":
                    this.View.Close();
                    break;
            }
        }
    }
}

/*
 * Rewrites the "FContent" control during form building into an item container whose inner item is
 * a multilingual dynamic text with an edit button; other controls pass through unchanged.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.JSON;//删除此命名空间将会报错
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    public class CRMMessageBuildPlugin : AbstractDynamicWebFormBuilderPlugIn
    {
        public override void CreateControl(CreateControlEventArgs e)
        {
            if (e.ControlAppearance.Key.EqualsIgnoreCase("FContent"))//如果为多行文本"FContent"字段
            {
                
                //修改字段的类型
                e.Control["xtype"] = "kditemcontainer";

                // The as-cast gives null when "item" is absent or not a JSONObject, leaving only
                // the outer xtype changed.
                JSONObject jsonObject_item = e.Control["item"] as JSONObject;
                if (jsonObject_item != null)
                {
                    jsonObject_item["xtype"] = "kdmultilingualdynamictext";
                    jsonObject_item["showEditButton"] = true;
                }
                

            }
           

            // Runs after the edits, for every control.
            base.CreateControl(e);
        }
    }
}

/*
 * Fills the feature flag combo on a processing form with two fixed options and keeps the FTabEntry
 * tab hidden whenever the view state changes.
 */
using System;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    public class ProcessViewControl : AbstractCYBillPlugIn
    {
        /// <summary>
        /// 数据绑定
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            ComboFieldEditor combField = this.View.GetControl<ComboFieldEditor>("FFeatureFlag");

            // The combo's items are set on each bind to the values A and B.
            List<EnumItem> enums = new List<EnumItem>();

            EnumItem normalWorkItem = new EnumItem() { EnumId = "Id1", Value = "A", Caption = new LocaleValue("普通作业") };
            enums.Add(normalWorkItem);

            EnumItem packingWorkItem = new EnumItem() { EnumId = "Id2", Value = "B", Caption = new LocaleValue("包装作业") };
            enums.Add(packingWorkItem);

            combField.SetComboItems(enums);
            // UpdateView sends the new item list to the client.
            this.View.UpdateView("FFeatureFlag");
            this.View.GetControl("FTabEntry").SetCustomPropertyValue("visible", false);
        }
        /// <summary>
        /// 界面状态发生变化
        /// </summary>
        /// <param name="e">事件</param>
        public override void AfterUpdateViewState(EventArgs e)
        {
            base.AfterUpdateViewState(e);
            // The tab is hidden again after every view state update, so a state change does not
            // make it visible.
            this.View.GetControl("FTabEntry").SetCustomPropertyValue("visible", false);
        }
    }
}

/*
 * Hides ten equipment-form fields and tabs by setting each control's custom "visible" property to
 * false. The same list is applied after data binding and again after every view-state update, so
 * the controls stay hidden both on first load and after the view state is refreshed. Adding or
 * removing a control means editing both lists the same way.
 */
using System;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    public class EquipmentViewControl : AbstractCKBillPlugin
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            base.View.GetControl("FProjName").SetCustomPropertyValue("visible", false);
            base.View.GetControl("FIsCalOEE").SetCustomPropertyValue("visible", false);
            base.View.GetControl("FIsDeviceNetWorking").SetCustomPropertyValue("visible", false);
            base.View.GetControl("FIsMonitoring").SetCustomPropertyValue("visible", false);
            base.View.GetControl("FIsLinkageStart").SetCustomPropertyValue("visible", false);
            base.View.GetControl("FIsAutoGather").SetCustomPropertyValue("visible", false);
            base.View.GetControl("FMonitorDisOrder").SetCustomPropertyValue("visible", false);
            // The three tab controls are hidden the same way as the field controls above.
            base.View.GetControl("FTabMeter").SetCustomPropertyValue("visible", false);
            base.View.GetControl("FTabHead_P1").SetCustomPropertyValue("visible", false);
            base.View.GetControl("FTabHead_P2").SetCustomPropertyValue("visible", false);
        }

        /// <summary>
        /// Repeats the AfterBindData list; if the two lists differ, a control will be hidden in one
        /// case and shown in the other.
        /// </summary>
        public override void AfterUpdateViewState(EventArgs e)
        {
            base.AfterUpdateViewState(e);
            base.View.GetControl("FProjName").SetCustomPropertyValue("visible", false);
            base.View.GetControl("FIsCalOEE").SetCustomPropertyValue("visible", false);
            base.View.GetControl("FIsDeviceNetWorking").SetCustomPropertyValue("visible", false);
            base.View.GetControl("FIsMonitoring").SetCustomPropertyValue("visible", false);
            base.View.GetControl("FIsLinkageStart").SetCustomPropertyValue("visible", false);
            base.View.GetControl("FIsAutoGather").SetCustomPropertyValue("visible", false);
            base.View.GetControl("FMonitorDisOrder").SetCustomPropertyValue("visible", false);
            base.View.GetControl("FTabMeter").SetCustomPropertyValue("visible", false);
            base.View.GetControl("FTabHead_P1").SetCustomPropertyValue("visible", false);
            base.View.GetControl("FTabHead_P2").SetCustomPropertyValue("visible", false);
        }
    }
}

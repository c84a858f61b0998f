/*
 * Form plug-in for maintaining a POS room that ties one nested entry, FSHOPPERIOD hosted in
 * FENTITY, into three form events through the shared settings dictionary. A click on an FENTITY
 * row hands those settings to SetCurrentRowKey. An F7 lookup on FSHOPPERIOD narrows its list with
 * the filter GetSubEntityFilter builds for that row. A value change on any registered field first
 * passes through IgnoreChange.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// Nested-entry settings keyed by the upper-case field key, built for each instance of this
    /// form.
    /// </summary>
    [Description("餐饮POS房台维护表单插件")]
    public class POSRoomEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// Every lookup upper-cases the incoming key first, so each key added here must be
        /// upper-case to be found.
        /// </summary>
        private Dictionary<string, NestedEntryEventArgs> dict;
        public POSRoomEdit()
        {
            if (dict == null)
            {
                dict = new Dictionary<string, NestedEntryEventArgs>();
                dict.Add("FSHOPPERIOD", new NestedEntryEventArgs()
                {
                    Name = "FSHOPPERIOD",
                    PrimaryKey = "FId",
                    ForeignKey = string.Empty,
                    MapObjKey = "SHOPPERIOD",
                    HostEntry = "FENTITY"
                });
            }
        }

        public override void EntityRowClick(EntityRowClickEventArgs e)
        {
            base.EntityRowClick(e);
            string fieldKey = e.Key.ToUpper();
            switch (fieldKey)
            {
                case "FENTITY":
                    // Only FENTITY rows reach this; clicks in other entries get only the base
                    // handling.
                    this.SetCurrentRowKey(e, dict["FSHOPPERIOD"]);
                    break;
            }
        }

        /// <summary>
        /// 选择用餐时段，根据房台营业时段限制
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            string fieldKey = e.FieldKey.ToUpper();
            switch (fieldKey)
            {
                case "FSHOPPERIOD":
                string filter = this.GetSubEntityFilter(dict[fieldKey], e.Row);
                // An empty existing filter takes the sub-entry filter alone; otherwise it is ANDed
                // on, so "A=1" becomes "A=1 AND " plus the new filter and earlier conditions still
                // apply.
                if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                {
                    e.ListFilterParameter.Filter += filter;
                }
                else
                {
                    e.ListFilterParameter.Filter += " AND " + filter;
                }
                break;
            }
        }

        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            string fieldKey = e.Key.ToUpper();
            // Fields not registered in the dictionary skip IgnoreChange; the base handler runs
            // after it in both cases.
            if (dict.ContainsKey(fieldKey))
            {
                this.IgnoreChange(e, dict[fieldKey]);
            }
            base.BeforeUpdateValue(e);
        }
    }
}

/*
 * Filters and relabels the workstation list for central-kitchen mode. It shows only rows with
 * application type 12, the value the edit plugin forces, and hides the device-name column. It also
 * renames the number and name headers and sets the device-management title when the list is
 * entered through the given top class.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    [Description("工作站信息列表插件")]
    [HotUpdate]
    public class WorkStationList : AbstractCKListPlugin
    {
        private const string ENTER_VIA_TOP_CLASS1 = "60349f61a516b1";
        private const string SUB_SYSTEM_ID = "603da150cf0129";

        public override void PrepareFilterParameter(FilterArgs e)
        {
            if (IsCentralKichen)
            {
                // The filter is appended before the base handler runs, so only application type 12
                // rows, the type WorkStationEdit assigns, are listed.
                e.AppendQueryFilter(string.Format("FAPPLICATIONTYPE = {0}", 12));
            }

            base.PrepareFilterParameter(e);
        }

        public override void ListInitialize(ListInitializeEventArgs e)
        {
            // The title is set only when the list was opened through this top class; other entry
            // points keep the default title.
            if (this.View.OpenParameter.TopClassId == ENTER_VIA_TOP_CLASS1)
            {
                Common.SetListTitle(e.Paramter.Context, this.View, SUB_SYSTEM_ID, "智能设备管理");
            }

        }
        public override void ListCreateColumns(ListCreateColumnsEventArgs e)
        {
            base.ListCreateColumns(e);
            if (IsCentralKichen)
            {
                // Column keys are matched case-insensitively against the hidden set. Matching
                // columns stay in the column list but are marked invisible.
                var toBeHideFieldKeySet = new HashSet<string>(new[] { "FDeviceName" }, StringComparer.OrdinalIgnoreCase);
                foreach (JSONObject column in (List<object>)e.Columns)
                {
                    string key = column.Get("dataIndex").ToString();
                    if (toBeHideFieldKeySet.Contains(key))
                    {
                        column.Put("visible", false);
                    }
                }
            }
        }



        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            if (IsCentralKichen)
            {
                // Headers are renamed after binding, so FNumber and FName read as device number
                // and device name.
                EntryGrid entryGrid = this.View.GetControl<EntryGrid>("FList");
                entryGrid.UpdateHeader("FNumber", "设备编号");
                entryGrid.UpdateHeader("FName", "设备名称");
            }
        }


    }
}

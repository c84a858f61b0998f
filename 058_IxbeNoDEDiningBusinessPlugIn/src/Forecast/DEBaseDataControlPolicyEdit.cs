/*
 * Adjusts the control-policy bill when a target organization is picked for the
 * JALMEREN_CustomWYUsage base data type. For that target row, it rewrites the property settings of
 * the row-audit and row-cancel fields and then refreshes the property grid.
 */
using System;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.Dining.Business.PlugIn.Forecast
{
    /// <summary>
    /// Control policy bill plug-in. It adjusts property settings only for the JALMEREN_CustomWYUsage
    /// base data type.
    /// </summary>
    public class DEBaseDataControlPolicyEdit: AbstractBillPlugIn
    {
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            DynamicObject docBaseDataTypeId = this.Model.GetValue("FBaseDataTypeId") as DynamicObject;
            // GetDynamicValue reads the type's ID; any other type, or none, leaves the event
            // unhandled.
            if (CommonExpand.GetDynamicValue<string>(docBaseDataTypeId, "ID") != "JALMEREN_CustomWYUsage")
            {
                //仅处理自定义万元销量
                return;
            }
            // Only a change of the target organization triggers the rewrite; other field changes
            // are ignored.
            if (e.Field.Key.ToUpper() == "FTARGETORGID")
            {
                //已经删除的只读字段
                string[] deleteLockField = new string[] { "FRowAuditerId","FRowAuditDate","FRowCanceler",
                "FRowCancelDate"};
                DynamicObjectCollection docTargetOrgEntrys = this.Model.DataObject["TargetOrgEntrys"] as DynamicObjectCollection;
                // e.Row indexes the target organization row whose organization just changed; only
                // that row's property entries are touched.
                DynamicObjectCollection docPropertyEntrys = docTargetOrgEntrys[e.Row]["PropertyEntrys"] as DynamicObjectCollection;
                foreach (DynamicObject docPropertyEntryItem in docPropertyEntrys)
                {
                    string sKey = CommonExpand.GetDynamicValue<string>(docPropertyEntryItem, "key");
                    if (deleteLockField.Contains(sKey))
                    {
                        // The four auditer, canceler and date fields get control type 3 and are
                        // unlocked.
                        docPropertyEntryItem["ControlTypeId"] = 3;
                        docPropertyEntryItem["Locked"] = false;
                    }
                    else if (sKey == "FRowAuditStatus")
                    {
                        docPropertyEntryItem["ControlTypeId"] = 2;
                        docPropertyEntryItem["Locked"] = false;
                        // The row audit status gets control type 2, is unlocked and defaults to
                        // "U".
                        docPropertyEntryItem["DefaultValue"] = "U";
                    }
                    else if (sKey == "FRowCancelStatus")
                    {
                        docPropertyEntryItem["ControlTypeId"] = 2;
                        docPropertyEntryItem["Locked"] = false;
                        // The row cancel status works the same way but defaults to "A".
                        docPropertyEntryItem["DefaultValue"] = "A";
                    }
                }
                // Refreshes the grid so the rewritten settings show without a reload.
                this.View.UpdateView("FPropertyEntry");
            }
        }

    }
}

/*
 * Fills the task-type dropdown of the data-clearing task form and shows the schedule's notes when
 * the form is opened. When the form loads, every row of DataClear_DTS_Task becomes a dropdown item
 * whose stored value is ExecProcedureName and whose caption is TaskName. After data binding, the
 * notes of the linked schedule's first info row are copied into FRemark.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.List.PlugIn;
using System.ComponentModel;
using System.Data;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.Operation;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 数据清洗列表菜单生成表单插件
    /// </summary>
    [Description("数据清洗列表菜单生成表单插件")]
    public class ScheduledReportDataClearEdit : AbstractBillPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The items are set during load, before data binding, so the saved FExecProcedureName
            // value can match one of them.
            LoadTaskType();
        }
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Runs only when a schedule is linked; the info rows are read from the schedule's
            // "scheduleinfo" collection.
            if (this.View.Model.GetValue("FScheduleId") != null)
            {
                var scheduleId = this.View.Model.GetValue("FScheduleId") as DynamicObject;
                var scheduleInfo = scheduleId["scheduleinfo"] as DynamicObjectCollection;
                // Only the first schedule info row is read. A schedule without info rows leaves
                // FRemark unchanged.
                var scheduleinfo = scheduleInfo.FirstOrDefault();
                if (scheduleinfo != null && scheduleinfo["FNotes"] != null)
                {
                    string notes = scheduleinfo["FNotes"].ToString();
                    this.View.Model.SetValue("FRemark", notes);
                }
            }

        }
        private void LoadTaskType()
        {
            EnumItem enumItem;
            List<EnumItem> itemList = new List<EnumItem>();
            var objType = GetBossReportUpType(this.Context);
            // An empty or null query result still calls SetComboItems with an empty list, so the
            // dropdown ends up with no items.
            if (objType != null && objType.Count > 0)
            {
                for (int i = 0; i < objType.Count; i++)
                {
                    enumItem = new EnumItem();
                    // The value stored in the field is the procedure name; TaskName is only the
                    // text shown to the user.
                    enumItem.Value = objType[i]["ExecProcedureName"].ToString();  //构造的要素项Value的内容
                    enumItem.Caption = new LocaleValue(objType[i]["TaskName"].ToString());  //构造的要素项显示的内容
                    itemList.Add(enumItem);
                }
            }
            // Row index 0 addresses the header field, and UpdateView is then needed to redraw the
            // dropdown with the new items.
            this.View.GetFieldEditor<ComboFieldEditor>("FExecProcedureName", 0).SetComboItems(itemList);
            base.View.UpdateView("FExecProcedureName");

        }

        /// <summary>
        /// Reads every row of DataClear_DTS_Task, and LoadTaskType uses its ExecProcedureName and
        /// TaskName columns.
        /// </summary>
        private DynamicObjectCollection GetBossReportUpType(Context ctx)
        {
            string sql = "select * from DataClear_DTS_Task";
            return DBUtils.ExecuteDynamicObject(ctx, sql);
        }

    }
}

/*
 * Fills the FTASKTYPE combo of the boss-report upload schedule form from T_DE_BossReportUpDTS when
 * the form loads. After binding, it copies the notes of the linked schedule into FRemark.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 老板报表上传列表菜单生成表单插件
    /// </summary>
    [Description("老板报表上传列表菜单生成表单插件")]
    public class ScheduledBossReportUploadEdit : AbstractBillPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            LoadTaskType(); //加载上报对象类型
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // FScheduleId holds the referenced schedule object, and its scheduleinfo collection
            // supplies the notes.
            if (this.View.Model.GetValue("FScheduleId") != null)
            {
                DynamicObject scheduleInfoObj = this.View.Model.GetValue("FScheduleId") as DynamicObject;
                DynamicObjectCollection itemCol = scheduleInfoObj["scheduleinfo"] as DynamicObjectCollection;
                // Only the first scheduleinfo entry is read; a schedule without entries leaves
                // FRemark unchanged.
                DynamicObject scheduleInfoItemObj = itemCol.Count > 0 ? itemCol[0] as DynamicObject : null;

                if (scheduleInfoItemObj != null && scheduleInfoItemObj["FNotes"] != null)
                {
                    string FRemark = scheduleInfoItemObj["FNotes"].ToString();
                    this.View.Model.SetValue("FRemark", FRemark);
                }

            }
        }

        #region 老板报表上传定时任务 - 表单插件
        /// <summary>
        /// 任务类型（即：上报对象类型）
        /// </summary>
        private void LoadTaskType()
        {
            // Each T_DE_BossReportUpDTS row becomes one item, with FDataKind as its value and
            // FDataName as its caption. If the query returns no rows, the combo gets an empty item
            // list.
            List<EnumItem> TaskType = new List<EnumItem>();
            EnumItem enumItem;
            DynamicObjectCollection RPtypes = GetBossReportUpType(this.Context);      //获取老板报表上报类型
            if (RPtypes != null && RPtypes.Count > 0)
            {
                for (int i = 0; i < RPtypes.Count; i++)
                {
                    enumItem = new EnumItem();
                    enumItem.Value = RPtypes[i]["FDataKind"].ToString();
                    enumItem.Caption = new LocaleValue(RPtypes[i]["FDataName"].ToString());
                    TaskType.Add(enumItem);
                }
            }
            // Items are replaced on the editor for row 0, then UpdateView redraws the field so the
            // new items appear.
            this.View.GetFieldEditor<ComboFieldEditor>("FTASKTYPE", 0).SetComboItems(TaskType);
            this.View.UpdateView("FTASKTYPE");

        }

        private DynamicObjectCollection GetBossReportUpType(Context ctx)
        {
            string sql = "select * from  T_DE_BossReportUpDTS";
            return Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(ctx, sql);
        }
        #endregion
    }
}

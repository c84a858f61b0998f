/*
 * Collects settings for a recurring boss-report upload job and, on save, writes two linked
 * records. OnLoad fills default values and loads the task-type combo from T_DE_BossReportUpDTS.
 * The save button runs CheckScheduled, then CreateScheduled, then closes the form; a failed check
 * leaves the form open with a message. CreateScheduled stores a platform schedule record that
 * names the upload service class, then a DE_ScheduleBossReportUpload record that points at that
 * schedule's ID and carries the upload settings, both inside one transaction scope.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 生成老板报表定时执行任务
    /// </summary>
    [Description("创建老板报表定时执行生成插件")]
    public class GenerateBossReportUp : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Defaults are set before the combo is loaded and before the base handler runs.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {          
            this.SetScheduleDefault();
            this.LoadTaskType();
            base.OnLoad(e);
        }
        /// <summary>
        /// 加载任务类型
        /// </summary>
        private void LoadTaskType()
        {
            List<EnumItem> items = new List<EnumItem>();
            var taskType = this.GetBossReportUpType(this.Context);
            // Each row of the type table gives one option, with value FDataKind and caption
            // FDataName; with no rows, an empty option list is set.
            if (taskType != null && taskType.Count > 0)
            {
                EnumItem emItem;
                for (int i = 0; i < taskType.Count; i++)
                {
                    emItem = new EnumItem();
                    emItem.Value = taskType[i]["FDataKind"].ToString();
                    emItem.Caption = new LocaleValue(taskType[i]["FDataName"].ToString());
                    items.Add(emItem);
                }
            }
            this.View.GetFieldEditor<ComboFieldEditor>("FTaskType", 0).SetComboItems(items);
        }

        /// <summary>
        /// 获得老板报表上传的类型
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetBossReportUpType(Context ctx)
        {
            // Reads every row of the type table with no filter or ordering, so options appear in
            // whatever order the query returns them.
            string sql = @"select * from  T_DE_BossReportUpDTS";
            DynamicObjectCollection upTypes = DBUtils.ExecuteDynamicObject(ctx, sql);
            return upTypes;
        }
        /// <summary>
        /// 工具栏按钮点击
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            // Save closes the form only after CheckScheduled passes and both records are written;
            // on a failed check the form stays open for correction.
            if (StringUtils.EqualsIgnoreCase(e.Key, "FSave"))
            {
                if (!CheckScheduled())
                {
                    return;
                }

                CreateScheduled();
                this.View.Close();
            }
            if (StringUtils.EqualsIgnoreCase(e.Key, "FCancel"))
            {
                this.View.Close();
            }
        }

        protected void CreateScheduled()
        {
            // Both saves run in one scope, and Complete is called only after the second save, so
            // an exception in either save leaves the scope uncompleted when it is disposed.
            using (Kingdee.BOS.App.Data.KDTransactionScope holder = new Kingdee.BOS.App.Data.KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
            {
                // 1. 创建计划任务
                FormMetadata meta = MetaDataServiceHelper.Load(this.Context, "BOS_SCHEDULETYPE", true) as FormMetadata;
                // The schedule is built from the BOS_SCHEDULETYPE metadata, and its SCHEDULEINFO
                // collection gets one row that holds the timing fields copied from this form.
                DynamicObject schedule = new DynamicObject(meta.BusinessInfo.GetDynamicObjectType());

                // 自定义单据创建
                DynamicObject scheduleInfo = this.Model.DataObject;
                DynamicObject scheduleTypeInfo = new DynamicObject((schedule["SCHEDULEINFO"] as DynamicObjectCollection).DynamicCollectionItemPropertyType);

                schedule["NAME"] = scheduleInfo["TASKNAME"];
                schedule["DESCRIPTION"] = scheduleInfo["TASKREMARKS"];
                schedule["CREATETIME"] = TimeServiceHelper.GetSystemDateTime(this.Context);

                // Type name and assembly name of the service the schedule runs, in "type,
                // assembly" form.
                schedule["SCHEDULECLASS"] = "IxbeNo.DE.TALNOVEL.App.Core.BossReportUploadService,IxbeNo.DE.TALNOVEL.App.Core";
                scheduleTypeInfo["EXECUTETIME"] = scheduleInfo["EXECUTETIME"];
                scheduleTypeInfo["EXECUTEINTERVALUNIT"] = scheduleInfo["EXECUTEINTERVALUNIT"];
                scheduleTypeInfo["EXECUTEINTERVAL"] = scheduleInfo["EXECUTEINTERVAL"];
                scheduleTypeInfo["BEGINTIME"] = scheduleInfo["BEGINDATE"];
                scheduleTypeInfo["ENDTIME"] = scheduleInfo["ENDDATE"];
                scheduleTypeInfo["ISASYNCJOB"] = true;
                // The "D" format stores the enum's decimal value as text rather than its name.
                scheduleTypeInfo["STATUS"] = ScheduleStatus.Enabled.ToString("D");
                (schedule["SCHEDULEINFO"] as DynamicObjectCollection).Add(scheduleTypeInfo);
                BusinessDataServiceHelper.Save(this.Context, schedule);

                // 2.创建自定义的任务数据

                FormMetadata customMeta = MetaDataServiceHelper.Load(this.Context, "DE_ScheduleBossReportUpload", true) as FormMetadata;
                DynamicObject customSchedule = new DynamicObject(customMeta.BusinessInfo.GetDynamicObjectType());

                // Links the custom record to the schedule through the ID read from the schedule
                // object after the first save.
                customSchedule["SCHEDULEID_ID"] = schedule["ID"];
                // FStartDate is stored as its string form, while the other settings are copied as
                // they are.
                customSchedule["FStartDate"] = Convert.ToString(this.View.Model.GetValue("FStartDate"));
                customSchedule["FRunDay"] = this.View.Model.GetValue("FRunDay");
                customSchedule["FServerUrl"] = this.View.Model.GetValue("FServerUrl");
                customSchedule["FSendCount"] = this.View.Model.GetValue("FSendCount");
                customSchedule["FTaskType"] = this.View.Model.GetValue("FTaskType");

                BusinessDataServiceHelper.Save(this.Context, customMeta.BusinessInfo, customSchedule);
                holder.Complete();
            }
        }

        protected void SetScheduleDefault()
        {
            this.View.Model.SetValue("FTASKNAME", "GenerateBossReportUpTask");

            DateTime now = TimeServiceHelper.GetSystemDateTime(this.Context);
            // Execution time defaults to 03:00 on the next day: at 14:25 on any day, now.Date
            // gives 00:00, AddDays(1) gives the next midnight and AddHours(3) gives 03:00.
            this.View.Model.SetValue("FEXECUTETIME", now.Date.AddDays(1).AddHours(3));
            this.View.Model.SetValue("FBEGINDATE", now);
            // The end date defaults to the last day DateTime can hold; FEXECUTEINTERVAL gets no
            // default, so it must be entered before CheckScheduled passes.
            this.View.Model.SetValue("FENDDATE", DateTime.MaxValue.Date);
            this.View.Model.SetValue("FEXECUTEINTERVALUNIT", 2);
            this.View.Model.SetValue("FStartDate", 2);
            this.View.Model.SetValue("FRunDay", 1);
            this.View.Model.SetValue("FSendCount", 1000);
            this.View.Model.SetValue("FServerUrl", "http://bossreport.example/");
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, showing one message and
        /// returning false. FSendCount and FExecuteInterval go through Convert.ToInt32, so a null
        /// value counts as 0 and fails.
        /// </summary>
        protected bool CheckScheduled()
        {
            if (string.IsNullOrWhiteSpace(Convert.ToString(this.View.Model.GetValue("FTASKNAME"))))
            {
                this.View.ShowMessage(ResManager.LoadKDString("任务名称必录！", "003192000020024", SubSystemType.TALNOVEL, new object[0]));
                return false;
            }
            if (string.IsNullOrWhiteSpace(Convert.ToString(this.View.Model.GetValue("FTaskType"))))
            {
                this.View.ShowMessage(ResManager.LoadKDString("任务类型必录！", "003192000020024", SubSystemType.TALNOVEL, new object[0]));
                return false;
            }
            if ((this.View.Model.GetValue("FRunDay")) == null)
            {
                this.View.ShowMessage(ResManager.LoadKDString("计算天数必录！", "003192000020030", SubSystemType.TALNOVEL, new object[0]));
                return false;
            }
            if (Convert.ToInt32(this.View.Model.GetValue("FSendCount")) <= 0)
            {
                this.View.ShowMessage(ResManager.LoadKDString("单次发送数据量必录！", "003192000020030", SubSystemType.TALNOVEL, new object[0]));
                return false;
            }
            if ((this.View.Model.GetValue("FEXECUTETIME")) == null)
            {
                this.View.ShowMessage(ResManager.LoadKDString("执行时间必录！", "003192000020025", SubSystemType.TALNOVEL, new object[0]));
                return false;
            }
            if ((this.View.Model.GetValue("FBEGINDATE")) == null)
            {
                this.View.ShowMessage(ResManager.LoadKDString("计划开始时间必录！", "003192000020026", SubSystemType.TALNOVEL, new object[0]));
                return false;
            }
            if ((this.View.Model.GetValue("FENDDATE")) == null)
            {
                this.View.ShowMessage(ResManager.LoadKDString("计划结束时间必录！", "003192000020027", SubSystemType.TALNOVEL, new object[0]));
                return false;
            }
            // A begin time equal to the end time is rejected as well; e.g. both set to the same
            // moment fail this check.
            if (Convert.ToDateTime(this.View.Model.GetValue("FBEGINDATE")) >= Convert.ToDateTime(this.View.Model.GetValue("FENDDATE")))
            {
                this.View.ShowMessage(ResManager.LoadKDString("计划结束时间必须大于计划开始时间！", "003192000020028", SubSystemType.TALNOVEL, new object[0]));
                return false;
            }
            if ((this.View.Model.GetValue("FExecuteIntervalUnit")) == null)
            {
                this.View.ShowMessage(ResManager.LoadKDString("执行间隔单位必录！", "003192000020029", SubSystemType.TALNOVEL, new object[0]));
                return false;
            }
            if (Convert.ToInt32(this.View.Model.GetValue("FExecuteInterval")) <= 0)
            {
                this.View.ShowMessage(ResManager.LoadKDString("执行间隔必录！", "003192000020030", SubSystemType.TALNOVEL, new object[0]));
                return false;
            }
            return true;
        }
    }
}

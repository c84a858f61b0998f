/*
 * Collects the settings for a recurring data-clear job and saves them as a platform scheduled task
 * plus a linked parameter record. On load it fills default schedule values and loads the task type
 * combo from the DataClear_DTS_Task table. Pressing FSave validates the fields in CheckScheduled.
 * CreateScheduled then saves the schedule, and uses its ID to save the parameter record holding
 * the start date, day count and chosen procedure, with both saves inside one transaction. The form
 * then closes, and FCancel simply closes it.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System.ComponentModel;
using System.Collections.Generic;


namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("创建数据清洗定时执行生成插件")]
    public  class GenerateReportDataClear : AbstractDynamicFormPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            SetScheduleDefault();
            LoadTaskType();
            base.OnLoad(e);
        }

        /// <summary>
        /// 加载任务类型
        /// </summary>
        private void LoadTaskType()
        {
            EnumItem BossReport;
            List<EnumItem> BossReportItem = new List<EnumItem>();
            DynamicObjectCollection BossReportType = GetBossReportUpType(this.Context);
            // A null or empty result leaves the combo without items, so CheckScheduled will then
            // refuse the save for a missing task type.
            if (BossReportType != null && BossReportType.Count > 0)
            {
                for (int i = 0; i < BossReportType.Count; i++)
                {
                    BossReport = new EnumItem();
                    // Each row becomes one combo item, with ExecProcedureName as the stored value
                    // and TaskName as the caption. A null in either column would make ToString
                    // throw.
                    BossReport.Value =BossReportType[i]["ExecProcedureName"].ToString();
                    BossReport.Caption = new LocaleValue(BossReportType[i]["TaskName"].ToString());
                    BossReportItem.Add(BossReport);
                }
            }

            // Replaces the items of FExecProcedureName, whose selected value is later copied into
            // the parameter record.
            this.View.GetFieldEditor<ComboFieldEditor>("FExecProcedureName", 0).SetComboItems(BossReportItem);
        }

        /// <summary>
        /// 获取任务类型
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetBossReportUpType(Context ctx)
        {
            string query = " select * from DataClear_DTS_Task ";
            return DBUtils.ExecuteDynamicObject(ctx, query);
        }
        /// <summary>
        /// 工具条被点击时触发
        /// </summary>
        /// <param name="e">事件参数</param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            if (StringUtils.EqualsIgnoreCase(e.Key, "FSave"))
            {
                // A failed check has already shown its message, so the form stays open for
                // correction.
                if (!CheckScheduled())
                {
                    return;
                }
                // 创建计划任务
                this.CreateScheduled();
                // Closes only after CreateScheduled returns; an exception from it skips the close.
                this.View.Close();
            }
            if (StringUtils.EqualsIgnoreCase(e.Key, "FCancel"))
            {
                this.View.Close();
            }
        }

        /// <summary>
        /// 创建计划任务
        /// </summary>
        protected void CreateScheduled()
        {
            // 新建事务范围
            using (KDTransactionScope trs = new KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
            {
                // Both saves share this scope. If either throws before Complete, disposing the
                // scope rolls back the schedule and the parameter record together.
                FormMetadata scheduleTypeMetadata = MetaDataServiceHelper.Load(Context, "BOS_SCHEDULETYPE", true) as FormMetadata;
                // An empty schedule object shaped by the BOS_SCHEDULETYPE metadata.
                DynamicObject obj = new DynamicObject(scheduleTypeMetadata.BusinessInfo.GetDynamicObjectType());
                DynamicObject dataObject = this.Model.DataObject;

                // 创建计划任务
                DynamicObject referenceObject = new DynamicObject(
                    ((obj["SCHEDULEINFO"] as DynamicObjectCollection).DynamicCollectionItemPropertyType));
                // Name and description go on the schedule itself, while the timing values go into
                // the single SCHEDULEINFO entry built below.
                obj["NAME"] = dataObject["TASKNAME"];       // 任务名称
                obj["DESCRIPTION"] = dataObject["TASKREMARKS"]; // 任务描述
                obj["CREATETIME"] = TimeServiceHelper.GetSystemDateTime(Context);   // 创建时间
                // Assembly-qualified name, in the form "type, assembly", of the class the
                // scheduler runs for this task.
                obj["SCHEDULECLASS"] = "IxbeNo.DE.TALNOVEL.App.Core.ReportDataClearService,IxbeNo.DE.TALNOVEL.App.Core";

                referenceObject["EXECUTETIME"] = dataObject["EXECUTETIME"];     // 执行时间
                referenceObject["EXECUTEINTERVALUNIT"] = dataObject["EXECUTEINTERVALUNIT"]; // 执行间隔单位
                referenceObject["EXECUTEINTERVAL"] = dataObject["EXECUTEINTERVAL"];     // 执行间隔
                referenceObject["BEGINTIME"] = dataObject["BEGINDATE"];     // 开始时间
                referenceObject["ENDTIME"] = dataObject["ENDDATE"];         // 结束时间
                referenceObject["ISASYNCJOB"] = true;                       // 异步执行
                // The status is stored as the decimal text of the Enable value.
                referenceObject["STATUS"] = ((int)ScheduleStatus.Enable).ToString("D"); // 状态
                (obj["SCHEDULEINFO"] as DynamicObjectCollection).Add(referenceObject);


                // 保存
                BusinessDataServiceHelper.Save(this.Context, obj);

                //设置数据参数             
                FormMetadata meta = MetaDataServiceHelper.Load(this.Context, "JALMEREN_ReportDataClear", true) as FormMetadata;
                DynamicObject reportExpenseReportParameterObj = new DynamicObject(meta.BusinessInfo.GetDynamicObjectType());
                // Taken from obj after the first save, linking this parameter record to the
                // schedule just stored.
                reportExpenseReportParameterObj["SCHEDULEID_ID"] = obj["ID"];               
                // FStartDate is stored as text, whatever type the form field holds.
                reportExpenseReportParameterObj["FStartDate"] = Convert.ToString(this.View.Model.GetValue("FStartDate"));
                reportExpenseReportParameterObj["FRunDay"] = this.View.Model.GetValue("FRunDay");
                reportExpenseReportParameterObj["FExecProcedureName"] = this.View.Model.GetValue("FExecProcedureName");
                BusinessDataServiceHelper.Save(this.Context, meta.BusinessInfo, reportExpenseReportParameterObj, null, "");
                // 提交事务范围
                trs.Complete();
            }
        }
        /// <summary>
        /// 设置计划任务默认值
        /// </summary>
        protected void SetScheduleDefault()
        {
            this.View.Model.SetValue("FTASKNAME", "ReportDataClear");
            // Uses the system time from TimeServiceHelper. For example, at 15:20 on the 5th the
            // next line sets execution to 03:00 on the 6th.
            DateTime today = TimeServiceHelper.GetSystemDateTime(Context);
            // 执行时间=明天凌晨3:00
            this.View.Model.SetValue("FEXECUTETIME", today.Date.AddDays(1).AddHours(3));
            this.View.Model.SetValue("FBEGINDATE", today); // 开始时间
            // The schedule runs from now until the last representable date, so it has no practical
            // end.
            this.View.Model.SetValue("FENDDATE", DateTime.MaxValue.Date);     // 结束时间
            // FExecuteInterval gets no default here, so it reads as 0 and CheckScheduled refuses
            // the save until a positive interval is entered.
            this.View.Model.SetValue("FEXECUTEINTERVALUNIT", 2); // 执行间隔单位
            this.View.Model.SetValue("FStartDate", 2);
            this.View.Model.SetValue("FRunDay", 1);
        }
        /// <summary>
        /// 检查计划任务参数
        /// </summary>
        /// <returns>验证是否通过</returns>
        protected bool CheckScheduled()
        {
            // The checks run in order and stop at the first failure, each showing its own
            // localized message. Convert.ToString turns null into an empty string, so null and
            // blank names are both refused.
            if (string.IsNullOrWhiteSpace(Convert.ToString(this.View.Model.GetValue("FTASKNAME"))))
            {
                this.View.ShowMessage(ResManager.LoadKDString("任务名称必录！", "003192000020024", SubSystemType.BOS));
                return false;
            }
            if (string.IsNullOrWhiteSpace(Convert.ToString(this.View.Model.GetValue("FExecProcedureName"))))
            {
                this.View.ShowMessage(ResManager.LoadKDString("任务类型必录！", "003192000020024", SubSystemType.BOS));
                return false;
            }
            if (this.View.Model.GetValue("FRunDay") == null)
            {
                this.View.ShowMessage(ResManager.LoadKDString("计算天数必录！", "003192000020030", SubSystemType.BOS));
                return false;
            }
            if (this.View.Model.GetValue("FEXECUTETIME") == null)
            {
                this.View.ShowMessage(ResManager.LoadKDString("执行时间必录！", "003192000020025", SubSystemType.BOS));
                return false;
            }
            if (this.View.Model.GetValue("FBEGINDATE") == null)
            {
                this.View.ShowMessage(ResManager.LoadKDString("计划开始时间必录！", "003192000020026", SubSystemType.BOS));
                return false;
            }
            if (this.View.Model.GetValue("FENDDATE") == null)
            {
                this.View.ShowMessage(ResManager.LoadKDString("计划结束时间必录！", "003192000020027", SubSystemType.BOS));
                return false;
            }
            // The end must be strictly later than the begin, so equal times are refused.
            if (Convert.ToDateTime(this.View.Model.GetValue("FBEGINDATE")) >= Convert.ToDateTime(this.View.Model.GetValue("FENDDATE")))
            {
                this.View.ShowMessage(ResManager.LoadKDString("计划结束时间必须大于计划开始时间！", "003192000020028", SubSystemType.BOS));
                return false;
            }
            if (this.View.Model.GetValue("FExecuteIntervalUnit") == null)
            {
                this.View.ShowMessage(ResManager.LoadKDString("执行间隔单位必录！", "003192000020029", SubSystemType.BOS));
                return false;
            }
            // Convert.ToInt32 of null yields 0, so an empty interval fails the same way as zero or
            // a negative number.
            if (Convert.ToInt32(this.View.Model.GetValue("FExecuteInterval")) <= 0)
            {
                this.View.ShowMessage(ResManager.LoadKDString("执行间隔必录！", "003192000020030", SubSystemType.BOS));
                return false;
            }
            return true;
        }
    }
}

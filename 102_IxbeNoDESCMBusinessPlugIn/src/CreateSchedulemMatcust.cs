/*
 * Sets up a recurring scheduled job and the record that links to it. On load the form gets a
 * default task name, timing and date range. On FSave the entered values are validated, and a
 * BOS_SCHEDULETYPE schedule naming SPMatCustGenerateService is saved in one transaction with a
 * JALMEREN_SCHEDULEMATCUST record. That record carries the schedule id, the auto-audit flag and
 * the execute-day count. The user is then asked whether to open that list, and the form closes.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;
using System.Transactions;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    /// <summary>
    /// 创建食品材料耗用单自动生成方案插件
    /// </summary>
    [Description("创建食品材料耗用单自动生成方案插件")]
    public class CreateSchedulemMatcust : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Inclusive upper limit for the execute-days value in CheckScheduled: 30 passes and 31 is
        /// rejected.
        /// </summary>
        private readonly int ExcuteDays = 30;
        #region Control Events Handle
        public override void OnLoad(EventArgs e)
        {
            // Defaults are written on load, so the fields open prefilled before the user edits
            // anything.
            SetScheduleDefault();
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            if (StringUtils.EqualsIgnoreCase(e.Key, "FSave"))
            {
                // A failed check has already shown its own message, so nothing is saved and the
                // form stays open.
                if (!CheckScheduled()) { return; }
                CreateScheduled();
                // The prompt does not block. The callback runs after the user answers, and the
                // form closes on either answer.
                this.View.ShowMessage(ResManager.LoadKDString("创建定时任务成功，当前界面将会关闭，立即打开食品材料耗用单生成方案列表查看状态？", "003192000020022", SubSystemType.POS, new object[0]), MessageBoxOptions.YesNo, delegate (MessageBoxResult result)
                {
                    if (result == MessageBoxResult.Yes)
                    {
                        // The list is opened in a new main tab only when the parent page can't be
                        // found. When the parent view exists, nothing extra is opened.
                        IDynamicFormView orgView = View.GetView(this.View.ParentFormView.PageId);
                        if (orgView == null)
                        {
                            ListShowParameter listShowParameter = new ListShowParameter();
                            listShowParameter.FormId = "JALMEREN_SCHEDULEMATCUST";
                            listShowParameter.OpenStyle.ShowType = ShowType.MainNewTabPage;
                            View.ShowForm(listShowParameter);
                        }
                    }
                    View.Close();
                }, "", MessageBoxType.Notice);

            }
            if (StringUtils.EqualsIgnoreCase(e.Key, "FCancel"))
            {
                this.View.Close();
            }
        }
        #endregion

        #region 方案处理
        /// <summary>
        /// 创建方案
        /// </summary>
        protected void CreateScheduled()
        {
            // Both saves share one required transaction scope, and Complete is reached only when
            // neither save throws. A failure in the second save therefore rolls the schedule save
            // back too.
            using (KDTransactionScope scope = new KDTransactionScope(TransactionScopeOption.Required))
            {
                FormMetadata schedulemetaForm = MetaDataServiceHelper.Load(base.Context, "BOS_SCHEDULETYPE") as FormMetadata;
                DynamicObject schedule = new DynamicObject(schedulemetaForm.BusinessInfo.GetDynamicObjectType());

                var model = this.Model.DataObject;
                DynamicObject scheduleInfo = new DynamicObject((schedule["SCHEDULEINFO"] as DynamicObjectCollection).DynamicCollectionItemPropertyType);
                schedule["NAME"] = model["TASKNAME"];
                schedule["DESCRIPTION"] = model["TASKREMARKS"];
                schedule["CREATETIME"] = TimeServiceHelper.GetSystemDateTime(this.Context);
                // The scheduler is given this assembly-qualified class name, so moving or renaming
                // that class means changing this string.
                schedule["SCHEDULECLASS"] = "IxbeNo.DE.SCM.App.Core.SPMatCustGenerateService,IxbeNo.DE.SCM.App.Core";

                scheduleInfo["EXECUTETIME"] = model["EXECUTETIME"];
                scheduleInfo["EXECUTEINTERVALUNIT"] = model["EXECUTEINTERVALUNIT"];
                scheduleInfo["EXECUTEINTERVAL"] = model["EXECUTEINTERVAL"];
                scheduleInfo["BEGINTIME"] = model["BEGINDATE"];
                scheduleInfo["ENDTIME"] = model["ENDDATE"];
                // The job settings are fixed: asynchronous, auto-executing and a recovery time of
                // 360. The Pending status is stored as its numeric text through the "D" format.
                scheduleInfo["ISASYNCJOB"] = true;
                scheduleInfo["FISAutoExecute"] = true;
                scheduleInfo["FAutoRecoveryTime"] = 360;
                scheduleInfo["STATUS"] = ScheduleStatus.Pending.ToString("D");
                (schedule["SCHEDULEINFO"] as DynamicObjectCollection).Add(scheduleInfo);
                BusinessDataServiceHelper.Save(Context, schedule);

                FormMetadata formBill = MetaDataServiceHelper.Load(base.Context, "JALMEREN_SCHEDULEMATCUST") as FormMetadata;
                DynamicObject newBill = new DynamicObject(formBill.BusinessInfo.GetDynamicObjectType());
                // The link uses the ID read back from the schedule object after its save, so the
                // schedule has to be saved first.
                newBill["SCHEDULEID_ID"] = schedule["ID"];
                // A null auto-audit value becomes an empty string, and a null day count becomes 0.
                newBill["AutoAudit"] = Convert.ToString(View.Model.GetValue("FAUTOAUDIT"));
                newBill["ExecuteDays"] = Convert.ToInt32(View.Model.GetValue("FEXECUTEDAYS"));
                BusinessDataServiceHelper.Save(
                    Context,
                    formBill.BusinessInfo,
                    newBill,
                    null,
                    ""
                );
                scope.Complete();
            }
        }
        /// <summary>
        /// 设置默认值
        /// </summary>
        protected void SetScheduleDefault()
        {
            View.Model.SetValue("FTASKNAME", "食品材料耗用单自动生成服务");
            DateTime now = TimeServiceHelper.GetSystemDateTime(base.Context);
            // Execution defaults to 05:00 on the next day. For example, a system time of 14:30 on
            // the 10th gives 05:00 on the 11th.
            View.Model.SetValue("FEXECUTETIME", now.Date.AddDays(1).AddHours(5));
            // The plan starts now and ends on the last representable date, so it stays open-ended
            // unless the user changes it.
            View.Model.SetValue("FBEGINDATE", now);
            View.Model.SetValue("FENDDATE", DateTime.MaxValue.Date);
            View.Model.SetValue("FEXECUTEINTERVALUNIT", 2);
        }
        /// <summary>
        /// 方案检查
        /// </summary>
        protected bool CheckScheduled()
        {
            // The checks run in a fixed order and stop at the first failure, which shows one
            // message and returns false.
            if (string.IsNullOrWhiteSpace(Convert.ToString(View.Model.GetValue("FTASKNAME"))))
            {
                View.ShowMessage(ResManager.LoadKDString("任务名称必录！", "003192000020024", SubSystemType.POS, new object[0]), MessageBoxType.Notice);
                return false;
            }
            if (View.Model.GetValue("FEXECUTETIME") == null)
            {
                View.ShowMessage(ResManager.LoadKDString("执行时间必录！", "003192000020025", SubSystemType.POS, new object[0]), MessageBoxType.Notice);
                return false;
            }
            if (View.Model.GetValue("FBEGINDATE") == null)
            {
                View.ShowMessage(ResManager.LoadKDString("计划开始时间必录！", "003192000020026", SubSystemType.POS, new object[0]), MessageBoxType.Notice);
                return false;
            }
            if (View.Model.GetValue("FENDDATE") == null)
            {
                View.ShowMessage(ResManager.LoadKDString("计划结束时间必录！", "003192000020027", SubSystemType.POS, new object[0]), MessageBoxType.Notice);
                return false;
            }
            // An end equal to the start is rejected, just like an end before the start.
            if (Convert.ToDateTime(View.Model.GetValue("FBEGINDATE")) >= Convert.ToDateTime(View.Model.GetValue("FENDDATE")))
            {
                View.ShowMessage(ResManager.LoadKDString("计划结束时间必须大于计划开始时间！", "003192000020028", SubSystemType.POS, new object[0]), MessageBoxType.Notice);
                return false;
            }
            if (View.Model.GetValue("FExecuteIntervalUnit") == null)
            {
                View.ShowMessage(ResManager.LoadKDString("执行间隔单位必录！", "003192000020029", SubSystemType.POS, new object[0]), MessageBoxType.Notice);
                return false;
            }
            // An empty interval converts to 0 and is rejected here, as is any negative value.
            if (Convert.ToInt32(View.Model.GetValue("FExecuteInterval")) <= 0)
            {
                View.ShowMessage(ResManager.LoadKDString("执行间隔必录！", "003192000020030", SubSystemType.POS, new object[0]), MessageBoxType.Notice);
                return false;
            }
            // Execute days must be in the range 1 to 30 inclusive. An empty value converts to 0
            // and fails the lower bound below.
            if (Convert.ToInt32(View.Model.GetValue("FExecuteDays")) > ExcuteDays)
            {
                View.ShowMessage(ResManager.LoadKDString("执行天数不允许大于30天！", "003192000020031", SubSystemType.POS, new object[0]), MessageBoxType.Notice);
                return false;
            }
            if (Convert.ToInt32(View.Model.GetValue("FExecuteDays")) < 1)
            {
                View.ShowMessage(ResManager.LoadKDString("执行天数不允许小于1天！", "003192000020031", SubSystemType.POS, new object[0]), MessageBoxType.Notice);
                return false;
            }

            return true;
        }
        #endregion
    }
}

/*
 * Sets up a recurring background job for automatic generation of the order schedule. It follows
 * the same flow as the sales forecast setup: defaults on load, validation on FSave, then one
 * transaction. That transaction saves a BOS_SCHEDULETYPE schedule naming the order generation
 * service, plus a JALMEREN_SCHEDULEORDER record that stores only the schedule's ID. Unlike the
 * forecast setup, it has no uniqueness check and no day-count checks, and its default interval
 * unit is the monthly one.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;
using System.Transactions;

namespace IxbeNo.DE.SCM.Business.PlugIn.CarryPlans
{
    /// <summary>
    /// 订货排班表自动生成方案插件
    /// </summary>
    [Description("创建订货排班表自动生成方案插件")]
    public class CreateScheduleOrder : AbstractDynamicFormPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            //设置默认值
            this.SetScheduleDefault();
        }

        /// <summary>
        /// A failed check returns before anything is saved, which leaves the form open. FCancel
        /// only closes the form.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            if (StringUtils.EqualsIgnoreCase(e.Key, "FSave"))
            {
                //创建记录前校验
                if (!this.CheckScheduled())
                {
                    return;
                }
                //创建定时任务 Schedule
                this.CreateScheduled();
                //显示创建成功，并拉起界面
                View.ShowMessage(ResManager.LoadKDString("创建定时任务成功，当前界面将会关闭，立即打开订货排班表生成方案列表查看状态？", "003192000020022", SubSystemType.K3CLOUD, new object[0]),
                    MessageBoxOptions.YesNo, delegate (MessageBoxResult result)
                    {
                        // Runs once the user answers. On Yes, a floating list of order schedule
                        // records opens when the parent page can no longer be found by its page
                        // ID; otherwise the parent is refreshed so the new record appears.
                        if (result == MessageBoxResult.Yes)
                        {
                            //返回到列表界面
                            if (View.GetView(View.ParentFormView.PageId) == null)
                            {
                                ListShowParameter parameter = new ListShowParameter();
                                parameter.FormId = "JALMEREN_SCHEDULEORDER";
                                parameter.OpenStyle.ShowType = ShowType.Floating;
                                View.ShowForm(parameter);
                            }
                            else
                            {
                                View.ParentFormView.Refresh();
                            }
                        }
                        // This is reached for both answers, so the form always closes once the
                        // prompt is dismissed. The records are already committed by this point.
                        View.Close();
                    }, "", MessageBoxType.Notice);
            }
            //取消按钮
            if (StringUtils.EqualsIgnoreCase(e.Key, "FCancel"))
            {
                this.View.Close();
            }
        }
        /// <summary>
        /// 创建Schedule记录
        /// </summary>
        protected void CreateScheduled()
        {
            // One Required scope wraps both saves. If either save throws, the scope is disposed
            // without Complete and neither record is committed.
            using (KDTransactionScope transactionScope = new KDTransactionScope(TransactionScopeOption.Required))
            {
                //创建定时任务记录 BOS_SCHEDULETYPE
                FormMetadata bosFormMetadata = MetaDataServiceHelper.Load(this.Context, "BOS_SCHEDULETYPE", true) as FormMetadata;
                DynamicObject scheduledObj = new DynamicObject(bosFormMetadata.BusinessInfo.GetDynamicObjectType());
                DynamicObject currentObj = this.Model.DataObject;
                // Run timing is stored in a child entry of SCHEDULEINFO, built from the
                // collection's item type and copied from this form's data object.
                DynamicObject scheduledInfoObj = new DynamicObject((scheduledObj["SCHEDULEINFO"] as DynamicObjectCollection).DynamicCollectionItemPropertyType);
                scheduledObj["NAME"] = currentObj["TASKNAME"];   
                scheduledObj["DESCRIPTION"] = currentObj["TASKREMARKS"];// 任务描述
                scheduledObj["CREATETIME"] = TimeServiceHelper.GetSystemDateTime(this.Context); //创建时间
                // The scheduler uses this type and assembly string to find the job class. It
                // differs from the forecast setup only in the service it names.
                scheduledObj["SCHEDULECLASS"] = "IxbeNo.DE.SCM.App.Core.SPOrderGenerateService,IxbeNo.DE.SCM.App.Core";

                scheduledInfoObj["EXECUTETIME"] = currentObj["EXECUTETIME"];
                scheduledInfoObj["EXECUTEINTERVALUNIT"] = currentObj["EXECUTEINTERVALUNIT"];
                scheduledInfoObj["EXECUTEINTERVAL"] = currentObj["EXECUTEINTERVAL"];
                scheduledInfoObj["BEGINTIME"] = currentObj["BEGINDATE"];
                scheduledInfoObj["ENDTIME"] = currentObj["ENDDATE"];
                scheduledInfoObj["ISASYNCJOB"] = true;
                // The "D" format stores the enum's numeric value as a string.
                scheduledInfoObj["STATUS"] = ScheduleStatus.Submitted.ToString("D");

                (scheduledObj["SCHEDULEINFO"] as DynamicObjectCollection).Add(scheduledInfoObj);
                //保存Schedule信息
                BusinessDataServiceHelper.Save(this.Context, scheduledObj);

                FormMetadata orderScheFormMetadata = MetaDataServiceHelper.Load(this.Context, "JALMEREN_SCHEDULEORDER", true) as FormMetadata;
                DynamicObject orderScheObj = new DynamicObject(orderScheFormMetadata.BusinessInfo.GetDynamicObjectType());
                // The generation record holds only the link to the schedule, taken from the
                // schedule object after the schedule's save.
                orderScheObj["SCHEDULEID_ID"] = scheduledObj["ID"];

                BusinessDataServiceHelper.Save(this.Context, orderScheFormMetadata.BusinessInfo, orderScheObj);
                // If this line is not reached, the scope ends uncommitted.
                transactionScope.Complete();
            }
        }
        /// <summary>
        /// 设置创建界面默认值
        /// </summary>
        protected void SetScheduleDefault()
        {
            View.Model.SetValue("FTASKNAME", "订货排班自动生成助手");
            DateTime CurrentTime = TimeServiceHelper.GetSystemDateTime(this.Context);// 获取当前时间
            // The first run defaults to 05:00 on the day after the server's current date, one hour
            // later than the forecast helper's default.
            View.Model.SetValue("FEXECUTETIME", CurrentTime.Date.AddDays(1).AddHours(5));//执行时间，用于每天、每周、每月或每年执行任务的时间点。
            View.Model.SetValue("FBEGINDATE", CurrentTime);//计划开始时间。
            // The last day DateTime can represent leaves the plan open-ended while still passing
            // the begin-before-end check.
            View.Model.SetValue("FENDDATE", DateTime.MaxValue.Date);//计划结束时间。
            View.Model.SetValue("FEXECUTEINTERVALUNIT", 4);//执行间隔单位 :4为月
        }
        /// <summary>
        /// 校验新增界面各字段数据
        /// </summary>
        /// <returns></returns>
        protected bool CheckScheduled()
        {
            // Checks stop at the first failure and show one message. There is no check for an
            // existing record, so several generation schedules can be created.
            if (string.IsNullOrWhiteSpace(Convert.ToString(View.Model.GetValue("FTASKNAME"))))
            {
                this.View.ShowMessage(ResManager.LoadKDString("任务名称必录！", "003192000020024", SubSystemType.K3CLOUD, new object[0])); return false;
            }
            if (View.Model.GetValue("FEXECUTETIME") == null)
            {
                this.View.ShowMessage(ResManager.LoadKDString("执行时间必录！", "003192000020025", SubSystemType.K3CLOUD, new object[0])); return false;
            }
            if (View.Model.GetValue("FBEGINDATE") == null)
            {
                this.View.ShowMessage(ResManager.LoadKDString("计划开始时间必录！", "003192000020026", SubSystemType.K3CLOUD, new object[0])); return false;
            }
            if (View.Model.GetValue("FENDDATE") == null)
            {
                this.View.ShowMessage(ResManager.LoadKDString("计划结束时间必录！", "003192000020027", SubSystemType.K3CLOUD, new object[0])); return false;
            }
            // A begin time equal to the end time fails as well.
            if (Convert.ToDateTime(View.Model.GetValue("FBEGINDATE")) >= Convert.ToDateTime(View.Model.GetValue("FENDDATE")))
            {
                //计划结束时间必须大于计划开始时间
                this.View.ShowMessage(ResManager.LoadKDString("计划结束时间必须大于计划开始时间！", "003192000020028", SubSystemType.K3CLOUD, new object[0])); return false;
            }
            // A missing unit, or unit value 1 (which the message names as minutes), is rejected.
            // Every other unit passes with no day-count limit.
            if (View.Model.GetValue("FExecuteIntervalUnit") == null || Convert.ToInt16(View.Model.GetValue("FExecuteIntervalUnit")) == 1)
            {
                this.View.ShowMessage(ResManager.LoadKDString("执行间隔单位必录,且不可为分！", "003192000020029", SubSystemType.K3CLOUD, new object[0])); return false;
            }
            // An empty interval converts to 0 and is reported as missing.
            if (Convert.ToInt32(View.Model.GetValue("FExecuteInterval")) <= 0)
            {
                this.View.ShowMessage(ResManager.LoadKDString("执行间隔必录！", "003192000020030", SubSystemType.K3CLOUD, new object[0])); return false;
            }
            return true;
        }

    }
}

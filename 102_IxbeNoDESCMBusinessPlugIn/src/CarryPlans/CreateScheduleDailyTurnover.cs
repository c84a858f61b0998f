/*
 * Lets a user set up one recurring background job for the sales forecast calculation helper. On
 * load, the form is filled with a default task name, a first run time, a plan window and a daily
 * interval unit. Pressing FSave runs CheckScheduled first. CreateScheduled then writes, in one
 * transaction, a BOS_SCHEDULETYPE schedule naming the service class to run and a linked
 * JALMEREN_AverageDailyTurnoverService record that holds the day counts and weekly options. After
 * the save, the user is asked whether to view the helper list, and the form closes whichever
 * answer is given.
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
    /// 创建销量预测计算助手生成方案插件
    /// </summary>
    [Description("创建销量预测计算助手生成方案插件")]
    public class CreateScheduleDailyTurnover : AbstractDynamicFormPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            //设置默认值
            this.SetScheduleDefault();
        }

        /// <summary>
        /// Both keys are tested independently. A failed check returns early, so nothing is written
        /// and the form stays open for correction. FCancel only closes the form.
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
                View.ShowMessage(ResManager.LoadKDString("创建定时任务成功，当前界面将会关闭，立即打开销量预测计算助手查看状态？", "003192000020022", SubSystemType.K3CLOUD, new object[0]),
                    MessageBoxOptions.YesNo, delegate (MessageBoxResult result)
                    {
                        // Runs only after the user answers the prompt. On Yes, if the parent page
                        // can no longer be found by its page ID, a floating list of helper records
                        // opens; otherwise the existing parent is refreshed so the new record
                        // appears.
                        if (result == MessageBoxResult.Yes)
                        {
                            //返回到列表界面
                            if (View.GetView(View.ParentFormView.PageId) == null)
                            {
                                ListShowParameter parameter = new ListShowParameter();
                                parameter.FormId = "JALMEREN_AverageDailyTurnoverService";
                                parameter.OpenStyle.ShowType = ShowType.Floating;
                                View.ShowForm(parameter);
                            }
                            else
                            {
                                View.ParentFormView.Refresh();
                            }
                        }
                        // Closing sits outside the Yes branch, so answering No also closes the
                        // form, after both records have already been saved.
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
            // Both saves share one Required scope. If either save throws before Complete, the
            // scope is disposed uncompleted and neither record is committed, so a schedule never
            // stands without its helper record.
            using (KDTransactionScope transactionScope = new KDTransactionScope(TransactionScopeOption.Required))
            {
                //创建定时任务记录 BOS_SCHEDULETYPE
                FormMetadata bosFormMetadata = MetaDataServiceHelper.Load(this.Context, "BOS_SCHEDULETYPE", true) as FormMetadata;
                DynamicObject scheduledObj = new DynamicObject(bosFormMetadata.BusinessInfo.GetDynamicObjectType());
                DynamicObject currentObj = this.Model.DataObject;
                // The schedule's timing is held in a child entry of its SCHEDULEINFO collection.
                // The entry is therefore built from that collection's item type and filled from
                // this form's own data object.
                DynamicObject scheduledInfoObj = new DynamicObject((scheduledObj["SCHEDULEINFO"] as DynamicObjectCollection).DynamicCollectionItemPropertyType);
                scheduledObj["NAME"] = currentObj["TASKNAME"];
                scheduledObj["DESCRIPTION"] = currentObj["TASKREMARKS"];// 任务描述
                scheduledObj["CREATETIME"] = TimeServiceHelper.GetSystemDateTime(this.Context); //创建时间
                // The scheduler locates the job class through this type-name and assembly-name
                // string.
                scheduledObj["SCHEDULECLASS"] = "IxbeNo.DE.SCM.App.Core.SPDailyTurnoverService,IxbeNo.DE.SCM.App.Core";

                scheduledInfoObj["EXECUTETIME"] = currentObj["EXECUTETIME"];
                scheduledInfoObj["EXECUTEINTERVALUNIT"] = currentObj["EXECUTEINTERVALUNIT"];
                scheduledInfoObj["EXECUTEINTERVAL"] = currentObj["EXECUTEINTERVAL"];
                scheduledInfoObj["BEGINTIME"] = currentObj["BEGINDATE"];
                scheduledInfoObj["ENDTIME"] = currentObj["ENDDATE"];
                scheduledInfoObj["ISASYNCJOB"] = true;
                // The "D" format writes the enum member as its numeric value in string form.
                scheduledInfoObj["STATUS"] = ScheduleStatus.Submitted.ToString("D");

                (scheduledObj["SCHEDULEINFO"] as DynamicObjectCollection).Add(scheduledInfoObj);
                //保存Schedule信息
                BusinessDataServiceHelper.Save(this.Context, scheduledObj);

                FormMetadata avgDailyFormMetadata = MetaDataServiceHelper.Load(this.Context, "JALMEREN_AverageDailyTurnoverService", true) as FormMetadata;
                DynamicObject avgDailyObj = new DynamicObject(avgDailyFormMetadata.BusinessInfo.GetDynamicObjectType());
                // The helper record links back to the schedule through the schedule's ID, which is
                // read only after the schedule object has gone through its save.
                avgDailyObj["SCHEDULEID_ID"] = scheduledObj["ID"];
                // Empty fields convert to 0 or false here rather than failing. CheckScheduled has
                // already required CreateDays and ReferDays to be positive, but it does not check
                // InitDays.
                avgDailyObj["CreateDays"] = Convert.ToInt64(this.View.Model.GetValue("FCreateDays"));
                avgDailyObj["ReferDays"] = Convert.ToInt64(this.View.Model.GetValue("FReferDays"));
                avgDailyObj["InitDays"] = Convert.ToInt64(this.View.Model.GetValue("FInitDays"));
                avgDailyObj["IsComputeByWeek"] = Convert.ToBoolean(this.View.Model.GetValue("FIsComputeByWeek"));
                avgDailyObj["IsDeductInitDays"] = Convert.ToBoolean(this.View.Model.GetValue("FIsDeductInitDays"));
                avgDailyObj["ONLYAMTBYWEEK"] = Convert.ToBoolean(this.View.Model.GetValue("FONLYAMTBYWEEK"));

                BusinessDataServiceHelper.Save(this.Context, avgDailyFormMetadata.BusinessInfo, avgDailyObj);
                // If this line is not reached, the scope ends uncommitted and both saves are
                // discarded.
                transactionScope.Complete();
            }
        }
        /// <summary>
        /// 设置创建界面默认值
        /// </summary>
        protected void SetScheduleDefault()
        {
            View.Model.SetValue("FTASKNAME", "销售预测计算助手");
            DateTime CurrentTime = TimeServiceHelper.GetSystemDateTime(this.Context);// 获取当前时间
            // The first run defaults to 04:00 on the day after the server's current date. For
            // example, a form opened at 15:30 gets 04:00 the next morning.
            View.Model.SetValue("FEXECUTETIME", CurrentTime.Date.AddDays(1).AddHours(4));//执行时间，用于每天、每周、每月或每年执行任务的时间点。
            View.Model.SetValue("FBEGINDATE", CurrentTime);//计划开始时间。
            // The last day DateTime can hold keeps the window open-ended while still passing the
            // begin-before-end check.
            View.Model.SetValue("FENDDATE", DateTime.MaxValue.Date);//计划结束时间。
            View.Model.SetValue("FEXECUTEINTERVALUNIT", 2);//执行间隔单位 天
        }
        /// <summary>
        /// 校验新增界面各字段数据
        /// </summary>
        /// <returns></returns>
        protected bool CheckScheduled()
        {
            // Only one helper may exist: any row in the helper table blocks creation before the
            // field checks run. After that, checks stop at the first failure, each showing one
            // message and returning false.
            if (isHaveSchedule())
            {
                this.View.ShowMessage(ResManager.LoadKDString("已存在销售预测助手，助手只能唯一！", "003192000020040", SubSystemType.K3CLOUD, new object[0])); return false;
            }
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
            // Begin times equal to the end time are rejected, as well as reversed ones.
            if (Convert.ToDateTime(View.Model.GetValue("FBEGINDATE")) >= Convert.ToDateTime(View.Model.GetValue("FENDDATE")))
            {
                //计划结束时间必须大于计划开始时间
                this.View.ShowMessage(ResManager.LoadKDString("计划结束时间必须大于计划开始时间！", "003192000020028", SubSystemType.K3CLOUD, new object[0])); return false;
            }
            // Unit value 1 is rejected, and the message names it as minutes. GetIntervalDay would
            // also turn that unit into zero days.
            if (View.Model.GetValue("FExecuteIntervalUnit") == null || Convert.ToInt16(View.Model.GetValue("FExecuteIntervalUnit")) == 1)
            {
                this.View.ShowMessage(ResManager.LoadKDString("执行间隔单位必录,且不可为分！", "003192000020029", SubSystemType.K3CLOUD, new object[0])); return false;
            }
            // An empty interval converts to 0, so it fails here as missing.
            if (Convert.ToInt32(View.Model.GetValue("FExecuteInterval")) <= 0)
            {
                this.View.ShowMessage(ResManager.LoadKDString("执行间隔必录！", "003192000020030", SubSystemType.K3CLOUD, new object[0])); return false;
            }
            if (Convert.ToInt32(View.Model.GetValue("FReferDays")) <= 0)
            {
                this.View.ShowMessage(ResManager.LoadKDString("统计天数必录！", "003192000020031", SubSystemType.K3CLOUD, new object[0])); return false;
            }
            // CreateDays must lie in the range 1 to 7.
            if (Convert.ToInt32(View.Model.GetValue("FCreateDays")) <= 0 || Convert.ToInt32(View.Model.GetValue("FCreateDays")) > 7)
            {
                this.View.ShowMessage(ResManager.LoadKDString("计算天数必录,且不可大于7！", "003192000020032", SubSystemType.K3CLOUD, new object[0])); return false;
            }
            // The computed days must also cover the gap between runs. A day unit with interval 3
            // gives 3, so CreateDays of 3 to 7 pass; a week unit with interval 1 gives 7, which
            // leaves only 7. Month and year units give at least 28 or 365, so they cannot pass
            // together with the 1 to 7 limit.
            if (Convert.ToInt32(View.Model.GetValue("FCreateDays")) < GetIntervalDay((ExecuteIntervalUnit)Convert.ToInt32(View.Model.GetValue("FExecuteIntervalUnit")), Convert.ToInt32(View.Model.GetValue("FExecuteInterval"))))
            {
                this.View.ShowMessage(ResManager.LoadKDString("计算天数必须不小于生成间隔换算天数！", "003192000020033", SubSystemType.K3CLOUD, new object[0])); return false;
            }
            return true;
        }
        /// <summary>
        /// 判断是否已有单据
        /// </summary>
        /// <returns></returns>
        private bool isHaveSchedule()
        {
            // The count has no filter, so any existing row, whatever its state, makes this return
            // true.
            bool isHave = false;
            string countSql = "SELECT COUNT(1) FROM T_TALNOVEL_DailyTurnoverService ;";
            int ret = DBUtils.ExecuteScalar<int>(this.Context, countSql, 0);
            if (ret > 0)
            {
                isHave = true;
            }
            return isHave;
        }
        /// <summary>
        /// 根据执行计划的间隔单位和间隔 转换为 天数 以确定生成几天内计算
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="interval"></param>
        /// <returns></returns>
        private int GetIntervalDay(ExecuteIntervalUnit unit, int interval)
        {
            // Converts one run interval into days by a fixed factor per unit: day 1, week 7, month
            // 28 and year 365. Minutes and any unlisted unit give 0. For example, Week with
            // interval 2 returns 14.
            int ret = 0;
            switch (unit)
            {
                //分
                case ExecuteIntervalUnit.Minute:
                    break;
                //天
                case ExecuteIntervalUnit.Day:
                    ret = interval;
                    break;
                //周
                case ExecuteIntervalUnit.Week:
                    ret = interval * 7;
                    break;
                //月
                case ExecuteIntervalUnit.Month:
                    ret = interval * 28;
                    break;
                //年
                case ExecuteIntervalUnit.Year:
                    ret = interval * 365;
                    break;
            }
            return ret;
        }
    }
}

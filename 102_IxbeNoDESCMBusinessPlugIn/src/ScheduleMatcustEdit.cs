/*
 * After a successful RUNTEST operation, looks up the schedule for the type id held in FSCHEDULEID
 * and runs it once in debug mode. It then clears the cached BOS_SCHEDULETYPE object for that id
 * and refreshes the form. If no schedule with a non-empty ScheduleId is found, it shows a warning
 * instead.
 */
using Kingdee.BOS.ServiceHelper;
using System;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    using Kingdee.BOS.Core.Bill.PlugIn;
    using Kingdee.BOS.Core.DynamicForm;
    using Kingdee.BOS.Core.DynamicForm.Operation;
    using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
    using Kingdee.BOS.Core.Metadata;
    using Kingdee.BOS.Resource;
    using IxbeNo.DE.Common;
    using System.ComponentModel;

    /// <summary>
    /// 食品材料耗用单自动生成方案客户端插件
    /// </summary>
    [Description("食品材料耗用单自动生成方案客户端插件")]
    public class ScheduleMatcustEdit : AbstractBillPlugIn
    {
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            if (e.OperationResult == null || !e.OperationResult.IsSuccess)
                return;

            switch (e.Operation.Operation.ToUpperInvariant())
            {
                case "RUNTEST":
                    var scheduleTypeId = Convert.ToString(this.View.Model.GetValue("FSCHEDULEID"));
                    var schedule = ScheduleBusinessServiceHelper.GetScheduleByTypeId(this.Context, scheduleTypeId);
                    // A schedule found without a ScheduleId is handled the same as a missing one.
                    if (schedule != null && !string.IsNullOrEmpty(schedule.ScheduleId))
                    {
                        // 设置方案为调试方式运行
                        schedule.IsDebug = true;
                        PaaSScheduleServiceHelper.RunSchedule(this.Context, schedule);

                        //更新上下文缓存
                        var metadata = MetaDataServiceHelper.Load(this.Context, "BOS_SCHEDULETYPE", true) as FormMetadata;
                        // Clearing this schedule type's cache entry keeps the refresh that follows
                        // from showing a cached copy.
                        BusinessDataServiceHelper.ClearCache(this.Context, metadata.BusinessInfo.GetDynamicObjectType(), new string[] { scheduleTypeId });
                        this.View.Refresh();
                    }
                    else
                    {
                        this.View.ShowWarnningMessage(ResManager.LoadKDString("检测到计划配置的时间不正确，请调整！", "003043000020031", Kingdee.BOS.Resource.SubSystemType.SM, new object[0]));
                    }
                    break;
            }
        }
    }
}

/*
 * Handles a successful RUNTEST on one order-schedule plan by finding the platform schedule linked
 * to the plan's FSCHEDULEID field and running it at once in debug mode. It then clears the cached
 * schedule type object for that id and refreshes the form. If no schedule with an id is found, it
 * warns that the plan's time configuration is wrong.
 */
using Kingdee.BOS.App;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.ServiceHelper;
using System;
using System.ComponentModel;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS.App.Data;
namespace IxbeNo.DE.SCM.Business.PlugIn.CarryPlans
{
    [System.ComponentModel.Description("订货排班表自动生成方案客户端插件")]
    public class ScheduleOrderEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// 操作之后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);

            // A failed or missing result stops here, so a test only runs after the operation
            // itself succeeded.
            if (e.OperationResult == null || !e.OperationResult.IsSuccess)
            {
                return;
            }
            if (e.Operation.Operation.ToUpperInvariant() == "RUNTEST")
            {
                // The schedule is looked up by this schedule type id, and the same id is used
                // afterwards to clear the cache.
                var scheduleTypeId = Convert.ToString(this.View.Model.GetValue("FSCHEDULEID"));
                Schedule schedule = ScheduleBusinessServiceHelper
                    .GetScheduleByTypeId(this.Context, scheduleTypeId);
                // A schedule that is missing or has no ScheduleId means the plan has no usable
                // timing, so the user is warned and nothing runs.
                if (schedule != null && !string.IsNullOrEmpty(schedule.ScheduleId))
                {
                    schedule.IsDebug = true;
                    PaaSScheduleServiceHelper.RunSchedule(this.Context, schedule);

                    //清缓存
                    FormMetadata meta = (FormMetadata)MetaDataServiceHelper
                        .Load(this.Context, "BOS_SCHEDULETYPE", true);
                    // Clearing the cached schedule type before the refresh makes the form show its
                    // state after the run.
                    BusinessDataServiceHelper.ClearCache(this.Context
                        , meta.BusinessInfo.GetDynamicObjectType(), new[] { scheduleTypeId });
                    this.View.Refresh();
                }
                else
                {
                    this.View.ShowWarnningMessage(ResManager.LoadKDString("检测到计划配置的时间不正确，请调整！", "003043000020031", SubSystemType.MOB), "", MessageBoxOptions.Ok, null, MessageBoxType.Notice);
                    return;
                }
            }
        }
    }
}

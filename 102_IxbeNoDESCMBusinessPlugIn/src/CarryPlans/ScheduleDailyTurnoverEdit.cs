/*
 * After a successful RUNTEST operation, runs the helper's linked schedule once in debug mode. It
 * then clears the cached schedule data and refreshes the form so the updated state shows. The
 * operation code is upper-cased before the comparison, so any casing matches.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.SCM.Business.PlugIn.CarryPlans
{
    /// <summary>
    /// 销量预测计算助手客户端插件
    /// </summary>
    [Description("销量预测计算助手客户端插件")]
    public class ScheduleDailyTurnoverEdit : AbstractCYBillPlugIn
    {
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            // A missing or failed result ends the method here, so a failed operation never
            // triggers a run.
            if (e.OperationResult == null || !e.OperationResult.IsSuccess) { return; }
            if (e.Operation.Operation.ToUpperInvariant() == "RUNTEST")
            {
                string strScheduleId = Convert.ToString(this.View.Model.GetValue("FSCHEDULEID"));
                Schedule schedule = ScheduleBusinessServiceHelper.GetScheduleByTypeId(this.Context, strScheduleId);
                // The lookup goes by schedule type ID. If nothing is found, or the schedule has no
                // ScheduleId, a warning about the plan's time settings is shown instead of
                // running.
                if (schedule != null && !string.IsNullOrEmpty(schedule.ScheduleId))
                {
                    schedule.IsDebug = true;
                    PaaSScheduleServiceHelper.RunSchedule(this.Context, schedule);
                    //刷新缓存
                    FormMetadata bosFormMetadata = MetaDataServiceHelper.Load(this.Context, "BOS_SCHEDULETYPE", true) as FormMetadata;
                    // Clearing the cached BOS_SCHEDULETYPE object for this ID keeps the refresh
                    // that follows from showing the cached copy.
                    BusinessDataServiceHelper.ClearCache(this.Context, bosFormMetadata.BusinessInfo.GetDynamicObjectType(), new string[] { strScheduleId });
                    //刷新界面
                    this.View.Refresh();
                }
                else
                {
                    this.View.ShowWarnningMessage(ResManager.LoadKDString("检测到计划配置的时间不正确，请调整！", "003043000020031", SubSystemType.K3CLOUD, new object[0]));
                }
            }
        }
    }
}

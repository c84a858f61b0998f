/*
 * After a successful RUNTEST on the POS bill generation schedule form, looks up the schedule for
 * the form's FSCHEDULEID and runs it once in debug mode. It then clears that schedule type's cache
 * and refreshes the view.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// POS销售单与POS营收帐单定时生成表单插件
    /// </summary>
    [Description("POS销售单与POS营收帐单定时生成客户端插件")]
    public class ScheduledPOSEdit : AbstractBillPlugIn
    {

        #region 插件接口
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            if (e.OperationResult == null || e.OperationResult.IsSuccess == false) return;

            switch (e.Operation.Operation.ToUpperInvariant())
            {
                case "RUNTEST":
                    #region 立即执行任务

                    // The schedule type id is the current form's FSCHEDULEID value, converted to
                    // text.
                    string scheduleTypeId = Convert.ToString(this.View.Model.GetValue("FSCHEDULEID"));
                    Schedule schedule = ScheduleBusinessServiceHelper.GetScheduleByTypeId(this.Context, scheduleTypeId);
                    // A schedule that is missing or has an empty ScheduleId is not run. A warning
                    // is shown instead, and nothing is cleared or refreshed.
                    if (schedule != null && !string.IsNullOrEmpty(schedule.ScheduleId))
                    {
                        schedule.IsDebug = true;
                        PaaSScheduleServiceHelper.RunSchedule(this.Context, schedule);

                        // Clears cached schedule type data for this one id after the run, so the
                        // refreshed view reads current state.
                        FormMetadata scheduleMetadata = MetaDataServiceHelper.Load(this.Context, "BOS_SCHEDULETYPE", true) as FormMetadata;
                        BusinessDataServiceHelper.ClearCache(
                            this.Context,
                            scheduleMetadata.BusinessInfo.GetDynamicObjectType(),
                            new string[] { scheduleTypeId }
                        );
                        this.View.Refresh();
                    }
                    else
                    {
                        this.View.ShowWarnningMessage(ResManager.LoadKDString("检测到计划配置的时间不正确，请调整！", "003043000020031", SubSystemType.GL));
                    }

                    #endregion
                    break;
                default:
                    break;
            }


        }
        #endregion
    }
}

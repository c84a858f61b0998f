/*
 * Manages the POS bill generation schedule list. Toolbar clicks record the form to open or the
 * status to set. BeforeDoOperation captures the selected rows' schedule type ids, and
 * AfterDoOperation uses both stored values to create schedules, delete them, run them or change
 * their status. Because those values are read in AfterDoOperation, the bar click and the capture
 * must both come before the operation they belong to. The cache for the affected schedule types is
 * cleared before the list refreshes.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using System;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// POS销售单与POS营收帐单定时生成列表插件
    /// </summary>
    [Description("POS销售单与POS营收帐单定时生成列表客户端插件")]
    public class ScheduledPOSList : AbstractListPlugIn
    {
        #region 属性
        /// <summary>
        /// FormID is read by NEWSCHEDULED and TaskStatus by SETSTATUS. TaskStatus keeps its default
        /// enum value if neither status button was clicked.
        /// </summary>
        protected string FormID { set; get; }
        protected ScheduleStatus TaskStatus { set; get; }
        protected string[] ScheduleTypeIds { set; get; }
        #endregion

        #region 插件接口
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBSPLITNEW":
                case "TBNEW":
                    this.FormID = "JALMEREN_GENERATEPOS";
                    break;
                case "TBSETTOREADY":
                    this.TaskStatus = ScheduleStatus.Ready;
                    break;
                case "TBSETTOSTOP":
                    this.TaskStatus = ScheduleStatus.Halt;
                    break;
                case "TBREGENERATE":
                    // Unlike the other buttons, this opens the regenerate form right away instead
                    // of waiting for an operation.
                    this.OpenForm("DE_POSBillRegenerate");
                    break;
                default:
                    break;
            }
        }

        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            if (e.Cancel || e.Result.IsSuccess == false) return;


            if (e.Operation.FormOperation.Operation.ToUpperInvariant() == "DELETE"
                || e.Operation.FormOperation.Operation.ToUpperInvariant() == "RUNTEST"
                || e.Operation.FormOperation.Operation.ToUpperInvariant() == "SETSTATUS")
            {
                // With no selection the operation is cancelled, and ScheduleTypeIds keeps whatever
                // an earlier operation stored.
                if (e.Ids == null || e.Ids.Length == 0)
                {
                    this.View.ShowWarnningMessage(ResManager.LoadKDString("没有选择任何数据，请先选择数据！", "003043000017583", SubSystemType.STK));
                    e.Cancel = true;
                    return;
                }
                // Ids come from the selected rows' FSCHEDULEID_ID column, not from e.Ids.
                this.ScheduleTypeIds = this.ListView.SelectedRowsInfo.Select(i => Convert.ToString(i.DataRow["FSCHEDULEID_ID"])).ToArray();
            }

            if (e.Operation.FormOperation.Operation.ToUpperInvariant() == "REFRESH"
                && this.ListView.CurrentPageRowsInfo != null
                && this.ListView.CurrentPageRowsInfo.Count > 0)
            {
                string[] scheduleTypeIds = this.ListView.CurrentPageRowsInfo.Select(i => Convert.ToString(i.DataRow["FSCHEDULEID_ID"])).ToArray();

                // Clears cached schedule types only for rows on the current page, before the
                // refresh reloads them.
                this.CleanScheduleCache(scheduleTypeIds);

            }

        }

        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            if (e.OperationResult == null || e.OperationResult.IsSuccess == false) return;

            switch (e.Operation.Operation.ToUpperInvariant())
            {
                case "NEWSCHEDULED":
                    this.OpenForm(FormID);
                    break;

                case "DELETE":
                    // Once the list's own DELETE has succeeded, deletes the BOS_SCHEDULETYPE
                    // records matching the captured ids.
                    FormMetadata scheduleMetadata = MetaDataServiceHelper.Load(this.Context, "BOS_SCHEDULETYPE", true) as FormMetadata;
                    BusinessDataServiceHelper.Delete(this.Context, scheduleMetadata.BusinessInfo, this.ScheduleTypeIds);
                    break;

                case "RUNTEST":
                    #region 立即执行任务

                    // Only the first captured schedule type is run, even when several rows are
                    // selected. The cache is still cleared for all of them.
                    Schedule schedule = ScheduleBusinessServiceHelper.GetScheduleByTypeId(this.Context, this.ScheduleTypeIds[0]);
                    if (schedule != null && !string.IsNullOrEmpty(schedule.ScheduleId))
                    {
                        schedule.IsDebug = true;
                        PaaSScheduleServiceHelper.RunSchedule(this.Context, schedule);
                        this.CleanScheduleCache(this.ScheduleTypeIds);
                        this.ListView.Refresh();
                    }
                    else
                    {
                        this.View.ShowWarnningMessage(ResManager.LoadKDString("检测到计划配置的时间不正确，请调整！", "003043000020031", SubSystemType.STK));
                    }

                    #endregion

                    break;
                case "SETSTATUS":
                    #region 设置执行过渡状态

                    // Writes the numeric value of TaskStatus, Ready or Halt as set by the toolbar,
                    // into FSTATUS for every T_BAS_SCHEDULEINFO row of the captured types.
                    BusinessDataServiceHelper.SetState(this.Context, "T_BAS_SCHEDULEINFO", "FSTATUS", this.TaskStatus.ToString("D"), "FSCHEDULETYPEID", this.ScheduleTypeIds);
                    this.CleanScheduleCache(this.ScheduleTypeIds);
                    e.OperationResult.IsShowMessage = true;
                    this.ListView.Refresh();

                    #endregion
                    break;
                default:
                    break;
            }

        }

        #region POS单据定时生成 - 列表插件
        private void CleanScheduleCache(string[] scheduleTypeIds)
        {
            FormMetadata scheduleMetadata = MetaDataServiceHelper.Load(this.Context, "BOS_SCHEDULETYPE", true) as FormMetadata;
            BusinessDataServiceHelper.ClearCache(
                this.Context,
                scheduleMetadata.BusinessInfo.GetDynamicObjectType(),
                scheduleTypeIds);
        }

        private void OpenForm(string formId)
        {
            DynamicFormShowParameter formParam = new DynamicFormShowParameter();
            formParam.FormId = formId;
            formParam.ParentPageId = this.View.PageId;
            // Each form opened here floats over this list as its child page, and the list view
            // refreshes when that form closes, whatever it returns.
            formParam.OpenStyle.ShowType = ShowType.Floating;
            this.View.ShowForm(
                formParam,
                delegate(FormResult result)
                {
                    this.View.Refresh();
                }
            );

        }

        #endregion
        #endregion
    }
}

/*
 * Manages a list of scheduled tasks that generate daily turnover data by turning toolbar clicks
 * and list operations into calls on the platform's scheduling services. A toolbar click runs first
 * and only records what to do, either a form id or a target status, in fields. The matching
 * operation then checks the selection in BeforeDoOperation, stores the selected rows' schedule
 * type ids, and acts on them in AfterDoOperation. Delete, enable, disable and test runs all work
 * on those stored ids. Status changes and test runs clear the cached schedule type objects so the
 * refreshed list shows current data.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.App;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.SCM.Business.PlugIn.CarryPlans
{
    [Description("销量预测计算助手列表插件")]
    public class ScheduleDailyTurnoverList : AbstractListPlugIn
    {
        #region 属性
        /// <summary>
        /// Form id picked by the last new or test toolbar click; AfterDoOperation reads it to
        /// choose between opening a form and running a test.
        /// </summary>
        protected string FormID { get; set; }
        /// <summary>
        /// Target status set by the enable or disable button and written to the schedule table when
        /// SETSTATUS succeeds; it keeps its last value across clicks.
        /// </summary>
        protected ScheduleStatus TaskStatus { get; set; }
        /// <summary>
        /// Schedule type ids of the selected rows, captured in BeforeDoOperation for DELETE,
        /// RUNTEST and SETSTATUS and used in AfterDoOperation; null until one of those operations
        /// passes the selection check.
        /// </summary>
        protected string[] ScheduleTypeIds { get; set; }
        protected bool isrun = false;
        #endregion

        #region 重载
        /// <summary>
        /// Runs before the operation bound to the button, so it only stores state; the new and test
        /// buttons share FormID, so the last one clicked decides what AfterDoOperation does.
        /// </summary>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBSPLITNEW":
                case "TBNEW":
                    this.FormID = "JALMEREN_CreateDailyTurnover";
                    break;
                case "TBSETTOREADY":    //启用
                    this.TaskStatus = ScheduleStatus.READY;
                    break;
                case "TBSETTOSTOP"://禁用
                    this.TaskStatus = ScheduleStatus.STOP;
                    break;
                case "TBLOG":   //执行日志
                    // The log list opens at once, with no operation and no selection needed.
                    ShowList(logFormId);
                    break;
                case "TBTEST":  //测试
                    this.FormID = "JALMEREN_SCHEDULETURNOVERPARAMETERS";

                    break;
                default:
                    break;
            }
        }

        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            // Skips the checks when another handler has already cancelled or failed the operation.
            if (e.Cancel || !e.Result.IsSuccess)
            {
                return;
            }

            if (e.Operation.FormOperation.Operation.ToUpperInvariant() == "DELETE"
                || e.Operation.FormOperation.Operation.ToUpperInvariant() == "RUNTEST"
                || e.Operation.FormOperation.Operation.ToUpperInvariant() == "SETSTATUS")
            {
                // Cancelling here when nothing is selected means AfterDoOperation never runs these
                // operations with an empty or stale id list.
                if (e.Ids == null
                    || e.Ids.Length == 0)
                {
                    this.View.ShowWarnningMessage(ResManager.LoadKDString("没有选择任何数据，请先选择数据！", "003043000017583", SubSystemType.WEB), "", MessageBoxOptions.Ok, null, MessageBoxType.Notice);
                    e.Cancel = true;
                    return;
                }

                // Takes the schedule type id from each selected row, so two selected rows give a
                // two-element array in selection order.
                this.ScheduleTypeIds = ListView.SelectedRowsInfo.Select(i => Convert.ToString(i.DataRow["FSCHEDULEID_ID"])).ToArray();
            }

            // Before a refresh, the cache is cleared for every row on the current page so changes
            // to these schedule types show after reloading; an empty page skips the clear.
            if (e.Operation.FormOperation.Operation.ToUpperInvariant() == "REFRESH")
            {
                if (this.ListView.CurrentPageRowsInfo != null
                    && this.ListView.CurrentPageRowsInfo.Count > 0)
                {
                    var scheduleTypeIds = this.ListView.CurrentPageRowsInfo.Select(i => Convert.ToString(i.DataRow["FSCHEDULEID_ID"])).ToArray();
                    CleanScheduleCache(scheduleTypeIds);
                }
            }
        }

        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            if (e.OperationResult == null || !e.OperationResult.IsSuccess)
            {
                return;
            }

            // Each case relies on earlier state: FormID from BarItemClick and ScheduleTypeIds from
            // BeforeDoOperation.
            switch (e.Operation.Operation.ToUpperInvariant())
            {
                case "NEWSCHEDULED":
                    OpenForm(this.FormID, true);
                    break;
                case "DELETE":
                    // After the list's own delete succeeds, the schedule type records with the
                    // same ids are deleted through the BOS_SCHEDULETYPE metadata.
                    FormMetadata meta = (FormMetadata)MetaDataServiceHelper.Load(this.Context, "BOS_SCHEDULETYPE", true);
                    BusinessDataServiceHelper.Delete(this.Context, meta.BusinessInfo, this.ScheduleTypeIds);
                    break;
                case "RUNTEST":
                    OpenForm(this.FormID, true);
                    break;
                case "SETSTATUS":
                    // ToString("D") writes the enum's numeric value, not its name, into FSTATUS
                    // for every T_BAS_SCHEDULEINFO row whose FSCHEDULETYPEID is among the selected
                    // ids.
                    BusinessDataServiceHelper.SetState(this.Context,
                        "T_BAS_SCHEDULEINFO",
                        "FSTATUS",
                        this.TaskStatus.ToString("D"),
                        "FSCHEDULETYPEID",
                        this.ScheduleTypeIds);
                    // The cache is cleared before the refresh; otherwise the list could still show
                    // the old status.
                    CleanScheduleCache(ScheduleTypeIds);
                    e.OperationResult.IsShowMessage = true;
                    this.ListView.Refresh();
                    break;
                default:
                    break;
            }
        }
        #endregion
        private readonly string logFormId = "JALMEREN_SPTurnoverGenerateLog";
        #region 方法
        /// <summary>
        /// Loads the BOS_SCHEDULETYPE metadata to get the object type, then evicts the cached
        /// objects of that type for the given ids.
        /// </summary>
        private void CleanScheduleCache(string[] scheduleTypeIds)
        {
            FormMetadata meta = (FormMetadata)MetaDataServiceHelper.Load(this.Context, "BOS_SCHEDULETYPE", true);
            BusinessDataServiceHelper.ClearCache(this.Context, meta.BusinessInfo.GetDynamicObjectType(), scheduleTypeIds);
        }
        /// <summary>
        /// 打开一个子表单
        /// </summary>
        /// <param name="formId"></param>
        private void OpenForm(string formId)
        {
            //打开单据明细界面
            DynamicFormShowParameter parameter = new DynamicFormShowParameter();
            parameter.FormId = formId;
            parameter.ParentPageId = View.PageId;
            parameter.OpenStyle.ShowType = ShowType.NewWindow;

            // The callback refreshes this view when the child form closes.
            this.View.ShowForm(parameter, result =>
            {
                this.View.Refresh();
            });
        }
        /// <summary>
        /// 打开一个列表
        /// </summary>
        /// <param name="formId"></param>
        private void ShowList(string formId)
        {
            // 打开列表
            ListShowParameter listShowParam = new ListShowParameter();
            listShowParam.FormId = formId;

            listShowParam.OpenStyle.ShowType = ShowType.NewWindow;

            this.View.ShowForm(listShowParam);
        }
        /// <summary>
        /// 打开一个子表单
        /// </summary>
        /// <param name="formId"></param>
        private void OpenForm(string formId, bool havaParentPage)
        {
            //打开单据明细界面
            DynamicFormShowParameter parameter = new DynamicFormShowParameter();
            // For the test form id no form is shown and the first selected schedule runs directly;
            // any other id opens in a new window. The view refreshes at the end unless the warning
            // path returns early.
            parameter.FormId = formId;
            if (havaParentPage)
            {
                parameter.ParentPageId = View.PageId;
            }
            parameter.OpenStyle.ShowType = ShowType.NewWindow;
            if (formId == "JALMEREN_SCHEDULETURNOVERPARAMETERS")
            {
                this.isrun = true;
                // Only the first selected id is used, so when three rows are selected only the
                // first row's schedule runs.
                Schedule schedule = ScheduleBusinessServiceHelper.GetScheduleByTypeId(this.Context, this.ScheduleTypeIds[0]);
                if (this.isrun)
                {
                    // A missing schedule, or one without a ScheduleId, is reported as a wrong plan
                    // time and nothing runs.
                    if (schedule != null && !string.IsNullOrEmpty(schedule.ScheduleId))
                    {
                        // IsDebug marks the schedule as a test before RunSchedule executes it
                        // immediately; the cache clear and list reload then show the run's
                        // effects.
                        schedule.IsDebug = true;
                        PaaSScheduleServiceHelper.RunSchedule(this.Context, schedule);
                        CleanScheduleCache(ScheduleTypeIds);
                        this.ListView.Refresh();
                    }
                    else
                    {
                        this.View.ShowWarnningMessage(ResManager.LoadKDString("检测到计划配置的时间不正确，请调整！", "003043000020031", SubSystemType.WEB), "", MessageBoxOptions.Ok, null, MessageBoxType.Notice);
                        return;
                    }
                }
            }
            else
            {
                this.View.ShowForm(parameter, result =>
                {
                });
            }
            this.View.Refresh();
        }
        #endregion
    }
}

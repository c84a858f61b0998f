/*
 * Handles list actions for schedule records. Toolbar clicks store which form to open or which
 * status to set. BeforeDoOperation stores the selected schedule type ids, and AfterDoOperation
 * acts on both once the operation succeeds, so the earlier handlers must have run for the same
 * action. Delete removes the BOS_SCHEDULETYPE records, and a status change writes FSTATUS in
 * T_BAS_SCHEDULEINFO. New and run-test open FormID modally. When the parameter form returns a
 * start|end pair, the first selected schedule runs in debug mode with those dates.
 */
namespace IxbeNo.DE.SCM.Business.PlugIn
{
    using Kingdee.BOS;
    using Kingdee.BOS.Core.DynamicForm;
    using Kingdee.BOS.Core.DynamicForm.Operation;
    using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
    using Kingdee.BOS.Core.List;
    using Kingdee.BOS.Core.List.PlugIn;
    using Kingdee.BOS.Core.Metadata;
    using Kingdee.BOS.Resource;
    using Kingdee.BOS.ServiceHelper;
    using IxbeNo.DE.Common;
    using System;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// 食品材料耗用单自动生成方案列表客户端插件
    /// </summary>
    [Description("食品材料耗用单自动生成方案列表客户端插件")]
    public class ScheduleMatcustList : AbstractListPlugIn
    {
        private string logFormId = "JALMEREN_SPMatCustGenerateLog";
        /// <summary>
        /// Set by the parameter-form callback only when both returned dates parse, and only then
        /// does the schedule run.
        /// </summary>
        protected bool isrun = false;

        /// <summary>
        /// 时间间隔只能是一个月
        /// </summary>
        protected DateTime startDate = DateTime.Now;
        /// <summary>
        /// Both dates are overwritten as out arguments of DateTime.TryParse in the callback and
        /// then formatted into the schedule's parameter string.
        /// </summary>
        protected DateTime endDate = DateTime.Now;
        protected string FormID { get; set; }
        protected Kingdee.BOS.Core.ScheduleStatus TaskStatus { get; set; }
        /// <summary>
        /// Holds the selected FSCHEDULEID_ID values captured in BeforeDoOperation, for use by
        /// delete, status change and run-test.
        /// </summary>
        protected string[] ScheduleTypeIds { get; set; }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                // Both new buttons open the same creation form once NEWSCHEDULED succeeds.
                case "TBSPLITNEW":
                case "TBNEW":
                    this.FormID = "JALMEREN_CREATESCHEDULEMATCUST";
                    break;
                case "TBSETTOREADY": //可用
                    this.TaskStatus = Kingdee.BOS.Core.ScheduleStatus.READY;
                    break;
                case "TBSETTOSTOP": // 停用
                    this.TaskStatus = Kingdee.BOS.Core.ScheduleStatus.STOP;
                    break;
                case "TBLOG":
                    this.ShowList(this.logFormId);
                    break;
                // This button only chooses the parameter form. The schedule runs from the callback
                // when that form returns dates.
                case "TBTEST":
                    this.FormID = "JALMEREN_SCHEDULEMATCUSTPARAMETERS";
                    break;
            }
        }

        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            if (e.Cancel || !e.Result.IsSuccess)
                return;

            switch (e.Operation.FormOperation.Operation.ToUpperInvariant())
            {
                case "DELETE":
                case "RUNTEST":
                case "SETSTATUS":
                    // Delete, run-test and status change need a selection. With none, the
                    // operation is cancelled before it runs.
                    if (e.Ids == null || e.Ids.Length == 0)
                    {
                        base.View.ShowWarnningMessage(ResManager.LoadKDString("没有选择任何数据，请先选择数据！", "003043000017583", Kingdee.BOS.Resource.SubSystemType.SCM, new object[0]));
                        e.Cancel = true;
                        break;
                    }
                    // 获取方案
                    var scheduleTypeIds = this.ListView.SelectedRowsInfo.Select(i => Convert.ToString(i.DataRow["FSCHEDULEID_ID"])).ToArray();
                    // 根据方案拿到方案类型的主键
                    this.ScheduleTypeIds = scheduleTypeIds;
                    break;
            }
            switch (e.Operation.FormOperation.Operation.ToUpperInvariant())
            {
                // Refresh clears the cache for every schedule type id on the current page so that
                // the list reloads them.
                case "REFRESH":
                    if (this.ListView.CurrentPageRowsInfo != null && this.ListView.CurrentPageRowsInfo.Count > 0)
                    {
                        string[] scheduleTypeIds = this.ListView.CurrentPageRowsInfo.Select(i => Convert.ToString(i.DataRow["FSCHEDULEID_ID"])).ToArray();
                        //清空缓存
                        CleanScheduleCache(scheduleTypeIds);
                    }
                    break;
            }
        }

        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            if (e.OperationResult == null || !e.OperationResult.IsSuccess)
                return;

            switch (e.Operation.Operation.ToUpperInvariant())
            {
                case "NEWSCHEDULED":    // 新建计划任务
                    this.OpenForm(this.FormID, true);
                    break;
                case "DELETE":      // 删除
                    var metadata = MetaDataServiceHelper.Load(this.Context, "BOS_SCHEDULETYPE", true) as FormMetadata;
                    // Deletes the schedule type records by the ids captured in BeforeDoOperation.
                    BusinessDataServiceHelper.Delete(this.Context, metadata.BusinessInfo, ScheduleTypeIds);
                    break;
                case "RUNTEST":     // 立即执行
                    this.OpenForm(this.FormID, true);
                    break;
                // The status is written as the decimal value of TaskStatus (the "D" format) for
                // every captured id. Their cache is then cleared before the list refresh.
                case "SETSTATUS":   // 状态变更操作
                    // 更新方案调度数据的状态
                    BusinessDataServiceHelper.SetState(this.Context, "T_BAS_SCHEDULEINFO", "FSTATUS", this.TaskStatus.ToString("D"), "FSCHEDULETYPEID", this.ScheduleTypeIds);
                    //清空缓存
                    this.CleanScheduleCache(ScheduleTypeIds);
                    e.OperationResult.IsShowMessage = true;
                    this.View.Refresh();
                    break;
            }
        }

        /// <summary>
        /// Loads the BOS_SCHEDULETYPE metadata to get the data object type whose cached entries for
        /// the given ids are cleared.
        /// </summary>
        private void CleanScheduleCache(string[] scheduleTypeIds)
        {
            //清空缓存
            var metadata = MetaDataServiceHelper.Load(this.Context, "BOS_SCHEDULETYPE", true) as FormMetadata;
            BusinessDataServiceHelper.ClearCache(this.Context, metadata.BusinessInfo.GetDynamicObjectType(), scheduleTypeIds);
        }

        private void OpenForm(string formId)
        {
            var vp = new DynamicFormShowParameter();
            vp.FormId = formId;
            vp.ParentPageId = this.View.PageId;
            vp.OpenStyle.ShowType = ShowType.Modal;
            this.View.ShowForm(vp, result =>
            {
                this.View.Refresh();
            });
        }


        /// <summary>
        /// Opens the form as a modal list with no close callback.
        /// </summary>
        private void ShowList(string formId)
        {
            var viewParam = new ListShowParameter
            {
                FormId = formId,
                OpenStyle =
                {
                    ShowType = ShowType.Modal
                }
            };
            this.View.ShowForm(viewParam);
        }

        /// <summary>
        /// Opens formId modally, as a child of this page when havaParentPage is true. On close, the
        /// callback handles the parameter form's result and refreshes the list.
        /// </summary>
        private void OpenForm(string formId, bool havaParentPage)
        {
            var vp = new DynamicFormShowParameter();
            vp.FormId = formId;
            if (havaParentPage)
            {
                vp.ParentPageId = this.View.PageId;
            }
            vp.OpenStyle.ShowType = ShowType.Modal;
            this.View.ShowForm(vp, result =>
            {
                //关闭后返回
                //获取方案
                //yyyy-MM-dd|yyyy-MM-dd
                if (formId == "JALMEREN_SCHEDULEMATCUSTPARAMETERS")
                {
                    if (result.ReturnData != null)
                    {
                        // The result is expected as "yyyy-MM-dd|yyyy-MM-dd". Only a two-part
                        // string whose parts both parse sets isrun.
                        var dtStr = result.ReturnData.ToString().Split('|');
                        if (dtStr.Length == 2)
                        {
                            if (DateTime.TryParse(dtStr[0], out startDate))
                                if (DateTime.TryParse(dtStr[1], out endDate))
                                    this.isrun = true;
                        }
                    }
                    else
                    {
                        // A close without return data turns running off.
                        this.isrun = false;
                    }

                    // Only the first selected schedule type id is used, even when several rows
                    // were selected.
                    var schedule = ScheduleBusinessServiceHelper.GetScheduleByTypeId(this.Context, this.ScheduleTypeIds[0]);
                    if (isrun)
                    {
                        if (schedule != null && !string.IsNullOrEmpty(schedule.ScheduleId))
                        {
                            // 设置方案为调试方式运行
                            schedule.IsDebug = true;
                            // The dates are re-formatted as yyyy-MM-dd and joined with '|' to form
                            // the schedule's Parameters.
                            schedule.Parameters = string.Format("{0}|{1}", startDate.ToString("yyyy-MM-dd"), endDate.ToString("yyyy-MM-dd"));

                            PaaSScheduleServiceHelper.RunSchedule(this.Context, schedule);
                            //清空缓存
                            this.CleanScheduleCache(this.ScheduleTypeIds);
                            this.View.Refresh();
                        }
                        else
                        {
                            this.View.ShowWarnningMessage(ResManager.LoadKDString("检测到计划配置的时间不正确，请调整！", "003043000020031", Kingdee.BOS.Resource.SubSystemType.SCM, new object[0]));
                            // The warning path returns before the refresh below, while every other
                            // path ends with that refresh.
                            return;
                        }
                    }
                }


                this.View.Refresh();
            });
        }
    }
}

/*
 * Drives a list of scheduled data-clearing tasks: toolbar clicks pick which form to open or which
 * status to set, and list operations act on the schedule type IDs of the selected rows.
 * BarItemClick runs before the matching operation and stores FormID or TaskStatus in properties
 * that AfterDoOperation reads later. BeforeDoOperation saves the selected rows' schedule type IDs
 * into ScheduleTypeIds so they are still available after the server step. Delete removes the
 * schedule type records, and set-status writes the status and then clears the server cache. The
 * test run opens an exec form and passes the date range it returns to each selected schedule,
 * which then runs in debug mode.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;
using System.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Bill;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 数据清洗列表菜单生成插件
    /// </summary>
    [Description("数据清洗列表菜单生成插件")]
    public class ScheduledReportDataClear : AbstractListPlugIn
    {

        /// <summary>
        /// 开始日期
        /// </summary>
        protected DateTime startDate = DateTime.MinValue;
        /// <summary>
        /// 结束日期
        /// </summary>
        protected DateTime endDate = DateTime.MaxValue;

        /// <summary>
        /// Remembers whether the last exec-form result gave a valid date range. It is reset on
        /// every exec-form callback.
        /// </summary>
        protected bool isrun = false;  // 记录本次
        public ScheduledReportDataClear()
        {

        }
        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="e"></param>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

        }

        /// <summary>
        /// Set only by BarItemClick and read by AfterDoOperation and OpenForm, so it keeps the last
        /// chosen form between clicks until another new or test click replaces it.
        /// </summary>
        protected string FormID { get; set; }

        #region 方法
        /// <summary>
        /// 任务状态
        /// </summary>
        protected ScheduleStatus TaskStatus { get; set; }

        /// <summary>
        /// 任务类型ids
        /// </summary>
        protected string[] ScheduleTypeIds { get; set; }
        #endregion
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            // Keys are upper-cased first, so the key's letter case does not matter; any other key
            // leaves FormID and TaskStatus as they were.
            switch (e.BarItemKey.ToUpperInvariant())
            {

                case "TBNEW":
                case "TBSPLITNEW":
                    FormID = "JALMEREN_ReportDataClearAdd";
                    break;
                // TaskStatus is read only by the SETSTATUS branch of AfterDoOperation, which
                // writes it to every selected schedule.
                case "TBSETTOREADY":
                    TaskStatus = ScheduleStatus.Ready;
                    break;
                case "TBSETTOSTOP":
                    TaskStatus = ScheduleStatus.Pause;
                    break;
                case "TBTEST":
                    FormID = "JALMEREN_ReportDataClearExec";
                    break;



            }
        }

        /// <summary>
        /// Runs before the server operation, so the IDs it stores here are the ones
        /// AfterDoOperation and the exec-form callback act on.
        /// </summary>
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            // A cancel or failure from the base step or another plug-in ends the checks here, and
            // ScheduleTypeIds keeps its earlier value.
            if (e.Cancel || !e.Result.IsSuccess)
            {
                return;
            }
            if (e.Operation.FormOperation.Operation.ToUpperInvariant() == "DELETE" || e.Operation.FormOperation.Operation.ToUpperInvariant() == "RUNTEST"
               || e.Operation.FormOperation.Operation.ToUpperInvariant() == "SETSTATUS")
            {
                // Delete, test run and set-status all need at least one selected row; with none
                // the operation is cancelled before any IDs are stored.
                if (e.Ids == null || e.Ids.Length == 0)
                {
                    this.View.ShowWarnningMessage(ResManager.LoadKDString("没有选择任何数据，请先选择数据！", "003043000017583", Kingdee.BOS.Resource.SubSystemType.FIN));
                    e.Cancel = true;
                    return;
                }
                //获取已选中记录的计划任务类型ID集合
                ScheduleTypeIds = ListView.SelectedRowsInfo.Select(i => Convert.ToString(i.DataRow["FSCHEDULEID_ID"])).ToArray();
            }
            // 单表刷新直接把ListView缓存进行清理
            if (e.Operation.FormOperation.Operation.ToUpperInvariant() == "REFRESH" && ListView.CurrentPageRowsInfo != null && ListView.CurrentPageRowsInfo.Count > 0)
            {
                // Refresh clears only the cache entries of the rows on the current page, and only
                // when that page has rows.
                string[] ids = ListView.CurrentPageRowsInfo.Select(i => Convert.ToString(i.DataRow["FSCHEDULEID_ID"])).ToArray();
                CleanScheduleCache(ids);
            }
        }
        /// <summary>
        /// 服务端操作之后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            // 如果操作失败,则返回
            if (e.OperationResult == null || !e.OperationResult.IsSuccess)
            {
                return;
            }
            // Each branch acts on the IDs and values saved before the operation, so a changed
            // selection in between has no effect here.
            switch (e.Operation.Operation.ToUpperInvariant())
            {
                // The new and test operations both open whichever form BarItemClick last stored in
                // FormID.
                case "NEWSCHEDULED":
                    this.OpenForm(FormID, true);
                    break;
                case "DELETE":
                    // The list rows are deleted by the operation itself, and this step also
                    // removes the matching schedule type records by the IDs saved in
                    // BeforeDoOperation.
                    FormMetadata formMetadata = MetaDataServiceHelper.Load(this.Context, "BOS_SCHEDULETYPE", true) as FormMetadata;
                    //删除筛选出对应的任务日程类型ID，对应删除任务日程类型表中数据
                    BusinessDataServiceHelper.Delete(this.Context, formMetadata.BusinessInfo, ScheduleTypeIds);
                    break;
                case "RUNTEST":
                    this.OpenForm(FormID, true);
                    break;
                case "SETSTATUS":
                    // Writes the status as its integer value formatted with "D", for example 3
                    // becomes "3", into FSTATUS of every row whose FSCHEDULETYPEID is among the
                    // selected IDs.
                    BusinessDataServiceHelper.SetState(this.Context, "T_BAS_SCHEDULEINFO", "FSTATUS", ((int)TaskStatus).ToString("D"), "FSCHEDULETYPEID", ScheduleTypeIds);
                    //设置日程任务状态之后,自动清理缓存, 以保证可以取到最新的数据
                    this.CleanScheduleCache(ScheduleTypeIds);
                    // Clearing the cache before refreshing the list makes the new status appear
                    // instead of the cached one.
                    e.OperationResult.IsShowMessage = true;
                    this.ListView.Refresh();
                    break;
            }
        }

        /// <summary>
        /// 清理服务端的缓存
        /// </summary>
        /// <param name="scheduleTypeIds"></param>
        private void CleanScheduleCache(string[] scheduleTypeIds)
        {
            // Uses the same BOS_SCHEDULETYPE metadata as delete, so the cache is cleared for the
            // schedule type object type by ID.
            FormMetadata metadata = MetaDataServiceHelper.Load(this.Context, "BOS_SCHEDULETYPE", true) as FormMetadata;

            //清理任务任务缓存
            BusinessDataServiceHelper.ClearCache(this.Context, metadata.BusinessInfo.GetDynamicObjectType(), scheduleTypeIds);
        }

        private void LoadTaskType()
        {
            ComboField taskTypeField = this.View.BillBusinessInfo.GetField("FExecProcedureName") as ComboField;
            taskTypeField.GetEnumItemName(this.Model.GetValue("FExecProcedureName"));
            this.Model.SetValue("FExecProcedureName", "22222");
        }

        /// <summary>
        /// Reads every row and column of DataClear_DTS_Task with no filter.
        /// </summary>
        private DynamicObjectCollection GetBossReportUpType(Context ctx)
        {
            string sql = "select * from DataClear_DTS_Task";
            return DBUtils.ExecuteDynamicObject(ctx, sql);
        }


        #region 私有方法

        /// <summary>
        /// 打开表单
        /// </summary>
        /// <param name="formId">表单ID</param>
        /// <param name="havaParentPage">已自己为所有者打开页面</param>
        private void OpenForm(string formId, bool havaParentPage)
        {
            DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
            showParameter.FormId = formId;
            // With a parent page ID the opened form belongs to this list page, which both call
            // sites request.
            if (havaParentPage)
            {
                showParameter.ParentPageId = this.View.PageId;
            }
            // The show type is chosen from the FormID property, while the callback tests the
            // formId argument; both call sites pass FormID, so the two checks agree.
            if (FormID == "JALMEREN_ReportDataClearExec")
            {
                //打开整页显示的Modal窗口
                showParameter.OpenStyle.ShowType = ShowType.Modal;
            }
            else
            {
                //新标签页打开表单
                showParameter.OpenStyle.ShowType = ShowType.MainNewTabPage;
            }
            this.View.ShowForm(showParameter, (result) =>
            {

                // Only the exec form returns a date range; for other forms the callback just
                // refreshes the view.
                if (formId == "JALMEREN_ReportDataClearExec")
                {
                    if (result.ReturnData != null)
                    {
                        isrun = false;
                        // The return must be exactly two parts: "x|y" gives two and can run, while
                        // text with no "|" gives one and "a|b|c" gives three, so isrun stays false
                        // in both cases.
                        string[] parms = result.ReturnData.ToString().Split('|');
                        if (parms.Length == 2)
                        {
                            // Both dates must parse, or isrun stays false. A parse failure
                            // does not reuse an earlier successful run.
                            if (DateTime.TryParse(parms[0], out startDate) && DateTime.TryParse(parms[1], out endDate))
                            {
                                isrun = true;
                            }
                        }
                    }
                    else
                    {
                        isrun = false;
                    }
                    // 当有任务执行
                    if (isrun && ScheduleTypeIds != null && ScheduleTypeIds.Length > 0)
                    {
                        for (int i = 0; i < ScheduleTypeIds.Length; i++)
                        {
                            // Each selected schedule type is looked up in turn; those before a
                            // missing one have already run when the loop stops.
                            Schedule schedule = ScheduleBusinessServiceHelper.GetScheduleByTypeId(this.Context, ScheduleTypeIds[i]);
                            if (schedule != null && !string.IsNullOrEmpty(schedule.ScheduleId))
                            {
                                schedule.IsDebug = true;
                                // Both dates are sent in yyyy-MM-dd form joined by "|", so any
                                // time-of-day in the returned text is dropped.
                                schedule.Parameters = string.Format("{0}|{1}", startDate.ToString("yyyy-MM-dd"), endDate.ToString("yyyy-MM-dd"));
                                PaaSScheduleServiceHelper.RunSchedule(this.Context, schedule);
                            }
                            else
                            {
                                this.View.ShowWarnningMessage(ResManager.LoadKDString("检测到计划配置的时间不正确，请调整！", "003043000020031", Kingdee.BOS.Resource.SubSystemType.FIN));
                                // This return also skips the cache clearing, the list refresh and
                                // the final View.Refresh below.
                                return;
                            }
                        }
                        //修改了单据体的数据，相当于更新了单据体， 需要删除缓存
                        this.CleanScheduleCache(this.ScheduleTypeIds);
                        this.ListView.Refresh();
                    }
                }
                // Runs on every close of a form opened here, unless the loop above returned early.
                this.View.Refresh();
            });
        }
        #endregion
    }
}

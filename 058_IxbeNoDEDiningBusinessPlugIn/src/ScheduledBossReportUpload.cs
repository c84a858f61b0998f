/*
 * Drives the boss-report upload schedule list. On load it checks a terms-read flag and may replace
 * the list with a terms form. Toolbar clicks choose which form FormID names, and list operations
 * act on the schedule types behind the selected rows. BeforeDoOperation captures the selected
 * rows' schedule type ids into ScheduleTypeIds, which AfterDoOperation then uses to delete those
 * schedules, set their status or run them. Running goes through OpenForm: a modal dialog returns a
 * date range, and its callback runs each selected schedule in debug mode with that range as
 * parameters.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 老板报表上传列表菜单生成插件
    /// </summary>
    [Description("老板报表上传列表菜单生成插件")]
    public class ScheduledBossReportUpload : AbstractListPlugIn
    {

        #region 内部成员
        /// <summary>
        /// Set only by the modal date-range dialog callback; true only when the latest dialog
        /// returned a valid date range.
        /// </summary>
        protected bool isrun;
        /// <summary>
        /// Last parsed range. DateTime.TryParse writes these even when parsing fails, so they are
        /// only used once isrun is true, which needs both parses to succeed.
        /// </summary>
        protected DateTime startDate = DateTime.MinValue;
        protected DateTime endDate = DateTime.MaxValue;
        #endregion
        public override void OnLoad(EventArgs e)
        {
            // Runs before base.OnLoad. When the terms are unread, it opens the terms form and
            // closes this list view.
            CheckTermsStatu();
            base.OnLoad(e);
        }
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
        }

        #region 属性
        /// <summary>
        /// Set by toolbar clicks or by CheckTermsStatu, then read by AfterDoOperation and OpenForm,
        /// so the click must come before the operation it belongs to.
        /// </summary>
        protected string FormID { set; get; }
        protected ScheduleStatus TaskStatus { set; get; }
        protected string[] ScheduleTypeIds { set; get; }
        #endregion

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            // Only records which form to open. The form itself opens after the matching operation
            // succeeds.
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBSPLITNEW":
                case "TBNEW":
                    this.FormID = "DE_BossReportUploadAdd";
                    break;
                case "TBTEST":
                    this.FormID = "DE_BossReportUpload";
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
                // Setting e.Cancel stops the operation, and ScheduleTypeIds keeps whatever an
                // earlier operation stored.
                if (e.Ids == null || e.Ids.Length == 0)
                {
                    this.View.ShowWarnningMessage(ResManager.LoadKDString("没有选择任何数据，请先选择数据！", "003043000017583", SubSystemType.STK));
                    e.Cancel = true;
                    return;
                }
                // Ids are read from the rows' FSCHEDULEID_ID column, not from e.Ids.
                // AfterDoOperation uses this array for DELETE and SETSTATUS, and the RUNTEST
                // dialog callback uses it too.
                this.ScheduleTypeIds = this.ListView.SelectedRowsInfo.Select(i => Convert.ToString(i.DataRow["FSCHEDULEID_ID"])).ToArray();
            }

            if (e.Operation.FormOperation.Operation.ToUpperInvariant() == "REFRESH"
                && this.ListView.CurrentPageRowsInfo != null
                && this.ListView.CurrentPageRowsInfo.Count > 0)
            {
                string[] scheduleTypeIds = this.ListView.CurrentPageRowsInfo.Select(i => Convert.ToString(i.DataRow["FSCHEDULEID_ID"])).ToArray();

                // Clears cached schedule type objects only for rows on the current page, before
                // the refresh reloads them.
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
                    this.OpenForm(FormID, true);
                    break;
                case "DELETE":
                    // Once the list's own DELETE has succeeded, the BOS_SCHEDULETYPE records with
                    // the same ids are deleted here as a separate step.
                    FormMetadata scheduleMetadata = MetaDataServiceHelper.Load(this.Context, "BOS_SCHEDULETYPE", true) as FormMetadata;
                    BusinessDataServiceHelper.Delete(this.Context, scheduleMetadata.BusinessInfo, this.ScheduleTypeIds);
                    break;
                case "RUNTEST":
                    #region 立即执行任务
                    // Opens whatever form FormID names. The date-range handling in the callback
                    // applies only when that form is DE_BossReportUpload.
                    this.OpenForm(FormID, true);
                    #endregion
                    break;
                case "SETSTATUS":
                    #region 设置执行过渡状态

                    // ToString("D") writes the enum's numeric value into FSTATUS of every
                    // T_BAS_SCHEDULEINFO row whose FSCHEDULETYPEID is among the captured ids. The
                    // cache is cleared afterwards so the refreshed list reads the new status.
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

        #region 老板报表上传定时任务 - 列表插件
        private void CleanScheduleCache(string[] scheduleTypeIds)
        {
            // Loads BOS_SCHEDULETYPE metadata to get the object type whose cached instances for
            // the given ids are cleared.
            FormMetadata scheduleMetadata = MetaDataServiceHelper.Load(this.Context, "BOS_SCHEDULETYPE", true) as FormMetadata;
            BusinessDataServiceHelper.ClearCache(
                this.Context,
                scheduleMetadata.BusinessInfo.GetDynamicObjectType(),
                scheduleTypeIds);
        }

        private void CheckTermsStatu()
        {
            // Reads the terms-status row for BossReportUpLoadTerms. If no row comes back, only a
            // warning is shown and the list stays open.
            string sql = "select top 1 * from  T_DE_TERMREADSTATUS where FtermName='BossReportUpLoadTerms'";
            DynamicObjectCollection res = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(this.Context, sql);
            if (res == null || res.Count <= 0)
            {
                this.View.ShowWarnningMessage(ResManager.LoadKDString("获取阅读协议信息失败！", "003043000020031", SubSystemType.STK));
                return;
            }

            string ResTr = res[0]["FreadStatus"].ToString();
            // A FreadStatus of "0" counts as unread. FormID is set before OpenForm, so the terms
            // form opens floating without a parent page, and then this list closes.
            if (ResTr == "0")
            {
                this.FormID = "DE_BossReportUploadTerm";
                this.OpenForm("DE_BossReportUploadTerm", false);
                this.View.Close();
            }
        }

        private void LoadTaskType()
        {
            ComboField field = View.BillBusinessInfo.GetField("FTASKTYPE") as ComboField;
            field.GetEnumItemName(Model.GetValue("FTASKTYPE"));
            this.Model.SetValue("FTASKTYPE", "22222");
        }
        private DynamicObjectCollection GetBossReportUpType(Context ctx)
        {
            string sql = "select * from  T_DE_BossReportUpDTS";
            return Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(ctx, sql);
        }

        private void OpenForm(string formId, bool havaParentPage)
        {
            DynamicFormShowParameter formParam = new DynamicFormShowParameter();
            formParam.FormId = formId;
            
            if (havaParentPage == true)
            {
                formParam.ParentPageId = this.View.PageId;
            }
            // The show style follows the FormID property, while the callback checks the formId
            // argument. On the RUNTEST path they match because FormID itself is passed in.
            if (FormID == "DE_BossReportUpload") 
            {
                formParam.OpenStyle.ShowType = ShowType.Modal;
            }
            else 
            {
                formParam.OpenStyle.ShowType = ShowType.Floating;
            }
            this.View.ShowForm(
                formParam,
                delegate(FormResult result)
                {
                    if (formId == "DE_BossReportUpload")
                    {
                        if (result.ReturnData != null)
                        {
                            // ReturnData must be "start|end" with exactly two parseable dates,
                            // e.g. "2024-01-01|2024-01-31"; anything else sets isrun to false.
                            isrun = false;
                            string[] str = result.ReturnData.ToString().Split('|');
                            if (str.Length == 2
                                && DateTime.TryParse(str[0], out startDate)
                                && DateTime.TryParse(str[1], out endDate))
                            {
                                isrun = true;
                            }
                        }
                        else 
                        {
                            isrun = false;
                        }
                        // If isrun is false or no ids were captured, no schedule runs and control
                        // goes straight to the view refresh.
                        if (isrun && ScheduleTypeIds != null && ScheduleTypeIds.Length > 0)
                        {
                            for (int i = 0; i < ScheduleTypeIds.Length; i++)
                            {
                                Schedule schedule = ScheduleBusinessServiceHelper.GetScheduleByTypeId(this.Context, ScheduleTypeIds[i]);
                                if (schedule != null && !string.IsNullOrEmpty(schedule.ScheduleId))
                                {
                                    schedule.IsDebug = true;
                                    // Dates lose their time part here: a returned start of
                                    // "2024-01-05 13:00" becomes "2024-01-05" in the schedule
                                    // parameters.
                                    schedule.Parameters = string.Format("{0}|{1}", startDate.ToString("yyyy-MM-dd"), endDate.ToString("yyyy-MM-dd"));
                                    PaaSScheduleServiceHelper.RunSchedule(this.Context, schedule);
                                }
                                else
                                {
                                    // Returning here stops at the first schedule lacking a
                                    // ScheduleId. Schedules before it have already run, and the
                                    // cache clear, list refresh and view refresh below are all
                                    // skipped.
                                    this.View.ShowWarnningMessage(ResManager.LoadKDString("检测到计划配置的时间不正确，请调整！", "003043000020031", SubSystemType.STK));
                                    return;
                                }
                            }
                            this.CleanScheduleCache(this.ScheduleTypeIds);
                            this.ListView.Refresh();
                        }
                    }
                    // Runs whenever a form opened through OpenForm closes, whatever it returned.
                    this.View.Refresh();
                }
            );
        }

        #endregion
    }
}

/*
 * Drives a message template bill that hosts two child pages inside its own panels: a message body
 * page in "FPanelBaseInfo" and an optional condition page in "FPanelCondition". The child page ids
 * live in MsgFormPageId and ConditionFormPageId; ShowChildForm creates new ids, CloseForm closes
 * old pages, and most other handlers look the child views up again by these ids. Binding data or
 * choosing a message object reopens the body page. Saving checks and saves the body page before
 * the bill's own save. Toolbar clicks and operations are gated on the child pages' loaded and
 * dirty state, enabled or disabled from the FRun value, and can start a manual warning run or open
 * the run log.
 */
using System;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Core.Warn;
using Kingdee.BOS.Core.Warn.Enums;
using Kingdee.BOS.Core.Warn.Message;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// Bill plug-in for the message template form; it keeps no data of its own apart from the two
    /// child page ids and a run flag.
    /// </summary>
    public class CRMMessageEdit : AbstractBillPlugIn
    {
        //预警对象分录
        private const string VarEntity = "FVarEntity";
        /// <summary>
        /// Name and key columns of the variable entry; FillVarEntity writes one row per source form
        /// field into them.
        /// </summary>
        private const string VarNameKey = "FVarName";
        private const string VarKey = "FVarKey";
        /// <summary>
        /// Key of the message object field, whose value is a base-data object with an "Id"; that id
        /// is the form used as the body page's data source.
        /// </summary>
        private const string smsObject = "FSmsObject";

        private const string WCPKId = "FWCPKId";
        /// <summary>
        /// Key of the field holding the template's primary key; RefleshMsgForm passes it to the
        /// body page and ClickEnable loads the WarnMessageSetting with it.
        /// </summary>
        private const string CRMMSGID = "FCRMMSGID";
        private const string WarnCycle = "FWarnCycle"; //预警周期

        /// <summary>
        /// Page ids of the hosted child views; they stay null until ShowChildForm first opens each
        /// page, and every later open replaces the id with a new GUID.
        /// </summary>
        private string ConditionFormPageId;
        private string MsgFormPageId;
        /// <summary>
        /// Set just before ManualRunSchedule and cleared in its finally block, so it only blocks a
        /// second TBEXCUTE click while a run call is still in progress.
        /// </summary>
        private bool isManualRuning = false;//手工调度的标志位

        public override void OnBillInitialize(BillInitializeEventArgs e)
        {
            base.OnBillInitialize(e);
            // The delegate is stored in the open parameters under "ChangedAction", so any page
            // that can reach these parameters can invoke it with a selection of entities.
            Action<string[]> change = (selectEntities) =>
            {
                // Records the latest selection first, so it is stored even when no body page is
                // open.
                this.View.OpenParameter.SetCustomParameter("selectEntities", selectEntities);

                if (!string.IsNullOrEmpty(this.MsgFormPageId))
                {
                    IDynamicFormView v = this.View.GetView(this.MsgFormPageId);
                    if (v is IBillView)
                    {
                        // Republishes the current condition page id before UnSubmit runs on the
                        // body page; the same pairing appears in AfterDoOperation for DoNothing.
                        this.View.OpenParameter.SetCustomParameter("ConditionFormPageId", ConditionFormPageId);
                        v.InvokeFormOperation(FormOperationEnum.UnSubmit);
                        // Sent synchronously here, while AfterDoOperation sends the same action
                        // asynchronously.
                        this.View.SendDynamicFormAction(v); //发送到前台刷新
                    }
                }
            };
            //页面间传递的参数
            this.View.Model.OpenParameter.SetCustomParameter("ChangedAction", change);

        }

        #region 变量初始化
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Only a change of the message object to a non-blank value reopens the body page;
            // e.NewValue is then used as the source form id.
            if (IsProcessWarnObjectValueChanged(e))
            {
                //填充模板正文
                this.FillMsgForm(e.NewValue.ToString(), null);
            }
            else
            {
                // Every other change, including clearing the message object, resets the model's
                // dirty flag, so ordinary edits on this bill do not mark it as changed.
                this.View.Model.DataChanged = false;
            }
            // The "FSmsObjectTbName" field is redrawn after every change to it, independent of the
            // branch above.
            if (e.Key.ToString() == "FSmsObjectTbName")
            {
                this.View.UpdateView("FSmsObjectTbName");
            }
        }

        /// <summary>
        /// 创建数据源为单据的模板条件界面
        /// </summary>
        /// <param name="strFormId"></param>
        /// <param name="strPKId"></param>
        private void FillConditionForm(string strFormId, string strPKId, bool isCopy = false)
        {
            // Without a message object there is nothing to build conditions on, so no page is
            // closed or opened.
            object valueObj = this.View.Model.GetValue(smsObject);
            if (valueObj == null)
            {
                return;
            }
            string tmpFormId = string.Empty;
            WarnForm warnFormInfo = null;
            //找预警来源单据的预警配置表单
            if (!StringUtils.IsEmpty(strFormId))
            {
                FormMetadata formMetadata = GetFormMetadata(strFormId);
                // The source form is read as a WarnForm so that both its ConditionForm and its
                // DataSourceId can be used.
                warnFormInfo = (WarnForm)formMetadata.BusinessInfo.GetForm();
                tmpFormId = warnFormInfo.ConditionForm;
            }
            //找不到直接使用默认条件界面
            if (StringUtils.IsEmpty(tmpFormId))
            {
                // Empty strFormId, or a WarnForm with no ConditionForm, falls back to
                // "BAS_WarnCondition", with an empty data source id when no metadata was read.
                tmpFormId = "BAS_WarnCondition";
            }
            string dataSourceId = string.Empty;
            if (warnFormInfo != null)
            {
                dataSourceId = warnFormInfo.DataSourceId;
            }
            //关闭之前的条件界面
            CloseForm(this.ConditionFormPageId);
            //新弹出一个页面
            this.ShowChildForm(strFormId, strPKId, dataSourceId, tmpFormId, "FPanelCondition", isCopy);
        }

        /// <summary>
        /// Does nothing when no view is registered under the id. Otherwise it refreshes and closes
        /// the child view, then pushes the close to the client.
        /// </summary>
        private void CloseForm(string formPageId)
        {
            IDynamicFormView v = this.View.GetView(formPageId);
            if (v != null)
            {
                v.UpdateView();
                v.Close();
                this.View.SendDynamicFormAction(v);//发送到前台刷新
            }
        }

        /// <summary>
        /// 创建数据源为单据的模板正文界面
        /// </summary>
        /// <param name="strFormId"></param>
        /// <param name="strPKId"></param>
        private void FillMsgForm(string strFormId, string strPKId, bool isCopy = false)
        {
            // Same guard as FillConditionForm: nothing happens until a message object is set, even
            // when strFormId is supplied.
            object valueObj = this.View.Model.GetValue(smsObject);
            if (valueObj == null)
            {
                return;
            }
            string tmpFormId = string.Empty;
            //找预警来源单据的预警配置表单
            Form oper = null;
            // The body page is always "DE_CRM_MessageSet"; only its data source varies.
            string weChartFormId = "DE_CRM_MessageSet";
            if (!string.IsNullOrWhiteSpace(strFormId))
            {
                FormMetadata formMetadata = GetFormMetadata(strFormId);
                oper = formMetadata.BusinessInfo.GetForm();
                // The source form's key becomes the body page's "FObjectTypeId"; for a blank
                // strFormId it stays empty and metadata is not read.
                tmpFormId = oper.Key;
            }
            //关闭之前的模板界面
            CloseForm(this.MsgFormPageId);
            //新弹出一个页面
            this.ShowChildForm(strFormId, strPKId, tmpFormId, weChartFormId, "FPanelBaseInfo", isCopy);
        }

        /// <summary>
        /// 弹出子表单
        /// </summary>
        /// <param name="strFormId"></param>
        /// <param name="strPKId"></param>
        /// <param name="dataSourceId"></param>
        /// <param name="childFormId"></param>
        /// <param name="tagetKey"></param>
        /// <param name="isCopy"></param>
        private void ShowChildForm(string strFormId, string strPKId, string dataSourceId, string childFormId, string tagetKey, bool isCopy = false)
        {
            // Builds one child page hosted inside this bill. The tagetKey decides which page id
            // field is overwritten, so callers close the previous page first to avoid leaving an
            // orphan.
            BillShowParameter showParam = new BillShowParameter();
            showParam.Status = this.View.OpenParameter.Status;
            // With no primary key the child opens as a new record, whatever this bill's status is;
            // otherwise it inherits this bill's status, for example EDIT, and loads strPKId.
            if (StringUtils.IsEmpty(strPKId))
            {
                showParam.Status = OperationStatus.ADDNEW;
            }
            showParam.PKey = strPKId;
            showParam.FormId = childFormId;
            showParam.CustomParams.Add("FObjectTypeId", dataSourceId);
            // Passes the source form id under the same "FSmsObject" key used by this bill's own
            // field.
            showParam.CustomParams.Add(smsObject, strFormId);
            showParam.OpenStyle.ShowType = ShowType.InContainer;
            showParam.OpenStyle.TagetKey = tagetKey;
            if (isCopy)
            {
                // The copy flag is only added when true, so child pages see either "true" or no
                // entry at all.
                showParam.CustomParams.Add("isCopy", "true");
            }
            // Any target other than "FPanelBaseInfo" is treated as the condition page, which also
            // publishes its page id and form id through this bill's open parameters.
            if (tagetKey == "FPanelBaseInfo")
            {
                MsgFormPageId = Guid.NewGuid().ToString();
                showParam.PageId = MsgFormPageId;
            }
            else
            {
                ConditionFormPageId = Guid.NewGuid().ToString();
                showParam.PageId = ConditionFormPageId;
                this.View.OpenParameter.SetCustomParameter("ConditionFormPageId", ConditionFormPageId);
                this.View.OpenParameter.SetCustomParameter("ConditionFormId", childFormId);
                showParam.Caption = ResManager.LoadKDString("模板条件", "016108000001076", SubSystemType.BASE); // 过滤条件
            }

            this.View.ShowForm(showParam);
        }

        /// <summary>
        /// 判断数据源值是否改变
        /// 如果是改变，则需要将以前创建的界面关闭
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private bool IsProcessWarnObjectValueChanged(DataChangedEventArgs e)
        {
            // True only for the message object field with a value that is not null, empty or
            // whitespace.
            return e.Field.Key == smsObject
                   && !ObjectUtils.IsNullOrEmptyOrWhiteSpace(e.NewValue);
        }

        /// <summary>
        /// 填充预警对象变量
        /// </summary>
        /// <param name="strFormId"></param>
        private void FillVarEntity(string strFormId)
        {
            // Removes the existing rows first so the entry holds exactly one row per field of the
            // current source form.
            this.View.Model.DeleteEntryData(VarEntity); //删除原来的分录数据
            FormMetadata formMetadata = GetFormMetadata(strFormId);
            foreach (Field f in formMetadata.BusinessInfo.GetFieldList())
            {
                int index = AddNewRowToEntity(VarEntity);
                // The field's display name is taken in the current user's locale.
                this.View.Model.SetValue(VarNameKey, f.Name[base.Context.UserLocale.LCID], index);
                this.View.Model.SetValue(VarKey, f.Key, index);
            }
            this.View.UpdateView(VarEntity); //更新界面的数据
        }

        #endregion

        #region 保存时校验
        /// <summary>
        /// 保存前的校验
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            // Validation runs before the child save, and the child save before the base save. When
            // the check fails, the bill's own base save handler is not called either.
            if (!this.CheckChildInput(e))
            {
                return;
            }
            this.BeforeSaveChildForm(MsgFormPageId);
            base.BeforeSave(e);
        }

        private bool CheckChildInput(BeforeSaveEventArgs e)
        {
            // The body page is checked only while it is open. When it is not, this returns false
            // without setting Cancel, so BeforeSave skips both the child save and the base call.
            IDynamicFormView msgFormView = this.View.GetView(this.MsgFormPageId);
            if (msgFormView != null)
            {
                // A null "FContent" is checked as an empty string rather than skipped.
                string content = msgFormView.Model.GetValue("FContent") == null ? "" : msgFormView.Model.GetValue("FContent").ToString();
                string errField;
                string messageStr;
                // The variable list is whatever the body page stored under "veriablelist"; an
                // absent or differently typed value becomes null through the "as" cast.
                List<WarnMessageVeriable> veriablelist = msgFormView.Model.OpenParameter.GetCustomParameter("veriablelist") as List<WarnMessageVeriable>;
                DynamicTextPlugInHelper dtHelper = new DynamicTextPlugInHelper(msgFormView, veriablelist);
                //检查文本域正文是否符合规范
                bool rtnCheck = dtHelper.CheckDynamicText(content, ResManager.LoadKDString("正文", "016108000001077", SubSystemType.BASE), out errField, out messageStr);
                if (!rtnCheck)
                {
                    // Cancelling here stops the whole bill save; the helper's error field and
                    // message are shown to the user.
                    e.Cancel = true;
                    this.View.ShowErrMessage(messageStr, errField, Kingdee.BOS.Core.DynamicForm.MessageBoxType.Notice);
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Saves the child view through its own Save operation, so the child's own save rules
        /// apply. Blank ids and views that are not bills are skipped.
        /// </summary>
        private void BeforeSaveChildForm(string childPageId)
        {
            if (!string.IsNullOrWhiteSpace(childPageId))
            {
                IDynamicFormView v = this.View.GetView(childPageId);
                if (v is IBillView)
                {
                    v.InvokeFormOperation(FormOperationEnum.Save);
                    this.View.SendAynDynamicFormAction(v); //异步发送到前台呈现，如界面刷新、提示消息等，并且不等待锁屏解除
                }
            }
        }
        #endregion

        #region 重写按钮事件
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // Keys are upper-cased, so the comparisons below do not depend on case.
            switch (e.BarItemKey.ToUpper())
            {
                case "TBEXCUTE":
                    // Rejects a second run request while the flag is set and tells the user to
                    // retry later.
                    if (this.isManualRuning)
                    {
                        string msg = ResManager.LoadKDString("此模板正在执行，请稍候再试", "016108000001078", SubSystemType.BASE);
                        this.View.ShowMessage(msg);
                        return;
                    }
                    this.isManualRuning = true;
                    ManualRunSchedule();
                    break;
                case "TBRESULT":
                    // A null primary key becomes "", so the run log only opens for a template that
                    // has been saved.
                    string tmpPKId = (this.View.Model.GetPKValue() ?? "").ToString();
                    if (!StringUtils.IsEmpty(tmpPKId))
                    {
                        ShowExecuteResultForm(tmpPKId);
                    }
                    break;
                //编辑时新增，复制，拆分按钮按钮提示
                case "TBSPLITNEW":
                case "TBNEW":
                case "TBCOPY":
                    // New, copy and split-new are cancelled while either child page has unsaved
                    // changes; CheckFormDataIsChanged has already shown the message.
                    if (CheckFormDataIsChanged())
                    {
                        e.Cancel = true;
                        return;
                    }
                    break;
                // These buttons pass through without the loaded or changed checks applied in the
                // default branch.
                case "TBSPLITENABLE":
                case "TBFORBID":
                case "TBENABLE":
                case "TBSPLITSAVE":
                case "TBSAVE":
                case "TBSAVETEMP":
                case "TBCLOSE":
                case "TBCALLLIST":
                case "TBSPLITSUBMIT":
                case "TBSUBMIT":
                case "TBCANCELASSIGN":
                case "TBSPLITAPPROVE":
                case "TBAPPROVE":
                case "TBREJECT":
                case "TBALLOCATES":
                case "TBCANCELALLOCATES":
                case "TBALLOCATESINQUIRES":
                case "TBSPLITPREVIOUS":
                case "TBPREVIOUS":
                case "TBFIRST":
                case "TBSPLITNEXT":
                case "TBNEXT":
                case "TBLAST":
                    break;
                default:
                    // Buttons not listed above are blocked until the body view and any opened
                    // condition view exist and neither has unsaved changes.
                    if (!this.CheckViewIsLoaded() || this.CheckFormDataIsChanged())
                    {
                        // Because of short-circuit evaluation, when a page is missing
                        // CheckFormDataIsChanged is not called and no "please save" message
                        // appears.
                        e.Cancel = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// 手工调度
        /// </summary>
        private void ManualRunSchedule()
        {
            try
            {
                //手工调度
                string wcPKId = (this.View.Model.GetPKValue() ?? "").ToString();
                // An unsaved template, whose primary key is empty, does nothing and leaves the
                // flag to the finally block.
                if (!StringUtils.IsEmpty(wcPKId))
                {
                    WarnSchedule schedule = WarnServiceHelper.GetWarnScheduleById(this.Context, wcPKId);
                    //不启用的消息模板在前端提示
                    if (schedule == null || schedule.IsRun == false)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("此模板没有启用，无法执行", "016108000001079", SubSystemType.BASE));
                        isManualRuning = false;
                        return;
                    }
                    // Runs the schedule with the Manual execute type.
                    WarnServiceHelper.Run(this.Context, schedule, WarnEnums.ExecuteType.Manual);// 异步执行
                }
            }
            finally
            {
                // The flag is cleared on every path, including exceptions from the lookup or run,
                // so a failure cannot leave TBEXCUTE blocked.
                isManualRuning = false;
            }
        }

        /// <summary>
        /// 检测页面是否已经加载
        /// </summary>
        /// <returns></returns>
        private bool CheckViewIsLoaded()
        {
            // Loaded means the body page exists and, only if a condition page id has ever been
            // issued, that page exists too. For example, with the body page open and
            // ConditionFormPageId still null, the result is true.
            bool rtn = true;
            bool rtnMsg = true;
            bool rtnCondition = true;
            IDynamicFormView msgFormView = this.View.GetView(this.MsgFormPageId);
            if (msgFormView == null)
            {
                rtnMsg = false;
            }
            IDynamicFormView conditionFormView = this.View.GetView(this.ConditionFormPageId);
            if (conditionFormView == null && !string.IsNullOrEmpty(this.ConditionFormPageId))
            {
                rtnCondition = false;
            }
            if (!rtnCondition || !rtnMsg)
            {
                rtn = false;
            }
            return rtn;
        }

        /// <summary>
        /// 检查页面是否已经发生了改变
        /// </summary>
        private bool CheckFormDataIsChanged()
        {
            // Either child page being dirty counts as changed, and a single message is shown for
            // both; pages that are not open are ignored.
            bool rtn = false;

            IDynamicFormView msgFormView = this.View.GetView(this.MsgFormPageId);
            if (msgFormView != null)
            {
                if (msgFormView.Model.DataChanged)
                {
                    rtn = true;
                }
            }
            IDynamicFormView conditionFormView = this.View.GetView(this.ConditionFormPageId);
            if (conditionFormView != null)
            {
                if (conditionFormView.Model.DataChanged)
                {
                    rtn = true;
                }
            }
            if (rtn)
            {
                this.View.ShowMessage(ResManager.LoadKDString("界面数据发生了改变，请先保存！", "016108000001080", SubSystemType.BASE));
            }
            return rtn;
        }
        #endregion

        /// <summary>
        /// 验证启用按钮是否点击成功
        /// </summary>
        /// <returns>有无必录信息</returns>
        private string ClickEnable()
        {
            // Builds a list of empty required settings. It returns an empty string when all checks
            // pass, otherwise the heading followed by each missing item and a newline-tab.
            DynamicObject DataObject = this.Model.DataObject;
            // Loads the stored message setting through the template id field, which must hold a
            // value for ToString to succeed.
            string MessageSettingId = DataObject[CRMMSGID].ToString();
            WarnMessageSetting model = WarnServiceHelper.GetWarnMessageSetting(base.Context, MessageSettingId);
            string msg = string.Format(ResManager.LoadKDString("启用校验失败，原因为如下字段为空：{0}", "016108000001081", SubSystemType.BASE), "\n\t");
            bool allFilled = true;
            // Masks out every send mode except Message. For example, Message combined with another
            // mode still yields Message and passes, while a value without Message yields a
            // different value and is reported.
            WarnEnums.SendModes sendModes = model.SendModes & WarnEnums.SendModes.Message;
            if (sendModes != WarnEnums.SendModes.Message)
            {
                // Each format call puts the text so far first, then the item name, then "\n\t", so
                // the items pile up on separate indented lines.
                msg = string.Format(ResManager.LoadKDString("{0}消息发送方式{1}", "016108000001082", SubSystemType.BASE), msg, "\n\t");
                allFilled = false;
            }
            if (model.Receivers == null)
            {
                msg = string.Format(ResManager.LoadKDString("{0}接收人{1}", "016108000001083", SubSystemType.BASE), msg, "\n\t");
                allFilled = false;
            }
            if (string.IsNullOrWhiteSpace(model.TitleSetting))
            {
                msg = string.Format(ResManager.LoadKDString("{0}主题{1}", "016108000001084", SubSystemType.BASE), msg, "\n\t");
                allFilled = false;
            }
            if (string.IsNullOrWhiteSpace(model.ContentSetting))
            {
                msg = string.Format(ResManager.LoadKDString("{0}正文{1}", "016108000001085", SubSystemType.BASE), msg, "\n\t");
                allFilled = false;
            }
            return allFilled ? string.Empty : msg;
        }

        #region 消息发送结果
        /// <summary>
        /// 显示预警日志界面
        /// </summary>
        /// <param name="strPKId"></param>
        private void ShowExecuteResultForm(string strPKId)
        {
            // Opens the execute result list in a new main tab. The template key is passed as the
            // "WARNID" custom parameter, and the page id is new on every call.
            ListShowParameter showParam = new ListShowParameter();
            showParam.OpenStyle.ShowType = ShowType.MainNewTabPage;
            showParam.FormId = "BAS_WarnExecuteResult";
            showParam.PageId = Guid.NewGuid().ToString();
            showParam.OpenStyle.TagetKey = "FMainTab";
            showParam.CustomParams.Add("WARNID", strPKId);
            this.View.ShowForm(showParam);
        }
        #endregion

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <param name="e"></param>
        public override void LoadData(LoadDataEventArgs e)
        {
            base.LoadData(e);
        }

        public override void BeforeBindData(EventArgs e)
        {
        }

        public override void AfterBindData(EventArgs e)
        {
            // Runs before the base call, so the body page is requested as soon as bill data is
            // bound.
            this.RefleshMsgForm();
            base.AfterBindData(e);
        }

        /// <summary>
        /// 操作完成后调用
        /// </summary>
        /// <param name="e"></param>
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            // For DoNothing, the body page receives the same UnSubmit treatment as in the
            // "ChangedAction" delegate, but the action is sent asynchronously.
            if (e.Operation.OperationId == FormOperation.Operation_DoNothing)
            {
                IDynamicFormView v = this.View.GetView(this.MsgFormPageId);
                if (v is IBillView)
                {
                    this.View.OpenParameter.SetCustomParameter("ConditionFormPageId", ConditionFormPageId);
                    v.InvokeFormOperation(FormOperationEnum.UnSubmit);
                    this.View.SendAynDynamicFormAction(v); //异步发送到前台呈现，如界面刷新、提示消息等，并且不等待锁屏解除
                }
            }
            else if (e.Operation.OperationId == FormOperation.Operation_Save || e.Operation.OperationId == FormOperation.Operation_StatusConvert)
            {
                // FRun is read as a string; any other type becomes null and takes the enabled
                // branch below.
                string isRun = this.Model.GetValue("FRun") as string;
                //启用后禁止修改
                if (isRun == "1")
                {
                    // This branch reads the body view without a null check, so it is assumed
                    // to be open.
                    IDynamicFormView cv = this.View.GetView(this.ConditionFormPageId);
                    if (cv != null)
                    {
                        // Disables the whole condition page when it is open; the empty string is
                        // passed as the first argument.
                        cv.StyleManager.SetFormEnabled("", false);
                        this.View.SendAynDynamicFormAction(cv);
                    }

                    this.View.GetView(this.MsgFormPageId).StyleManager.SetFormEnabled("", false);
                    this.View.SendAynDynamicFormAction(this.View.GetView(this.MsgFormPageId));
                    // The title switches to view mode while the template is running.
                    this.View.SetFormTitle(new LocaleValue(ResManager.LoadKDString("消息模板 - 查看", "016108000001086", SubSystemType.BASE)));
                }
                else
                {
                    // When the template is not running, both child pages are re-enabled, each only
                    // if it is open.
                    IDynamicFormView v1 = this.View.GetView(this.ConditionFormPageId);
                    if (v1 != null)
                    {
                        v1.StyleManager.SetFormEnabled("", true);
                        this.View.SendAynDynamicFormAction(v1);
                    }

                    IDynamicFormView v2 = this.View.GetView(this.MsgFormPageId);
                    if (v2 != null)
                    {
                        v2.StyleManager.SetFormEnabled("", true);
                        this.View.SendAynDynamicFormAction(v2);
                    }
                }
                // 保存操作后，操作状态转success, 需要调用刷新操作
                if (e.Operation.OperationId == FormOperation.Operation_StatusConvert
                    && (isRun != "1"))
                {
                    // After a status change on a template that is not running, the bill moves to
                    // EDIT, gets the edit title and is refreshed.
                    this.View.OpenParameter.Status = OperationStatus.EDIT;
                    this.View.SetFormTitle(new LocaleValue(ResManager.LoadKDString("消息模板 - 修改", "016108000001087", SubSystemType.BASE)));
                    this.View.Refresh();
                }
            }
        }

        /// <summary>
        /// 操作之前触发
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            if (e.Operation.FormOperation.OperationId == FormOperation.Operation_New)
            {
                // Closing both child pages before a new record starts means no old body or
                // condition page stays in the panels; each is closed only if an id was issued.
                if (!string.IsNullOrEmpty(ConditionFormPageId)) { this.CloseForm(ConditionFormPageId); }
                if (!string.IsNullOrEmpty(MsgFormPageId)) { this.CloseForm(MsgFormPageId); }
            }

            base.BeforeDoOperation(e);
            if (e.Operation.FormOperation.OperationId == FormOperation.Operation_Next ||
                e.Operation.FormOperation.OperationId == FormOperation.Operation_Previous ||
                e.Operation.FormOperation.OperationId == FormOperation.Operation_First ||
                e.Operation.FormOperation.OperationId == FormOperation.Operation_Last)
            {
                // For first, previous, next or last navigation, an FRun of "0" puts the view in
                // EDIT status with the edit title.
                string isRun = this.Model.GetValue("FRun") as string;
                //选择到没有启用的模板时，需要设置显示环境为修改，并修改标题
                if (isRun != null && isRun == "0")
                {
                    this.View.OpenParameter.Status = OperationStatus.EDIT;
                    this.View.SetFormTitle(new LocaleValue(ResManager.LoadKDString("消息模板 - 修改", "016108000001087", SubSystemType.BASE)));
                }
            }
        }

        /// <summary>
        /// F7字段选择后事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterF7Select(AfterF7SelectEventArgs e)
        {
            base.AfterF7Select(e);
            if (e.FieldKey == WarnCycle)
            {
                // After an F7 pick on the warn cycle field its text is cleared; the cycle text
                // itself is filled by ShowFormBack.
                this.Model.SetValue(WarnCycle, null);
                return;
            }
        }

        private void RefleshMsgForm()
        {
            // The template id field decides the mode. In ADDNEW with an id the body page opens as
            // a copy; in ADDNEW without one nothing opens; any other status loads the page for
            // that id.
            object tmpPKId = this.View.Model.GetValue(CRMMSGID);
            bool isCopy = false;
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW && tmpPKId != null)
            {
                isCopy = true;
            }
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW && tmpPKId == null)
            {
                return;
            }

            object obj = this.View.Model.GetValue(smsObject);
            // The message object is a base-data object whose "Id" becomes the source form id. With
            // no message object, FillMsgForm returns without opening anything.
            this.FillMsgForm(obj == null ? null : ((DynamicObject)obj)["Id"].ToString(), tmpPKId == null ? null : tmpPKId.ToString(), isCopy);
        }

        private FormMetadata GetFormMetadata(string formid)
        {
            // Every metadata lookup goes through the platform's form metadata cache for the
            // current context.
            return FormMetaDataCache.GetCachedFormMetaData(base.Context, formid);
        }

        /// <summary>
        /// 关闭前事件
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeClosed(BeforeClosedEventArgs e)
        {
            // Only when closing has not been cancelled and the bill is still new, the warn cycle
            // referenced by "FWARNCYCLEID" is deleted by its "Id". The cycle chosen through the
            // popup is its own "BAS_WarnCycle" record, while this template has not been saved.
            if (!e.Cancel)
            {
                if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
                {
                    if (this.View.Model.GetValue("FWARNCYCLEID") != null)
                    {
                        FormMetadata notifyFormMetadata = FormMetaDataCache.GetCachedFormMetaData(this.View.Context, "BAS_WarnCycle");
                        BusinessDataServiceHelper.Delete(this.View.Context, notifyFormMetadata.BusinessInfo, new object[]{ ((DynamicObject)this.View.Model.GetValue("FWARNCYCLEID"))["Id"] });
                    }
                }
            }
            base.BeforeClosed(e);
        }
        #region 功能函数
        private int AddNewRowToEntity(string entryKey)
        {
            // Assumes the new row is appended last. For example, with 3 rows before the call the
            // count becomes 4 and the returned index is 3.
            this.View.Model.CreateNewEntryRow(entryKey);
            //获取新添加行的索引
            return this.View.Model.GetEntryRowCount(entryKey) - 1;
        }

        /// <summary>
        /// 过滤预警通知对象
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            if (e.FieldKey == smsObject)
            {
                // Only the caption of the standard message object picker is changed; the selection
                // itself proceeds as usual.
                e.DynamicFormShowParameter.Caption = ResManager.LoadKDString("消息模板对象列表", "016108000001088", SubSystemType.BASE);
            }
            else if (e.FieldKey == WarnCycle)
            {
                /*选择预警周期*/
                string pkId = this.View.Model.DataObject["WARNCYCLEID_Id"] as string;
                BillShowParameter showParam = new BillShowParameter();
                showParam.FormId = "BAS_WarnCycle";
                showParam.Status = (string.IsNullOrEmpty(pkId)) ? OperationStatus.ADDNEW : OperationStatus.EDIT;
                showParam.ParentPageId = this.View.PageId;
                showParam.OpenStyle.ShowType = ShowType.Default;
                showParam.PKey = pkId;
                //对弹出f7的预警周期界面进行设置
                this.View.ShowForm(showParam, new Action<FormResult>(ret => this.ShowFormBack(showParam, ret)));
                // Cancels the standard F7 list so that only the cycle bill opened above is shown.
                e.Cancel = true;
            }
            base.BeforeF7Select(e);
        }

        private void ShowFormBack(BillShowParameter showParam, FormResult ret)
        {
            // A closed popup with no return data leaves the cycle fields untouched, as does a
            // returned id that no longer loads.
            if (ret.ReturnData == null)
            {
                return;
            }
            FormMetadata notifyFormMetadata = FormMetaDataCache.GetCachedFormMetaData(this.View.Context, "BAS_WarnCycle");
            DynamicObject warnCycleObj = BusinessDataServiceHelper.LoadSingle(this.View.Context, ret.ReturnData, notifyFormMetadata.BusinessInfo);
            if (warnCycleObj == null)
            {
                return;
            }
            // Stores the returned id, then shows the cycle's "WarnInfo" text in the current user's
            // locale in the cycle text field.
            this.View.Model.SetValue("FWARNCYCLEID", ret.ReturnData);
            // EXECUTETIME and BEGINTIME are copied from the popup's own data object into the
            // referenced cycle object. The popup view must still be reachable by showParam.PageId
            // when this callback runs.
            this.View.Model.SetValue(WarnCycle, ((LocaleValue)warnCycleObj["WarnInfo"])[this.View.Context.UserLocale.LCID]);
            ((DynamicObject)this.View.Model.DataObject["WARNCYCLEID"])["EXECUTETIME"] = this.View.GetView(showParam.PageId).Model.DataObject["EXECUTETIME"];
            ((DynamicObject)this.View.Model.DataObject["WARNCYCLEID"])["BEGINTIME"] = this.View.GetView(showParam.PageId).Model.DataObject["BEGINTIME"];
        }
        #endregion
    }
}

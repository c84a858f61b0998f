/*
 * Client side of a log report with three toolbar actions. Archiving calls
 * POSServiceHelper.BackupLog with the PostRule settings, then reports the processed count, writes
 * an operation log entry and refreshes this report and, if open, the archived-log page. Editing
 * the archive rule is guarded by a network-control mutex that is committed when the rule form
 * closes. Querying archives opens the backup report under a fresh page id, kept in
 * operateLogBKPageId so a later archive can find and refresh that page.
 */
namespace IxbeNo.DE.Dining.Report.PlugIn
{
    using Kingdee.BOS;
    using Kingdee.BOS.Core;
    using Kingdee.BOS.Core.DynamicForm;
    using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
    using Kingdee.BOS.Core.Log;
    using Kingdee.BOS.Core.NetworkCtrl;
    using Kingdee.BOS.Core.Report;
    using Kingdee.BOS.Core.Report.PlugIn;
    using Kingdee.BOS.Resource;
    using Kingdee.BOS.ServiceHelper;
    using Kingdee.BOS.Util;
    using System;
    using System.ComponentModel;
    using System.Threading;

    [Description("餐饮日志帐表—客户端插件")]
    public class POSLogEdit : AbstractSysReportPlugIn
    {
        /// <summary>
        /// Empty until the archived-log query is first opened; each query replaces it, so only the
        /// most recently opened page is refreshed after archiving.
        /// </summary>
        private string operateLogBKPageId = string.Empty;

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            new Thread(new ThreadStart(this.DoBackupLog)).Start();
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            switch (e.BarItemKey)
            {
                case "tbBackLog":
                    BackupResult backupResult = POSServiceHelper.BackupLog(base.Context, POSConst.PostRule);
                    // An unsuccessful backup stops here with its message, and because of the
                    // return base.BarItemClick is not reached for this click.
                    if (!backupResult.Backuped)
                    {
                        this.View.ShowMessage(backupResult.Message);
                        return;
                    }
                    // The page is refreshed only if the stored id still resolves to a view;
                    // SendDynamicFormAction then pushes the update for that view to the client.
                    if (!string.IsNullOrEmpty(this.operateLogBKPageId) && this.View.GetView(this.operateLogBKPageId) != null)
                    {
                        this.View.GetView(this.operateLogBKPageId).Refresh();
                        this.View.SendDynamicFormAction(this.View.GetView(this.operateLogBKPageId));
                    }
                    string message = string.Format(ResManager.LoadKDString("归档完成，处理了{0}条记录。", "016036000000704", SubSystemType.INVT, new object[0]), backupResult.Count);
                    this.View.ShowMessage(message);
                    LogObject logObject = new LogObject();
                    logObject.Environment = OperatingEnvironment.Client;
                    logObject.OperateName = ResManager.LoadKDString("归档", "016036000000705", SubSystemType.INVT, new object[0]);
                    logObject.ObjectTypeId = this.View.Model.BillBusinessInfo.GetForm().Id;
                    logObject.Description = message;
                    logObject.SubSystemId = this.View.OpenParameter.SubSystemId;
                    this.View.Model.WriteLog(logObject);
                    this.View.Refresh();
                    break;

                case "tbBackupRule":
                    NetworkCtrlObject netCtrl = NetworkCtrlServiceHelper.GetNetCtrl(base.Context, "BOS_BackupRule", NetworkCtrlType.BusinessObjOperateMutex, "Modify");
                    NetWorkRunTimeParam runTimeParam = new NetWorkRunTimeParam();
                    runTimeParam.InterID = "BOS_BackupRule";
                    runTimeParam.BillName = new LocaleValue(ResManager.LoadKDString("归档规则", "016036000000706", SubSystemType.INVT, new object[0]), base.Context.UserLocale.LCID);
                    LocaleValue operationName = new LocaleValue();
                    operationName[base.Context.UserLocale.LCID] = ResManager.LoadKDString("修改", "016036000000707", SubSystemType.INVT, new object[0]);
                    runTimeParam.OperationName = operationName;
                    runTimeParam.OperationDesc = (string)operationName;
                    NetworkCtrlResult result = NetworkCtrlServiceHelper.BeginNetCtrl(base.Context, netCtrl, runTimeParam);
                    // When BeginNetCtrl does not start the control, its message is shown and the
                    // rule form is not opened.
                    if (!result.StartSuccess)
                    {
                        this.View.ShowMessage(result.Message);
                    }
                    else
                    {
                        DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
                        showParameter.FormId = "BOS_BackupRule";
                        showParameter.SubSystemId = this.View.OpenParameter.SubSystemId;
                        // The control is committed only in the close callback, so it stays held
                        // for as long as the rule form is open.
                        this.View.ShowForm(showParameter, delegate (FormResult o) {
                            NetworkCtrlServiceHelper.CommitNetCtrl(this.Context, result);
                        });
                    }
                    break;

                case "tbBackLogQuery":
                    // A new GUID per query keeps each opened page distinct; storing it is what
                    // lets the archive action find this page later.
                    this.operateLogBKPageId = Guid.NewGuid().ToString();
                    SysReportShowParameter reportShowParameter = new SysReportShowParameter();
                    reportShowParameter.FormId = POSConst.BakLogForm;
                    reportShowParameter.SubSystemId = this.View.OpenParameter.SubSystemId;
                    reportShowParameter.PageId = this.operateLogBKPageId;
                    reportShowParameter.CustomParams.Add("ShowBK", "ShowBK");
                    // When hosted in the main console, the report opens as a new tab in the
                    // parent's FMainTab container, and the parent view, not this one, must send
                    // the action. Otherwise it opens from this report.
                    if (this.View.ParentFormView != null && StringUtils.EqualsIgnoreCase(this.View.ParentFormView.BusinessInfo.GetForm().Id, FormIdConst.BOS_MainConsoleSutra))
                    {
                        reportShowParameter.OpenStyle.ShowType = ShowType.MainNewTabPage;
                        reportShowParameter.OpenStyle.TagetKey = "FMainTab";
                        this.View.ParentFormView.ShowForm(reportShowParameter);
                        this.View.SendDynamicFormAction(this.View.ParentFormView);
                    }
                    else
                    {
                        this.View.ShowForm(reportShowParameter);
                    }
                    break;
            }
            base.BarItemClick(e);
        }

        private void DoBackupLog()
        {
        }
    }
}

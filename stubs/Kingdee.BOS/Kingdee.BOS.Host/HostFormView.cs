// Stand-in for the host platform: a form the host opened, as its plug-ins see it. Nothing is drawn:
// every message, shown form, title, update, control setting and close is recorded in Records, in
// order, for the caller to read. A value change in the model raises DataChanged on the plug-ins.
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Web.Core;
using Kingdee.BOS.Core.List.PlugIn.Args;

namespace Kingdee.BOS.Host
{
    public class HostFormView : Kingdee.BOS.Web.List.ListView, IBillView, IListView, IDynamicFormViewService, ISysReportView, ISysReportViewService
    {
        private readonly Dictionary<string, Control> controls = new Dictionary<string, Control>(StringComparer.OrdinalIgnoreCase);
        private readonly HostStyleManager styleManager = new HostStyleManager();
        private string userParameterKey;

        public HostFormView(Context ctx, FormMetadata metadata, DynamicFormOpenParameter openParameter, HostFormModel model)
        {
            Open(ctx, metadata, openParameter, model);
        }

        /// <summary>A view made by its class name (the import bill view) opens in Initialize.</summary>
        protected HostFormView() { }

        protected void Open(Context ctx, FormMetadata metadata, DynamicFormOpenParameter openParameter, HostFormModel model)
        {
            Context = ctx;
            Metadata = metadata ?? new FormMetadata();
            OpenParameter = openParameter;
            OpenParameter.FormMetaData = Metadata;
            HostModel = model;
            PlugIns = new List<AbstractDynamicFormPlugIn>();
            Records = new List<string>();
            SelectedRowsInfo = new ListSelectedRowCollection();
            ShownForms = new List<DynamicFormShowParameter>();
            model.OpenParameter = openParameter;
            model.ValueChanged += OnValueChanged;
            CommonSession.GetCurrent(ctx.UserToken).SessionManager.Add(PageId, this);
        }

        public Context Context { get; private set; }
        public FormMetadata Metadata { get; private set; }
        public HostFormModel HostModel { get; private set; }
        public IDynamicFormModel Model { get { return HostModel; } }
        public DynamicFormOpenParameter OpenParameter { get; private set; }
        private BusinessInfo businessInfo;
        private LayoutInfo layoutInfo;

        /// <summary>The form's business info and layout: its metadata's, unless a plug-in set its own
        /// (OnSetBusinessInfo, OnSetLayoutInfo); the model takes the business info set.</summary>
        public BusinessInfo BusinessInfo
        {
            get { return businessInfo ?? Metadata.BusinessInfo; }
            set { businessInfo = value; HostModel.BusinessInfo = value; }
        }
        public BusinessInfo BillBusinessInfo { get { return BusinessInfo; } set { BusinessInfo = value; } }
        public LayoutInfo LayoutInfo { get { return layoutInfo ?? Metadata.LayoutInfo; } set { layoutInfo = value; } }
        public string PageId { get { return OpenParameter.PageId; } }
        /// <summary>The key the form's user settings are kept under: its form id unless the host names another.</summary>
        public string UserParameterKey
        {
            get { return userParameterKey ?? OpenParameter.FormId; }
            set { userParameterKey = value; }
        }
        public IDynamicFormView ParentFormView { get; set; }
        public IStyleManager StyleManager { get { return styleManager; } }
        public new ListSelectedRowCollection SelectedRowsInfo { get; private set; }
        public ListSelectedRowCollection CanDealWithRows { get { return SelectedRowsInfo; } }
        public ListSelectedRowCollection CurrentPageRowsInfo { get; private set; } = new ListSelectedRowCollection();

        /// <summary>On a report form: the rows chosen, the rows the user selected, and the row whose
        /// values GetCurrentRowValue reads.</summary>
        public ReportSelectedRowCollection ReportSelectedRows { get; private set; } = new ReportSelectedRowCollection();
        public System.Data.DataRow[] SelectedDataRows { get; set; } = new System.Data.DataRow[0];
        public System.Data.DataRow CurrentReportRow { get; set; }
        ReportSelectedRowCollection ISysReportView.CanDealWithRows { get { return ReportSelectedRows; } }
        ISysReportModel ISysReportView.Model { get { return HostModel; } }

        public object GetCurrentRowValue(string fieldKey)
        {
            return CurrentReportRow == null ? null : CurrentReportRow[fieldKey];
        }

        public List<AbstractDynamicFormPlugIn> PlugIns { get; private set; }

        /// <summary>What the form was asked to do, in order ("message: ...", "show form: ...", ...).</summary>
        public List<string> Records { get; private set; }
        public List<DynamicFormShowParameter> ShownForms { get; private set; }
        public List<string> StyleCalls { get { return styleManager.Calls; } }
        public bool OpenCancelled { get; set; }

        /// <summary>The grid cell the user clicked last ("KEY[ROW]"), which a detail report shown from it is of.</summary>
        public string SelectedCell { get; set; }

        public void AddPlugIn(AbstractDynamicFormPlugIn plugIn)
        {
            plugIn.View = this;
            PlugIns.Add(plugIn);
        }

        private void OnValueChanged(string key, object newValue, object oldValue, int row)
        {
            var e = new DataChangedEventArgs(key, newValue, oldValue, row) { Field = BusinessInfo.GetField(key) };
            foreach (var p in PlugIns) p.DataChanged(e);
            if (e.Field != null && e.Field.Entity != null && row >= 0 && !(e.Field.Entity is Kingdee.BOS.Core.Metadata.EntityElement.HeadEntity))
                RuleContainer.RaiseFieldChanged(key, Model.GetEntityDataObject(e.Field.Entity, row));
            else
                RuleContainer.RaiseFieldChanged(key, Model.DataObject);
        }

        private void Record(string kind, string text)
        {
            Records.Add(kind + ": " + text);
        }

        public void ShowMessage(string msg, MessageBoxOptions options = MessageBoxOptions.OK, Action<MessageBoxResult> action = null, string title = "", MessageBoxType type = MessageBoxType.Notice)
        {
            Record("message", msg);
        }

        public void ShowMessage(string msg, MessageBoxType type)
        {
            Record("message", msg);
        }

        /// <summary>A tree's nodes under a node: those the plug-ins give (GetTreeViewData), in a list's group
        /// tree (FGroupTreeView) the groups under that node (ListModel.LoadGroupNodes), then, in a filter's
        /// scheme list (FSchemeList), the schemes saved for the form, kept in the host database
        /// (t_host_filterscheme: FSCHEMEID, FFORMID, FNAME, FSEQ; made on first use), in their order.</summary>
        public override List<TreeNode> GetTreeViewData(string key, string parentId)
        {
            var nodes = PlugIns.SelectMany(p => p.GetTreeViewData(new TreeNodeArgs(key, parentId))).ToList();
            if (key == "FGroupTreeView" && Model is Kingdee.BOS.Core.List.ListModel) nodes.AddRange(((Kingdee.BOS.Core.List.ListModel)Model).LoadGroupNodes(parentId));
            if (key != "FSchemeList") return nodes;
            Kingdee.BOS.App.Data.DBUtils.Execute(Context, "CREATE TABLE IF NOT EXISTS t_host_filterscheme (FSCHEMEID varchar(36) NOT NULL PRIMARY KEY, FFORMID varchar(100), FNAME varchar(100), FSEQ int)");
            string sql = "SELECT FSCHEMEID, FNAME FROM t_host_filterscheme WHERE FFORMID = @form ORDER BY FSEQ";
            foreach (DynamicObject r in Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(Context, sql, null, null, System.Data.CommandType.Text, new SqlParam("@form", KDDbType.String, BusinessInfo.GetForm().Id)))
            {
                nodes.Add(new TreeNode { id = r["FSCHEMEID"].ToString(), parentid = parentId, text = r["FNAME"].ToString() });
            }
            return nodes;
        }

        public void ShowMessage(string msg, MessageBoxOptions options, string title, MessageBoxType type = MessageBoxType.Notice)
        {
            Record("message", msg);
        }

        public Kingdee.BOS.Core.DependencyRules.RuleContainer RuleContainer { get; } = new Kingdee.BOS.Core.DependencyRules.RuleContainer();

        /// <summary>Reloads the model from the record the open parameter names (a new record without one).</summary>
        public void LoadData()
        {
            object pk = OpenParameter.PkValue;
            DynamicObject data = pk == null ? null : Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.LoadSingle(Context, pk, BusinessInfo.GetDynamicObjectType(), null);
            HostModel.DataObject = data ?? new DynamicObject(BusinessInfo.GetDynamicObjectType());
            Record("load data", pk == null ? "(new)" : pk.ToString());
        }

        public void ShowWarnningMessage(string msg, string title = "", MessageBoxOptions options = MessageBoxOptions.OK, Action<MessageBoxResult> action = null, MessageBoxType type = MessageBoxType.Advise)
        {
            Record("warning", msg);
        }

        public void ShowErrMessage(string msg, string title = "", MessageBoxType type = MessageBoxType.Error)
        {
            Record("error", msg);
        }

        public void ShowNotificationMessage(string msg, string title = "", MessageBoxType type = MessageBoxType.Notice)
        {
            Record("notification", msg);
        }

        public FormMenuControl GetMenu(string key)
        {
            return new FormMenuControl(key, MainBarItemClick);
        }

        public DynamicObject[] GetSelectedRowDatas(string entryKey)
        {
            var entity = BusinessInfo.GetEntity(entryKey);
            return GetControl<EntryGrid>(entryKey).GetSelectedRows().Select(r => Model.GetEntityDataObject(entity, r)).ToArray();
        }

        public void ShowOperateResult(OperateResultCollection results, string formId = "BOS_BatchTips")
        {
            foreach (OperateResult r in results) Record("operate result", (r.SuccessStatus ? "ok " : "failed ") + r.Message);
        }

        public Dictionary<string, object> Session { get; private set; } = new Dictionary<string, object>();

        public void AddAction(string actionName, object parameter)
        {
            Record("action", actionName);
        }

        /// <summary>The pages this form opened (ShowForm), by page id.</summary>
        public List<string> GetChildenPageIds()
        {
            return ShownForms.Select(f => f.PageId).ToList();
        }

        public void SendDynamicFormAction(IDynamicFormView view)
        {
            Record("send actions", view.PageId);
        }

        public void SendAynDynamicFormAction(IDynamicFormView view)
        {
            Record("send actions", view.PageId);
        }

        public BarItemControl GetBarItem(string toolbarKey, string key)
        {
            return GetControl<BarItemControl>(toolbarKey + "." + key);
        }

        public T GetBarItem<T>(string toolbarKey, string key) where T : BarItemControl
        {
            return GetControl<T>(toolbarKey + "." + key);
        }

        public void Refresh()
        {
            Record("refresh", PageId);
        }

        public void RefreshByFilter()
        {
            Record("refresh", PageId);
        }

        public bool InvokeFormOperation(FormOperationEnum operation)
        {
            return InvokeFormOperation(operation.ToString());
        }

        /// <summary>What the form shown last with a callback hands its return to (null when none was).</summary>
        public Action<FormResult> ShownFormCallback { get; set; }

        public void ShowForm(DynamicFormShowParameter param, Action<FormResult> action = null)
        {
            ShownForms.Add(param);
            if (action != null) ShownFormCallback = action;
            var report = param as Kingdee.BOS.Core.Report.SysReportShowParameter;
            string from = param.ParentPageId == PageId && SelectedCell != null ? ", from " + SelectedCell : string.Empty;
            var bill = param as BillShowParameter;
            var mobile = param as Kingdee.BOS.Mobile.MobileShowParameter;
            object pkey = bill != null ? bill.PKey : mobile != null ? mobile.PKey : null;
            var list = param as Kingdee.BOS.Core.List.ListShowParameter;
            string filter = list == null || string.IsNullOrEmpty(list.ListFilterParameter.Filter) ? string.Empty : " filter: " + list.ListFilterParameter.Filter;
            Record("show form", param.FormId + (pkey == null ? string.Empty : " " + pkey) + Params(param) + filter + (report == null ? string.Empty : string.Format(" (report{0}{1}{2})", report.IsShowFilter ? string.Empty : ", no filter form", report.IsConnDetail ? ", detail of this report's row" : string.Empty, from)));
            object reply;
            if (action != null && Replies != null && Replies.TryGetValue(param.FormId, out reply)) action(new FormResult(reply));
        }

        /// <summary>What the forms this form shows return when they close (by form id): their callbacks get it.</summary>
        public IDictionary<string, object> Replies { get; set; }

        /// <summary>" params: K=V, ..." of a shown form's parameters (a dictionary as {K=V, ...}), or nothing.</summary>
        private static string Params(DynamicFormShowParameter param)
        {
            var all = param.CustomParams.Select(kv => new KeyValuePair<string, object>(kv.Key, kv.Value)).Concat(param.CustomComplexParams).ToList();
            if (all.Count == 0) return string.Empty;
            Func<object, string> shown = v => v is IDictionary<string, string> ? "{" + string.Join(", ", ((IDictionary<string, string>)v).Select(x => x.Key + "=" + x.Value)) + "}" : Convert.ToString(v);
            return " params: " + string.Join(", ", all.Select(kv => kv.Key + "=" + shown(kv.Value)));
        }

        /// <summary>The bill is shown read-only from now on.</summary>
        public void LockBill()
        {
            Record("lock bill", PageId);
        }

        /// <summary>Shows operation results in a list form (recorded, one line a result), then calls back.</summary>
        public void ShowOperateResult(OperateResultCollection results, Action<FormResult> action, string formId = "BOS_BatchTips")
        {
            foreach (OperateResult r in results) Record("result", (r.SuccessStatus ? "ok " : "failed ") + r.Message);
            if (action != null) action(new FormResult());
        }

        public void UpdateView()
        {
            Record("update", "(all)");
        }

        public void UpdateView(string key)
        {
            Record("update", key);
        }

        public void UpdateView(string key, int row)
        {
            Record("update", key + "[" + row + "]");
        }

        /// <summary>The host would run the field's update services (metadata formulas); the stand-in has none and records the call.</summary>
        public void UpdateValue(string key, int row, object value)
        {
            Model.SetValue(key, value, row);
        }

        public void SetItemValueByID(string key, object id, int row)
        {
            Model.SetItemValueByID(key, id, row);
        }

        public void SetItemValueByNumber(string key, string number, int row)
        {
            Model.SetItemValueByNumber(key, number, row);
        }

        public void CommitNetworkCtrl()
        {
        }

        public void InvokeFieldUpdateService(string key, int row)
        {
            Record("field update service", key + "[" + row + "]");
        }

        public void UpdateViewState()
        {
            Record("update view state", PageId);
            foreach (var p in PlugIns) p.AfterUpdateViewState(EventArgs.Empty);
        }

        public void SetEntityFocusRow(string entryKey, int row)
        {
            HostModel.SetEntryCurrentRowIndex(entryKey, row);
            Record("focus row", entryKey + "[" + row + "]");
        }

        /// <summary>The client kind from the open parameter's custom parameter "ClientType" (else Html).</summary>
        public ClientType ClientType
        {
            get
            {
                object v = OpenParameter.GetCustomParameter("ClientType");
                return v == null ? ClientType.Html : (ClientType)Enum.Parse(typeof(ClientType), v.ToString(), true);
            }
        }

        /// <summary>A click on a main bar item the code makes: BarItemClick (which may cancel), then AfterBarItemClick.</summary>
        public void MainBarItemClick(string key)
        {
            var e = new BarItemClickEventArgs(key);
            foreach (var p in PlugIns) p.BarItemClick(e);
            if (e.Cancel) return;
            foreach (var p in PlugIns) p.AfterBarItemClick(new AfterBarItemClickEventArgs(key));
        }

        /// <summary>A click on a button the code makes: ButtonClick (which may cancel), then AfterButtonClick.</summary>
        /// <summary>The user opens the lookup of a base data field (F7): AuthPermissionBeforeF7Select, then
        /// BeforeF7Select (which may cancel it or set the list's filter); the lookup list is recorded.</summary>
        public bool SelectF7(string key, int row)
        {
            var auth = new AuthPermissionBeforeF7SelectEventArgs(key);
            foreach (var p in PlugIns) p.AuthPermissionBeforeF7Select(auth);
            var field = BusinessInfo.GetField(key) as BaseDataField;
            var e = new BeforeF7SelectEventArgs(key, row) { BaseDataField = field };
            foreach (var p in PlugIns) p.BeforeF7Select(e);
            if (e.Cancel)
            {
                Records.Add("F7 cancelled: " + key);
                return false;
            }
            Records.Add(string.Format("F7 list: {0}{1} filter: {2}", field == null ? key : field.LookUpObjectId, auth.IsAuthPermission ? string.Empty : " (no permission check)", e.ListFilterParameter.Filter));
            return true;
        }

        public void F7ButtonClick(string key, string value, int row)
        {
            SelectF7(key, row);
        }

        public void ButtonClick(string key, string value)
        {
            var e = new ButtonClickEventArgs(key);
            foreach (var p in PlugIns) p.ButtonClick(e);
            if (e.Cancel) return;
            foreach (var p in PlugIns) p.AfterButtonClick(new AfterButtonClickEventArgs(key));
        }

        public void Close()
        {
            Record("close", PageId);
        }

        public void ReturnToParentWindow(object returnData)
        {
            var result = returnData as FormResult;
            object data = result == null ? returnData : result.ReturnData;
            Record("return to parent", data == null ? "(nothing)" : data.ToString());
        }

        public IDynamicFormView GetView(string pageId)
        {
            return CommonSession.GetCurrent(Context.UserToken).SessionManager.Get(pageId);
        }

        public ListSelectedRow CurrentSelectedRowInfo { get { return SelectedRowsInfo.Count == 0 ? null : SelectedRowsInfo[0]; } }

        public virtual void Initialize(DynamicFormOpenParameter openParameter, object formServiceProvider)
        {
        }

        public void CustomEvents(string key, string eventName, string eventArgs)
        {
            Record("custom event", string.Format("{0} {1} {2}", key, eventName, eventArgs));
            var e = new CustomEventsArgs(key, eventName, eventArgs);
            foreach (var p in PlugIns) p.CustomEvents(e);
        }

        /// <summary>Runs an operation of the form: BeforeDoOperation (which may cancel), then AfterDoOperation.
        /// A bill's Save raises BeforeSave (which may cancel) and, after the save service wrote the bill,
        /// AfterSave with its result.</summary>
        public bool InvokeFormOperation(string operation)
        {
            var op = new DynamicFormOperation(new Kingdee.BOS.Core.Metadata.FormElement.FormOperation { Operation = operation, OperationId = Kingdee.BOS.Core.Metadata.FormElement.FormOperation.IdOf(operation), Id = operation });
            var before = new BeforeDoOperationEventArgs(op) { Ids = SelectedRowsInfo.Select(r => (object)r.PrimaryKeyValue).ToArray() };
            foreach (var p in PlugIns) p.BeforeDoOperation(before);
            if (before.Cancel)
            {
                Record("operation cancelled", operation);
                return false;
            }
            IOperationResult result = new OperationResult { IsSuccess = true };
            if (string.Equals(operation, "Export", StringComparison.OrdinalIgnoreCase) && PlugIns.OfType<Kingdee.BOS.Core.List.PlugIn.AbstractListPlugIn>().Any()) ExportList();
            var bill = PlugIns.OfType<Kingdee.BOS.Core.Bill.PlugIn.AbstractBillPlugIn>().ToList();
            if (bill.Count > 0 && string.Equals(operation, "Save", StringComparison.OrdinalIgnoreCase))
            {
                var beforeSave = new Kingdee.BOS.Core.Bill.PlugIn.Args.BeforeSaveEventArgs(new[] { Model.DataObject });
                foreach (var p in bill) p.BeforeSave(beforeSave);
                if (beforeSave.Cancel)
                {
                    Record("save cancelled", PageId);
                    return false;
                }
                result = Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.Save(Context, BusinessInfo, Model.DataObject, null, operation);
                Record("saved", BusinessInfo.GetForm().Id + " " + Model.DataObject.PkValue);
                foreach (var p in bill) p.AfterSave(new Kingdee.BOS.Core.Bill.PlugIn.Args.AfterSaveEventArgs(result));
            }
            var after = new AfterDoOperationEventArgs(op.FormOperation, result) { ExecuteResult = true };
            foreach (var p in PlugIns) p.AfterDoOperation(after);
            Record("operation", operation);
            return true;
        }

        /// <summary>A list's export: its columns (the header's fields) as export fields, BeforeExportData (which may
        /// cancel or change them; the columns are recorded), then the rows of its table (the ticked ones, else all),
        /// each cell of a column the list reads as FormatCellValue gives it (a changed text recorded), written to an
        /// Excel file in the host's temporary folder and offered for download.</summary>
        private void ExportList()
        {
            var head = BusinessInfo.Entrys.First();
            var e = new BeforeExportDataArgs();
            e.Headers.AddRange(head.Fields.Select(f => new Kingdee.BOS.ExcelToolHelper.ExcelField { FieldName = f.Key, Caption = Convert.ToString(f.Name) }));
            foreach (var p in PlugIns.OfType<Kingdee.BOS.Core.List.PlugIn.AbstractListPlugIn>()) p.BeforeExportData(e);
            if (e.Cancel)
            {
                Record("export cancelled", PageId);
                return;
            }
            Record("export columns", string.Join(", ", e.Headers.Select(h => h.FieldName + (h.ForeColor == null ? string.Empty : " (" + h.ForeColor + ")"))));
            string where = SelectedRowsInfo.Count == 0 ? string.Empty : string.Format(" WHERE {0} IN ({1})", head.EntryPkFieldName, string.Join(",", SelectedRowsInfo.Select(r => "'" + r.PrimaryKeyValue.Replace("'", "''") + "'")));
            var table = new System.Data.DataTable(Convert.ToString(GetFormTitle()));
            foreach (var h in e.Headers) table.Columns.Add(h.FieldName);
            var rows = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(Context, string.Format("SELECT * FROM {0}{1} ORDER BY {2}", head.TableName, where, head.EntryPkFieldName));
            for (int i = 0; i < rows.Count; i++)
            {
                var data = table.NewRow();
                foreach (var h in e.Headers)
                {
                    Field field = BusinessInfo.GetField(h.FieldName);
                    object value = field != null && rows[i].DynamicObjectType.Properties.Contains(field.FieldName) ? rows[i][field.FieldName] : null;
                    var cell = new FormatCellValueArgs { Header = new ListHeader { Key = h.FieldName }, DataRow = rows[i], Value = value, FormateValue = Convert.ToString(value) };
                    foreach (var p in PlugIns.OfType<Kingdee.BOS.Core.List.PlugIn.AbstractListPlugIn>()) p.FormatCellValue(cell);
                    if (cell.FormateValue != Convert.ToString(value)) Record("cell", string.Format("{0}[{1}] = {2}", h.FieldName, i, cell.FormateValue));
                    data[h.FieldName] = cell.FormateValue;
                }
                table.Rows.Add(data);
            }
            var excel = new Kingdee.BOS.ServiceHelper.Excel.ExcelOperation(this);
            excel.BeginExport();
            excel.ExportToFile(new System.Data.DataSet { Tables = { table } }, e.Headers);
            string name = table.TableName + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xlsx";
            excel.EndExport(Kingdee.BOS.Util.PathUtils.GetPhysicalPath(Kingdee.BOS.Core.KeyConst.TEMPFILEPATH, name), Kingdee.BOS.ServiceHelper.Excel.SaveFileType.XLSX);
            var download = new DynamicFormShowParameter { FormId = "BOS_FileDownLoad" };
            download.CustomParams.Add("url", Kingdee.BOS.Util.PathUtils.GetServerPath(Kingdee.BOS.Core.KeyConst.TEMPFILEPATH, name));
            ShowForm(download);
        }

        /// <summary>A control by key; a drop-down field's is its combo editor.</summary>
        public Control GetControl(string key)
        {
            return BusinessInfo.GetField(key) is ComboField ? GetControl<ComboFieldEditor>(key) : GetControl<Control>(key);
        }

        public T GetControl<T>(string key) where T : Control
        {
            Control c;
            if (!controls.TryGetValue(key, out c) || !(c is T))
            {
                c = (Control)Activator.CreateInstance(typeof(T), key);
                if (c is EntryGrid) ((EntryGrid)c).Model = HostModel;
                if (c is DecimalFieldEditor) ((DecimalFieldEditor)c).ControlAppearance.Field = BusinessInfo.GetField(key) as DecimalField;
                controls[key] = c;
            }
            return (T)c;
        }

        public BarItemControl GetMainBarItem(string key)
        {
            return GetControl<BarItemControl>(key);
        }

        public FieldEditor GetFieldEditor(string key, int row)
        {
            return BusinessInfo.GetField(key) is ComboField ? (FieldEditor)GetControl<ComboFieldEditor>(key) : GetControl<FieldEditor>(key);
        }

        public LayoutInfo BillLayoutInfo { get { return LayoutInfo; } set { LayoutInfo = value; } }

        public T GetFieldEditor<T>(string key, int row) where T : FieldEditor
        {
            return GetControl<T>(key);
        }

        /// <summary>The controls plug-ins touched, by key.</summary>
        public IDictionary<string, Control> Controls { get { return controls; } }

        private LocaleValue title;

        /// <summary>The title set last, else the form's name.</summary>
        public LocaleValue GetFormTitle()
        {
            return title ?? new LocaleValue(Metadata.BusinessInfo.GetForm().Name ?? OpenParameter.FormId);
        }

        public void SetInnerTitle(LocaleValue title)
        {
            Record("inner title", title == null ? string.Empty : title.ToString());
        }

        public void SetFormTitle(LocaleValue title)
        {
            this.title = title;
            Record("title", title == null ? string.Empty : title.ToString());
        }
    }
}

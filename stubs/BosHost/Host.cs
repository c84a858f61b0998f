// Stand-in for the host program: what the host does to a plug-in or service of the product. It makes
// the Context from the host settings, finds a class by its "Namespace.Class, Assembly" name among the
// built parts, and raises on it the events the host raises for an action: opening a form, changing a
// field, clicking a button or bar item, running an operation with its validators, building a report.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Install.Core;
using Kingdee.BOS.MC.App.ServiceValidate;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Host;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;

namespace BosHost
{
    public class Host
    {
        private static readonly Dictionary<string, Assembly> loaded = new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);
        private static bool resolverSet;

        public Host(Context ctx)
        {
            Context = ctx;
            SetResolver();
            // The plug-ins run in the culture of the context's locale, as on the platform (a copy: a culture
            // that has formatted holds its calendar, which the context's WCF contract cannot carry).
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(ctx.UserLocale.LCID);
        }

        public Context Context { get; private set; }

        /// <summary>What forms shown by the opened forms return to their callbacks, by form id.</summary>
        public Dictionary<string, object> Replies { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The session context from the host settings (appSettings DBId, UserId, UserName, OrgId, OrgName).</summary>
        public static Context ContextFromSettings()
        {
            var s = ConfigurationManager.AppSettings;
            var ctx = new Context
            {
                DBId = s["DBId"],
                DataCenterName = s["DataCenterName"],
                UserId = Convert.ToInt64(s["UserId"] ?? "0"),
                UserName = s["UserName"],
                UserToken = Guid.NewGuid().ToString("N"),
            };
            ctx.CurrentOrganizationInfo.ID = Convert.ToInt64(s["OrgId"] ?? "0");
            ctx.CurrentOrganizationInfo.Name = s["OrgName"];
            return ctx;
        }

        /// <summary>Folders searched for the product's assemblies: beside BosHost, then every
        /// PARTSROOT/*/bin/Debug.</summary>
        private static IEnumerable<string> SearchFolders()
        {
            yield return AppDomain.CurrentDomain.BaseDirectory;
            string root = ConfigurationManager.AppSettings["PartsRoot"];
            if (string.IsNullOrEmpty(root)) yield break;
            root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, root));
            if (!Directory.Exists(root)) yield break;
            foreach (string d in Directory.GetDirectories(root))
            {
                string bin = Path.Combine(d, "bin", "Debug");
                if (Directory.Exists(bin)) yield return bin;
            }
        }

        private static void SetResolver()
        {
            if (resolverSet) return;
            resolverSet = true;
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                string name = new AssemblyName(args.Name).Name;
                Assembly a = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => string.Equals(x.GetName().Name, name, StringComparison.OrdinalIgnoreCase));
                if (a != null) return a;
                lock (loaded)
                {
                    if (loaded.TryGetValue(name, out a)) return a;
                    foreach (string dir in SearchFolders())
                    {
                        string file = Path.Combine(dir, name + ".dll");
                        if (!File.Exists(file)) file = Path.Combine(dir, name + ".exe");
                        if (!File.Exists(file)) continue;
                        a = Assembly.LoadFrom(file);
                        loaded[name] = a;
                        return a;
                    }
                }
                return null;
            };
        }

        /// <summary>A new instance of the class named "Namespace.Class, Assembly".</summary>
        public static object Create(string typeAndAssembly)
        {
            SetResolver();
            Type t = ServicesContainer.ResolveType(typeAndAssembly);
            if (t == null) throw new KDException("BosHost", "class not found: " + typeAndAssembly);
            return Activator.CreateInstance(t);
        }

        /// <summary>Opens a form with the given plug-ins: PreOpenForm (which may cancel the open or
        /// change its parameters), OnSetBusinessInfo and OnSetLayoutInfo (the form takes the business
        /// info and layout they set), OnInitialize, then the data (CreateNewData and AfterCreateNewData for a
        /// new bill, LoadData for a bill opened by key: its header row and its entries' rows), OnLoad, for a
        /// list PrepareFilterParameter, then BeforeBindData and AfterBindData. Entry rows given as
        /// (entry key, "PROPERTY=VALUE;...") are put in the new data as the host puts loaded rows. A form
        /// opened from another has that one as its parent view.</summary>
        public HostFormView OpenForm(string formId, IEnumerable<string> plugInTypes, OperationStatus status = OperationStatus.ADDNEW, object pkValue = null, IDictionary<string, object> customParameters = null, IEnumerable<KeyValuePair<string, string>> entryRows = null, HostFormView parent = null)
        {
            FormMetadata meta = FormMetadataStore.Find(formId) ?? new FormMetadata();
            if (meta.BusinessInfo.GetForm().Id == null) meta.BusinessInfo.GetForm().Id = formId;
            var plugIns = plugInTypes.Select(t => (AbstractDynamicFormPlugIn)Create(t)).ToList();
            bool isList = plugIns.Any(p => p is AbstractListPlugIn);
            bool isBill = plugIns.Any(p => p is AbstractBillPlugIn);
            DynamicFormOpenParameter param = isBill ? new BillOpenParameter(formId, null) : new DynamicFormOpenParameter(formId, null);
            param.Status = status;
            param.PkValue = pkValue;
            param.Context = Context;
            if (parent != null) param.ParentPageId = parent.PageId;
            if (customParameters != null)
            {
                foreach (var kv in customParameters) param.SetCustomParameter(kv.Key, kv.Value);
            }
            HostFormModel model = isList ? new ListModel(Context, meta.BusinessInfo) : new HostFormModel(Context, meta.BusinessInfo);
            var view = new HostFormView(Context, meta, param, model) { ParentFormView = parent, Replies = Replies };
            foreach (var p in plugIns) view.AddPlugIn(p);

            var pre = new PreOpenFormEventArgs(Context, param) { ParentView = parent };
            foreach (var p in plugIns) p.PreOpenForm(pre);
            if (pre.Cancel)
            {
                view.OpenCancelled = true;
                view.Records.Add("open cancelled: " + pre.CancelMessage);
                return view;
            }
            // A plug-in may give the form business info and a layout of its own (a copy it changes).
            var setInfo = new SetBusinessInfoArgs(meta);
            foreach (var p in plugIns) p.OnSetBusinessInfo(setInfo);
            if (setInfo.BusinessInfo != null) view.BusinessInfo = setInfo.BusinessInfo;
            var setLayout = new SetLayoutInfoArgs(meta);
            foreach (var p in plugIns) p.OnSetLayoutInfo(setLayout);
            if (setLayout.LayoutInfo != null) view.LayoutInfo = setLayout.LayoutInfo;
            foreach (var p in plugIns) p.OnInitialize(new InitializeEventArgs(param, Context));
            if (isBill)
            {
                foreach (var p in plugIns.OfType<AbstractBillPlugIn>()) p.OnBillInitialize(new BillInitializeEventArgs());
            }
            if (pkValue != null && view.BusinessInfo.Entrys.Count > 0)
            {
                var load = new LoadDataEventArgs(pkValue);
                foreach (var p in plugIns.OfType<AbstractBillPlugIn>()) p.LoadData(load);
                model.LoadBill(pkValue);
                foreach (var p in plugIns.OfType<AbstractBillPlugIn>()) p.AfterLoadData(EventArgs.Empty);
            }
            else
            {
                var create = new BizDataEventArgs { BizDataObject = model.DataObject };
                foreach (var p in plugIns) p.CreateNewData(create);
                if (create.BizDataObject != null) model.DataObject = create.BizDataObject;
                foreach (var row in entryRows ?? new KeyValuePair<string, string>[0])
                {
                    Entity entity = view.BusinessInfo.GetEntity(row.Key);
                    model.CreateNewEntryRow(row.Key);
                    DynamicObject entry = model.GetEntityDataObject(entity, model.GetEntryRowCount(row.Key) - 1);
                    foreach (string pair in row.Value.Split(';').Where(x => x.Contains("=")))
                    {
                        string property = pair.Substring(0, pair.IndexOf('='));
                        model.Put(entry, entity.Fields.FirstOrDefault(f => string.Equals(f.PropertyName, property, StringComparison.OrdinalIgnoreCase)), property, pair.Substring(pair.IndexOf('=') + 1));
                    }
                }
                foreach (var p in plugIns) p.AfterCreateNewData(EventArgs.Empty);
            }
            foreach (var p in plugIns) p.AfterCreateModelData(EventArgs.Empty);
            foreach (var p in plugIns) p.OnLoad(EventArgs.Empty);
            if (isList) PrepareListFilter(view);
            foreach (var p in plugIns) p.BeforeBindData(EventArgs.Empty);
            foreach (var p in plugIns) p.AfterBindData(EventArgs.Empty);
            return view;
        }

        /// <summary>A saved bill as an operation gets it: its header row by key with its entries' rows.</summary>
        public DynamicObject LoadDataEntity(string formId, object pkValue)
        {
            var model = new HostFormModel(Context, FormMetadataStore.Find(formId).BusinessInfo);
            model.LoadBill(pkValue);
            return model.DataObject;
        }

        /// <summary>A list prepares its query: PrepareFilterParameter with the list's columns (the header
        /// fields) and no filter scheme values; the filter and the columns the plug-ins hid are recorded.</summary>
        private void PrepareListFilter(HostFormView view)
        {
            var e = new FilterArgs { FilterString = string.Empty, StatusFilterString = string.Empty, CustomFilter = new DynamicObject(new DynamicObjectType("Filter")) };
            e.ColumnFields.AddRange(view.BusinessInfo.Entrys.Take(1).SelectMany(x => x.Fields).Select(f => new ColumnField { FieldName = f.Key }));
            foreach (var p in view.PlugIns.OfType<AbstractListPlugIn>()) p.PrepareFilterParameter(e);
            view.Records.Add("list filter: " + e.FilterString + (string.IsNullOrEmpty(e.StatusFilterString) ? string.Empty : " status: " + e.StatusFilterString)
                + (string.IsNullOrEmpty(e.SortString) ? string.Empty : " sort: " + e.SortString));
            foreach (ColumnField c in e.ColumnFields.Where(c => !c.Visible)) view.Records.Add("list column hidden: " + c.FieldName);
        }

        /// <summary>The user opens the lookup of a base data field (F7): AuthPermissionBeforeF7Select, then
        /// BeforeF7Select (which may cancel it or set the list's filter); the lookup list is recorded, and a
        /// chosen id is set as the host sets a returned row (SetItemValueByID).</summary>
        public bool SelectF7(HostFormView view, string key, int row = -1, object chosenId = null)
        {
            if (!view.SelectF7(key, row)) return false;
            if (chosenId != null) view.Model.SetItemValueByID(key, chosenId, row);
            return true;
        }

        /// <summary>The user opens the lookup of a field in a filter form's grid: BeforeFilterGridF7Select
        /// (which may cancel it or set the list's filter).</summary>
        public bool SelectFilterGridF7(HostFormView view, string key, int row = -1)
        {
            var e = new BeforeFilterGridF7SelectEventArgs(key, row);
            foreach (var p in view.PlugIns) p.BeforeFilterGridF7Select(e);
            view.Records.Add(e.Cancel ? "filter grid F7 cancelled: " + key : "filter grid F7 list: " + key + " filter: " + e.ListFilterParameter.Filter);
            return !e.Cancel;
        }

        /// <summary>The user types a number into a base data field: BeforeSetItemValueByNumber (with the field;
        /// it may cancel or add a filter); then the base data of that number (and filter) is looked up in the
        /// field's lookup table and set by its id.</summary>
        public bool EnterNumber(HostFormView view, string key, string number, int row = -1)
        {
            var e = new BeforeSetItemValueByNumberArgs(key, number, row) { BaseDataField = view.BusinessInfo.GetField(key) as BaseDataField };
            foreach (var p in view.PlugIns) p.BeforeSetItemValueByNumber(e);
            if (e.Cancel)
            {
                view.Records.Add("number cancelled: " + key);
                return false;
            }
            view.Records.Add(string.Format("number {0} for {1} filter: {2}", number, key, e.Filter));
            var look = e.BaseDataField?.LookUpObject;
            if (look == null || string.IsNullOrEmpty(look.TableName)) return true;
            string sql = string.Format("SELECT {0} FROM {1} WHERE {2} = @number{3}", look.PkFieldName, look.TableName, look.NumberFieldName, string.IsNullOrWhiteSpace(e.Filter) ? string.Empty : " AND (" + e.Filter + ")");
            object id = DBUtils.ExecuteScalar<object>(Context, sql, null, new SqlParam("@number", KDDbType.String, number));
            if (id == null)
            {
                view.Records.Add("number not found: " + number);
                return false;
            }
            view.Model.SetItemValueByID(key, id, row);
            return true;
        }

        /// <summary>A user's edit of a field: BeforeUpdateValue (which may cancel it), then the value is
        /// set, which raises DataChanged (a multi-select base data field with the ids as a string[]).</summary>
        public bool ChangeField(HostFormView view, string key, object value, int row = -1)
        {
            // A multi-select base data field is edited as a list of ids.
            if (view.BusinessInfo.GetField(key) is MulBaseDataField && value is string) value = ((string)value).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var before = new BeforeUpdateValueEventArgs(key, value, row) { Field = view.BusinessInfo.GetField(key) };
            foreach (var p in view.PlugIns) p.BeforeUpdateValue(before);
            if (before.Cancel)
            {
                view.Records.Add("change cancelled: " + key);
                return false;
            }
            view.Model.SetValue(key, before.Value, row);
            return true;
        }

        /// <summary>A button click: ButtonClick (which may cancel), then AfterButtonClick.</summary>
        public void ClickButton(HostFormView view, string key)
        {
            var e = new ButtonClickEventArgs(key);
            foreach (var p in view.PlugIns) p.ButtonClick(e);
            if (e.Cancel) return;
            foreach (var p in view.PlugIns) p.AfterButtonClick(new AfterButtonClickEventArgs(key));
        }

        /// <summary>A click on a bar item of the main menu: BarItemClick (which may cancel), then AfterBarItemClick.</summary>
        public void ClickBarItem(HostFormView view, string key)
        {
            var e = new BarItemClickEventArgs(key);
            foreach (var p in view.PlugIns) p.BarItemClick(e);
            if (e.Cancel) return;
            foreach (var p in view.PlugIns) p.AfterBarItemClick(new AfterBarItemClickEventArgs(key));
        }

        /// <summary>A click on a bar item of a tool bar beside the main menu (a list's group tool bar):
        /// ToolBarItemClick (which may cancel), then AfterToolBarItemClick.</summary>
        public void ClickToolBarItem(HostFormView view, string key)
        {
            var e = new BarItemClickEventArgs(key);
            foreach (var p in view.PlugIns) p.ToolBarItemClick(e);
            if (e.Cancel) return;
            foreach (var p in view.PlugIns) p.AfterToolBarItemClick(new AfterBarItemClickEventArgs(key));
        }

        /// <summary>A click on a bar item of an entry's tool bar: EntryBarItemClick (which may cancel), then AfterEntryBarItemClick.</summary>
        public void ClickEntryBarItem(HostFormView view, string key)
        {
            var e = new BarItemClickEventArgs(key);
            foreach (var p in view.PlugIns) p.EntryBarItemClick(e);
            if (e.Cancel) return;
            foreach (var p in view.PlugIns) p.AfterEntryBarItemClick(new AfterBarItemClickEventArgs(key));
        }

        /// <summary>A click on a node of a tree control: TreeNodeClick (on a list's group tree, the node is
        /// first made its model's chosen group).</summary>
        public void ClickTreeNode(HostFormView view, string key, string nodeId)
        {
            if (key == "FGroupTreeView" && view.Model is ListModel) ((ListModel)view.Model).SelectGroupNode(nodeId);
            var e = new TreeNodeArgs(key, nodeId);
            foreach (var p in view.PlugIns) p.TreeNodeClick(e);
        }

        /// <summary>The user adds a row to an entry: the row is made, then AfterCreateNewEntryRow.</summary>
        public int NewEntryRow(HostFormView view, string entryKey)
        {
            view.Model.CreateNewEntryRow(entryKey);
            int row = view.Model.GetEntryRowCount(entryKey) - 1;
            var e = new CreateNewEntryEventArgs(view.BusinessInfo.GetEntity(entryKey), row);
            foreach (var p in view.PlugIns) p.AfterCreateNewEntryRow(e);
            return row;
        }

        /// <summary>The user deletes an entry row: BeforeDeleteRow (which may cancel), the row goes, then AfterDeleteRow.</summary>
        public bool DeleteEntryRow(HostFormView view, string entryKey, int row)
        {
            var before = new BeforeDeleteRowEventArgs(entryKey, row);
            foreach (var p in view.PlugIns) p.BeforeDeleteRow(before);
            if (before.Cancel)
            {
                view.Records.Add(string.Format("delete row cancelled: {0}[{1}]", entryKey, row));
                return false;
            }
            view.Model.DeleteEntryRow(entryKey, row);
            foreach (var p in view.PlugIns) p.AfterDeleteRow(new AfterDeleteRowEventArgs(entryKey, row));
            return true;
        }

        /// <summary>A click on an entry row (the row becomes the current one): EntityRowClick.</summary>
        public void ClickEntryRow(HostFormView view, string entryKey, int row)
        {
            view.HostModel.SetEntryCurrentRowIndex(entryKey, row);
            var e = new EntityRowClickEventArgs(entryKey, row);
            foreach (var p in view.PlugIns) p.EntityRowClick(e);
        }

        /// <summary>A double click on an entry row (the row becomes the current one): EntityRowDoubleClick.</summary>
        public void DoubleClickEntryRow(HostFormView view, string entryKey, int row)
        {
            view.HostModel.SetEntryCurrentRowIndex(entryKey, row);
            var e = new EntityRowClickEventArgs(entryKey, row);
            foreach (var p in view.PlugIns) p.EntityRowDoubleClick(e);
        }

        /// <summary>A click on a button cell of a grid row: EntryButtonCellClick.</summary>
        public void ClickEntryButtonCell(HostFormView view, string fieldKey, int row)
        {
            view.SelectedCell = string.Format("{0}[{1}]", fieldKey, row);
            var e = new EntryButtonCellClickEventArgs(fieldKey, row);
            foreach (var p in view.PlugIns) p.EntryButtonCellClick(e);
        }

        /// <summary>The user ticks a row of a list: the bill of that key joins the selected rows, with its
        /// header row's values as the list row (DataRow, by column; Number and Name from FNUMBER, FNAME).</summary>
        public void SelectListRow(HostFormView view, string pkValue)
        {
            var selected = new ListSelectedRow(pkValue, null, 0, view.OpenParameter.FormId);
            Entity head = view.BillBusinessInfo.Entrys.FirstOrDefault();
            if (head != null && !string.IsNullOrEmpty(head.TableName))
            {
                DynamicObject row = DBUtils.ExecuteDynamicObject(Context, string.Format("SELECT * FROM {0} WHERE {1} = @pk", head.TableName, head.EntryPkFieldName),
                    null, null, CommandType.Text, new SqlParam("@pk", KDDbType.String, pkValue)).FirstOrDefault();
                if (row != null)
                {
                    var dataRow = new DynamicObjectDataRow(row.DynamicObjectType);
                    foreach (DynamicProperty p in row.DynamicObjectType.Properties) dataRow[p.Name] = row[p.Name];
                    selected.DataRow = dataRow;
                    if (row.DynamicObjectType.Properties.Contains("FNUMBER")) selected.Number = Convert.ToString(row["FNUMBER"]);
                    if (row.DynamicObjectType.Properties.Contains("FNAME")) selected.Name = Convert.ToString(row["FNAME"]);
                    if (row.DynamicObjectType.Properties.Contains("FBILLNO")) selected.BillNo = Convert.ToString(row["FBILLNO"]);
                    if (row.DynamicObjectType.Properties.Contains("FBILLTYPEID")) selected.BillTypeID = Convert.ToString(row["FBILLTYPEID"]);
                    // A base data field's id stands in the list row under its key with "_ID".
                    foreach (var f in head.Fields.OfType<BaseDataField>().Where(f => row.DynamicObjectType.Properties.Contains(f.FieldName ?? string.Empty)))
                        dataRow[f.Key + "_ID"] = row[f.FieldName];
                }
            }
            view.SelectedRowsInfo.Add(selected);
        }

        /// <summary>The form shown last with a callback (e.g. a list to pick bills from) returns the rows of
        /// these keys as chosen. The callback runs as the request it is: what it throws is recorded
        /// ("return failed: ..."), and the form stays as the callback left it.</summary>
        public void ReturnRows(HostFormView view, string pkValues)
        {
            var callback = view.ShownFormCallback;
            if (callback == null) throw new KDException("BosHost", "no form shown to return from");
            string formId = view.ShownForms.Last().FormId;
            var rows = new ListSelectedRowCollection();
            foreach (string pk in pkValues.Split(',')) rows.Add(new ListSelectedRow(pk, null, 0, formId));
            try
            {
                callback(new FormResult(rows));
            }
            catch (Exception ex)
            {
                view.Records.Add("return failed: " + ex.GetType().Name + ": " + ex.Message);
            }
        }

        /// <summary>A double click on a list row (the bill of that key becomes the selected row):
        /// ListRowDoubleClick; unless cancelled, the host opens the bill.</summary>
        public void DoubleClickListRow(HostFormView view, string pkValue)
        {
            view.SelectedRowsInfo.Clear();
            view.SelectedRowsInfo.Add(new ListSelectedRow(pkValue, null, 0, view.OpenParameter.FormId));
            var e = new ListRowDoubleClickArgs(0);
            foreach (var p in view.PlugIns.OfType<AbstractListPlugIn>()) p.ListRowDoubleClick(e);
            if (!e.Cancel) view.ShowForm(new BillShowParameter { FormId = view.OpenParameter.FormId, PKey = pkValue, Status = OperationStatus.EDIT, ParentPageId = view.PageId });
        }

        /// <summary>The user closes the form: BeforeClosed (which may cancel), then the form closes.</summary>
        public bool CloseForm(HostFormView view)
        {
            var e = new BeforeClosedEventArgs();
            foreach (var p in view.PlugIns) p.BeforeClosed(e);
            if (e.Cancel)
            {
                view.Records.Add("close cancelled");
                return false;
            }
            view.Close();
            return true;
        }

        /// <summary>After a package is installed the host runs its install plug-in: OnPostInstall, with the
        /// installing context.</summary>
        public void Install(string installerType)
        {
            var installer = (AbstractKDInstaller)Create(installerType);
            installer.Context = Context;
            installer.OnPostInstall(this, installer);
        }

        /// <summary>Before it installs a patch the management centre asks a service term whether the
        /// environment may take it: Validate, with the management centre's context.</summary>
        public ServiceTermResult CheckServiceTerm(string termType)
        {
            var term = (AbstractServiceTerm)Create(termType);
            term.MgtCtx = Context;
            return term.Validate();
        }

        /// <summary>Runs an operation on data entities as the host does (HostOperation.Run): the service plug-ins, their
        /// validators and the given ones, then the transaction events. The result holds the validators' errors.</summary>
        public IOperationResult RunOperation(string formId, string operation, IEnumerable<string> servicePlugInTypes, DynamicObject[] dataEntities, IEnumerable<string> validatorTypes = null)
        {
            return HostOperation.Run(Context, formId, operation, servicePlugInTypes, dataEntities, validatorTypes);
        }

        /// <summary>A push of source bills into target bills, as the host runs a conversion rule with
        /// its plug-ins: OnInitVariable, OnInSelectedRow (the chosen rows and their SQL condition), OnParseFilterOptions
        /// and OnParseFilter (conditions added to it), OnBeforeGetSourceData, the source bills' rows read (by column) with both conditions,
        /// OnGetSourceData (the rows read), OnBeforeGroupBy (the source property grouping bills, by default
        /// the key), OnBeforeFieldMapping, one target bill a group with the mapped values (target property = source property of
        /// the group's first bill, or of its first entry row, held as the target field holds it; OnFieldMapping on each described target field when asked for), OnAfterFieldMapping,
        /// OnGetConvertBusinessService (the rule's business services), the push business services they name run on the target bills, OnAfterCreateLink, AfterConvert. The result holds the target bills.</summary>
        public ConvertOperationResult Push(string sourceFormId, string targetFormId, IEnumerable<string> plugInTypes, IEnumerable<ListSelectedRow> selectedRows, IDictionary<string, string> fieldMap = null)
        {
            FormMetadata source = FormMetadataStore.Find(sourceFormId), target = FormMetadataStore.Find(targetFormId);
            if (source == null || target == null) throw new KDException("BosHost", "no form description of " + (source == null ? sourceFormId : targetFormId));
            var option = OperateOption.Create();
            var plugIns = plugInTypes.Select(t => (AbstractConvertPlugIn)Create(t)).ToList();
            foreach (var p in plugIns)
            {
                p.Context = Context;
                p.Option = option;
            }
            Entity head = source.BusinessInfo.Entrys[0];
            ListSelectedRow[] rows = selectedRows.ToArray();
            // With no row chosen the push makes nothing.
            if (rows.Length == 0) return new ConvertOperationResult();
            var pks = rows.Select(r => r.PrimaryKeyValue).Distinct().ToArray();
            string inSql = string.Format(" {0} IN ({1})", head.EntryPkFieldName, string.Join(",", pks.Select(pk => "'" + pk.Replace("'", "''") + "'")));
            var rule = FormMetadataStore.ConvertRulesOf(sourceFormId).Where(r => string.Equals(r.TargetFormId, targetFormId, StringComparison.OrdinalIgnoreCase)).OrderBy(r => !r.IsDefault).FirstOrDefault()
                ?? new Kingdee.BOS.Core.Metadata.ConvertElement.ConvertRuleElement();
            var init = new InitVariableEventArgs { Rule = rule, SourceBusinessInfo = source.BusinessInfo, TargetBusinessInfo = target.BusinessInfo };
            foreach (var p in plugIns) p.OnInitVariable(init);
            var inSelected = new InSelectedRowEventArgs(rows, head.EntryPkFieldName, inSql);
            foreach (var p in plugIns) p.OnInSelectedRow(inSelected);
            var parse = new ParseFilterOptionsEventArgs { SourceBusinessInfo = source.BusinessInfo };
            foreach (var p in plugIns) p.OnParseFilterOptions(parse);
            var policy = new ParseFilterEventArgs();
            foreach (var p in plugIns) p.OnParseFilter(policy);
            if (!string.IsNullOrWhiteSpace(policy.FilterPolicySQL)) parse.FilterOptionsSQL = string.IsNullOrWhiteSpace(parse.FilterOptionsSQL) ? policy.FilterPolicySQL : "(" + parse.FilterOptionsSQL + ") AND (" + policy.FilterPolicySQL + ")";
            foreach (var p in plugIns) p.OnBeforeGetSourceData(new BeforeGetSourceDataEventArgs());
            string filter = string.IsNullOrWhiteSpace(parse.FilterOptionsSQL) ? inSelected.InSelectedRowsSQL : "(" + inSelected.InSelectedRowsSQL + ") AND (" + parse.FilterOptionsSQL + ")";
            // A source whose head is a row per entry (a view of header and entry) is read as the chosen entry rows.
            string entryPk = source.BusinessInfo.Entrys.OfType<EntryEntity>().Select(x => x.EntryPkFieldName).FirstOrDefault();
            var entryKeys = rows.Where(r => !string.IsNullOrEmpty(r.EntryPrimaryKeyValue)).Select(r => r.EntryPrimaryKeyValue).ToList();
            var sourceData = new DynamicObjectCollection(source.BusinessInfo.GetDynamicObjectType(), null, Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.Load(Context, null,
                new Kingdee.BOS.Core.SqlBuilder.QueryBuilderParemeter { FormId = sourceFormId, FilterClauseWihtKey = filter })
                .Where(s => entryKeys.Count == 0 || entryPk == null || !s.DynamicObjectType.Properties.Contains(entryPk) || entryKeys.Contains(Convert.ToString(s[entryPk]))));
            var got = new GetSourceDataEventArgs(sourceData);
            foreach (var p in plugIns) p.OnGetSourceData(got);
            var groupBy = new BeforeGroupByEventArgs(sourceData.ToList(), head.EntryPkFieldName);
            foreach (var p in plugIns) p.OnBeforeGroupBy(groupBy);

            var beforeMapping = new BeforeFieldMappingEventArgs();
            foreach (var p in plugIns) p.OnBeforeFieldMapping(beforeMapping);
            string targetHead = target.BusinessInfo.Entrys[0].Key;
            var set = new ExtendedDataEntitySet();
            int index = 0;
            foreach (var group in groupBy.SourceData.GroupBy(s => Convert.ToString(s.DynamicObjectType.Properties.Contains(groupBy.HeadGroupKey) ? s[groupBy.HeadGroupKey] : s.PkValue)))
            {
                var model = new HostFormModel(Context, target.BusinessInfo);
                var bill = model.DataObject;
                foreach (var map in (fieldMap ?? new Dictionary<string, string>()).Where(m => !m.Key.Contains('.')))
                {
                    var mapping = new FieldMappingEventArgs { MapValue = HeadValue(source, group.First(), map.Value, rows),
                        TargetField = target.BusinessInfo.Entrys[0].Fields.FirstOrDefault(f => string.Equals(f.PropertyName, map.Key, StringComparison.OrdinalIgnoreCase)) };
                    if (beforeMapping.FireFieldMappingEvent && mapping.TargetField != null) foreach (var p in plugIns) p.OnFieldMapping(mapping);
                    // A described target field holds the value as it holds it (a base data field: its object and id).
                    if (mapping.TargetField == null) bill[map.Key] = mapping.MapValue;
                    else model.Put(bill, mapping.TargetField, mapping.TargetField.PropertyName, mapping.MapValue is DBNull ? null : mapping.MapValue);
                }
                PlatformConvertService.MapBelowHead(Context, model, source.BusinessInfo, target.BusinessInfo, group, rows, fieldMap, set, index);
                set.AddExtendedDataEntities(targetHead, new[] { new ExtendedDataEntity(bill, index++, 0) });
            }
            foreach (var p in plugIns) p.OnAfterFieldMapping(new AfterFieldMappingEventArgs(set) { TargetBusinessInfo = target.BusinessInfo });
            var services = new ConvertBusinessServiceEventArgs();
            services.FormBusinessServices.AddRange(rule.BusinessServices);
            foreach (var p in plugIns) p.OnGetConvertBusinessService(services);
            foreach (var named in services.FormBusinessServices.Where(b => !string.IsNullOrEmpty(b.PushClassName)))
            {
                var service = (AbstractPushBusinessService)Create(named.PushClassName);
                service.Context = Context;
                service.DoActionBatch(new PushBusinessServiceArgs { DataEntitySet = set });
            }
            foreach (var p in plugIns) p.OnAfterCreateLink(new CreateLinkEventArgs(Context, source.BusinessInfo, target.BusinessInfo, set));
            foreach (var p in plugIns) p.AfterConvert(new AfterConvertEventArgs(Context, source.BusinessInfo, target.BusinessInfo, set, null));
            return new ConvertOperationResult { TargetDataEntities = set.FindByEntityKey(targetHead) };
        }

        /// <summary>A header value from the source bill: its column, else (the platform's source rows join header and
        /// entry) the column of its first entry row (of the chosen entry keys, if given).</summary>
        private object HeadValue(FormMetadata source, DynamicObject bill, string column, ListSelectedRow[] chosen)
        {
            if (bill.DynamicObjectType.Properties.Contains(column)) return bill[column];
            var row = PlatformConvertService.SourceEntryRows(Context, source.BusinessInfo, new[] { bill }, chosen).FirstOrDefault();
            return row == null ? null : row[column];
        }

        /// <summary>Builds a report's data: Initialize, GetReportHeaders (the page's columns), then
        /// BuilderReportSqlAndTempTable fills the work table the service names (GetTableName), then
        /// GetReportTitles (the title lines, which may read what the build set; asked for even when the
        /// build failed, whose error then stands before theirs), then GetList reads the rows; the work
        /// table is dropped and the report closed afterwards (after a failed build, the build's error is
        /// the one that stands). A paged report (page given) gives its page list first (GetList),
        /// then that page is built and its rows read (SysReportBaseService.BuildPage).</summary>
        public DataTable BuildReport(string serviceType, IRptParams filter, Action<ReportHeader, ReportTitles> laidOut = null, int? page = null)
        {
            var service = (SysReportBaseService)Create(serviceType);
            service.Context = Context;
            service.Initialize();
            string table = service.GetTableName();
            bool built = false;
            try
            {
                ReportHeader headers = service.GetReportHeaders(filter);
                DataTable rows = null;
                try
                {
                    if (page == null) service.BuilderReportSqlAndTempTable(filter, table);
                    else
                    {
                        filter.CurrentPosition = page.Value;
                        rows = service.BuildPage(filter, service.GetList(filter));
                    }
                    built = true;
                }
                finally
                {
                    ReportTitles titles = null;
                    try
                    {
                        titles = service.GetReportTitles(filter);
                    }
                    catch (Exception) when (!built)
                    {
                    }
                    if (laidOut != null) laidOut(headers, titles);
                }
                return rows ?? service.GetList(filter);
            }
            finally
            {
                DBUtils.DropSessionTemplateTable(Context, table);
                try
                {
                    service.CloseReport();
                }
                catch (Exception) when (!built)
                {
                }
            }
        }

        /// <summary>A report form shown its built report: its rows and titles bound (AfterBindData), then each
        /// cell's text asked of its plug-ins (FormatCellValue, with the row's values); a text they change is
        /// recorded ("cell: KEY[ROW] = TEXT").</summary>
        public void BindReport(HostFormView view, ReportHeader headers, ReportTitles titles, DataTable rows)
        {
            view.HostModel.DataSource = rows;
            view.HostModel.ReportTitles = titles ?? new ReportTitles();
            foreach (var p in view.PlugIns) p.AfterBindData(EventArgs.Empty);
            var rowType = new DynamicObjectType("ReportRow");
            foreach (DataColumn c in rows.Columns) rowType.RegisterSimpleProperty(c.ColumnName, typeof(object));
            var columns = headers.Childs.SelectMany(c => c.Key == null ? c.Childs : new List<ListHeader> { c }).Where(h => rows.Columns.Contains(h.Key)).ToList();
            for (int i = 0; i < rows.Rows.Count; i++)
            {
                var data = new DynamicObject(rowType);
                foreach (DataColumn c in rows.Columns) data[c.ColumnName] = rows.Rows[i][c];
                foreach (ListHeader h in columns)
                {
                    string text = Convert.ToString(rows.Rows[i][h.Key]);
                    var args = new Kingdee.BOS.Core.Report.PlugIn.Args.FormatCellValueArgs { Header = new ReportHeader { Key = h.Key, Caption = h.Caption, ColType = h.ColType, FieldName = h.Key }, DataRow = data, Value = rows.Rows[i][h.Key], FormateValue = text };
                    foreach (var p in view.PlugIns.OfType<Kingdee.BOS.Core.Report.PlugIn.AbstractSysReportPlugIn>()) p.FormatCellValue(args);
                    if (args.FormateValue != text) view.Records.Add(string.Format("cell: {0}[{1}] = {2}", h.Key, i, args.FormateValue));
                }
            }
        }

        /// <summary>The filter a report is asked for: the values given, put into the filter form's model
        /// (multi-select base data as comma-separated ids) as the user would set them, or as plain text
        /// when no filter form is named.</summary>
        public RptParams ReportFilter(string filterFormId, IEnumerable<KeyValuePair<string, string>> values)
        {
            var filter = new RptParams();
            FormMetadata meta = filterFormId == null ? null : FormMetadataStore.Find(filterFormId);
            if (filterFormId != null && meta == null) throw new KDException("BosHost", "no form description " + filterFormId);
            var model = new HostFormModel(Context, meta == null ? new BusinessInfo() : meta.BusinessInfo);
            if (meta == null) model.DataObject = new DynamicObject(new DynamicObjectType("Filter"));
            foreach (var kv in values) model.SetValue(kv.Key, kv.Value);
            filter.FilterParameter.CustomFilter = model.DataObject;
            // The report form's open parameters, which the host always hands a report.
            filter.CustomParams["OpenParameter"] = new Dictionary<string, object>();
            return filter;
        }

        /// <summary>Calls a public method of a service by name; Context parameters get the host's
        /// context, the others take the given texts in order, converted to their types (an object type from JSON text).</summary>
        public object CallService(string serviceType, string method, IList<string> args)
        {
            SetResolver();
            Type type = ServicesContainer.ResolveType(serviceType);
            if (type == null) throw new KDException("BosHost", "class not found: " + serviceType);
            MethodInfo m = type.GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Count(p => p.ParameterType != typeof(Context) && !p.IsOut) == args.Count);
            if (m == null) throw new KDException("BosHost", string.Format("{0} has no method {1} taking {2} values", serviceType, method, args.Count));
            int i = 0;
            ParameterInfo[] parameters = m.GetParameters();
            object[] values = parameters.Select(p => p.ParameterType == typeof(Context) ? (object)Context : p.IsOut ? null : ConvertArg(args[i++], p.ParameterType)).ToArray();
            object result = m.Invoke(m.IsStatic ? null : Activator.CreateInstance(type), values);
            // With out parameters, the result comes first, then each out value in order.
            if (!parameters.Any(p => p.IsOut)) return result;
            return new[] { result }.Concat(parameters.Where(p => p.IsOut).Select(p => values[p.Position])).ToArray();
        }

        private static object ConvertArg(string text, Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            if (t.IsEnum) return Enum.Parse(t, text, true);
            return t.IsPrimitive || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) ? Convert.ChangeType(text, t) : Newtonsoft.Json.JsonConvert.DeserializeObject(text, t);
        }
    }
}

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
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Validation;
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
        }

        public Context Context { get; private set; }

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
        /// change its parameters), OnInitialize, then the data (CreateNewData for a new bill, LoadData
        /// for a bill opened by key), OnLoad, BeforeBindData and AfterBindData. Entry rows given as
        /// (entry key, "PROPERTY=VALUE;...") are put in the new data as the host puts loaded rows.</summary>
        public HostFormView OpenForm(string formId, IEnumerable<string> plugInTypes, OperationStatus status = OperationStatus.ADDNEW, object pkValue = null, IDictionary<string, object> customParameters = null, IEnumerable<KeyValuePair<string, string>> entryRows = null)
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
            if (customParameters != null)
            {
                foreach (var kv in customParameters) param.SetCustomParameter(kv.Key, kv.Value);
            }
            HostFormModel model = isList ? new ListModel(Context, meta.BusinessInfo) : new HostFormModel(Context, meta.BusinessInfo);
            var view = new HostFormView(Context, meta, param, model);
            foreach (var p in plugIns) view.AddPlugIn(p);

            var pre = new PreOpenFormEventArgs(Context, param);
            foreach (var p in plugIns) p.PreOpenForm(pre);
            if (pre.Cancel)
            {
                view.OpenCancelled = true;
                view.Records.Add("open cancelled: " + pre.CancelMessage);
                return view;
            }
            foreach (var p in plugIns) p.OnInitialize(new InitializeEventArgs(param, Context));
            if (isBill)
            {
                foreach (var p in plugIns.OfType<AbstractBillPlugIn>()) p.OnBillInitialize(new BillInitializeEventArgs());
            }
            if (pkValue != null && meta.BusinessInfo.Entrys.Count > 0)
            {
                var load = new LoadDataEventArgs(pkValue);
                foreach (var p in plugIns.OfType<AbstractBillPlugIn>()) p.LoadData(load);
                DynamicObject[] found = Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.Load(Context, new[] { pkValue }, meta.BusinessInfo.GetDynamicObjectType());
                if (found.Length > 0) CopyInto(found[0], model.DataObject);
                foreach (var p in plugIns.OfType<AbstractBillPlugIn>()) p.AfterLoadData(EventArgs.Empty);
            }
            else
            {
                var create = new BizDataEventArgs { BizDataObject = model.DataObject };
                foreach (var p in plugIns) p.CreateNewData(create);
                if (create.BizDataObject != null) model.DataObject = create.BizDataObject;
                foreach (var row in entryRows ?? new KeyValuePair<string, string>[0])
                {
                    model.CreateNewEntryRow(row.Key);
                    DynamicObject entry = model.GetEntityDataObject(meta.BusinessInfo.GetEntity(row.Key), model.GetEntryRowCount(row.Key) - 1);
                    foreach (string pair in row.Value.Split(';').Where(x => x.Contains("=")))
                    {
                        entry[pair.Substring(0, pair.IndexOf('='))] = pair.Substring(pair.IndexOf('=') + 1);
                    }
                }
                foreach (var p in plugIns) p.AfterCreateNewData(EventArgs.Empty);
            }
            foreach (var p in plugIns) p.AfterCreateModelData(EventArgs.Empty);
            foreach (var p in plugIns) p.OnLoad(EventArgs.Empty);
            foreach (var p in plugIns) p.BeforeBindData(EventArgs.Empty);
            foreach (var p in plugIns) p.AfterBindData(EventArgs.Empty);
            return view;
        }

        private static void CopyInto(DynamicObject from, DynamicObject to)
        {
            foreach (var prop in from.DynamicObjectType.Properties)
            {
                if (to.DynamicObjectType.Properties.Contains(prop.Name)) to[prop.Name] = from[prop];
            }
        }

        /// <summary>A user's edit of a field: BeforeUpdateValue (which may cancel it), then the value is
        /// set, which raises DataChanged.</summary>
        public bool ChangeField(HostFormView view, string key, object value, int row = -1)
        {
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

        /// <summary>Runs an operation on data entities: the service plug-ins name their fields and add
        /// validators; the validators (theirs and the given ones) check every entity; with no error the
        /// transaction events follow. The result holds the validators' errors.</summary>
        public IOperationResult RunOperation(string formId, string operation, IEnumerable<string> servicePlugInTypes, DynamicObject[] dataEntities, IEnumerable<string> validatorTypes = null)
        {
            FormMetadata meta = FormMetadataStore.Find(formId) ?? new FormMetadata();
            var result = new OperationResult();
            var option = OperateOption.Create();
            var op = new FormOperation { Operation = operation, OperationId = operation };
            var plugIns = servicePlugInTypes.Select(t => (AbstractOperationServicePlugIn)Create(t)).ToList();
            foreach (var p in plugIns)
            {
                p.Context = Context;
                p.BusinessInfo = meta.BusinessInfo;
                p.FormOperation = op;
                p.Option = option;
                p.OperationResult = result;
            }
            var prepare = new PreparePropertysEventArgs { FieldKeys = new List<string>() };
            foreach (var p in plugIns) p.OnPreparePropertys(prepare);
            var add = new AddValidatorsEventArgs { Validators = new List<AbstractValidator>(), DataEntities = dataEntities };
            foreach (var p in plugIns) p.OnAddValidators(add);
            if (validatorTypes != null) add.Validators.AddRange(validatorTypes.Select(t => (AbstractValidator)Create(t)));

            var extended = dataEntities.Select((d, i) => new ExtendedDataEntity(d, i, 0)).ToArray();
            foreach (AbstractValidator v in add.Validators)
            {
                var vc = new ValidateContext { BusinessInfo = meta.BusinessInfo };
                v.Context = Context;
                v.InitializeConfiguration(vc, Context);
                v.Validate(extended, vc, Context);
                result.ValidationErrors.AddRange(vc.Errors);
            }
            if (result.ValidationErrors.Any(x => x.Level != ErrorLevel.Warning))
            {
                result.IsSuccess = false;
                return result;
            }
            var beforeTx = new BeforeExecuteOperationTransaction(dataEntities) { SelectedRows = extended };
            foreach (var p in plugIns) p.BeforeExecuteOperationTransaction(beforeTx);
            if (beforeTx.Cancel)
            {
                result.IsSuccess = false;
                return result;
            }
            foreach (var p in plugIns) p.BeginOperationTransaction(new BeginOperationTransactionArgs(dataEntities));
            foreach (var p in plugIns) p.EndOperationTransaction(new EndOperationTransactionArgs(dataEntities));
            foreach (var p in plugIns) p.AfterExecuteOperationTransaction(new AfterExecuteOperationTransaction(dataEntities) { SelectedRows = extended });
            result.SuccessDataEnity = dataEntities;
            return result;
        }

        /// <summary>Builds a report's data: Initialize, then BuilderReportSqlAndTempTable fills the work
        /// table the service names (GetTableName), whose rows GetList reads; the work table is dropped
        /// afterwards.</summary>
        public DataTable BuildReport(string serviceType, IRptParams filter)
        {
            var service = (SysReportBaseService)Create(serviceType);
            service.Context = Context;
            service.Initialize();
            string table = service.GetTableName();
            try
            {
                service.BuilderReportSqlAndTempTable(filter, table);
                return service.GetList(filter);
            }
            finally
            {
                DBUtils.DropSessionTemplateTable(Context, table);
                service.CloseReport();
            }
        }

        /// <summary>Calls a public method of a service by name; Context parameters get the host's
        /// context, the others take the given texts in order, converted to their types.</summary>
        public object CallService(string serviceType, string method, IList<string> args)
        {
            SetResolver();
            Type type = ServicesContainer.ResolveType(serviceType);
            if (type == null) throw new KDException("BosHost", "class not found: " + serviceType);
            MethodInfo m = type.GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Count(p => p.ParameterType != typeof(Context)) == args.Count);
            if (m == null) throw new KDException("BosHost", string.Format("{0} has no method {1} taking {2} values", serviceType, method, args.Count));
            int i = 0;
            object[] values = m.GetParameters().Select(p => p.ParameterType == typeof(Context) ? (object)Context : ConvertArg(args[i++], p.ParameterType)).ToArray();
            return m.Invoke(m.IsStatic ? null : Activator.CreateInstance(type), values);
        }

        private static object ConvertArg(string text, Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            return t.IsEnum ? Enum.Parse(t, text, true) : Convert.ChangeType(text, t);
        }
    }
}

// Stand-in for the host program: BosHost's command line. It reads the host settings (BosHost.exe.config),
// makes a Context, runs one action on a plug-in or service of the product and prints what it did.
//
//   BosHost open      --form FORMID --plugin "Ns.Class, Asm" [--plugin ...] [--status ADDNEW|EDIT|VIEW]
//                     [--pk VALUE] [--param KEY=VALUE] [--entry ENTRYKEY:PROPERTY=VALUE;...] [--parent FORMID]
//                     [--reply FILTERFORMID --filter KEY=VALUE ...] (the filter that filter form returns when shown)
//                     then, in order: [--set KEY=VALUE[@ROW]] [--f7 KEY[=ID][@ROW]] [--number KEY=NUMBER[@ROW]]
//                     [--filterf7 KEY] [--button KEY] [--baritem KEY] [--entrybaritem KEY] [--toolbaritem KEY] [--treenode KEY=NODEID]
//                     [--newrow ENTRY] [--deleterow ENTRY@ROW] [--rowclick ENTRY@ROW] [--rowdblclick ENTRY@ROW] [--cellclick KEY@ROW]
//                     [--select PK] [--listdblclick PK] [--formop OPERATION] [--close]
//   BosHost operation --form FORMID --op OPERATION --service "Ns.Class, Asm" [--validator "Ns.Class, Asm"]
//                     [--pk VALUE ...] [--row "KEY=VALUE;KEY=VALUE" ...]
//   BosHost report    --service "Ns.Class, Asm" [--form FILTERFORMID] [--filter KEY=VALUE[,VALUE...] ...]
//                     [--filterstring "ADVANCED FILTER"] [--plugin "Ns.Class, Asm" ...] [--reportform FORMID] [--page N]
//   BosHost push      --source FORMID --target FORMID --plugin "Ns.Class, Asm" [--plugin ...] --row PK[:ENTRYPK] [--row ...]
//                     [--map TARGETPROPERTY=SOURCEPROPERTY ...] [--map ENTITYKEY.TARGETPROPERTY=SOURCECOLUMN ...]
//   BosHost install   --installer "Ns.Class, Asm"
//   BosHost serviceterm --term "Ns.Class, Asm"
//   BosHost call      --service "Ns.Class, Asm" --method NAME [--arg VALUE ...]   (out parameters: printed after the result)
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Host;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace BosHost
{
    /// <summary>
    /// Main runs one action named by the first argument. It collects every later "--key value" pair
    /// into a list, keeping their order and any repeats; a key followed directly by another key
    /// gets an empty value. One reads the first value for a key and All reads every value. Each
    /// action builds its input from these options, calls the matching Host method under a Context
    /// made from the settings, and prints the outcome. Open replays its step options on the opened
    /// view in command-line order, unless opening was cancelled. Main returns 0 on success, 2
    /// without arguments, and 1 after printing any exception, unwrapping a reflection call's inner
    /// exception.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: BosHost open|operation|report|install|serviceterm|call --option value ... (see Program.cs)");
                return 2;
            }
            var options = new List<KeyValuePair<string, string>>();
            for (int i = 1; i < args.Length; i++)
            {
                string key = args[i].StartsWith("--") ? args[i].Substring(2) : args[i];
                string value = i + 1 < args.Length && !args[i + 1].StartsWith("--") ? args[++i] : string.Empty;
                options.Add(new KeyValuePair<string, string>(key, value));
            }
            try
            {
                var host = new Host(Host.ContextFromSettings());
                switch (args[0])
                {
                    case "open": Open(host, options); break;
                    case "operation": Operation(host, options); break;
                    case "report": Report(host, options); break;
                    case "push": Push(host, options); break;
                    case "install":
                        host.Install(One(options, "installer"));
                        Console.WriteLine("installed: " + One(options, "installer"));
                        foreach (string l in Kingdee.BOS.Log.Logger.Entries) Console.WriteLine("  log: " + l);
                        break;
                    case "serviceterm":
                        var term = host.CheckServiceTerm(One(options, "term"));
                        Console.WriteLine("service term {0}: code {1} {2}", term.IsSuccessfull ? "passed" : "refused", term.Code, term.Message);
                        break;
                    case "call": Call(host, options); break;
                    default: throw new ArgumentException("unknown action " + args[0]);
                }
                return 0;
            }
            catch (Exception ex)
            {
                Exception inner = ex is System.Reflection.TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                Console.WriteLine("failed: " + inner.GetType().Name + ": " + inner.Message);
                return 1;
            }
        }

        private static string One(List<KeyValuePair<string, string>> options, string key)
        {
            return options.Where(o => o.Key == key).Select(o => o.Value).FirstOrDefault();
        }

        private static IEnumerable<string> All(List<KeyValuePair<string, string>> options, string key)
        {
            return options.Where(o => o.Key == key).Select(o => o.Value);
        }

        private static KeyValuePair<string, string> Pair(string text)
        {
            int eq = text.IndexOf('=');
            return eq < 0 ? new KeyValuePair<string, string>(text, string.Empty) : new KeyValuePair<string, string>(text.Substring(0, eq), text.Substring(eq + 1));
        }

        private static void Open(Host host, List<KeyValuePair<string, string>> options)
        {
            string formId = One(options, "form");
            var status = (OperationStatus)Enum.Parse(typeof(OperationStatus), One(options, "status") ?? "ADDNEW", true);
            var custom = All(options, "param").Select(Pair).ToDictionary(p => p.Key, p => (object)p.Value);
            var rows = All(options, "entry").Select(e => new KeyValuePair<string, string>(e.Substring(0, e.IndexOf(':')), e.Substring(e.IndexOf(':') + 1))).ToList();
            string parentId = One(options, "parent");
            string reply = One(options, "reply");
            if (reply != null) host.Replies[reply] = host.ReportFilter(reply, All(options, "filter").Select(Pair)).FilterParameter;
            HostFormView parent = parentId == null ? null : host.OpenForm(parentId, new string[0]);
            HostFormView view = host.OpenForm(formId, All(options, "plugin").ToList(), status, One(options, "pk"), custom, rows, parent);
            Console.WriteLine("form {0} opened, status {1}{2}", formId, view.OpenParameter.Status, view.OpenCancelled ? " (cancelled)" : string.Empty);
            if (!view.OpenCancelled)
            {
                foreach (var o in options)
                {
                    int row;
                    string key = AtRow(o.Value, out row);
                    var kv = Pair(key);
                    switch (o.Key)
                    {
                        case "set": host.ChangeField(view, kv.Key, kv.Value, row); break;
                        case "f7": host.SelectF7(view, kv.Key, row, kv.Value.Length == 0 ? null : kv.Value); break;
                        case "number": host.EnterNumber(view, kv.Key, kv.Value, row); break;
                        case "filterf7": host.SelectFilterGridF7(view, key, row); break;
                        case "button": host.ClickButton(view, o.Value); break;
                        case "baritem": host.ClickBarItem(view, o.Value); break;
                        case "entrybaritem": host.ClickEntryBarItem(view, o.Value); break;
                        case "toolbaritem": host.ClickToolBarItem(view, o.Value); break;
                        case "treenode": host.ClickTreeNode(view, kv.Key, kv.Value); break;
                        case "newrow": host.NewEntryRow(view, o.Value); break;
                        case "deleterow": host.DeleteEntryRow(view, key, row); break;
                        case "rowclick": host.ClickEntryRow(view, key, row); break;
                        case "rowdblclick": host.DoubleClickEntryRow(view, key, row); break;
                        case "cellclick": host.ClickEntryButtonCell(view, key, row); break;
                        case "select": host.SelectListRow(view, o.Value); break;
                        case "listdblclick": host.DoubleClickListRow(view, o.Value); break;
                        case "return": host.ReturnRows(view, o.Value); break;
                        case "formop": view.InvokeFormOperation(o.Value); break;
                        case "close": host.CloseForm(view); break;
                    }
                }
            }
            Print(view);
            if (parent != null && parent.Records.Count > 0)
            {
                Console.WriteLine("parent form {0}:", parentId);
                foreach (string r in parent.Records) Console.WriteLine("  " + r);
            }
        }

        /// <summary>"TEXT@ROW" as TEXT and ROW; -1 when no row is given.</summary>
        private static string AtRow(string text, out int row)
        {
            int at = text.LastIndexOf('@');
            if (at >= 0 && int.TryParse(text.Substring(at + 1), out row)) return text.Substring(0, at);
            row = -1;
            return text;
        }

        public static void Print(HostFormView view)
        {
            foreach (string r in view.Records) Console.WriteLine("  " + r);
            foreach (string v in view.HostModel.ValuesSet) Console.WriteLine("  value: " + v);
            foreach (string s in view.StyleCalls) Console.WriteLine("  style: " + s);
            foreach (var c in view.Controls.Values.Where(c => !c.Visible || !c.Enabled || c.CustomProperties.Count > 0))
            {
                Console.WriteLine("  control: {0} visible={1} enabled={2}{3}", c.Key, c.Visible, c.Enabled,
                    string.Concat(c.CustomProperties.Select(p => string.Format(" {0}={1}", p.Key, p.Value))));
            }
            foreach (var link in view.BusinessInfo.GetForm().LinkSet.LinkEntitys.SelectMany(x => x.Plugins))
            {
                Console.WriteLine("  link plug-in: {0} enabled={1}", link.ClassName, link.IsEnabled);
            }
            foreach (string l in Kingdee.BOS.Log.Logger.Entries) Console.WriteLine("  log: " + l);
        }

        private static void Operation(Host host, List<KeyValuePair<string, string>> options)
        {
            string formId = One(options, "form");
            var entities = new List<DynamicObject>();
            var pks = All(options, "pk").Cast<object>().ToArray();
            FormMetadata meta = FormMetadataStore.Find(formId);
            entities.AddRange(pks.Select(pk => host.LoadDataEntity(formId, pk)));
            foreach (string row in All(options, "row"))
            {
                var o = new DynamicObject(meta == null ? new DynamicObjectType(formId) : meta.BusinessInfo.GetDynamicObjectType());
                // A value of a described field is held as the field holds it (a base data field: its object and id).
                var model = new HostFormModel(host.Context, meta == null ? null : meta.BusinessInfo);
                foreach (var kv in row.Split(';').Where(x => x.Length > 0).Select(Pair))
                {
                    var field = meta == null ? null : meta.BusinessInfo.Entrys.Take(1).SelectMany(x => x.Fields).FirstOrDefault(f => string.Equals(f.PropertyName, kv.Key, StringComparison.OrdinalIgnoreCase));
                    if (field == null) o[kv.Key] = kv.Value;
                    else model.Put(o, field, field.PropertyName, kv.Value);
                }
                entities.Add(o);
            }
            IOperationResult result = host.RunOperation(formId, One(options, "op"), All(options, "service").ToList(), entities.ToArray(), All(options, "validator").ToList());
            Console.WriteLine("operation {0} on {1} entities: {2}", One(options, "op"), entities.Count, result.IsSuccess ? "done" : result.SuccessDataEnity == null ? "refused" : result.SuccessDataEnity.Length + " done, the rest refused");
            foreach (var e in result.ValidationErrors) Console.WriteLine("  error: [{0}] {1}", e.DataEntityIndex, e.Message);
            foreach (var r in result.OperateResult) Console.WriteLine("  result: {0} {1}", r.SuccessStatus ? "ok" : "failed", r.Message);
        }

        private static void Push(Host host, List<KeyValuePair<string, string>> options)
        {
            string sourceFormId = One(options, "source");
            var rows = All(options, "row").Select((r, i) => new ListSelectedRow(r.Split(':')[0], r.Contains(':') ? r.Substring(r.IndexOf(':') + 1) : null, i, sourceFormId)).ToList();
            var map = All(options, "map").Select(Pair).ToDictionary(p => p.Key, p => p.Value);
            var result = host.Push(sourceFormId, One(options, "target"), All(options, "plugin").ToList(), rows, map);
            var bills = result.TargetDataEntities.ToList();
            Console.WriteLine("push {0} -> {1}: {2} bills", sourceFormId, One(options, "target"), bills.Count);
            foreach (var bill in bills)
            {
                Console.WriteLine("  bill [{0}]: {1}", bill.DataEntityIndex, Shown(bill.DataEntity));
                foreach (var entry in bill.DataEntity.DynamicObjectType.Properties.OfType<DynamicCollectionProperty>())
                {
                    var entryRows = (DynamicObjectCollection)bill.DataEntity[entry.Name];
                    for (int i = 0; i < entryRows.Count; i++) Console.WriteLine("    {0}[{1}]: {2}", entry.Name, i, Shown(entryRows[i]));
                }
            }
            foreach (string l in Kingdee.BOS.Log.Logger.Entries) Console.WriteLine("  log: " + l);
        }

        /// <summary>An entity's set values, "KEY=VALUE; ..." (a base data object by its Number).</summary>
        private static string Shown(DynamicObject o)
        {
            return string.Join("; ", o.DynamicObjectType.Properties.Where(p => !(p is DynamicCollectionProperty) && o[p] != null)
                .Select(p => p.Name + "=" + (o[p] is DynamicObject ? Convert.ToString(((DynamicObject)o[p]).DynamicObjectType.Properties.Contains("Number") ? ((DynamicObject)o[p])["Number"] : ((DynamicObject)o[p]).PkValue) : Convert.ToString(o[p]))));
        }

        private static void Report(Host host, List<KeyValuePair<string, string>> options)
        {
            RptParams filter = host.ReportFilter(One(options, "form"), All(options, "filter").Select(Pair));
            filter.FilterParameter.FilterString = One(options, "filterstring") ?? string.Empty;
            // The report form's plug-ins (--plugin) are opened first, as the host opens the report form.
            var plugIns = All(options, "plugin").ToList();
            HostFormView view = plugIns.Count == 0 ? null : host.OpenForm(One(options, "reportform") ?? "SysReport", plugIns);
            ReportHeader shownHeaders = null;
            ReportTitles shownTitles = null;
            DataTable rows;
            try
            {
                string page = One(options, "page");
                rows = host.BuildReport(One(options, "service"), filter, (headers, titles) =>
                {
                    shownHeaders = headers;
                    shownTitles = titles;
                    foreach (ListHeader h in headers.Childs.SelectMany(c => c.Key == null ? c.Childs : new List<ListHeader> { c })) Console.WriteLine("column: {0} {1}", h.Key, h.Caption);
                    foreach (ReportTitle t in titles ?? new ReportTitles()) Console.WriteLine("title: {0} = {1}", t.TitleKey, t.TitleValue);
                }, page == null ? (int?)null : int.Parse(page));
                if (view != null) host.BindReport(view, shownHeaders, shownTitles, rows);
            }
            finally
            {
                if (view != null) Print(view);
                else foreach (string l in Kingdee.BOS.Log.Logger.Entries) Console.WriteLine("  log: " + l);
            }
            Console.WriteLine(string.Join("\t", rows.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
            foreach (DataRow r in rows.Rows) Console.WriteLine(string.Join("\t", r.ItemArray.Select(Convert.ToString)));
            Console.WriteLine("{0} rows", rows.Rows.Count);
        }

        private static void Call(Host host, List<KeyValuePair<string, string>> options)
        {
            object result = host.CallService(One(options, "service"), One(options, "method"), All(options, "arg").ToList());
            var rows = result as IEnumerable<DynamicObject>;
            if (rows != null)
            {
                // Data rows: each row's values by property name.
                foreach (DynamicObject r in rows) Console.WriteLine(string.Join("; ", r.DynamicObjectType.Properties.Select(p => p.Name + "=" + Convert.ToString(r[p.Name], System.Globalization.CultureInfo.InvariantCulture))));
                Console.WriteLine("{0} rows", rows.Count());
                return;
            }
            Console.WriteLine(result == null ? "(no result)" : Kingdee.BOS.JSON.KDObjectConverter.SerializeObject(result));
        }
    }
}

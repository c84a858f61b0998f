// Stand-in for the host platform: the web API's form services, called in the host's process. They run
// on the stand-in's business data service (header and entry tables of the form descriptions) and
// answer as the web API does: {"Result":{"ResponseStatus":{"IsSuccess","Errors","SuccessEntitys"},"Id","Number"}}.
// A custom operation (Execute) runs the form's operation plug-ins as the host does (HostOperation).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Host;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Newtonsoft.Json.Linq;

namespace Kingdee.BOS.WebApi.FormService
{
    public static class WebApiServiceCall
    {
        /// <summary>
        /// Saves an aux property combination ({"Model":{FIELD:value,...}}; a base data value may be {"FNumber":..,"FID":..},
        /// whose id is kept) as a new row of the form's header table, and answers as the web API does:
        /// Result.ResponseStatus.IsSuccess and SuccessEntitys [{Id}].
        /// </summary>
        public static object FlexSave(Context ctx, string formId, string data)
        {
            JObject root = JObject.Parse(data);
            JObject model = root["Model"] as JObject ?? root;
            Entity head = Head(ctx, formId);
            long id = new SequenceReader(ctx).GetSequence(head.TableName, 1).First();
            var values = Values(head, model);
            values.Insert(0, new KeyValuePair<string, object>(head.EntryPkFieldName, id));
            Insert(ctx, head.TableName, values);
            var entity = new Dictionary<string, object> { { "Id", id } };
            var status = new Dictionary<string, object> { { "IsSuccess", true }, { "SuccessEntitys", new List<object> { entity } } };
            return new Dictionary<string, object> { { "Result", new Dictionary<string, object> { { "ResponseStatus", status }, { "Id", id } } } };
        }

        /// <summary>A form's rows ({"FormId","FieldKeys":"K1,K2","FilterString","OrderString","TopRowCount","StartRow","Limit"}):
        /// each row the keys' values in their order. Keys are the header's fields (or its columns); filter and order
        /// are taken as written, in the header table's column names.</summary>
        public static List<List<object>> ExecuteBillQuery(Context ctx, string data)
        {
            JObject q = JObject.Parse(data);
            Entity head = Head(ctx, (string)q["FormId"]);
            var keys = ((string)q["FieldKeys"] ?? head.EntryPkFieldName).Split(',').Select(k => k.Trim()).Where(k => k.Length > 0).ToList();
            string sql = "SELECT " + string.Join(",", keys.Select(k => Column(head, k))) + " FROM " + head.TableName;
            if (!string.IsNullOrWhiteSpace((string)q["FilterString"])) sql += " WHERE " + (string)q["FilterString"];
            if (!string.IsNullOrWhiteSpace((string)q["OrderString"])) sql += " ORDER BY " + (string)q["OrderString"];
            int top = (int?)q["TopRowCount"] ?? 0, start = (int?)q["StartRow"] ?? 0, limit = (int?)q["Limit"] ?? 0;
            var ps = new List<SqlParam> { new SqlParam("@start", KDDbType.Int32, start), new SqlParam("@count", KDDbType.Int32, limit > 0 ? limit : top) };
            if (limit > 0 || top > 0) sql += " LIMIT @start, @count";
            return DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, ps.ToArray())
                .Select(r => keys.Select(k => { object v = r[Column(head, k)]; return v is DBNull ? null : v; }).ToList()).ToList();
        }

        /// <summary>Saves {"Model":{..}} as a draft: the header row (a new key, or the row of the model's key
        /// updated) and the rows of each entry the model holds (entry Key: [{..},..]).</summary>
        public static object Draft(Context ctx, string formId, string data)
        {
            JObject root = JObject.Parse(data);
            JObject model = root["Model"] as JObject ?? root;
            BusinessInfo info = MetaDataServiceHelper.Load(ctx, formId).BusinessInfo;
            Entity head = info.Entrys[0];
            long id = (long?)model[head.EntryPkFieldName] ?? 0;
            bool isNew = id == 0;
            if (isNew) id = new SequenceReader(ctx).GetSequence(head.TableName, 1).First();
            var values = Values(head, model);
            if (isNew)
            {
                values.Insert(0, new KeyValuePair<string, object>(head.EntryPkFieldName, id));
                Insert(ctx, head.TableName, values);
            }
            else if (values.Count > 0)
            {
                var ps = values.Select((v, n) => new SqlParam("@p" + n, KDDbType.String, v.Value)).ToList();
                ps.Add(new SqlParam("@pk", KDDbType.Int64, id));
                DBUtils.Execute(ctx, string.Format("UPDATE {0} SET {1} WHERE {2} = @pk", head.TableName,
                    string.Join(",", values.Select((v, n) => v.Key + " = @p" + n)), head.EntryPkFieldName), ps);
            }
            foreach (Entity entry in info.Entrys.Skip(1))
            {
                foreach (JObject row in (model.Properties().FirstOrDefault(p => string.Equals(p.Name, entry.Key, StringComparison.OrdinalIgnoreCase))?.Value as JArray ?? new JArray()).OfType<JObject>())
                {
                    var cols = Values(entry, row);
                    cols.Insert(0, new KeyValuePair<string, object>(head.EntryPkFieldName, id));
                    cols.Insert(0, new KeyValuePair<string, object>(entry.EntryPkFieldName, new SequenceReader(ctx).GetSequence(entry.TableName, 1).First()));
                    Insert(ctx, entry.TableName, cols);
                }
            }
            Field billNo = info.GetBillNoField();
            return Answer(new[] { id }, billNo == null ? null : (string)model[billNo.Key], null);
        }

        /// <summary>Submits the bills {"Ids":"1,2"} or {"Numbers":[..]} (status B).</summary>
        public static object Submit(Context ctx, string formId, string data)
        {
            return Operate(ctx, formId, data, (info, pks) => BusinessDataServiceHelper.Submit(ctx, info, pks, "Submit", null));
        }

        /// <summary>Audits the bills (status C).</summary>
        public static object Audit(Context ctx, string formId, string data)
        {
            return Operate(ctx, formId, data, (info, pks) => BusinessDataServiceHelper.Audit(ctx, info, pks, null));
        }

        /// <summary>Takes the bills' audit back (status D).</summary>
        public static object UnAudit(Context ctx, string formId, string data)
        {
            return Operate(ctx, formId, data, (info, pks) => BusinessDataServiceHelper.UnAudit(ctx, info, pks, null));
        }

        /// <summary>Deletes the bills' header rows.</summary>
        public static object Delete(Context ctx, string formId, string data)
        {
            return Operate(ctx, formId, data, (info, pks) => { BusinessDataServiceHelper.Delete(ctx, info, pks); return null; });
        }

        /// <summary>The bill {"Id"} or {"Number"}: its header row's columns under Result.Result.</summary>
        public static object View(Context ctx, string formId, string data)
        {
            JObject q = JObject.Parse(data);
            BusinessInfo info = MetaDataServiceHelper.Load(ctx, formId).BusinessInfo;
            object[] pks = Keys(ctx, info, q["Id"] == null || (string)q["Id"] == "" ? new JObject { { "Numbers", new JArray(q["Number"]) } } : new JObject { { "Ids", q["Id"] } });
            DynamicObject row = BusinessDataServiceHelper.Load(ctx, pks, info.GetDynamicObjectType()).FirstOrDefault();
            if (row == null) return Answer(new long[0], null, "单据不存在");
            var result = (Dictionary<string, object>)((Dictionary<string, object>)Answer(new[] { Convert.ToInt64(pks[0]) }, null, null))["Result"];
            result["Result"] = row.DynamicObjectType.Properties.ToDictionary(p => p.Name, p => row[p] is DBNull ? null : row[p]);
            return new Dictionary<string, object> { { "Result", result } };
        }

        /// <summary>Pushes the bills {"Ids"|"Numbers","TargetFormId","RuleId"} to the target form by the rule named
        /// (or the default rule) and saves the target bills as drafts.</summary>
        public static object Push(Context ctx, string formId, string data)
        {
            JObject q = JObject.Parse(data);
            BusinessInfo info = MetaDataServiceHelper.Load(ctx, formId).BusinessInfo;
            object[] pks = Keys(ctx, info, q);
            var rules = ConvertServiceHelper.GetConvertRules(ctx, formId, (string)q["TargetFormId"]);
            var rule = rules.FirstOrDefault(r => r.Key == (string)q["RuleId"]) ?? rules.FirstOrDefault(r => r.IsDefault);
            if (rule == null) return Answer(new long[0], null, "未找到默认单据转换规则");
            var rows = pks.Select((pk, n) => new ListSelectedRow(Convert.ToString(pk), null, n, formId)).ToArray();
            var converted = ConvertServiceHelper.Push(ctx, new PushArgs(rule, rows), null);
            BusinessInfo target = MetaDataServiceHelper.Load(ctx, rule.TargetFormId).BusinessInfo;
            var ids = converted.TargetDataEntities.Select(e => BusinessDataServiceHelper.Draft(ctx, target, e.DataEntity, null, "Draft"))
                .SelectMany(r => r.OperateResult).Select(r => Convert.ToInt64(r.PKValue)).ToList();
            return Answer(ids, null, null);
        }

        /// <summary>Runs the form's custom operation (its service plug-ins in the form description, with their validators)
        /// on the bills {"Ids"|"Numbers"}, each read with its entries' rows, as BosHost's `operation` runs one.</summary>
        public static object Execute(Context ctx, string formId, string operation, string data)
        {
            return Operate(ctx, formId, data, (info, pks) =>
            {
                FormOperation op = info.GetForm().GetOperation(operation);
                var bills = pks.Select(pk => { var model = new HostFormModel(ctx, info); model.LoadBill(pk); return model.DataObject; }).ToArray();
                var result = HostOperation.Run(ctx, formId, operation, op == null ? new string[0] : op.PlugIns.Select(p => p.ClassName), bills);
                OperationResultExt.MergeValidateErrors(result);
                return result;
            });
        }

        private static object Operate(Context ctx, string formId, string data, Func<BusinessInfo, object[], Kingdee.BOS.Core.DynamicForm.IOperationResult> run)
        {
            BusinessInfo info = MetaDataServiceHelper.Load(ctx, formId).BusinessInfo;
            object[] pks = Keys(ctx, info, JObject.Parse(data));
            if (pks.Length == 0) return Answer(new long[0], null, "单据不存在");
            var result = run(info, pks);
            if (result != null && !result.IsSuccess) return Answer(new long[0], null, string.Join(";", result.OperateResult.Select(r => r.Message)));
            return Answer(pks.Select(Convert.ToInt64), null, null);
        }

        /// <summary>The keys of {"Ids":"1,2"} or of the bills numbered {"Numbers":[..]}.</summary>
        private static object[] Keys(Context ctx, BusinessInfo info, JObject q)
        {
            string ids = q["Ids"] == null ? null : q["Ids"].ToString();
            if (!string.IsNullOrWhiteSpace(ids)) return ids.Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).Cast<object>().ToArray();
            var numbers = (q["Numbers"] as JArray ?? new JArray()).Select(n => (string)n).ToList();
            if (numbers.Count == 0) return new object[0];
            Entity head = info.Entrys[0];
            Field billNo = info.GetBillNoField();
            var ps = numbers.Select((n, i) => new SqlParam("@n" + i, KDDbType.String, n)).ToArray();
            return DBUtils.ExecuteDynamicObject(ctx, string.Format("SELECT {0} FROM {1} WHERE {2} IN ({3})", head.EntryPkFieldName, head.TableName,
                billNo == null ? "FBILLNO" : billNo.FieldName, string.Join(",", ps.Select(p => p.Name))), null, null, CommandType.Text, ps)
                .Select(r => r[head.EntryPkFieldName]).ToArray();
        }

        private static Dictionary<string, object> Answer(IEnumerable<long> ids, string number, string error)
        {
            var entitys = ids.Select((id, n) => (object)new Dictionary<string, object> { { "Id", id }, { "Number", number }, { "DIndex", n } }).ToList();
            var errors = error == null ? new List<object>() : new List<object> { new Dictionary<string, object> { { "Message", error } } };
            var status = new Dictionary<string, object> { { "IsSuccess", error == null }, { "Errors", errors }, { "SuccessEntitys", entitys } };
            return new Dictionary<string, object> { { "Result", new Dictionary<string, object> {
                { "ResponseStatus", status }, { "Id", ids.FirstOrDefault() }, { "Number", number } } } };
        }

        /// <summary>The model's simple values by their column (a base data value {"FNumber"|"FID"} gives its id or number).</summary>
        private static List<KeyValuePair<string, object>> Values(Entity entity, JObject model)
        {
            return model.Properties().Where(p => !(p.Value is JArray) && !string.Equals(p.Name, entity.EntryPkFieldName, StringComparison.OrdinalIgnoreCase))
                .Select(p =>
                {
                    JToken v = p.Value is JObject o ? (o["FID"] ?? o["Id"] ?? o["FNumber"]) : p.Value;
                    return new KeyValuePair<string, object>(Column(entity, p.Name), v == null || v.Type == JTokenType.Null ? null : v.ToString());
                }).ToList();
        }

        private static void Insert(Context ctx, string table, List<KeyValuePair<string, object>> values)
        {
            var ps = values.Select((v, n) => new SqlParam("@p" + n, KDDbType.String, v.Value)).ToList();
            DBUtils.Execute(ctx, string.Format("INSERT INTO {0} ({1}) VALUES ({2})", table, string.Join(",", values.Select(v => v.Key)),
                string.Join(",", ps.Select(x => x.Name))), ps);
        }

        private static Entity Head(Context ctx, string formId)
        {
            return MetaDataServiceHelper.Load(ctx, formId).BusinessInfo.Entrys[0];
        }

        private static string Column(Entity entity, string key)
        {
            var f = entity.Fields.FirstOrDefault(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase));
            return f == null ? key : f.FieldName;
        }
    }
}

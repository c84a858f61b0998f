// Stand-in for the host platform: the platform's business data service: loads, saves and deletes
// the rows of a form in the tables its metadata names, through DBUtils.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Host;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.ServiceHelper
{
    /// <summary>
    /// Loads, deletes and status changes become plain SQL on the table of the form's first entity,
    /// with keys bound as string parameters and no validation, operation plug-ins or data cache.
    /// The platform runs these through its operation services instead.
    /// </summary>
    public static class BusinessDataServiceHelper
    {
        /// <summary>The header rows as objects of the form: the key, and each field's column under the
        /// field's property (a base data field holds its object).</summary>
        public static DynamicObject[] Load(Context ctx, string formId, IEnumerable<SelectorItemInfo> selector, OQLFilter filter)
        {
            BusinessInfo info = MetaDataServiceHelper.Load(ctx, formId).BusinessInfo;
            Entity head = Head(info);
            string cols = selector == null || !selector.Any()
                ? "*"
                : string.Join(",", new[] { head.EntryPkFieldName }.Concat(selector.Where(s => !InEntry(info, head, s.Key)).Select(s => ColumnOf(head, s.Key))).Distinct());
            // Entries with a selected field come with their rows (by the header's key).
            var entries = selector == null ? new List<Entity>() : info.Entrys.Where(e => e != head && e is EntryEntity
                && selector.Any(s => e.Fields.Any(f => string.Equals(f.Key, s.Key, StringComparison.OrdinalIgnoreCase)))).ToList();
            // A filter naming an entry's field gives the headers that have such rows, with those rows only.
            string where = filter == null ? null : filter.ToFilterString();
            Entity filtered = entries.FirstOrDefault(e => where != null && e.Fields.Any(f => System.Text.RegularExpressions.Regex.IsMatch(where, @"\b" + f.Key + @"\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase)));
            if (filtered != null) where = string.Format("EXISTS (SELECT 1 FROM {0} WHERE {0}.{1} = {2}.{1} AND {3})", filtered.TableName, head.EntryPkFieldName, head.TableName, filter.ToFilterString());
            return Query(ctx, cols, head.TableName, where, null).Select(row =>
            {
                var model = ObjectOf(ctx, info, row);
                foreach (Entity e in entries)
                {
                    var rows = model.GetEntityDataObject(e);
                    foreach (DynamicObject r in Query(ctx, "*", e.TableName, head.EntryPkFieldName + " = @pk" + (e == filtered ? " AND " + filter.ToFilterString() : ""), e.EntryPkFieldName,
                        new SqlParam("@pk", KDDbType.Int64, Convert.ToInt64(row[head.EntryPkFieldName]))))
                    {
                        var o = new DynamicObject(e.DynamicObjectType);
                        o[e.EntryPkFieldName] = r[e.EntryPkFieldName];
                        foreach (var f in e.Fields.Where(f => r.DynamicObjectType.Properties.Contains(f.FieldName))) model.Put(o, f, f.PropertyName, r[f.FieldName]);
                        rows.Add(o);
                    }
                }
                return model.DataObject;
            }).ToArray();
        }

        public static DynamicObject[] Load(Context ctx, BusinessInfo info, List<SelectorItemInfo> selector, OQLFilter filter)
        {
            return Load(ctx, info.GetForm().Id, selector, filter);
        }

        /// <summary>The rows of the query; asked for a described form's type, as objects of it (as Load by form gives them).</summary>
        public static DynamicObject[] Load(Context ctx, DynamicObjectType type, QueryBuilderParemeter para, params SqlParam[] parameters)
        {
            string table = para.TableName;
            FormMetadata meta = type == null ? null : FormMetadataStore.Find(para.FormId);
            if (string.IsNullOrEmpty(table)) table = Head(MetaDataServiceHelper.Load(ctx, para.FormId).BusinessInfo).TableName;
            var rows = Query(ctx, "*", table, para.FilterClauseWihtKey, para.OrderByClauseWihtKey, parameters);
            return meta == null ? rows : rows.Select(row => ObjectOf(ctx, meta.BusinessInfo, row).DataObject).ToArray();
        }

        /// <summary>A model holding a header row as an object of the form: the key, and each field's column under the
        /// field's property (a base data field holds its object).</summary>
        private static HostFormModel ObjectOf(Context ctx, BusinessInfo info, DynamicObject row)
        {
            Entity head = Head(info);
            var model = new HostFormModel(ctx, info);
            model.DataObject[head.EntryPkFieldName] = row[head.EntryPkFieldName];
            foreach (var f in head.Fields.Where(f => row.DynamicObjectType.Properties.Contains(f.FieldName))) model.Put(model.DataObject, f, f.PropertyName, row[f.FieldName]);
            return model;
        }

        public static DynamicObject[] Load(Context ctx, object[] pkArray, DynamicObjectType type)
        {
            Entity head = Head(MetaDataServiceHelper.Load(ctx, type.Name).BusinessInfo);
            if (pkArray == null || pkArray.Length == 0) return new DynamicObject[0];
            var ps = pkArray.Select((v, i) => new SqlParam("@pk" + i, KDDbType.String, v)).ToArray();
            string sql = string.Format("SELECT * FROM {0} WHERE {1} IN ({2})", head.TableName, head.EntryPkFieldName, string.Join(",", ps.Select(p => p.Name)));
            return DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, ps).ToArray();
        }

        /// <summary>Writes each object's simple values to its form's header table (insert, or update the columns of the row
        /// of the same key; a new object gets its key from the host's sequence), a base data field's id into its column.</summary>
        public static DynamicObject[] Save(Context ctx, DynamicObject[] dataObjects, OperateOption option = null)
        {
            foreach (DynamicObject o in dataObjects)
            {
                Entity head = Head(MetaDataServiceHelper.Load(ctx, o.DynamicObjectType.Name).BusinessInfo);
                if (Convert.ToInt64(o.PkValue ?? 0L) == 0) o[o.DynamicObjectType.PrimaryKey] = new SequenceReader(ctx).GetSequence<long>(head.TableName, 1).First();
                var props = o.DynamicObjectType.Properties.Where(p => !(p is DynamicCollectionProperty) && p.ComplexPropertyType == null
                    && !(head.Fields.FirstOrDefault(f => string.Equals(f.PropertyName, p.Name, StringComparison.OrdinalIgnoreCase)) is BaseDataField)).ToList();
                var cols = props.Select(p => ColumnOfProperty(head, p.Name)).ToList();
                var ps = props.Select((p, i) => new SqlParam("@v" + i, KDDbType.String, o[p])).ToArray();
                // Collection properties, complex properties and base data fields are left out, so
                // this writes only the header row, with a base data value going only through its
                // _Id column. The platform's save writes the whole object with its entry rows. The
                // statement runs as written, so it needs a database that accepts ON DUPLICATE KEY
                // UPDATE.
                string sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2}) ON DUPLICATE KEY UPDATE {3}", head.TableName, string.Join(",", cols), string.Join(",", ps.Select(p => p.Name)),
                    string.Join(",", cols.Select(c => c + " = VALUES(" + c + ")")));
                DBUtils.Execute(ctx, sql, ps);
            }
            return dataObjects;
        }

        public static DynamicObject Save(Context ctx, DynamicObject dataObject)
        {
            return Save(ctx, new[] { dataObject })[0];
        }

        public static DynamicObject LoadSingle(Context ctx, object pk, DynamicObjectType type, OperateOption option = null)
        {
            return Load(ctx, new[] { pk }, type).FirstOrDefault();
        }

        public static DynamicObject LoadSingle(Context ctx, object pk, BusinessInfo info)
        {
            return LoadSingle(ctx, pk, info.GetDynamicObjectType());
        }

        /// <summary>The host reads through its data cache; the stand-in reads the database.</summary>
        public static DynamicObject[] LoadFromCache(Context ctx, object[] pkArray, DynamicObjectType type)
        {
            return Load(ctx, pkArray, type);
        }

        /// <summary>The base data issues (distributions to other organisations) asked for. The stand-in
        /// keeps each request here and copies no data to those organisations.</summary>
        public static List<Kingdee.BOS.JSON.JSONObject> Issued { get; } = new List<Kingdee.BOS.JSON.JSONObject>();

        public static IOperationResult Issue(Context ctx, Kingdee.BOS.JSON.JSONObject parameter)
        {
            lock (Issued) Issued.Add(parameter);
            return new OperationResult();
        }

        public static DynamicObject[] LoadFromCache(Context ctx, string formId, List<SelectorItemInfo> selector, OQLFilter filter)
        {
            return Load(ctx, formId, selector, filter);
        }

        /// <summary>The host drops these entities from its data cache; the stand-in keeps none.</summary>
        public static void ClearCache(Context ctx, DynamicObjectType type, object[] pkArray)
        {
        }

        /// <summary>One number per data object, in their order (the host's bill numbering).</summary>
        public static List<Kingdee.BOS.Core.Metadata.FormElement.BillNoInfo> GetBillNo(Context ctx, BusinessInfo info, DynamicObject[] dataObjects, Dictionary<string, object> options, string ruleId)
        {
            return new Kingdee.BOS.App.Core.BusinessDataService().GetBillNo(ctx, info, dataObjects, options, ruleId);
        }

        /// <summary>Bills drafted as the save service writes them (a form described with entries: whole bills).</summary>
        public static IOperationResult Draft(Context ctx, BusinessInfo info, DynamicObject[] dataObjects, OperateOption option, string operationNumber)
        {
            return new Kingdee.BOS.App.Core.SaveService().Save(ctx, info, dataObjects, option, operationNumber);
        }

        public static IOperationResult Draft(Context ctx, BusinessInfo info, DynamicObject dataObject, OperateOption option, string operationNumber)
        {
            return Write(ctx, info, dataObject, option);
        }

        public static IOperationResult Save(Context ctx, BusinessInfo info, DynamicObject dataObject, OperateOption option = null, string operationNumber = "")
        {
            return Write(ctx, info, dataObject, option);
        }

        public static IOperationResult Save(Context ctx, BusinessInfo info, DynamicObject[] dataObjects, OperateOption option = null, string operationNumber = "")
        {
            var result = new OperationResult { IsShowMessage = true, SuccessDataEnity = dataObjects };
            foreach (DynamicObject o in dataObjects) result.OperateResult.AddRange(Write(ctx, info, o, option).OperateResult);
            return result;
        }

        public static IOperationResult Save(Context ctx, BusinessInfo info, DynamicObject[] dataObjects, string operationNumber)
        {
            return Save(ctx, info, dataObjects, null, operationNumber);
        }

        /// <summary>Sets the bills' status to submitted (B).</summary>
        public static IOperationResult Submit(Context ctx, BusinessInfo info, object[] pkArray, string operationNumber, OperateOption option)
        {
            return SetStatus(ctx, info, pkArray, "B");
        }

        /// <summary>Sets the bills' status to audited (C).</summary>
        public static IOperationResult Audit(Context ctx, BusinessInfo info, object[] pkArray, OperateOption option)
        {
            return SetStatus(ctx, info, pkArray, "C");
        }

        public static IOperationResult Audit(Context ctx, BusinessInfo info, DynamicObject[] dataObjects, OperateOption option)
        {
            return SetStatus(ctx, info, dataObjects.Select(o => o["Id"]).ToArray(), "C");
        }

        /// <summary>Sets audited bills back to re-audit (D).</summary>
        public static IOperationResult UnAudit(Context ctx, BusinessInfo info, object[] pkArray, OperateOption option)
        {
            return SetStatus(ctx, info, pkArray, "D");
        }

        private static IOperationResult Write(Context ctx, BusinessInfo info, DynamicObject dataObject, OperateOption option)
        {
            Kingdee.BOS.App.Core.SaveService.SaveBill(ctx, info, dataObject);
            var result = new OperationResult { IsShowMessage = true, SuccessDataEnity = new[] { dataObject } };
            result.OperateResult.Add(new OperateResult { PKValue = dataObject.PkValue, SuccessStatus = true, Name = info.GetForm().Id });
            return result;
        }

        private static IOperationResult SetStatus(Context ctx, BusinessInfo info, object[] pkArray, string status)
        {
            Entity head = Head(info);
            var result = new OperationResult { IsShowMessage = true };
            if (pkArray == null || pkArray.Length == 0) return result;
            var ps = pkArray.Select((v, i) => new SqlParam("@pk" + i, KDDbType.String, v)).ToList();
            ps.Add(new SqlParam("@status", KDDbType.String, status));
            // The status column is overwritten whatever the bills' current status is, and no check
            // or plug-in runs first. The platform's submit, audit and unaudit operations validate
            // each bill's status before changing it.
            DBUtils.Execute(ctx, string.Format("UPDATE {0} SET FDOCUMENTSTATUS = @status WHERE {1} IN ({2})", head.TableName, head.EntryPkFieldName, string.Join(",", ps.Take(pkArray.Length).Select(p => p.Name))), ps);
            foreach (object pk in pkArray) result.OperateResult.Add(new OperateResult { PKValue = pk, SuccessStatus = true, Name = info.GetForm().Id });
            return result;
        }

        public static IOperationResult Delete(Context ctx, BusinessInfo info, object[] pkArray, OperateOption option = null, string operationNumber = "")
        {
            Entity head = Head(info);
            var result = new OperationResult();
            if (pkArray == null || pkArray.Length == 0) return result;
            var ps = pkArray.Select((v, i) => new SqlParam("@pk" + i, KDDbType.String, v)).ToArray();
            // Only the header rows are deleted, so entry rows stay in their own tables. The
            // platform's delete removes a bill whole, entries included.
            DBUtils.Execute(ctx, string.Format("DELETE FROM {0} WHERE {1} IN ({2})", head.TableName, head.EntryPkFieldName, string.Join(",", ps.Select(p => p.Name))), ps);
            return result;
        }

        /// <summary>Writes one value into a column of the rows of a table whose key column holds one of the keys.</summary>
        public static void SetState(Context ctx, string tableName, string fieldName, string value, string pkFieldName, object[] pkValues)
        {
            if (pkValues == null || pkValues.Length == 0) return;
            var ps = pkValues.Select((v, i) => new SqlParam("@pk" + i, KDDbType.String, v)).ToList();
            DBUtils.Execute(ctx, string.Format("UPDATE {0} SET {1} = @value WHERE {2} IN ({3})", tableName, fieldName, pkFieldName, string.Join(",", ps.Select(p => p.Name))),
                ps.Concat(new[] { new SqlParam("@value", KDDbType.String, value) }).ToList());
        }

        private static DynamicObject[] Query(Context ctx, string cols, string table, string filter, string order, params SqlParam[] parameters)
        {
            string sql = "SELECT " + cols + " FROM " + table;
            if (!string.IsNullOrWhiteSpace(filter)) sql += " WHERE " + filter;
            if (!string.IsNullOrWhiteSpace(order)) sql += " ORDER BY " + order;
            return DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, parameters).ToArray();
        }

        private static Entity Head(BusinessInfo info)
        {
            if (info.Entrys.Count == 0) throw new KDException("BusinessDataServiceHelper", "form " + info.GetForm().Id + " has no entity");
            return info.Entrys[0];
        }

        private static bool InEntry(BusinessInfo info, Entity head, string key)
        {
            return info.Entrys.Any(e => e != head && e.Fields.Any(f => string.Equals(f.Key, key, StringComparison.OrdinalIgnoreCase)));
        }

        private static string ColumnOf(Entity head, string key)
        {
            var f = head.Fields.FirstOrDefault(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase));
            return f == null ? key : f.FieldName;
        }

        private static string ColumnOfProperty(Entity head, string propertyName)
        {
            var f = head.Fields.FirstOrDefault(x => string.Equals(x.PropertyName, propertyName, StringComparison.OrdinalIgnoreCase)
                || x is BaseDataField && string.Equals(x.PropertyName + "_Id", propertyName, StringComparison.OrdinalIgnoreCase));
            return f == null ? propertyName : f.FieldName;
        }
    }
}

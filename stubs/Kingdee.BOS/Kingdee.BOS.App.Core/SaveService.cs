// Stand-in for the host platform: the save service: writes each bill, its header row with its entries' rows.
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Host;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace Kingdee.BOS.App.Core
{
    public class SaveService : ISaveService
    {
        public DynamicObject[] Save(Context ctx, DynamicObject[] dataObjects, OperateOption option = null)
        {
            return BusinessDataServiceHelper.Save(ctx, dataObjects, option);
        }

        public IOperationResult Save(Context ctx, BusinessInfo info, DynamicObject[] dataObjects, OperateOption option = null, string operationNumber = "")
        {
            var result = new OperationResult { IsShowMessage = true, SuccessDataEnity = dataObjects };
            foreach (DynamicObject o in dataObjects)
            {
                SaveBill(ctx, info, o);
                result.OperateResult.Add(new OperateResult { PKValue = o.PkValue, SuccessStatus = true, Name = info.GetForm().Id });
            }
            return result;
        }

        /// <summary>Whether the form is described with entries (entry entities with their tables).</summary>
        public static bool HasEntries(BusinessInfo info)
        {
            return info.Entrys.Skip(1).Any(e => e is EntryEntity && !string.IsNullOrEmpty(e.TableName));
        }

        /// <summary>A bill: its header row and its entries' rows written
        /// (inserted, or their described columns updated; new rows and a new bill get keys from the host's sequences, a new bill's Id too), the
        /// entries' rows the bill no longer holds deleted; each described field's property into its column,
        /// a base data field's id.</summary>
        public static void SaveBill(Context ctx, BusinessInfo info, DynamicObject bill)
        {
            // Metadata without entities: the bill is written as its own type's form describes it.
            if (info.Entrys.Count == 0) info = MetaDataServiceHelper.Load(ctx, bill.DynamicObjectType.Name).BusinessInfo;
            Entity head = info.Entrys[0];
            if (Convert.ToInt64(bill[head.EntryPkFieldName] ?? 0L) == 0) bill[head.EntryPkFieldName] = new SequenceReader(ctx).GetSequence<long>(head.TableName, 1).First();
            object pk = bill[head.EntryPkFieldName];
            // A field described on the key's column (the bill's Id) holds the key too.
            foreach (var f in head.Fields.Where(f => string.Equals(f.FieldName, head.EntryPkFieldName, StringComparison.OrdinalIgnoreCase) && f.PropertyName != head.EntryPkFieldName)) bill[f.PropertyName] = pk;
            var model = new HostFormModel(ctx, info) { DataObject = bill };
            foreach (Entity e in info.Entrys.Where(e => e == head || e is EntryEntity && !string.IsNullOrEmpty(e.TableName)))
            {
                var rows = model.GetEntityDataObject(e);
                foreach (DynamicObject row in rows.Where(r => e != head && Convert.ToInt64((r.DynamicObjectType.Properties.Contains(e.EntryPkFieldName) ? r[e.EntryPkFieldName] : null) ?? 0L) == 0))
                {
                    row[e.EntryPkFieldName] = new SequenceReader(ctx).GetSequence<long>(e.TableName, 1).First();
                }
                if (e != head)
                {
                    var kept = rows.Select((r, i) => new SqlParam("@k" + i, KDDbType.Int64, r[e.EntryPkFieldName])).ToList();
                    DBUtils.Execute(ctx, string.Format("DELETE FROM {0} WHERE {1} = @pk{2}", e.TableName, head.EntryPkFieldName,
                        kept.Count == 0 ? string.Empty : string.Format(" AND {0} NOT IN ({1})", e.EntryPkFieldName, string.Join(",", kept.Select(k => k.Name)))),
                        kept.Concat(new[] { new SqlParam("@pk", KDDbType.String, pk) }).ToList());
                }
                foreach (DynamicObject row in rows)
                {
                    var cols = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { { e.EntryPkFieldName, row[e.EntryPkFieldName] } };
                    if (e != head) cols[head.EntryPkFieldName] = pk;
                    foreach (var f in e.Fields.Where(f => !string.IsNullOrEmpty(f.FieldName) && row.DynamicObjectType.Properties.Contains(f.PropertyName)))
                    {
                        object v = row[f.PropertyName];
                        if (f is Kingdee.BOS.Core.Metadata.FieldElement.BaseDataField) v = row.DynamicObjectType.Properties.Contains(f.PropertyName + "_Id") ? row[f.PropertyName + "_Id"] : v is DynamicObject ? ((DynamicObject)v)["Id"] : null;
                        if (v is bool) v = (bool)v ? 1 : 0;
                        if (!cols.ContainsKey(f.FieldName)) cols[f.FieldName] = v;
                    }
                    var ps = cols.Values.Select((v, i) => new SqlParam("@v" + i, KDDbType.String, v)).ToArray();
                    DBUtils.Execute(ctx, string.Format("INSERT INTO {0} ({1}) VALUES ({2}) ON DUPLICATE KEY UPDATE {3}", e.TableName, string.Join(",", cols.Keys),
                        string.Join(",", ps.Select(p => p.Name)), string.Join(",", cols.Keys.Select(c => c + " = VALUES(" + c + ")"))), ps);
                }
            }
        }

    }
}

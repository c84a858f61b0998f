// Stand-in for the host platform: the bill conversion (push) service over the conversion rules of the
// form descriptions: one target bill a selected source bill, each mapped target property taking the
// source bill's header value, and the rule's entry maps (ENTITYKEY.PROPERTY) filled from the chosen entry
// rows, as BosHost's push fills them (MapBelowHead). The rule's conversion plug-ins are not run here (BosHost's push runs them).
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace Kingdee.BOS.Host
{
    public class PlatformConvertService : IConvertService
    {
        public ConvertOperationResult Push(Context ctx, PushArgs args, OperateOption option, bool isDraft = false)
        {
            BusinessInfo source = MetaDataServiceHelper.Load(ctx, args.ConvertRule.SourceFormId).BusinessInfo;
            BusinessInfo target = MetaDataServiceHelper.Load(ctx, args.ConvertRule.TargetFormId).BusinessInfo;
            object[] pks = args.SelectedRows.Select(r => (object)r.PrimaryKeyValue).Distinct().ToArray();
            var bills = new List<ExtendedDataEntity>();
            var set = new ExtendedDataEntitySet();
            foreach (DynamicObject row in BusinessDataServiceHelper.Load(ctx, pks, source.GetDynamicObjectType()))
            {
                var model = new HostFormModel(ctx, target);
                foreach (var map in args.ConvertRule.FieldMap.Where(m => !m.Key.Contains('.')))
                {
                    Field from = source.Entrys[0].Fields.FirstOrDefault(f => string.Equals(f.PropertyName, map.Value, StringComparison.OrdinalIgnoreCase));
                    Field to = target.Entrys[0].Fields.FirstOrDefault(f => string.Equals(f.PropertyName, map.Key, StringComparison.OrdinalIgnoreCase));
                    object value = row[from == null ? map.Value : from.FieldName];
                    if (value is DBNull) value = null;
                    if (to == null) model.DataObject[map.Key] = value;
                    else model.Put(model.DataObject, to, to.PropertyName, value);
                }
                MapBelowHead(ctx, model, source, target, new[] { row }, args.SelectedRows, args.ConvertRule.FieldMap, set, bills.Count);
                bills.Add(new ExtendedDataEntity(model.DataObject, bills.Count, 0));
            }
            return new ConvertOperationResult { IsSuccess = true, TargetDataEntities = bills };
        }

        /// <summary>The rows of the source's entry of the bills, each once (those chosen when the rows name entries; of a
        /// source whose head is a row per entry, those its rows hold: the rows the conditions kept).</summary>
        public static IEnumerable<DynamicObject> SourceEntryRows(Context ctx, BusinessInfo source, IEnumerable<DynamicObject> bills, ListSelectedRow[] chosen)
        {
            Entity head = source.Entrys[0], sourceEntry = source.Entrys.OfType<EntryEntity>().FirstOrDefault();
            var entryKeys = chosen.Where(r => !string.IsNullOrEmpty(r.EntryPrimaryKeyValue)).Select(r => r.EntryPrimaryKeyValue).ToList();
            var kept = bills.Where(b => b.DynamicObjectType.Properties.Contains(sourceEntry.EntryPkFieldName)).Select(b => Convert.ToString(b[sourceEntry.EntryPkFieldName])).ToList();
            return bills.Select(b => Convert.ToInt64(b[head.EntryPkFieldName])).Distinct().SelectMany(pk => DBUtils.ExecuteDynamicObject(ctx, string.Format("SELECT * FROM {0} WHERE {1} = @pk ORDER BY {2}", sourceEntry.TableName, head.EntryPkFieldName, sourceEntry.EntryPkFieldName),
                null, null, System.Data.CommandType.Text, new SqlParam("@pk", KDDbType.Int64, pk))).Where(r => (entryKeys.Count == 0 || entryKeys.Contains(Convert.ToString(r[sourceEntry.EntryPkFieldName])))
                && (kept.Count == 0 || kept.Contains(Convert.ToString(r[sourceEntry.EntryPkFieldName]))));
        }

        /// <summary>The mapped entities below the target's header (map keys ENTITYKEY.PROPERTY, values source
        /// columns): a sub-head gets its one row from the group's first bill; an entry one row a row of the
        /// source's entry (SourceEntryRows of the group's bills).</summary>
        public static void MapBelowHead(Context ctx, HostFormModel model, BusinessInfo source, BusinessInfo target, IEnumerable<DynamicObject> group, ListSelectedRow[] chosen, IDictionary<string, string> fieldMap, ExtendedDataEntitySet set, int index)
        {
            foreach (var maps in (fieldMap ?? new Dictionary<string, string>()).Where(m => m.Key.Contains('.')).GroupBy(m => m.Key.Substring(0, m.Key.IndexOf('.'))))
            {
                Entity entity = target.Entrys.First(x => string.Equals(x.Key, maps.Key, StringComparison.OrdinalIgnoreCase));
                var targetRows = model.DataObject.DynamicObjectType.Properties.Select(p => model.DataObject[p.Name]).OfType<DynamicObjectCollection>().First(c => c.DynamicCollectionItemPropertyType == entity.DynamicObjectType);
                var sourceRows = !(entity is EntryEntity) ? group.Take(1) : SourceEntryRows(ctx, source, group, chosen);
                foreach (DynamicObject s in sourceRows)
                {
                    var row = new DynamicObject(entity.DynamicObjectType);
                    // The conversion marks the entry rows it made; they start with their fields' default values.
                    if (entity is EntryEntity) row["_Convert_IsNewEntity_"] = true;
                    foreach (Field d in entity.Fields.Where(x => !string.IsNullOrEmpty(x.DefValue.Value))) model.Put(row, d, d.PropertyName, d.DefValue.Value);
                    foreach (var map in maps)
                    {
                        string property = map.Key.Substring(map.Key.IndexOf('.') + 1);
                        Field field = entity.Fields.FirstOrDefault(f => string.Equals(f.PropertyName, property, StringComparison.OrdinalIgnoreCase));
                        object value = s[map.Value] is DBNull ? null : s[map.Value];
                        if (field == null) row[property] = value;
                        else model.Put(row, field, field.PropertyName, value);
                    }
                    targetRows.Add(row);
                }
                if (entity is EntryEntity) set.AddExtendedDataEntities(entity.Key, targetRows.Select((r, i) => new ExtendedDataEntity(r, index, i)).ToArray());
            }
        }

        public ConvertOperationResult Push(Context ctx, IConvertPushArgs args, OperateOption option)
        {
            var push = args as PushArgs;
            if (push == null) throw new KDException("PlatformConvertService", "the push stand-in takes a rule and selected rows (PushArgs)");
            return Push(ctx, push, option);
        }

        public decimal GetDestUnitQtyByBaseQty(Context ctx, long materialId, long destUnitId, decimal baseQty)
        {
            throw new KDException("PlatformConvertService", "the push stand-in converts no units");
        }

        /// <summary>The quantity in the source unit taken to the group's base unit, then to the destination unit.</summary>
        public decimal GetUnitTransQty(Context ctx, long materialId, long srcUnitId, long destUnitId, decimal qty)
        {
            return qty * UnitToBase(ctx, materialId, srcUnitId) / UnitToBase(ctx, materialId, destUnitId);
        }

        /// <summary>How many base units of its group one unit is: the unit's row of T_BD_UNITCONVERTRATE
        /// (FCURRENTUNITID to FDESTUNITID, FCONVERTNUMERATOR / FCONVERTDENOMINATOR), the material's own row
        /// before the general one (FMATERIALID 0); a unit with no row is the base unit itself.</summary>
        public static decimal UnitToBase(Context ctx, long materialId, long unitId)
        {
            DynamicObjectCollection rows = DBUtils.ExecuteDynamicObject(ctx,
                "SELECT FCONVERTNUMERATOR, FCONVERTDENOMINATOR FROM T_BD_UNITCONVERTRATE WHERE FCURRENTUNITID = @UnitId AND (FMATERIALID = @MaterialId OR FMATERIALID = 0) ORDER BY FMATERIALID DESC",
                null, null, System.Data.CommandType.Text,
                new SqlParam("@UnitId", KDDbType.Int64, unitId), new SqlParam("@MaterialId", KDDbType.Int64, materialId));
            if (rows.Count == 0) return 1;
            return Convert.ToDecimal(rows[0]["FCONVERTNUMERATOR"]) / Convert.ToDecimal(rows[0]["FCONVERTDENOMINATOR"]);
        }
    }
}

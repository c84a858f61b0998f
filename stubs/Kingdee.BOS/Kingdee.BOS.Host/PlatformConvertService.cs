// Stand-in for the host platform: the bill conversion (push) service over the conversion rules of the
// form descriptions: one target bill a selected source bill, each mapped target property taking the
// source bill's header value. The rule's conversion plug-ins are not run here (BosHost's push runs them).
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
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
            foreach (DynamicObject row in BusinessDataServiceHelper.Load(ctx, pks, source.GetDynamicObjectType()))
            {
                var model = new HostFormModel(ctx, target);
                foreach (var map in args.ConvertRule.FieldMap)
                {
                    Field from = source.Entrys[0].Fields.FirstOrDefault(f => string.Equals(f.PropertyName, map.Value, StringComparison.OrdinalIgnoreCase));
                    Field to = target.Entrys[0].Fields.FirstOrDefault(f => string.Equals(f.PropertyName, map.Key, StringComparison.OrdinalIgnoreCase));
                    object value = row[from == null ? map.Value : from.FieldName];
                    if (value is DBNull) value = null;
                    if (to == null) model.DataObject[map.Key] = value;
                    else model.Put(model.DataObject, to, to.PropertyName, value);
                }
                bills.Add(new ExtendedDataEntity(model.DataObject, bills.Count, 0));
            }
            return new ConvertOperationResult { IsSuccess = true, TargetDataEntities = bills };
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

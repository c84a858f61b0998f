// Stand-in for the platform maker's standard modules: the base data module's unit conversion. Each
// unit converts to its group's base unit by the rows of T_BD_UNITCONVERTRATE (FCURRENTUNITID to
// FDESTUNITID, FCONVERTNUMERATOR / FCONVERTDENOMINATOR), the material's own row before the general
// one (FMATERIALID 0); a unit with no row is the base unit itself.
using System;
using IxbeNo.Core.BD;
using IxbeNo.Core.BD.ServiceArgs;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.BD.ServiceHelper
{
    public static class UnitConvertServiceHelper
    {
        public static UnitConvert GetUnitConvertRate(Context ctx, GetUnitConvertRateArgs args)
        {
            long materialId = args.MaterialId != 0 ? args.MaterialId : args.MasterId;
            decimal from = ToBase(ctx, materialId, args.SourceUnitId);
            decimal to = ToBase(ctx, materialId, args.DestUnitId);
            return new UnitConvert { ConvertNumerator = from, ConvertDenominator = to };
        }

        private static decimal ToBase(Context ctx, long materialId, long unitId)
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

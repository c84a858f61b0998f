// Stand-in for the platform maker's standard modules: the base data module's unit conversion. Each
// unit converts to its group's base unit as the platform's conversion service reads it
// (Kingdee.BOS.Host.PlatformConvertService.UnitToBase, on T_BD_UNITCONVERTRATE).
using System;
using IxbeNo.Core.BD;
using IxbeNo.Core.BD.ServiceArgs;
using Kingdee.BOS;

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
            return Kingdee.BOS.Host.PlatformConvertService.UnitToBase(ctx, materialId, unitId);
        }
    }
}

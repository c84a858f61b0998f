// Stand-in for the platform maker's standard modules: the unit conversion service, served as the
// base data module's service helper converts (T_BD_UNITCONVERTRATE).
using IxbeNo.BD.ServiceHelper;
using IxbeNo.Core.BD;
using IxbeNo.Core.BD.ServiceArgs;
using Kingdee.BOS;

namespace IxbeNo.BD.Contracts
{
    public class UnitConvertService : IUnitConvertService
    {
        public UnitConvert GetUnitConvertRate(Context ctx, GetUnitConvertRateArgs args)
        {
            return UnitConvertServiceHelper.GetUnitConvertRate(ctx, args);
        }
    }
}

// Stand-in for the platform maker's standard modules: the base data module's unit conversion service.
using IxbeNo.Core.BD;
using IxbeNo.Core.BD.ServiceArgs;
using Kingdee.BOS;

namespace IxbeNo.BD.Contracts
{
    public interface IUnitConvertService
    {
        UnitConvert GetUnitConvertRate(Context ctx, GetUnitConvertRateArgs args);
    }
}

// Stand-in for the platform maker's standard modules: the base data module's unit conversion service.
using System.Collections.Generic;
using IxbeNo.Core.BD;
using IxbeNo.Core.BD.ServiceArgs;
using Kingdee.BOS;

namespace IxbeNo.BD.Contracts
{
    public interface IUnitConvertService
    {
        /// <summary>The conversions asked for, by each argument's PrimaryKey; a pair of units with
        /// no fixed conversion has ConvertNumerator -1.</summary>
        Dictionary<long, UnitConvert> GetUnitConvertRateList(Context ctx, List<GetUnitConvertRateArgs> args);
        UnitConvert GetUnitConvertRate(Context ctx, GetUnitConvertRateArgs args);
        /// <summary>A query of each row of the table: its key, FCONVERTNUMERATOR and FCONVERTDENOMINATOR from
        /// the source unit to the destination unit; the caller may add a WHERE on the table's alias.</summary>
        string GetUnitConvertSql(UnitConvertParam param);
    }
}

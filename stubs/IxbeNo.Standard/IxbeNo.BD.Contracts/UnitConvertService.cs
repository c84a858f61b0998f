// Stand-in for the platform maker's standard modules: the unit conversion service. A unit converts to
// another by its row of T_BD_UNITCONVERTRATE (FCURRENTUNITID to FDESTUNITID, FCONVERTNUMERATOR /
// FCONVERTDENOMINATOR), the material's own row (FMATERIALID, the master id) before the general one
// (FMATERIALID 0); a unit converts to itself 1:1; also as a query over a table's rows. One conversion is the base data module's service helper's.
using System;
using System.Collections.Generic;
using IxbeNo.BD.ServiceHelper;
using IxbeNo.Core.BD;
using IxbeNo.Core.BD.ServiceArgs;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.BD.Contracts
{
    public class UnitConvertService : IUnitConvertService
    {
        public UnitConvert GetUnitConvertRate(Context ctx, GetUnitConvertRateArgs args)
        {
            return UnitConvertServiceHelper.GetUnitConvertRate(ctx, args);
        }

        public string GetUnitConvertSql(UnitConvertParam p)
        {
            string master = p.IsMasterId ? p.TableNameAlias + "." + p.MaterialFieldName : "TUCM.FMASTERID";
            string rate = string.Format("(SELECT R.{{0}} FROM T_BD_UNITCONVERTRATE R WHERE R.FCURRENTUNITID = {0}.{1} AND R.FDESTUNITID = {0}.{2} AND (R.FMATERIALID = {3} OR R.FMATERIALID = 0) ORDER BY R.FMATERIALID DESC LIMIT 1)",
                p.TableNameAlias, p.SrcUnitFieldName, p.DstUntiFieldName, master);
            string same = string.Format("{0}.{1} = {0}.{2}", p.TableNameAlias, p.SrcUnitFieldName, p.DstUntiFieldName);
            return string.Format("SELECT {0}.{1}, CASE WHEN {2} THEN 1 ELSE {3} END AS FCONVERTNUMERATOR, CASE WHEN {2} THEN 1 ELSE {4} END AS FCONVERTDENOMINATOR FROM {5} {0}{6}",
                p.TableNameAlias, p.TablePrimaryKey, same, string.Format(rate, "FCONVERTNUMERATOR"), string.Format(rate, "FCONVERTDENOMINATOR"), p.TableName,
                p.IsMasterId ? "" : string.Format(" LEFT JOIN T_BD_MATERIAL TUCM ON TUCM.FMATERIALID = {0}.{1}", p.TableNameAlias, p.MaterialFieldName));
        }

        public Dictionary<long, UnitConvert> GetUnitConvertRateList(Context ctx, List<GetUnitConvertRateArgs> args)
        {
            var result = new Dictionary<long, UnitConvert>();
            foreach (GetUnitConvertRateArgs arg in args)
            {
                if (arg.SourceUnitId == arg.DestUnitId)
                {
                    result[arg.PrimaryKey] = new UnitConvert();
                    continue;
                }
                long materialId = arg.MaterialId != 0 ? arg.MaterialId : arg.MasterId;
                DynamicObjectCollection rows = DBUtils.ExecuteDynamicObject(ctx,
                    "SELECT FCONVERTNUMERATOR, FCONVERTDENOMINATOR FROM T_BD_UNITCONVERTRATE WHERE FCURRENTUNITID = @From AND FDESTUNITID = @To AND (FMATERIALID = @MaterialId OR FMATERIALID = 0) ORDER BY FMATERIALID DESC",
                    null, null, System.Data.CommandType.Text, new SqlParam("@From", KDDbType.Int64, arg.SourceUnitId),
                    new SqlParam("@To", KDDbType.Int64, arg.DestUnitId), new SqlParam("@MaterialId", KDDbType.Int64, materialId));
                result[arg.PrimaryKey] = rows.Count == 0 ? new UnitConvert { ConvertNumerator = -1 }
                    : new UnitConvert { ConvertNumerator = Convert.ToDecimal(rows[0]["FCONVERTNUMERATOR"]), ConvertDenominator = Convert.ToDecimal(rows[0]["FCONVERTDENOMINATOR"]) };
            }
            return result;
        }
    }
}

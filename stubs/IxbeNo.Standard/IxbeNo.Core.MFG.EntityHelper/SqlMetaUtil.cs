// Stand-in for the platform maker's standard modules: SQL for rounding a quantity to its unit's
// precision (FPRECISION) by the unit's round type: '2' up (away from zero), '3' down (toward
// zero), else half away from zero.
namespace IxbeNo.Core.MFG.EntityHelper
{
    public static class SqlMetaUtil
    {
        public static string GetRoundSqlString(string qtyField, string unitAlias, string roundTypeField)
        {
            return string.Format(@"CASE {2} WHEN '2' THEN SIGN({0}) * CEILING(ABS({0}) * POWER(10, {1}.FPRECISION)) / POWER(10, {1}.FPRECISION)
                WHEN '3' THEN SIGN({0}) * FLOOR(ABS({0}) * POWER(10, {1}.FPRECISION)) / POWER(10, {1}.FPRECISION) ELSE ROUND({0}, {1}.FPRECISION) END", qtyField, unitAlias, roundTypeField);
        }
    }
}

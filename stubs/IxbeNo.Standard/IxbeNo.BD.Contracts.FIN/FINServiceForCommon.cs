// Stand-in for the platform maker's standard modules: the finance services of the base data module,
// from the host database: an organisation's default currency and rate type (as the SCM common
// helper reads them; an accounting system other than the default is not looked at) and the exchange
// rate in force (T_BD_RATE) with its currency's price digits (T_BD_CURRENCY); the organisations'
// local currencies as a table of the same books.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.JSON;

namespace IxbeNo.BD.Contracts.FIN
{
    public class FINServiceForCommon : IFINServiceForCommon
    {
        public JSONObject GetDefCurrencyAndExchangeTypeByBizOrgID(Context ctx, long subOrgId, long acctSystemId = 0)
        {
            return IxbeNo.SCM.ServiceHelper.CommonServiceHelper.GetDefCurrencyAndExchangeTypeByBizOrgID(ctx, subOrgId);
        }

        public KeyValuePair<decimal, int> GetExchangeBusRateAndDecimal(Context ctx, long currencyFromId, long currencyToId, long rateTypeId, DateTime beginDate, DateTime endDate)
        {
            int digits = DBUtils.ExecuteScalar<int>(ctx, "SELECT FPRICEDIGITS FROM T_BD_CURRENCY WHERE FCURRENCYID = @id", 2, new SqlParam("@id", KDDbType.Int64, currencyToId));
            if (currencyFromId == currencyToId)
            {
                return new KeyValuePair<decimal, int>(1m, digits);
            }
            string sql = @"SELECT FEXCHANGERATE FROM T_BD_RATE WHERE FCYFORID = @from AND FCYTOID = @to AND FRATETYPEID = @type
                AND FBEGDATE <= @begin AND FENDDATE >= @end AND FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' ORDER BY FBEGDATE DESC";
            decimal rate = DBUtils.ExecuteScalar<decimal>(ctx, sql, 0m,
                new SqlParam("@from", KDDbType.Int64, currencyFromId), new SqlParam("@to", KDDbType.Int64, currencyToId),
                new SqlParam("@type", KDDbType.Int64, rateTypeId), new SqlParam("@begin", KDDbType.DateTime, beginDate),
                new SqlParam("@end", KDDbType.DateTime, endDate));
            return new KeyValuePair<decimal, int>(rate, digits);
        }

        /// <summary>A table of the organisations' (ids separated by ',') local currency and rate type in
        /// their accounting system (0: the default one), columns FSETTLEORGID, FLOCALCURRENCYID,
        /// FRATETYPEID, for a caller's FROM.</summary>
        public string GetDefaultRateTypeAndCurrDataBySubOrgIds(Context ctx, string subOrgIds, long acctSystemId)
        {
            string ids = string.Join(",", subOrgIds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).DefaultIfEmpty(0L));
            return string.Format(@"(SELECT TOAD.FSUBORGID AS FSETTLEORGID, TBA.FCURRENCYID AS FLOCALCURRENCYID, TBA.FEXCHANGERATETYPE AS FRATETYPEID
                FROM T_BD_ACCOUNTBOOK TBA INNER JOIN T_ORG_ACCOUNTSYSTEM TOA ON TOA.FACCTSYSTEMID = TBA.FACCTSYSTEMID
                INNER JOIN T_ORG_ACCTSYSENTRY TOAE ON TOAE.FACCTSYSTEMID = TBA.FACCTSYSTEMID
                INNER JOIN T_ORG_ACCTSYSDETAIL TOAD ON TOAD.FENTRYID = TOAE.FENTRYID
                WHERE {0} AND TOAD.FSUBORGID IN ({1}))", acctSystemId == 0 ? "TOA.FISDEFAULT = 1" : "TOA.FACCTSYSTEMID = " + acctSystemId, ids);
        }
    }
}

// Stand-in for the platform maker's standard modules: the finance services of the base data module,
// from the host database: an organisation's default currency and rate type (as the SCM common
// helper reads them; an accounting system other than the default is not looked at) and the exchange
// rate in force (T_BD_RATE) with its currency's price digits (T_BD_CURRENCY).
using System;
using System.Collections.Generic;
using System.Data;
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
    }
}

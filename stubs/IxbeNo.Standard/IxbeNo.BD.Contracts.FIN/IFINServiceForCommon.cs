// Stand-in for the platform maker's standard modules: the finance services the base data module
// offers (default currency, exchange rates, the organisations' local currencies as a table).
using System;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.JSON;

namespace IxbeNo.BD.Contracts.FIN
{
    public interface IFINServiceForCommon
    {
        JSONObject GetDefCurrencyAndExchangeTypeByBizOrgID(Context ctx, long subOrgId, long acctSystemId = 0);
        KeyValuePair<decimal, int> GetExchangeBusRateAndDecimal(Context ctx, long currencyFromId, long currencyToId, long rateTypeId, DateTime beginDate, DateTime endDate);
        string GetDefaultRateTypeAndCurrDataBySubOrgIds(Context ctx, string subOrgIds, long acctSystemId);
    }
}

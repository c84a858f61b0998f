// Stand-in for the platform maker's standard modules: the finance module's common service helper:
// an organization's default currency and exchange rate type, as the supply chain's helper reads them.
using System;
using Kingdee.BOS;
using Kingdee.BOS.JSON;

namespace IxbeNo.FIN.ServiceHelper
{
    public static class CommonServiceHelper
    {
        /// <summary>FCyForID and FRateType of the organization, or null (acctType is not told apart).</summary>
        public static JSONObject GetDefCurrencyAndExchangeTypeByBizOrgID(Context ctx, long orgId, int acctType)
        {
            return IxbeNo.SCM.ServiceHelper.CommonServiceHelper.GetDefCurrencyAndExchangeTypeByBizOrgID(ctx, orgId);
        }
    }
}

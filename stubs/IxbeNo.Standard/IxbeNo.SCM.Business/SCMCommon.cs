// Stand-in for the platform maker's standard modules: the supply chain's common bill plug-in checks.
// The date range a stock organisation allows around a bill's creation date is a setting of the
// supply chain module that the stand-in host does not define, so every date is within range.
// A bill's default currencies: the organisation's default currency goes into the local and
// settlement currency fields and its exchange rate type into that field (IxbeNo.SCM.ServiceHelper's
// default accounting book); a bill without organisation, or one in no accounting book, keeps its values.
using System;
using IxbeNo.Core.SCM.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.JSON;

namespace IxbeNo.SCM.Business
{
    public static class SCMCommon
    {
        public static void CheckFDateRange(AbstractDynamicFormPlugIn plugIn, string stockOrgKey, string dateKey, string createDateKey)
        {
        }

        public static void SetDefCurrencyAndExchangeType(AbstractDynamicFormPlugIn plugIn, GetLocalCurrencyArgs args)
        {
            long orgId = plugIn.View.Model.GetBaseDataID(args.OrgKey, -1);
            if (orgId == 0) return;
            JSONObject defaults = IxbeNo.SCM.ServiceHelper.CommonServiceHelper.GetDefCurrencyAndExchangeTypeByBizOrgID(plugIn.Context, orgId);
            if (defaults == null) return;
            foreach (string key in new[] { args.LocalCurrencyKey, args.SettleCurrencyKey })
            {
                if (!string.IsNullOrEmpty(key)) plugIn.View.Model.SetValue(key, defaults["FCyForID"]);
            }
            if (!string.IsNullOrEmpty(args.ExchangeTypeKey)) plugIn.View.Model.SetValue(args.ExchangeTypeKey, defaults["FRateType"]);
        }
    }
}

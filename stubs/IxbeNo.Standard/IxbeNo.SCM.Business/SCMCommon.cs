// Stand-in for the platform maker's standard modules: the supply chain's common bill plug-in checks.
// The date range a stock organisation allows around a bill's creation date is a setting of the
// supply chain module that the stand-in host does not define, so every date is within range.
// A bill's default currencies: the organisation's default currency goes into the local and
// settlement currency fields and its exchange rate type into that field (IxbeNo.SCM.ServiceHelper's
// default accounting book); a bill without organisation, or one in no accounting book, keeps its values.
// A material enables lots that affect price when its stock row (MaterialStock) has IsBatchManage and
// IsAffectPrice set; a stock's default status is its DefStockStatusId.
using System;
using IxbeNo.Core.SCM.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;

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

        /// <summary>The id of the base data in the field (0 when empty).</summary>
        public static long GetBaseDataLongValue(AbstractDynamicFormPlugIn plugIn, string key, int row = -1)
        {
            return plugIn.View.Model.GetBaseDataID(key, row);
        }

        public static bool CheckMaterialIsEnableLotAndAffactPrice(DynamicObject material)
        {
            var stocks = material.GetValue<DynamicObjectCollection>("MaterialStock");
            if (stocks == null || stocks.Count == 0) return false;
            return stocks[0].GetValue<bool>("IsBatchManage") && stocks[0].GetValue<bool>("IsAffectPrice");
        }

        /// <summary>Puts the stock's default status into the status field of the row; a stock without
        /// one leaves the field as it is.</summary>
        public static void TakeDefaultStockStatusOther(AbstractDynamicFormPlugIn plugIn, string statusKey, DynamicObject stock, int row, string statusType)
        {
            long statusId = stock.GetValue<long>("DefStockStatusId");
            if (statusId > 0) plugIn.View.Model.SetValue(statusKey, statusId, row);
        }
    }
}

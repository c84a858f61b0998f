// Stand-in for the platform maker's standard modules: the finance module's common service: the
// exchange rate in force on a date, as the base data module's finance service reads it.
using System;
using Kingdee.BOS;
using IxbeNo.BD.Contracts.FIN;

namespace IxbeNo.FIN.Contracts
{
    public class CommonService : ICommonService
    {
        public decimal GetExchangeBusRate(Context ctx, long currencyFromId, long currencyToId, long rateTypeId, DateTime date)
        {
            return new FINServiceForCommon().GetExchangeBusRateAndDecimal(ctx, currencyFromId, currencyToId, rateTypeId, date, date).Key;
        }
    }
}

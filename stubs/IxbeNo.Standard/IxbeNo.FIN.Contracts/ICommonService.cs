// Stand-in for the platform maker's standard modules: the finance module's common service.
using System;
using Kingdee.BOS;

namespace IxbeNo.FIN.Contracts
{
    public interface ICommonService
    {
        decimal GetExchangeBusRate(Context ctx, long currencyFromId, long currencyToId, long rateTypeId, DateTime date);
    }
}

using System.Collections.Generic;
using IxbeNo.DE.Exchange.ExchangeStatePool;
using IxbeNo.DE.Exchange.Model;

namespace IxbeNo.DE.Exchange.Data.IProcess
{
    /// <summary>
    /// Merges one queued bill upload (UpBillDataV2) into the database; hands back a state per bill.
    /// </summary>
    public interface IDealPosBillDataV2Process
    {
        void DealPosBillDataV2(RequestMessage<List<PosBillData>> request, out List<BillExchangeState> billExchangeStates);
    }
}

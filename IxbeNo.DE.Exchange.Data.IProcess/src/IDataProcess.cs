using System.Collections.Generic;
using IxbeNo.DE.Exchange.Model;

namespace IxbeNo.DE.Exchange.Data.IProcess
{
    /// <summary>
    /// Merges one queued upload (UpLoadInfo / UpLoadInfoV2) into the database; hands back, per
    /// task sequence, the highest RowVersion taken in.
    /// </summary>
    public interface IDataProcess
    {
        void DataDeal(RequestMessage<List<ExchangeData>> request, out Dictionary<int, long> dic_TaskSeq_RowVersion);
    }
}

// Stand-in for the platform maker's standard modules: a query of on-hand stock for a bill's rows, and
// which quantity it returns (service).
using System.Collections.Generic;

namespace IxbeNo.Core.SCM.Args
{
    public class GetInvStockArgs
    {
        public string BillFormId { get; set; }
        public List<GetInvStockDetailArg> StockDetailArg { get; set; } = new List<GetInvStockDetailArg>();
        public GetInvStockBusinessServiceMeta service { get; set; }
    }
}

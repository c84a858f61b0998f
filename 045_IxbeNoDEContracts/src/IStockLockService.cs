using System.ServiceModel;
using Kingdee.BOS.Rpc;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// Registered in ServiceFactory and served by IxbeNo.DE.App.Core.StockLockService; no caller asks
    /// it for an operation yet.
    /// </summary>
    [RpcServiceError]
    [ServiceContract]
    public interface IStockLockService
    {
    }
}

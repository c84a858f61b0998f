/*
 * Declares one RPC call, Process, which maps contact info to a response.
 */
using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using IxbeNo.DE.Contracts;
using System.ServiceModel;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
    [RpcServiceError]
    [ServiceContract]
    public interface IDeviceLicenseService
    {
        ResponseInfo Process(Context ctx, ContactInfo contact);
    }
}

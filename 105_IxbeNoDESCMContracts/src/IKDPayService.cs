/*
 * A WCF service contract for payment calls. Four pay methods (WXH5Pay, AliH5Pay, WXPublicPay,
 * WXMiniProgramPay) each take an untyped data dictionary plus kdAppId and kdKey and return a
 * JSONObject, alongside order query, refund and refund query methods and a client IP lookup. Every
 * method declares ServiceFault as its fault contract, and ServiceFactory maps the contract to its
 * implementation class.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.Web;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Rpc;

namespace IxbeNo.DE.SCM.Contracts
{
    [RpcServiceError]
    [ServiceContract]
    public interface IKDPayService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        JSONObject WXH5Pay(Dictionary<string, object> data, string kdAppId, string kdKey);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        JSONObject AliH5Pay(Dictionary<string, object> data, string kdAppId, string kdKey);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        JSONObject WXPublicPay(Dictionary<string, object> data, string kdAppId, string kdKey);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        JSONObject WXMiniProgramPay(Dictionary<string, object> data, string kdAppId, string kdKey);

        /// <summary>
        /// QueryOrder, ApplyRefund and QueryRefund take the same data, kdAppId and kdKey arguments
        /// as the pay methods, plus an aliH5Pay flag.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        JSONObject QueryOrder(Dictionary<string, object> data, string kdAppId, string kdKey, bool aliH5Pay);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        JSONObject ApplyRefund(Dictionary<string, object> data, string kdAppId, string kdKey, bool aliH5Pay);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        JSONObject QueryRefund(Dictionary<string, object> data, string kdAppId, string kdKey, bool aliH5Pay);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        string getClientIp(HttpContext httpContext);
    }
}

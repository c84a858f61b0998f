/*
 * Declares an RPC-exposed WCF contract through which callers read or set the order licence version
 * and ask yes/no licence questions about modules, API actions and the current user. Every
 * operation takes the caller's Context and declares ServiceFault as its fault contract.
 */
using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.Mobile;
using System.ServiceModel;

namespace IxbeNo.DE.Contracts.Mobile
{
    [RpcServiceError]
    [ServiceContract]
    public interface IMobileOrderLicenseService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        OrderLicenseVersion GetVersion(Context ctx);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void SetVersionByModuleCode(Context ctx,string moduleCode);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        string GetLicModuleCode(Context ctx);


        /// <summary>
        /// The check is keyed by an action name string rather than by module.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool IsApiCanUse(Context ctx, string actionName);

        /// <summary>
        /// This is the module-level counterpart of IsApiCanUse, taking a module string instead of
        /// an action name.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool IsModuleCanUse(Context ctx, string module);

        /// <summary>
        /// Checks whether the product licence grants the store mobile ordering module.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool IsAuthorized(Context ctx);

        /// <summary>
        /// Checks whether the current user holds a query-only licence.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool IsViewOnlyUser(Context ctx);
    }
}

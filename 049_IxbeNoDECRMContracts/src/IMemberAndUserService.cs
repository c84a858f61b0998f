/*
 * Declares a remote contract with one operation that takes a MemberAndUserInfo and returns one.
 * ServiceFactory registers this contract and resolves it.
 */
using Kingdee.BOS;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using System.ServiceModel;
using Kingdee.BOS.Rpc;

namespace IxbeNo.DE.CRM.Contracts
{
    [ServiceContract]
    [RpcServiceError]
    public interface IMemberAndUserService
    {
        /// <summary>
        /// 映射会员和用户
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="memberInfo"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        MemberAndUserInfo MappingMemberAndUser(Context ctx, MemberAndUserInfo memberInfo);
        
    }
}

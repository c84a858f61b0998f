using System;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using System.ServiceModel;

namespace IxbeNo.DE.FIN.Contracts
{
    /// <summary>
    /// 财务公共服务
    /// </summary>
    [RpcServiceError]
    [ServiceContract]
    public interface ICommonService
    {
        /// <summary>
        /// 根据核算体系及会计年度、期间查询期间开始-结束日期
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetPeriodDate(Context ctx, Int64 acctPolicyId, int curYear, int curPeriod);

        /// <summary>
        /// 根据核算项目Id查询核算维度信息
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetDimensionByAcctgId(Context ctx, int acctgId);
    }
}

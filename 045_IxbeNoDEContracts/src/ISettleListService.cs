using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using System.Collections.Generic;
using System.ServiceModel;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// No member carries OperationContract, so none of these settlement operations is exposed over
    /// WCF even though the interface is a ServiceContract.
    /// </summary>
    [ServiceContract]
    [RpcServiceErrorAttribute]
    public interface ISettleListService
    {
        /// <summary>
        /// 审核调入方计价表
        /// </summary>
        bool AuditSettleIn(Context ctx, long settleOutId);

        /// <summary>
        /// 反审核调入方计价表
        /// </summary>
        bool UnAuditSettleIn(Context ctx, long settleOutId);

        /// <summary>
        /// 删除调入方计价表
        /// </summary>
        bool DeleteSettleIn(Context ctx, long settleOutId);


        /// <summary>
        /// 更新调入方价格单据的价格单价，金额
        /// </summary>
        bool UpdatePriceForSettleIn(Context ctx, long settleId, decimal price, decimal amount, long currency);

        /// <summary>
        /// 检查是否已存在于计价单据中
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="settleId"></param>
        /// <returns></returns>
        bool CheckIsAudit(Context ctx, long settleId);

        /// <summary>
        /// 检查反审核
        /// </summary>
        bool UnAuditCheck(Context ctx, long settleId);

        /// <summary>
        /// 删除检查
        /// </summary>
        IOperationResult DeleteCheck(Context ctx, List<long> settleIds);

        /// <summary>
        /// 批量反审核检查
        /// </summary>
        IOperationResult CheckUnAuditLst(Context ctx, List<long> settleIds);

        /// <summary>
        /// 检查是否已存在于计价单据中
        /// </summary>
        IOperationResult CheckIsAuditLst(Context ctx, List<long> settleIds);

        /// <summary>
        /// 获取结算清单分录表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="settleIds"></param>
        /// <returns></returns>
        DynamicObjectCollection LoadSettleItem(Context ctx, List<long> settleIds);

        /// <summary>
        /// 获取调入方计价单据的生成结算单的主键
        /// </summary>
        List<long> GetSettleId(Context ctx, List<long> settleIds);

        /// <summary>
        /// 更新已生成清单
        /// </summary>
        bool UpdateISGen(Context ctx, long srcEntryId, string srcFormId);
    }
}

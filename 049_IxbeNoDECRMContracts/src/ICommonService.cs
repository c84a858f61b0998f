using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using Kingdee.BOS.Util;
using System.ServiceModel;
namespace IxbeNo.DE.CRM.Contracts
{
    /// <summary>
    /// 提供通用服务
    /// </summary>
    /// <remarks>2012/09/10</remarks>
    public interface ICommonService
    {

        /// <summary>
        /// 检查卡号是否重复
        /// </summary>
        /// <param name="ctx">服务上下文</param>
        /// <param name="newCardNo">卡号</param>
        /// <param name="cardID">卡类型的ID，增加时为0</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool CheckCardNo(Context ctx, string newCardNo, int cardID);
        /// <summary>
        /// 检查优惠券编码是否重复
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="newSerialNO"></param>
        /// <param name="cardID"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool CheckSerialNO(Context ctx, string newSerialNO, int cardID);
        /// <summary>
        /// 认领/取认领、删除反结算
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResInfo UnFreeze(Context ctx);
    }
}

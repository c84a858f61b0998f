/*
 * Declares a remote contract for member-care lookups. It has two GetMemorialGuest overloads that
 * return guest data as a DataTable: one takes a metadata object type ID, the other only the
 * context. ServiceFactory maps this interface to its server implementation.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using System.Data;
using System.ServiceModel;

namespace IxbeNo.DE.CRM.Contracts
{
    /// <summary>
    /// Each operation may fault with ServiceFault, so callers receive failures as that fault type.
    /// </summary>
    [ServiceContract]
    public interface ICustomerCareService
    {
        #region 会员关怀相关
        /// <summary>
        /// 获取持卡人数据集
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="metaObjectTypeID"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DataTable GetMemorialGuest(Context ctx, string metaObjectTypeID);

        /// <summary>
        /// 获取持卡人数据集结果
        /// 会员生日+会员周期
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DataTable GetMemorialGuest(Context ctx);
        #endregion  
    }
}

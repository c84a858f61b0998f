/*
 * Declares the scheme contract. IsCreatedCalendar and IsExistCenter carry OperationContract. The
 * two setToMinPoQTY overloads and IsCanViewValid are plain interface members that WCF does not
 * expose.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using System.ServiceModel;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// 方案服务
    /// </summary>
    [ServiceContract]
    [RpcServiceErrorAttribute]
    public interface ISchemeService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool IsCreatedCalendar(Context ctx, long schemeCenterID);

        /// <summary>
        /// startDate and endDate are strings, not DateTime values.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool IsExistCenter(Context ctx, long schemeCenterID, long useOrgID, string startDate, string endDate);

        /// <summary>
        /// 转成最小起定量倍数
        /// 走了缓存中台不能用
        /// </summary>
        /// <returns></returns>
        decimal setToMinPoQTY(decimal RealApplyQty, DynamicObject dMaterialId);

        /// <summary>
        /// This overload takes the minimum and increase quantities as arguments, whereas the other
        /// takes a material object.
        /// </summary>
        decimal setToMinPoQTY(decimal RealApplyQty, long lMaterialId, decimal MinPOQty, decimal IncreaseQty);

        /// <summary>
        /// 查对应单据是否制定该方案的查看权
        /// </summary>
        /// <param name="fromId">单据id</param>
        /// <param name="fItemId">方案Id</param>
        /// <returns></returns>
        bool IsCanViewValid(Context ctx, string fromId, string fItemId);
    }
}

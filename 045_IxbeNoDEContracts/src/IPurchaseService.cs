/*
 * Declares the purchase contract. Only GetDefaultSupplier carries OperationContract, so it is the
 * one member WCF exposes as an operation. The IsExistDefaultPriceList overloads and
 * UpdateSupplyDefPrice are plain interface members.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using System.Collections.Generic;
using System.ServiceModel;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// 采购服务
    /// </summary>

    [RpcServiceErrorAttribute]
    [ServiceContract]
    public interface IPurchaseService
    {
        /// <summary>
        /// The two overloads accept either a loaded price list object or only its id typed as
        /// object, and both return a list of strings.
        /// </summary>
        List<string> IsExistDefaultPriceList(Context ctx, DynamicObject priceList);

        List<string> IsExistDefaultPriceList(Context ctx, object priceListID);

        /// <summary>
        /// 根据物料ID取得该物料能供给的供应商
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="materialID"></param>
        /// <param name="applyOrgID"></param>
        /// <param name="recDate"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetDefaultSupplier(Context ctx, int materialID, int applyOrgID, string recDate);

        /// <summary>
        /// 更新供应价目表的供应商默认值，并尝试对供应价目表进行更新
        /// </summary>
        /// <param name="priceList"></param>
        /// <returns></returns>
        int UpdateSupplyDefPrice(Context ctx, DynamicObject priceList);
    }
}

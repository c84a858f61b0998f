using System;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using System.ServiceModel;
using Kingdee.BOS.Rpc;
using IxbeNo.DE.Core.Args;


namespace IxbeNo.DE.Contracts
{
    /*================================销售价格================================*/
    [ServiceContract]
    [RpcServiceError]
    public interface IPriceService
    {
        /// <summary>
        /// 根据基础信息获取调拨价列表
        /// 实体为：特价表+折扣表+调拨价格表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="priceArg"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<PriceResult> GetDispatchPriceArray(Context ctx, PriceArgs priceArg, bool isCDPriceList = false);

        /// <summary>
        /// 获取价目表ID,单据转换时需要
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="CDOrgID"></param>
        /// <param name="ApplyOrgID"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<long> GetPriceList(Context ctx, long CDOrgID, long ApplyOrgID, DateTime effectiveDate, int isDefault = 2);

        /// <summary>
        /// 根据基础信息获取协议价列表
        /// 实体为：特价表+价格可议表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="priceArg"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<PriceResult> GetNegotiatePriceArray(Context ctx, PriceArgs priceArg);

        /// <summary>
        /// 获取计价表ID,单据转换时需要
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="CDOrgID"></param>
        /// <param name="ApplyOrgID"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<long> GetAddtionList(Context ctx, long CDOrgID, long ApplyOrgID, DateTime effectiveDate, int isDefault = 2);

        /// <summary>
        /// No OperationContract attribute, so this member is not exposed over WCF and can only be
        /// called in-process.
        /// </summary>
        List<AddtionResult> GetAddtionListArray(Context ctx, AddtionArgs addtionArg);
    }
}

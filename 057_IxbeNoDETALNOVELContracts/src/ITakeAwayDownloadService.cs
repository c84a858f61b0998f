/*
 * Declares RPC operations for pulling takeaway data: downloading orders or bills for a platform
 * account and shop on a date, reading shop info for an account, and checking whether data already
 * exists for a date. Every member returns ResponseInfo and declares ServiceFault as its fault.
 */
using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;
using System;
using System.ServiceModel;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
    [ServiceContract]
    [RpcServiceError]
    public interface ITakeAwayDownloadService
    {
        /// <summary>
        /// BillType selects the channel here, while the MT and ELM bill downloads below have one
        /// method per channel and take no BillType.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo DownloadTakeAwayOrder(Context ctx, BillType billType, TakeAwayAccountInfo accInfo, ShopIdRelationEntity shop, string date);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo DownloadMTTakeAwayBill(Context ctx, TakeAwayAccountInfo accInfo, ShopIdRelationEntity shop, string date);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo DownloadELMTakeAwayBill(Context ctx, TakeAwayAccountInfo accInfo, ShopIdRelationEntity shop, string date);

        [FaultContract(typeof(ServiceFault))]
        [OperationContract]
        ResponseInfo GetShopInfo(Context ctx, long accID, BillType billType);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo IsExistTakeAwayData(Context ctx, BillType billType, ShopIdRelationEntity shop, string date);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo IsExistTakeoutRecordedData(Context ctx, string date);
        /// <summary>
        /// This is the only member that takes the date as a DateTime; the others pass it as a
        /// string.
        /// </summary>
        [FaultContract(typeof(ServiceFault))]
        [OperationContract]
        ResponseInfo GetTakeoutOrder(Context ctx, DateTime date);
        /// <summary>
        /// Same parameters as DownloadTakeAwayOrder; the two differ only by name.
        /// </summary>
        [FaultContract(typeof(ServiceFault))]
        [OperationContract]
        ResponseInfo DownloadTakeoutOrder(Context ctx, BillType billType, TakeAwayAccountInfo accInfo, ShopIdRelationEntity shop, string date);
    }
}

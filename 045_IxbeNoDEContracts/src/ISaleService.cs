/*
 * Declares the sale service: tax-rate setting and lookup, delivery-notice links and quantities,
 * salesperson-customer control data, sale order write-back, arrival and validation confirmations
 * on outbound entries, and receivable and issued-org queries. Every operation but CheckSalerCust
 * takes the Context first. That one takes it last, so callers must not assume the usual argument
 * order.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using System;
using System.Collections.Generic;
using System.ServiceModel;


namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// 销售服务
    /// </summary>
    public interface ISaleService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        /// <summary>
        /// 设置销售出库单的含税单价的税率
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        decimal SetTaxRate(Context ctx);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetLinkDeliveryNotice(Context ctx, List<long> entryIds);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        decimal GetTaxRate(Context ctx, long pkId);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        /// <summary>
        /// 物料首次客户采购展示
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="custId"></param>
        /// <param name="matId"></param>
        /// <returns></returns>
        long GetFirstCustMatId(Context ctx, long custId, long matId);


        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        int SynCustomerInfoWithSalesControl(Context ctx, DynamicObject[] dySalerCust);


        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetSalesControlData(Context ctx, string typeFormId);


        /// <summary>
        /// Parameters arrive as a string-keyed dictionary, so the keys the implementation reads are
        /// not fixed by this signature.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetSaleDeliveryNoticeQueryQty(Context ctx, Dictionary<string, object> p);


        /// <summary>
        /// Takes the changed objects and the sale order objects as two separate arrays and returns
        /// nothing, so failure reaches callers only as a fault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void WriteBackSaleOrder(Context ctx, DynamicObject[] changeObj, DynamicObject[] soObj);


        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        long GetRelatedDiscountListId(Context ctx, long pricelistId);


        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetDeliveryNoticeMustQty(Context ctx, long materialid);


        /// <summary>
        /// The Context comes last here, after the saler, department, group and customer ids.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool CheckSalerCust(long lSaler, long lSaleDept, long lSaleGroup, long lCust, Context ctx);


        /// <summary>
        /// The arrival and validation updates share one shape: entry ids, a status string, a time
        /// and the acting user id.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void UpdateSalOutStockArrivalConfirm(Context ctx, long[] fentryid, string arrivalStatus, DateTime dt, long userId);


        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void UpdateSalOutStockValidateConfirm(Context ctx, long[] fentryid, string validateStatus, DateTime dt, long userId);


        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetReceBillList(Context ctx, long custId, long currencyId, long orgId);


        /// <summary>
        /// pkArray is one string and billTable names the table, so ids must be formatted as the
        /// implementation expects.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetIssuedOrgInfo(Context ctx, string pkArray, string billTable);
    }
}

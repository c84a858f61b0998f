using Kingdee.BOS;
using Kingdee.BOS.Log;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Util;
using System.ServiceModel;
using System.Collections.Generic;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// DE单据转换插件服务接口
    /// </summary>
    [RpcServiceError, ServiceContract, System.ComponentModel.Description("DE单据转换插件服务接口")]
    public interface IDEConvertService
    {

        /// <summary>
        /// 设置联系单位
        /// </summary>
        /// <param name="bills">订单数组</param>
        /// <param name="listCustomerId">客户ID</param>
        /// <param name="contactUnitField">联系单位字段元数据</param>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        void SetcontactUnitField(Context ctx, ExtendedDataEntity[] bills, List<string> listCustomerId, Field contactUnitField,string actOrgIdOrm);

        /// <summary>
        /// 设置供应商
        /// </summary>
        /// <param name="bills">订单数组</param>
        /// <param name="dicOrgId">供应商和客户的组织ID dicOrgId[customer.organFor] = bill["OrganFor_Id"];</param>
        /// <param name="SupplierField">供应商字段元数据</param>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        void SetCustmorByRecOrgId(Context ctx, IEnumerable<ExtendedDataEntity> bills, Dictionary<long, long> dicOrgId,string actOrgIdOrm,string OrgIdOrm, Field SupplierField);


        /// <summary>
        /// 通过交货组织设置供应商
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="billHead">单据</param>
        /// <param name="actOrgIdOrm">本方组织字段</param>
        /// <param name="recOrgIdOrm">收货组织字段</param>
        /// <param name="contactUnitField">联系单位字段</param>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        void SetSupplierByDeliveryOrgId(Context ctx, DynamicObject billHead, string actOrgIdOrm,string recOrgIdOrm, Field contactUnitField);


        /// <summary>
        /// 设置成本对象
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="bills">单据</param>
        /// <param name="listSettleTypeId">结算方式ID</param>
        /// <param name="fCostIdField">成本对象字段信息</param>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        void SetCostId(Context ctx, ExtendedDataEntity[] bills, List<long> listSettleTypeId, Field fCostIdField);

        /// <summary>
        /// 设置币种和汇率类型
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="billHeadDataArry">单据信息</param>
        /// <param name="businessInfo">合计单据的实体</param>
        /// <param name="baseCurrencyId">本位币id</param>
        /// <param name="currencyId">币种字段字符串</param>
        /// <param name="exchangeType">汇率类型字符串</param>
        /// <param name="exchangeRate">汇率字段字符串</param>
        /// <param name="orgId">组织id</param>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        void SetCurrencyIdAndExchangeType(Context ctx,ExtendedDataEntity[] billHeadDataArry, BusinessInfo businessInfo, string baseCurrencyId, string currencyId, string exchangeType, string exchangeRate, string orgId);

        /// <summary>
        /// 所用业务关系中是否都存在目标组织。
        /// </summary>
        /// <param name="ctx">上下文对象</param>
        /// <param name="filter">过滤条件</param>
        /// <param name="tableName">表名</param>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        void IsCanGetValidOrgId(Context ctx, string filter, string tableName);

        /// <summary>
        /// 收货组织来源时更新供应商
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="RecOrg">收货组织（相对组织）</param>
        /// <param name="StockOrg">采购组织（当前组织）</param>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        long GetCustmorByOrgId(Context ctx, long RecOrg, long StockOrg);

        /// <summary>
        /// Batch form of GetCustmorByOrgId. It takes a map of org ids and returns a row collection,
        /// where the overload above takes one receiving org and one purchasing org and returns a
        /// single id. It has no OperationContract or FaultContract, so it is not an operation of
        /// this service contract and can only be called on an in-process implementation.
        /// GetOrgBizRelation with a string org id is the same case. Callers that must go through
        /// the channel have to use the single-pair overload once per pair. The key and value
        /// meanings of dicOrgId are set by the implementation. Keep them consistent with the map
        /// built for SetCustmorByRecOrgId, whose doc fills it as dicOrgId[customer.organFor] =
        /// bill["OrganFor_Id"].
        /// </summary>
        DynamicObjectCollection GetCustmorByOrgId(Context ctx, Dictionary<long, long> dicOrgId);

        /// <summary>
        /// 通过收货组织设置供应商
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="RecOrg">收货组织（相对组织）</param>
        /// <param name="StockOrg">采购组织（当前组织）</param>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        long GetSupplierByOrgId(Context ctx, long RecOrg, long StockOrg);

        /// <summary>
        /// 获取有效的业务关系越
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="BrtypeId"></param>
        /// <param name="OrgId"></param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        long GetOrgBizRelation(Context ctx, string BrtypeId, long OrgId);

        /// <summary>
        /// 获取有效的业务关系越
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="BrtypeId"></param>
        /// <param name="strOrgId"></param>
        /// <returns></returns>
        DynamicObjectCollection GetOrgBizRelation(Context ctx, string BrtypeId, string strOrgId);

        /// <summary>
        /// 通过交货组织设置相对组织标识
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="bills">单据数据</param>
        /// <param name="listOrgId">组织ID集合</param>
        /// <param name="actOrgIdField">本方组织字段</param>
        /// <param name="relationOrgField">相对组织字段</param>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        void SetRelationOrgByOrg(Context ctx, ExtendedDataEntity[] bills, List<long> listOrgId, Field actOrgIdField, Field relationOrgField,string BrtypeId);

    }
}

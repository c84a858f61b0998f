using System;
using System.Collections.Generic;
using System.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using System.ServiceModel;
using Kingdee.BOS.Util;
using Kingdee.BOS;
using Kingdee.BOS.Core.List;
using IxbeNo.SCM.Common.BusinessEntity.STK;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.Core.SCM;
using IxbeNo.Core.SCM.SAL;

namespace IxbeNo.DE.Contracts
{
    [ServiceContract]
    [RpcServiceError]
    public interface ICommonService
    {
        /// <summary>
        /// 获取sql查询动态对象集合
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="param"></param>
        /// <param name="sqlParam"></param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetDynamicObjectCollection(Context ctx, QueryBuilderParemeter param, List<SqlParam> sqlParam);

        /// <summary>
        /// 取系统参数
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="orgId">组织ID</param>
        /// <param name="category">类别</param>
        /// <param name="key">key</param>
        /// <param name="defvalue">默认值</param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        object GetSystemProfile(Context ctx, long orgId, string category, string key, object defvalue);

        /// <summary>
        /// 取系统参数
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="category">类别</param>
        /// <param name="key">参数key</param>
        /// <param name="defvalue">默认值</param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        JSONArray GetSystemProfile(Context ctx, string category, string key, object defvalue);
        
        /// <summary>
        /// 库存是否有效
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="orgId">组织id</param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        bool IsUseStock(Context ctx, long orgId);

        /// <summary>
        /// 查询库存组织启用财务结账日期
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="orgIds">库存组织FID (orgid,orgid,orgid,...)</param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        DataTable GetStockOrgAcctLastCloseDate(Context ctx, string orgIds = "");

        /// <summary>
        /// 查询库存组织启用财务结账日期
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="orgId">组织FID</param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        DateTime GetStkCloseDateByOrgId(Context ctx, long orgId);

        /// <summary>
        /// 获取组织的库存启用日期
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="orgIds">库存组织的内码集合</param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        IEnumerable<KeyValuePair<long, DateTime>> GetStkCloseDateByOrgId(Context ctx, IEnumerable<long> orgIds);

        /// <summary>
        /// 获取转换后的汇率
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="iCurrencyFromId">原币id</param>
        /// <param name="iCurrencyToId">目标币种id</param>
        /// <param name="iRateType">汇率ID（FRateType，必录）</param>
        /// <param name="dTime">业务日期（dDate，必录）</param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        decimal GetExchangeRate(Context ctx, long iCurrencyFromId, long iCurrencyToId, long iRateType, DateTime dTime);

        /// <summary>
        /// 获取组织的主账簿当前期间
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="orgId">组织ID</param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        JSONObject GetStockOrgMainCurPeriodInfo(Context ctx, long orgId);

        /// <summary>
        /// 获取有效的最大启用财务月截止日期
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="orgId">库存组织内码</param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        DateTime GetStockOrgMaxFinCloseDate(Context ctx, long orgId);

        /// <summary>
        /// 是否多过次
        /// </summary>
        /// <param name="context">上下文</param>
        /// <param name="strType">类型:供应商/客户</param>
        /// <param name="iTypeId">供应商/商户ID</param>
        /// <param name="iCurrId">币种ID</param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        bool GetCurrFlag(Context context, string strType, long iTypeId, long iCurrId);

        /// <summary>
        /// 获取没有价目表的供应商/币种组合
        /// </summary>
        /// <param name="context">上下文</param>
        /// <param name="strType">类型:供应商/客户</param>
        /// <param name="priceTypeCurrencys">校验的供应商/币种集合</param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        IEnumerable<KeyValuePair<long, long>> GetNotFetchPriDisCurrency(Context context, string strType, IEnumerable<KeyValuePair<long, long>> priceTypeCurrencys);

        /// <summary>
        /// 获取转换后的汇率
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="iCurrencyFromId">原币id</param>
        /// <param name="iCurrencyToId">目标币种id</param>
        /// <param name="iRateTypeId">汇率ID</param>
        /// <param name="beginDate">查询汇率的开始日期</param>
        /// <param name="endDate">查询汇率的结束日期</param>
        /// <returns>KeyValuePair的第一个元素为汇率，第二个元素为小数位数</returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        KeyValuePair<decimal, int> GetExchangeRateAndDecimal(Context ctx, long iCurrencyFromId, long iCurrencyToId, long iRateTypeId, DateTime beginDate, DateTime endDate);

        /// <summary>
        /// 获取单据设置的勾稽单据编码
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="formID">单据标识</param>
        /// <param name="dyBill">单据动态类对象</param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        string GetBillHookBillNo(Context ctx, string formID, IEnumerable<DynamicObject> dyBill);

        /// <summary>
        /// 获取指定枚举ItemID对应的所有EnumItem（支持元数据及动态枚举类型）
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="enumID">枚举ID</param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        List<EnumItem> GetEnumItem(Context ctx, string enumID);

        /// <summary>
        /// 是否设置库存组织启用期间
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="orgId">库存组织内码</param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        bool CheckForStockStartDate(Context ctx, long orgId);

        /// <summary>
        /// 日期校验
        /// 1、期间校验：如果库存组织未设置启用期间，则不做校验，否则期间==财务期间
        /// 2、截止日期校验：（如果库存组织存在已启用且未关闭的记录，且stkDate&lt;=stkCloseDate，则返回信息提示）
        /// 3、锁库日期：锁定时间>=日期
        /// 判断结果以字符串形式返回
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="stockOrgID">库存组织id</param>
        /// <param name="ownerID">业务主体id</param>
        /// <param name="ownerType">对应库存字段OwnerIdHead_Type值</param>
        /// <param name="billNo">单据编号(错误提示用)</param>
        /// <param name="billDate">单据日期</param>
        /// <returns>返回的错误信息；空，表示日期合理</returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        string CheckDate(Context ctx, long stockOrgID, long ownerID, string ownerType, string billNo, DateTime billDate);

        /// <summary>
        /// 获取指定两个组织之间的业务关系是否存在。
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="brtypeid">业务关系-分配业务</param>
        /// <param name="relationid">关联业务组织</param>
        /// <returns>布尔</returns>
        bool GetBizRelation(Context ctx, long brtypeid, long relationid);

        /// <summary>
        /// 根据业务组织查询对应的财务组织和启用状态集合
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="bizOrgIDs">业务组织内码集合</param>
        /// <returns>
        /// 集合中元素是财务组织SystemProfile的所有字段信息。
        /// 如果业务组织没有设置启用财务组织，则返回集合中不包含该业务组织。
        /// </returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        IEnumerable<SystemProfileRecord> GetFinStartInfoByBizOrgID(Context ctx, IEnumerable<long> bizOrgIDs);

        /// <summary>
        /// 据客户物料信息
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="custMatID">客户物料ID</param>
        /// <param name="customerID">客户ID</param>
        /// <returns></returns>
        [FaultContract(typeof(ServiceFault))]
        string GetCustomMaterialInfo(Context ctx, string custMatID, long customerID);

        /// <summary>
        /// 根据物料、客户查找带出物料编码和客户物料编码
        /// </summary>
        /// <param name="materialID">物料ID</param>
        /// <param name="customerID">客户ID</param>
        /// <returns>返回物料的TableItem,包含物料编码，客户物料编码，客户物料名称，客户物料规格型号</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<CustomerMaterialResult> GetRelativeCodeByMaterial(Context ctx, string materialID, long customerID);

        /// <summary>
        /// 通过一个系统参数分组获取多组织的系统参数值
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgIds">要查询的组织</param>
        /// <param name="category">参数分组</param>
        /// <param name="key">参数</param>
        /// <returns></returns>
        [FaultContract(typeof(ServiceFault))]
        Dictionary<string, object> GetSystemProfileBatch(Context ctx, long[] orgIds, string category, string key);

        /// <summary>
        /// 根据内码查询库存现存量实体
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="dataEntity">包含查询条件的实体，如库存组织内码等，返回该实体的库存信息</param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        STK_Inventory GetInventoryData(Context ctx, STK_Inventory dataEntity);

        /// <summary>
        /// 是否存在库存组织启用初始化记录
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="orgId">库存组织HeadId</param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        bool HaveStockInitCloseRecord(Context ctx, long orgId);

        /// <summary>
        /// 是否生成凭证
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="billTypeId">合计单元id</param>
        /// <param name="billId">单据Id</param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        bool IsBuildVoucher(Context ctx, string billTypeId, long billId);

        /// <summary>
        /// 返回状态的PK
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="statusfiltertype">详细的过滤类型,来自上层的ID，e.g."SAL_SaleOrder"</param>
        /// <param name="statustype">状态过滤类型，e.g. "W/B"【写死】</param>
        /// <param name="statusid">库存状态/状态组ID</param>
        /// <returns></returns>
        long GetDefStockStatus(Context ctx, string statusfiltertype, string statustype, long statusid);
        /// <summary>
        /// 获取库存状态类型
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="statusid">库存状态ID</param>
        /// <returns></returns>
        long GetDefStockStatusType(Context ctx, long statusid);

        /// <summary>
        /// 根据物料ID获取是否启用了bom
        /// </summary>
        /// <param name="context">上下文</param>
        /// <param name="lMaterialId">物料内码</param>
        /// <returns></returns>
        long GetBomIsEnableByMaterialId(Context context, long lMaterialId);

        /// <summary>
        /// 获取当前字段是否 不作为下推、复制不显示；来源：基础参数设置
        /// </summary>
        /// <param name="context">上下文</param>
        /// <param name="sBillType">单据类型，如单据ID，如PUR_PurchaseOrder</param>
        /// <param name="fieldKey">字段Key</param>
        /// <returns></returns>
        bool GetStockFieldFilter(Context context, string sBillType, string fieldKey);

        /// <summary>
        /// 根据Mac地址获取站点ID
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="mac">本机MAC地址</param>
        /// <returns>站点ID</returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        long GetStationIdByMac(Context ctx, string mac);

        /// <summary>
        /// 反禁用数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="sTableName">表名</param>
        /// <param name="sDisableColumn">禁用字段</param>
        /// <param name="sDisableValue">禁用</param>
        /// <param name="lCurFID">当前对象表内码</param>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        void SetStatus(Context ctx, string sTableName
            , string sDisableColumn, string sDisableValue
            , long lCurFID);

        /// <summary>
        /// 获取预赠金
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="sCardKind">充值卡类型编码</param>
        /// <param name="dAmt">充值金额</param>
        /// <param name="dDate">充值日期</param>
        /// <param name="lUseOrgID">可用组织ID</param>
        /// <param name="prefkind">0-充值预存, 1-积分兑换</param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetPresentAmount(Context ctx, string sCardKind, decimal dAmt, DateTime dDate, long lUseOrgID, int prefkind = 0);

        /// <summary>
        /// 根据业务组织查询对应的币种和汇率类型的内码
        ///N.B. 无缓存机制
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="subOrgId">业务组织</param>
        /// <returns>
        /// 如果业务组织没有设置组织查询
        /// 则返回空json对象
        /// </returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        JSONObject GetDefCurrencyAndExchangeTypeByBizOrgID(Context ctx, long subOrgId);

        /// <summary>
        /// 根据批号属性和物料ID查询批号
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="lotNo">批号编码</param>
        /// <param name="materialID">物料ID</param>
        /// <param name="orgID">组织内码</param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetLotID(Context ctx, string lotNo, string materialID, string orgID);

        /// <summary>
        /// 获取产品版本
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <returns></returns>
        string GetProductVersion(Context ctx);
        /// <summary>
        /// 获取发出组织
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lstOutStockLine"></param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        List<long> GetOutStockLineOrgId(Context ctx, List<long> lstOutStockLine);
        /// <summary>
        /// 获取基础资料动态对象
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="key"></param>
        /// <param name="ObjectId"></param>
        /// <param name="businessInfo"></param>
        /// <returns></returns>
        DynamicObject GetDynamicObjectValue(Context ctx, string key, string ObjectId, BusinessInfo businessInfo);
        /// <summary>
        /// 根据辅助属性组合获取对象
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="key"></param>
        /// <param name="ObjectId"></param>
        /// <param name="businessInfo"></param>
        /// <returns></returns>
        DynamicObject GetRelatedFlexDynamicObject(Context ctx, string key, long ObjectId, BusinessInfo businessInfo);

        /// <summary>
        /// 获取有使用组织权限的组织
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="View"></param>
        /// <returns></returns>
        List<long> GetPermissionOrg(Context ctx, IDynamicFormView View);

        /// <summary>
        /// 批量设置数据关联值
        /// </summary>
        /// <param name="cxt">上下文</param>
        /// <param name="View">Form视图</param>
        /// <param name="fieldKey">关联字段</param>
        /// <param name="relateFieldkey">关联值设置值FIELDKEY</param>
        /// <param name="rowIndex">起始关联行</param>
        /// <param name="selectRows">选择的数据行</param>
        void DoDataLookUpSetValueBatch(Context cxt, IDynamicFormView View, string fieldKey, string relateFieldkey, ref int rowIndex, ListSelectedRowCollection selectRows);

        /// <summary>
        /// 获取CRM接口参数
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <returns></returns>
        CRMAccessParamInfo GetCRMAccessParameter(Context ctx);

        /// <summary>
        /// 根据外部数据得到token
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="info"></param>
        /// <returns></returns>
        string GetToken(Context ctx, CRMAccessParamInfo info);

        /// <summary>
        /// 获取平台参数
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <returns></returns>
        IxbeNo.DE.Common.BusinessEntity.CRM.PlatformAccessParamInfo GetPlatformAccessParameter(Context ctx);

        /// <summary>
        /// 批量获取多支域单据编码
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="formId"></param>
        /// <param name="count"></param>
        /// <param name="tmpObjs"></param>
        /// <returns></returns>
        List<BillNoInfo> GetBillNo(Context ctx, string formId, int count = 0, List<DynamicObject> tmpObjs = null);

        /// <summary>
        ///  是否为标准/专业财务, 表示非生产财务,false表示否则表示是
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <returns></returns>
        bool IsStandardEdition(Context ctx);



        /// <summary>
        /// 获取参数值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="ctx"></param>
        /// <param name="orgId">组织</param>
        /// <param name="sysParamId">参数组别</param>
        /// <param name="key">关键字</param>
        /// <param name="defaultValue">缺省值</param>
        /// <returns>值</returns>
        T GetSystemParamValue<T>(Context ctx, long orgId, string sysParamId, string key, T defaultValue);


        /// <summary>
        /// 获取参数值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="ctx"></param>
        /// <param name="orgId">组织</param>
        /// <param name="sysParamId">参数组别</param>
        /// <param name="key">关键字</param>
        /// <param name="keyOrm">LEO用关键字</param>
        /// <param name="defaultValue">缺省值</param>
        /// <returns>值</returns>
        T GetSystemParamValue<T>(Context ctx, long orgId, string sysParamId, string key, string keyOrm, T defaultValue);
    }
}

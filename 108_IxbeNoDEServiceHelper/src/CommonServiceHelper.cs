/*
 * Exposes static helpers that each get an ICommonService for the given Context from
 * ServiceFactory, forward their arguments to the service method of the same purpose, and close the
 * service in a finally block. The service is closed whether the call returns or throws. Results
 * and exceptions pass straight back to the caller. No state is kept between calls: each service
 * call opens and closes its own instance, so callers need no setup and no call order. Helpers up
 * to GetStockFieldFilter get the service through GetCommonService, and later ones use the generic
 * GetService<ICommonService>. IsUpdateStockWhenSave is the only helper with its own logic: it
 * turns one stock parameter, read through the organization overload of GetSystemProfile, into a
 * bool.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM;
using IxbeNo.Core.SCM.SAL;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.SCM.Common.BusinessEntity.STK;
using System;
using System.Collections.Generic;
using System.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.JSON;

namespace IxbeNo.DE.ServiceHelper
{
    /// <summary>
    /// Has no fields and every member is static, so callers use it without creating an instance and
    /// two callers share no data through it.
    /// </summary>
    public class CommonServiceHelper
    {
        /// <summary>
        /// 基础数据查询服务，IQueryService是直接返回数据，可以用table存取等操作。
        /// 而此DynamicObjectCollection的方法，封装的更深一层，可以动态取用查询命令的其它行为
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="param"></param>
        /// <param name="sqlParam"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetDynamicObjectCollection
            (Context ctx, QueryBuilderParemeter param, List<SqlParam> sqlParam = null)
        {
            // The service is fetched before the try block. If getting it throws, there is nothing
            // to close, and the finally block is never entered with an unassigned variable.
            ICommonService service = ServiceFactory.GetCommonService(ctx);
            try
            {
                // The query builder parameters and the optional SQL parameter list are passed
                // through as given. sqlParam stays null when the caller leaves it out, and the
                // service decides what a null list means.
                return service.GetDynamicObjectCollection(ctx, param, sqlParam);
            }
            finally
            {
                // Closing in finally releases the service on both the normal return and an
                // exception from the query, so neither path leaves the instance open.
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 系统偏好设置
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="category"></param>
        /// <param name="key"></param>
        /// <param name="defvalue"></param>
        /// <returns></returns>
        public static JSONArray GetSystemProfile(Context ctx, string category, string key, object defvalue)
        {
            // This overload takes no organization and returns a JSONArray. defvalue is handed to
            // the service exactly as the caller gave it, typed only as object.
            ICommonService service = ServiceFactory.GetCommonService(ctx);
            try
            {
                return service.GetSystemProfile(ctx, category, key, defvalue);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// The organization-scoped profile lookup returns a plain object instead of a JSONArray.
        /// IsUpdateStockWhenSave calls this overload and compares the result's string form, so a
        /// change to what it returns changes that method's answer.
        /// </summary>
        public static object GetSystemProfile(Context ctx, long orgId, string category, string key, object defvalue)
        {
            ICommonService service = ServiceFactory.GetCommonService(ctx);
            try
            {
                return service.GetSystemProfile(ctx, orgId, category, key, defvalue);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// 判断库存组织是否启用库存
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public static bool IsUseStock(Context ctx, long orgId)
        {
            ICommonService service = ServiceFactory.GetCommonService(ctx);
            try
            {
                // The service's answer for the single orgId is returned directly. Nothing is
                // cached, so repeated checks for the same organization each open and close a new
                // service.
                return service.IsUseStock(ctx, orgId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 取得库存组织最后一期的结账日期
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgIds">组织ID，多个组织用逗号分隔</param>
        /// <returns></returns>
        public static DataTable GetStockOrgAcctLastCloseDate(Context ctx, string orgIds = "")
        {
            ICommonService service = ServiceFactory.GetCommonService(ctx);
            try
            {
                // orgIds defaults to an empty string and is forwarded as given. Per the summary,
                // several organizations travel as one comma-separated string, for example
                // "1001,1002", not as a collection.
                return service.GetStockOrgAcctLastCloseDate(ctx, orgIds);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 根据组织内码获得库存组织最后一期的结账日期
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public static DateTime GetStkCloseDateByOrgId(Context ctx, long orgId)
        {
            ICommonService service = ServiceFactory.GetCommonService(ctx);
            try
            {
                // The return type is DateTime, a value type, so the result can never be null. How
                // an organization with no closing is reported is up to the service.
                return service.GetStkCloseDateByOrgId(ctx, orgId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 汇率取数 
        /// iCurrencyFromId：原币币别
        /// iCurrencyToId：　本位币
        /// iRateType：　汇率类型ID
        /// dTime： 业务日期　　 
        /// Result:　汇率值
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="iCurrencyFromId"></param>
        /// <param name="iCurrencyToId"></param>
        /// <param name="iRateType"></param>
        /// <param name="dTime"></param>
        /// <returns></returns>
        public static decimal GetExchangeRate(Context ctx, long iCurrencyFromId, long iCurrencyToId, long iRateType, DateTime dTime)
        {
            ICommonService service = ServiceFactory.GetCommonService(ctx);
            try
            {
                // The arguments go in the order source currency, target currency, rate type,
                // business date. All three IDs are long, so swapping any two of them still
                // compiles and silently asks for a different rate.
                return service.GetExchangeRate(ctx, iCurrencyFromId, iCurrencyToId, iRateType, dTime);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 取库存组织下主对帐方案的当前帐期信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public static JSONObject GetStockOrgMainCurPeriodInfo(Context ctx, long orgId)
        {
            ICommonService service = ServiceFactory.GetCommonService(ctx);
            try
            {
                // The current period information comes back as a JSONObject. Its keys are set by
                // the service, not by this helper, so callers must read them by the names the
                // service uses.
                return service.GetStockOrgMainCurPeriodInfo(ctx, orgId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 取得组织最大的财务结账日期
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId">供应链组织内码</param>
        /// <returns></returns>
        public static DateTime GetStockOrgMaxFinCloseDate(Context ctx, long orgId)
        {
            ICommonService service = ServiceFactory.GetCommonService(ctx);
            try
            {
                // GetStkCloseDateByOrgId returns the stock closing date. This call asks for the
                // organization's largest financial closing date, and the two dates can differ for
                // the same orgId.
                return service.GetStockOrgMaxFinCloseDate(ctx, orgId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 外币金额折本位币金额要用到汇率小数位和汇率值都要返回
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="iCurrencyFromId">原币币别(基础资料)</param>
        /// <param name="iCurrencyToId">本位币币别(基础资料)</param>
        /// <param name="iRateTypeId">汇率类型(基础资料)</param>
        /// <param name="beginDate">汇率有效日期开始日期</param>
        /// <param name="endDate">汇率有效日期结束日期</param>
        /// <returns>key:汇率,value:汇率小数位数</returns>
        public static KeyValuePair<decimal, int> GetExchangeRateAndDecimal(Context ctx, long iCurrencyFromId
            , long iCurrencyToId, int iRateTypeId, DateTime beginDate, DateTime endDate)
        {
            ICommonService service = ServiceFactory.GetCommonService(ctx);
            try
            {
                // Here the rate type ID is an int, while GetExchangeRate takes a long, so a caller
                // holding a long must cast. Per the summary, the pair's Key is the rate and its
                // Value is the number of decimal places for that rate.
                return service.GetExchangeRateAndDecimal(ctx, iCurrencyFromId, iCurrencyToId, iRateTypeId, beginDate, endDate);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 检查库存组织是否启用库存且已设置启用日期
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public static bool CheckForStockStartDate(Context ctx, long orgId)
        {
            ICommonService service = ServiceFactory.GetCommonService(ctx);
            try
            {
                // The check goes beyond IsUseStock: it also requires a stock start date to be set,
                // so an organization can pass IsUseStock and still fail here.
                return service.CheckForStockStartDate(ctx, orgId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 根据注册的系统枚举ID和枚举的Item，转换枚举Item对应的中文名称返回列表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="enumID"></param>
        /// <returns></returns>
        public static List<EnumItem> GetEnumItem(Context ctx, string enumID)
        {
            ICommonService service = ServiceFactory.GetCommonService(ctx);
            try
            {
                // enumID is a string key sent to the service unchanged. A misspelled ID is not
                // caught at compile time, and what comes back for an unknown ID depends on the
                // service.
                return service.GetEnumItem(ctx, enumID);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 关账时的检验
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="stockOrgId">库存组织</param>
        /// <param name="owerId">中心ID</param>
        /// <param name="ownerType">中心类型</param>
        /// <param name="billNo">单据编号</param>
        /// <param name="billDate">单据日期</param>
        /// <returns></returns>
        public static string CheckDate(Context ctx, long stockOrgId, long owerId, string ownerType, string billNo, DateTime billDate)
        {
            ICommonService service = ServiceFactory.GetCommonService(ctx);
            try
            {
                // The result is a string, not a bool, so callers learn the outcome of the closing
                // check from the returned text. owerId and ownerType are forwarded as a pair next
                // to the stock organization, bill number and bill date.
                return service.CheckDate(ctx, stockOrgId, owerId, ownerType, billNo, billDate);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 判断两者之间是否满足业务关系
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="brtypeid">业务关系ID</param>
        /// <param name="relationid">与业务关系挂钩的内码</param>
        /// <returns>true：满足，false：不满足</returns>
        public static bool GetBizRelation(Context ctx, long brtypeid, long relationid)
        {
            ICommonService service = ServiceFactory.GetCommonService(ctx);
            try
            {
                // brtypeid picks the business relation type and relationid the record tied to it.
                // Both are long, so passing them in the wrong order still compiles.
                return service.GetBizRelation(ctx, brtypeid, relationid);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 批量获取多个组织的系统信息
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="orgIds">组织列表</param>
        /// <returns></returns>
        public static IEnumerable<SystemProfileRecord> GetSystemProfileByOrgId(Context ctx, IEnumerable<long> orgIds)
        {
            ICommonService service = ServiceFactory.GetCommonService(ctx);
            try
            {
                // The helper forwards to the service's GetFinStartInfoByBizOrgID, not to a method
                // named after itself, and returns that method's SystemProfileRecord sequence to
                // the caller.
                return service.GetFinStartInfoByBizOrgID(ctx, orgIds);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 根据物料与客户ID获取客户物料信息（返回Json格式的数据）
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="custMatID"></param>
        /// <param name="customerID"></param>
        /// <returns></returns>
        public static string GetCustomMaterialInfo(Context ctx, string custMatID, long customerID)
        {
            ICommonService service = ServiceFactory.GetCommonService(ctx);
            try
            {
                // custMatID is passed as a string while customerID is a long. The result is JSON
                // text that the caller must parse itself.
                return service.GetCustomMaterialInfo(ctx, custMatID, customerID);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 通过物料内码和客户内码获取相关的客户物料代码名称和ID
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="materialID">物料</param>
        /// <param name="customerID">客户</param>
        /// <returns></returns>
        public static List<CustomerMaterialResult> GetRelativeCodeByMaterial(Context ctx, string materialID, long customerID)
        {
            ICommonService service = ServiceFactory.GetCommonService(ctx);
            try
            {
                // materialID is passed as a string, not a numeric ID. The service returns a list
                // of CustomerMaterialResult entries for the material and customer pair.
                return service.GetRelativeCodeByMaterial(ctx, materialID, customerID);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 根据库存组织和系统模块参数类别和偏好关键字获取值
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgIds">组织的数组集，没有组织传入null</param>
        /// <param name="category">参数类别</param>
        /// <param name="key">偏好关键字</param>
        /// <returns></returns>
        public static Dictionary<string, object> GetSystemProfileBatch(Context ctx, long[] orgIds, string category, string key)
        {
            ICommonService service = ServiceFactory.GetCommonService(ctx);
            try
            {
                // Per the summary, orgIds may be null when no organization applies. The service
                // returns a dictionary with string keys, and callers must know the key format it
                // uses.
                return service.GetSystemProfileBatch(ctx, orgIds, category, key);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 获取最近一条库存记录（使用场景只能是在单据的生命周期事件里使用，其他的地方不建议使用）
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dataEntity">最近一条库存记录实体（注意：需要给的条件字段SPId,StockOrgId,MaterialId,StockId,StockLocId,
        /// StockStatusId,LotId,ProjectId,StockFlag,AuxPropId属性）</param>
        /// <returns></returns>
        public static STK_Inventory GetInventoryData(Context ctx, STK_Inventory dataEntity)
        {
            ICommonService service = ServiceFactory.GetCommonService(ctx);
            try
            {
                // The same STK_Inventory type is both the query and the answer. The caller fills
                // the condition properties listed in the summary, and the service returns an
                // entity for the latest matching record.
                return service.GetInventoryData(ctx, dataEntity);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 是否发生过分区期初结算
        /// </summary>
        /// <param name="ctx">系统上下文</param>
        /// <param name="orgId">库存组织内码</param>
        /// <returns></returns>
        public static bool HaveStockInitCloseRecord(Context ctx, long orgId)
        {
            ICommonService service = ServiceFactory.GetCommonService(ctx);
            try
            {
                // Only the stock organization's ID is needed, and the bool comes straight from the
                // service.
                return service.HaveStockInitCloseRecord(ctx, orgId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 生单业务单据是否生成了财务凭证
        /// 注：适用于库存单据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="billTypeId">业务单据的类型标识</param>
        /// <param name="billId">业务单据内码</param>
        /// <returns></returns>
        public static bool IsBuildVoucher(Context ctx, string billTypeId, long billId)
        {
            ICommonService service = ServiceFactory.GetCommonService(ctx);
            try
            {
                // billTypeId is a string form identifier and billId the bill's numeric ID. The
                // result says whether a voucher exists for that bill.
                return service.IsBuildVoucher(ctx, billTypeId, billId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }


        /// <summary>
        /// 返回默认的状态
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="statusfiltertype">类型:20163/可用，20165/损坏，20161/可超发，20164/不可用，20166/其他(对应STK_StockStatusLimitType枚举)</param>
        /// <param name="statustype">数据类型:source/来源，target/目标</param>
        /// <param name="statusid">状态ID</param>
        /// <returns></returns>
        public static long GetDefStockStatus(Context ctx, string statusfiltertype, string statustype, long statusid)
        {
            ICommonService service = ServiceFactory.GetCommonService(ctx);
            try
            {
                // statusfiltertype and statustype are free strings whose allowed values are listed
                // in the summary. A value outside that list is not rejected here; it is passed on
                // unchanged.
                return service.GetDefStockStatus(ctx, statusfiltertype, statustype, statusid);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 获取状态类型
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="statusid"></param>
        /// <returns></returns>
        public static long GetDefStockStatusType(Context ctx, long statusid)
        {
            ICommonService service = ServiceFactory.GetCommonService(ctx);
            try
            {
                // The status type comes back as a long code, not an enum. Callers compare it
                // against numeric values.
                return service.GetDefStockStatusType(ctx, statusid);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 保存时是否更新即时库存定义
        /// （检查系统偏好设置--》库存启用日期前是否允许更新即时库存定义（库存需要））
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId">库存组织内码</param>
        /// <returns></returns>
        public static bool IsUpdateStockWhenSave(Context ctx, long orgId)
        {
            // The value is read through the organization overload of GetSystemProfile, so the
            // service is opened and closed inside that call rather than here. false is passed as
            // the default value.
            object value = GetSystemProfile(ctx, orgId, "STK_StockParameter",
                "UpdateStockPoint", false);//取库存参数设置
            // A value counts as enabled only when its string form is exactly "1". A boxed int 1
            // gives "1" and yields true. A bool true gives "True", and the default false gives
            // "False", so both yield false, as do "0" and null.
            if (value != null && value.ToString() == "1")
            {
                return true;
            }
            // Every case not matched above, including a null result, ends here as false.
            return false;
        }

        /// <summary>
        /// 物料BOM是否启用
        /// </summary>
        /// <param name="context">上下文环境</param>
        /// <param name="lMaterialId">物料内码</param>
        /// <returns></returns>
        public static long GetBomIsEnableByMaterialId(Context context, long lMaterialId)
        {
            ICommonService service = ServiceFactory.GetCommonService(context);
            try
            {
                // The return type is long, not bool, so the enabled state is given as a number
                // that callers interpret.
                return service.GetBomIsEnableByMaterialId(context, lMaterialId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 单据类型和单据的智能控件是否需要过滤从参数查询带出的库存组织
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sBillType">FBillTypeID</param>
        /// <param name="fieldKey">单据FieldKey(如：FStockOrgId)</param>
        /// <returns></returns>
        public static bool GetStockFieldFilter(Context context, string sBillType, string fieldKey)
        {
            ICommonService service = ServiceFactory.GetCommonService(context);
            try
            {
                // sBillType is the bill type value and fieldKey a field identifier such as
                // FStockOrgId. Both are plain strings checked only by the service.
                return service.GetStockFieldFilter(context, sBillType, fieldKey);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 获取服务站（通过mac地址获取服务站）
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="mac"></param>
        /// <returns></returns>
        public static long GetStationIdByMac(Context ctx, string mac)
        {
            // From here on the service comes from the generic GetService<ICommonService> instead
            // of GetCommonService. Both give an ICommonService that is released by the same
            // CloseService call.
            ICommonService service = ServiceFactory.GetService<ICommonService>(ctx);
            try
            {
                return service.GetStationIdByMac(ctx, mac);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 更新禁用列状态
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="sTableName"></param>
        /// <param name="sDisableColumn"></param>
        /// <param name="sDisableValue"></param>
        /// <param name="lCurFID"></param>
        public static void SetStatus(Context ctx, string sTableName,
            string sDisableColumn, string sDisableValue, long lCurFID)
        {
            ICommonService service = ServiceFactory.GetService<ICommonService>(ctx);
            try
            {
                // Nothing is returned. The table name, column name and value are strings given to
                // the service, which applies them to the row identified by lCurFID.
                service.SetStatus(ctx, sTableName, sDisableColumn, sDisableValue, lCurFID);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 获取赠送金额
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="sCardKind"></param>
        /// <param name="dAmt"></param>
        /// <param name="dDate"></param>
        /// <param name="lUseOrgID"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetPresentAmount(Context ctx,
             string sCardKind, decimal dAmt, DateTime dDate, long lUseOrgID)
        {
            ICommonService service = ServiceFactory.GetService<ICommonService>(ctx);
            try
            {
                // The sixth argument is fixed at 0, so callers of this helper cannot choose that
                // value.
                return service.GetPresentAmount(ctx, sCardKind, dAmt, dDate, lUseOrgID, 0);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 根据业务组织ID，获取职能及职能下的预设参数
        /// 如果没有启用业务组织，返回集团本位币，如果有则返回业务组织本位币
        /// 类型是JSONObject，公共基础服务中的类.
        /// 返回结果：DefCurrency，DefCurrencyFormatS，DefCurrencyNumber
        /// DefExchangeType，DefExchangeFormatS，DefExchangeNumber
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="subOrgId">业务组织ID</param>
        /// <returns></returns>
        public static JSONObject GetDefCurrencyAndExchangeTypeByBizOrgID(Context ctx, long subOrgId)
        {
            ICommonService service = ServiceFactory.GetService<ICommonService>(ctx);
            try
            {
                // Per the summary, the JSONObject carries the default currency and exchange type
                // entries, resolved for the business organization or for the group.
                return service.GetDefCurrencyAndExchangeTypeByBizOrgID(ctx, subOrgId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// Lot number, material and organization are all passed as strings, not numeric IDs. The
        /// matching rows come back as a DynamicObjectCollection.
        /// </summary>
        public static DynamicObjectCollection GetLotID(Context ctx,
              string lotNo, string materialID, string orgID)
        {
            ICommonService service = ServiceFactory.GetService<ICommonService>(ctx);
            try
            {
                return service.GetLotID(ctx, lotNo, materialID, orgID);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// Only the context is needed, and the version text comes back exactly as the service
        /// reports it.
        /// </summary>
        public static string GetProductVersion(Context ctx)
        {
            ICommonService msCommonSvr = ServiceFactory.GetService<ICommonService>(ctx);
            try
            {
                return msCommonSvr.GetProductVersion(ctx);
            }
            finally
            {
                ServiceFactory.CloseService(msCommonSvr);
            }
        }

        /// <summary>
        /// The list of outbound line IDs is passed as given. The service returns the organization
        /// IDs for those lines as a new list of long values.
        /// </summary>
        public static List<long> GetOutStockLineOrgId(Context ctx, List<long> lstOutStockLine)
        {
            ICommonService msCommonSvr = ServiceFactory.GetService<ICommonService>(ctx);
            try
            {
                return msCommonSvr.GetOutStockLineOrgId(ctx, lstOutStockLine);
            }
            finally
            {
                ServiceFactory.CloseService(msCommonSvr);
            }
        }

        /// <summary>
        /// 获取关联对象的单个属性值
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="key">业务对象标识</param>
        /// <param name="ObjectId">业务对象内码</param>
        /// <param name="businessInfo">单据标识的元数据</param>
        /// <returns></returns>
        public static DynamicObject GetDynamicObjectValue(Context ctx, string key, string ObjectId, BusinessInfo businessInfo)
        {
            ICommonService msCommonSvr = ServiceFactory.GetService<ICommonService>(ctx);
            try
            {
                // ObjectId is a string here, while GetRelatedFlexDynamicObject takes a long for
                // the same kind of ID. businessInfo supplies the form metadata used to resolve the
                // key.
                return msCommonSvr.GetDynamicObjectValue(ctx, key, ObjectId, businessInfo);
            }
            finally
            {
                ServiceFactory.CloseService(msCommonSvr);
            }
        }

        /// <summary>
        /// 获取关联对象的多列属性值
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="key">业务对象标识</param>
        /// <param name="ObjectId">业务对象内码</param>
        /// <param name="businessInfo">单据标识的元数据</param>
        /// <returns></returns>
        public static DynamicObject GetRelatedFlexDynamicObject(Context ctx, string key, long ObjectId, BusinessInfo businessInfo)
        {
            ICommonService msCommonSvr = ServiceFactory.GetService<ICommonService>(ctx);
            try
            {
                // The call returns one DynamicObject carrying several property values of the
                // related object, where GetDynamicObjectValue returns one value.
                return msCommonSvr.GetRelatedFlexDynamicObject(ctx, key, ObjectId, businessInfo);
            }
            finally
            {
                ServiceFactory.CloseService(msCommonSvr);
            }
        }

        /// <summary>
        /// 获取有权限的组织
        /// </summary>
        /// <param name="ctx"></param> 
        /// <param name="View"></param>
        /// <returns></returns>
        public static List<long> GetPermissionOrg(Context ctx, IDynamicFormView View)
        {
            ICommonService msCommonSvr = ServiceFactory.GetService<ICommonService>(ctx);
            try
            {
                // The form view is handed to the service along with the context, so the result
                // depends on the view the caller is in.
                return msCommonSvr.GetPermissionOrg(ctx, View);
            }
            finally
            {
                ServiceFactory.CloseService(msCommonSvr);
            }
        }

        /// <summary>
        /// 单据整单赋值（多选存在值，或者设置关联字段值）
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="View"></param>
        /// <param name="fieldKey">弹出单据字段标识</param>
        /// <param name="relateFieldkey">关联设置字段标识</param>
        /// <param name="rowIndex">行号</param>
        /// <param name="selectRows">选择的行</param>
        public static void DoDataLookUpSetValueBatch(Context ctx, IDynamicFormView View,
              string fieldKey, string relateFieldkey, ref int rowIndex, ListSelectedRowCollection selectRows)
        {
            ICommonService msCommonSvr = ServiceFactory.GetService<ICommonService>(ctx);
            try
            {
                // rowIndex is passed by ref, so after the call the caller's variable holds
                // whatever row index the service left in it. A caller looping over rows must read
                // it again instead of assuming it is unchanged.
                msCommonSvr.DoDataLookUpSetValueBatch(ctx, View, fieldKey, relateFieldkey, ref rowIndex, selectRows);
            }
            finally
            {
                ServiceFactory.CloseService(msCommonSvr);
            }
        }

        /// <summary>
        /// 获取CRM接口参数
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns> 
        public static CRMAccessParamInfo GetCRMAccessParameter(Context ctx)
        {
            ICommonService msCommonSvr = ServiceFactory.GetService<ICommonService>(ctx); ;
            try
            {
                // The CRM access settings are returned as a CRMAccessParamInfo object, which is
                // the type GetToken takes.
                return msCommonSvr.GetCRMAccessParameter(ctx);
            }
            finally
            {
                ServiceFactory.CloseService(msCommonSvr);
            }
        }

        /// <summary>
        /// 获取CRM接口令牌
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="info"></param> 
        /// <returns></returns>
        public static string GetToken(Context ctx, CRMAccessParamInfo info)
        {
            ICommonService msCommonSvr = ServiceFactory.GetService<ICommonService>(ctx);
            try
            {
                // This accepts the same CRMAccessParamInfo type that GetCRMAccessParameter
                // returns, so the two calls can be chained, each opening its own service.
                return msCommonSvr.GetToken(ctx, info);
            }
            finally
            {
                ServiceFactory.CloseService(msCommonSvr);
            }
        }

        /// <summary>
        /// 获取平台接口参数
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns> 
        public static PlatformAccessParamInfo GetPlatformAccessParameter(Context ctx)
        {
            ICommonService msCommonSvr = ServiceFactory.GetService<ICommonService>(ctx);
            try
            {
                // The platform access settings come back as a PlatformAccessParamInfo, separate
                // from the CRM settings above.
                return msCommonSvr.GetPlatformAccessParameter(ctx);
            }
            finally
            {
                ServiceFactory.CloseService(msCommonSvr);
            }
        }

        /// <summary>
        /// ERP获取单据编号批量申请
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="formId"></param>
        /// <param name="count"></param>
        /// <param name="tmpObjs"></param>
        /// <returns></returns>
        public static List<BillNoInfo> GetBillNo(Context ctx, string formId, int count = 0, List<DynamicObject> tmpObjs = null)
        {
            ICommonService msCommonSvr = ServiceFactory.GetService<ICommonService>(ctx);
            try
            {
                // count defaults to 0 and tmpObjs to null. Both are forwarded unchanged, so the
                // service decides how many numbers to issue when they are omitted.
                return msCommonSvr.GetBillNo(ctx, formId, count, tmpObjs);
            }
            finally
            {
                ServiceFactory.CloseService(msCommonSvr);
            }
        }

        /// <summary>
        /// 是否标准版
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public static bool IsStandardEdition(Context ctx)
        {
            ICommonService msCommonSvr = ServiceFactory.GetService<ICommonService>(ctx);
            try
            {
                // The edition check needs only the context and returns the service's bool as it
                // is.
                return msCommonSvr.IsStandardEdition(ctx);
            }
            finally
            {
                ServiceFactory.CloseService(msCommonSvr);
            }
        }

        /// <summary>
        /// 获取系统参数，提供跨产品获取参数的机制（包含了新增的系统参数）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="sysParamId">参数类别</param>
        /// <param name="key">参数名</param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static T GetSystemParamValue<T>(Context ctx, long orgId, string sysParamId, string key, T defaultValue)
        {
            ICommonService msCommonSvr = ServiceFactory.GetService<ICommonService>(ctx);
            try
            {
                // T is inferred from defaultValue, so passing 0 asks for an int and passing false
                // asks for a bool. A literal of the wrong type changes the requested type.
                return msCommonSvr.GetSystemParamValue(ctx, orgId, sysParamId, key, defaultValue);
            }
            finally
            {
                ServiceFactory.CloseService(msCommonSvr);
            }
        }

        /// <summary>
        /// 获取系统参数
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="sysParamId">参数类别</param>
        /// <param name="key">参数名</param>
        /// <param name="keyOrm">跟SystemProfileKeyType区分开关 系统配置数据表的字段名</param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static T GetSystemParamValue<T>(Context ctx, long orgId, string sysParamId, string key, string keyOrm, T defaultValue)
        {
            ICommonService msCommonSvr = ServiceFactory.GetService<ICommonService>(ctx);
            try
            {
                // This overload adds keyOrm, a field name in the system configuration table,
                // between key and defaultValue. With six arguments it cannot be confused with the
                // five-argument overload above.
                return msCommonSvr.GetSystemParamValue(ctx, orgId, sysParamId, key, keyOrm, defaultValue);
            }
            finally
            {
                ServiceFactory.CloseService(msCommonSvr);
            }
        }
    }
}

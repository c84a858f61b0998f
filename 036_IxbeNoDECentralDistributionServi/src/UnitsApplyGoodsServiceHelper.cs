/*
 * Provides static entry points to the units-apply-goods service. Every method gets a fresh service
 * instance from ServiceFactory.GetUnitsApplyGoodsService, passes its arguments on unchanged,
 * returns the service's result and closes the instance in a finally block. The class has no
 * fields, so nothing carries from one call to the next except what the caller passes in.
 * GetMaterialGroupBy, CancelGetMaterialGroupBy, GetFIDListByGUID, SaveApplyFoodsInfo and
 * DeleteApplyFoodsInfo each take a GUID string that is forwarded as given, so the caller must hold
 * on to that string and reuse it. Exceptions from the service are not caught and reach the caller
 * after the instance is closed.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Data;
using IxbeNo.DE.CentralDistribution.Contracts;
using System.Collections.Generic;
using IxbeNo.DE.Core;
using IxbeNo.DE.Common.BusinessEntity.CD;
using IxbeNo.DE.Common.BusinessEntity.SCMS;
using IxbeNo.Core.BD;

namespace IxbeNo.DE.CentralDistribution.ServiceHelper
{
    /// <summary>
    /// Every member repeats the same get-call-close shape. To add a new operation, copy that shape
    /// and make sure the service type returned by GetUnitsApplyGoodsService exposes the matching
    /// method.
    /// </summary>
    public class UnitsApplyGoodsServiceHelper
    {
        /// <summary>
        /// 获取预估订单加店日的单
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public static DataTable GetBillShopDay(Context ctx, DateTime StartTime, DateTime EndTime, DynamicObject ReferOrgObj, DynamicObjectCollection Organization, DynamicObjectCollection DepartMent)
        {
            // The service is fetched before the try. If fetching throws, the finally block never
            // runs, so CloseService is never called on an instance that was never obtained.
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            // There is no catch block. Anything the service call throws still propagates to the
            // caller, but only after the finally block has closed the instance.
            try
            {
                // The return value is evaluated inside the try and held while the finally block
                // runs. The caller therefore receives the DataTable only after CloseService has
                // already run.
                return service.GetBillShopDay(ctx, StartTime, EndTime, ReferOrgObj, Organization, DepartMent);
            }
            finally
            {
                // Closing on every exit path means no helper call leaves a service instance open,
                // and each later call fetches its own.
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// 获取菜品数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="BillShopDay"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetBillFoodGroupBy(Context ctx, List<string> BillShopDay, DynamicObject ReferOrgObj, DynamicObjectCollection Organization, DynamicObjectCollection DepartMent, DateTime applyDate, int applyDays, List<string> foodFilter)
        {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                // BillShopDay, foodFilter and the organization collections are forwarded exactly
                // as given. This helper does no null or empty check, so whatever the service does
                // with such input applies unchanged.
                return service.GetBillFoodGroupBy(ctx, BillShopDay, ReferOrgObj, Organization, DepartMent, applyDate, applyDays, foodFilter);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// The helper keeps no copy of GUIDStr. Any later call meant to use the same key, such as
        /// CancelGetMaterialGroupBy or GetFIDListByGUID, depends on the caller passing the
        /// identical string again.
        /// </summary>
        public static bool GetMaterialGroupBy(Context ctx, List<FoodInfo> foodData, List<long> orgIdList, List<string> materialFilter, string GUIDStr, DateTime EstimateTime, decimal safeParam)
        {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                return service.GetMaterialGroupBy(ctx, foodData, orgIdList, materialFilter, GUIDStr, EstimateTime, safeParam);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }

        }
        /// <summary>
        /// The int from the service is returned with no range check, so zero or negative values
        /// reach the caller as produced.
        /// </summary>
        public static int GetWyEstimateApplyDay(Context ctx, long orgId, DateTime applyDate)
        {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                return service.GetWyEstimateApplyDay(ctx, orgId,applyDate);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// The three value arguments are forwarded in the order the service method declares them.
        /// </summary>
        public static DynamicObjectCollection GetWyEstimateAmount(Context ctx, long orgId, DateTime applyDate, int applyDays) {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                return service.GetWyEstimateAmount(ctx,orgId, applyDate, applyDays);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }


        /// <summary>
        /// 获取预估单菜品数量表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="applyOrg"></param>
        /// <param name="foodFilter"></param>
        /// <param name="applyDate"></param>
        /// <param name="applyDays"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetWyEstimateFood(Context ctx, long orgId, long applyOrg, List<string> foodFilter, DateTime applyDate, int applyDays) {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                // orgId and applyOrg are both long, so the compiler cannot catch them being
                // swapped at a call site. They are forwarded in this order.
                return service.GetWyEstimateFood(ctx, orgId,applyOrg, foodFilter, applyDate, applyDays);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }

        }
        /// <summary>
        /// estimateFidList goes to the service with no null or empty check here.
        /// </summary>
        public static DynamicObjectCollection GetFeastOrderFoodQty(Context ctx, List<long> estimateFidList, DateTime applyDate, int applyDays)
        {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                return service.GetFeastOrderFoodQty(ctx, estimateFidList, applyDate, applyDays);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }

        }

        /// <summary>
        /// 是否存在未找到大数据预估量的菜品物料
        /// </summary>
        /// <returns></returns>
        public static bool ExistNotFoundBigDataEstAmt(Context ctx, long orgId, DateTime applyDate, int applyDays)
        {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                // A false result and a failure are distinct outcomes. Errors propagate as
                // exceptions rather than being turned into false.
                return service.ExistNotFoundBigDataEstAmt(ctx,orgId, applyDate, applyDays);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// This method returns void, so success is signalled only by returning without an
        /// exception. The helper neither catches nor reports errors.
        /// </summary>
        public static void UpdateEstAmtByBigData(Context ctx, long orgId, List<EstimateSalesItem> bigDataEstimateSalesResponse)
        {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                service.UpdateEstAmtByBigData(ctx, orgId, bigDataEstimateSalesResponse);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// lstEntryId is forwarded as given, and the collection comes straight back from the
        /// service.
        /// </summary>
        public static DynamicObjectCollection GetFoodMuti(Context ctx, List<long> lstEntryId)
        {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                return service.GetFoodMuti(ctx, lstEntryId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }

        }
        /// <summary>
        /// incloudFood defaults to true, and C# fixes that default at each call site. Callers that
        /// omit the argument therefore always send true to the service.
        /// </summary>
        public static DynamicObjectCollection GetFoodInfluence(Context ctx, long orgId, DateTime applyDate,int applyDays,bool incloudFood=true) {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                return service.GetFoodInfluence(ctx, orgId, applyDate, applyDays, incloudFood);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 取消按唯一标识生成的物料汇总数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="GUIDStr"></param>
        /// <returns></returns>
        public static bool CancelGetMaterialGroupBy(Context ctx, string GUIDStr)
        {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                // Nothing in this helper ties this call to an earlier GetMaterialGroupBy. The link
                // rests only on the caller supplying the same GUIDStr.
                return service.CancelGetMaterialGroupBy(ctx, GUIDStr);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// 根据唯一标识获取单据内码列表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="GUIDStr"></param>
        /// <returns></returns>
        public static DataTable GetFIDListByGUID(Context ctx, string GUIDStr)
        {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                // The helper passes back whatever table the service builds for GUIDStr, empty or
                // not, without inspecting it.
                return service.GetFIDListByGUID(ctx, GUIDStr);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// 获取所有组织
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetORGANIZATIONS(Context ctx)
        {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                // The result is not cached, so every call goes back to the service.
                return service.GetORGANIZATIONS(ctx);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static DynamicObjectCollection GetEstimateAmount(Context ctx, DateTime ApplyGoodsTime, DateTime NextArrivalGoodsDate, List<string> BillShopDay, DynamicObjectCollection Organization)
        {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                // Organization has the same DynamicObjectCollection type that GetORGANIZATIONS
                // returns, so that result can be passed straight in.
                return service.GetEstimateAmount(ctx, ApplyGoodsTime, NextArrivalGoodsDate, BillShopDay, Organization);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// Orgid is a string here, unlike the long orgId used by other methods. A caller holding a
        /// long must format it as a string before calling.
        /// </summary>
        public static DynamicObjectCollection GetEstimateMaterial(Context ctx, List<string> BillShopDay, string Orgid, DateTime ApplyGoodsDate, DateTime ArrivalGoodsDate, List<long> listmaterialGroupId)
        {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                return service.GetEstimateMaterial(ctx, BillShopDay, Orgid, ApplyGoodsDate, ArrivalGoodsDate, listmaterialGroupId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// The dictionary is whatever the service builds for listShopId and the two dates; the
        /// helper adds no entries and no checks.
        /// </summary>
        public static Dictionary<string, decimal> GetEstimateAmountInfo(Context ctx, List<long> listShopId, DateTime ApplyGoodsTime, DateTime NextArrivalGoodsDate)
        {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                return service.GetEstimateAmountInfo(ctx, listShopId, ApplyGoodsTime, NextArrivalGoodsDate);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// Orgid is again a string, and BillShopDay is forwarded with no null or empty check.
        /// </summary>
        public static DynamicObjectCollection GetNewMaterialInfo(Context ctx, List<string> BillShopDay, string Orgid)
        {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                return service.GetNewMaterialInfo(ctx, BillShopDay, Orgid);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// This has the same argument shape as GetNewMaterialInfo and is forwarded the same way.
        /// </summary>
        public static DynamicObjectCollection GetHistoryDayAmount(Context ctx, List<string> BillShopDay, string Orgid) {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                return service.GetHistoryDayAmount(ctx, BillShopDay, Orgid);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// The list of long values comes directly from the service for the rows in validEntryRowS.
        /// </summary>
        public static List<long> addNewOutStockEntity(Context ctx, IEnumerable<DynamicObject> validEntryRowS)
        {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                return service.addNewOutStockEntity(ctx, validEntryRowS);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// This takes a DynamicObjectCollection and returns a single DynamicObject, unlike the
        /// list-returning add methods beside it.
        /// </summary>
        public static DynamicObject addEsimateFoodSalePlanEntity(Context ctx, DynamicObjectCollection validEntry)
        {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                return service.addEsimateFoodSalePlanEntity(ctx, validEntry);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        public static List<long> addNewApplyEntity(Context ctx, IEnumerable<DynamicObject> validEntryRowS)
        {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                return service.addNewApplyEntity(ctx, validEntryRowS);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// FIDStrings and Type are plain strings forwarded untouched. Any format they must follow
        /// is set by the service, not checked here.
        /// </summary>
        public static bool CancelGetMaterialEstimate(Context ctx, string FIDStrings, string Type)
        {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                return service.CancelGetMaterialEstimate(ctx, FIDStrings, Type);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// lMsterId, sourceUnitId and destUnitId are all long, so swapping the source and
        /// destination unit ids at a call site would still compile.
        /// </summary>
        public static UnitConvert getUnitConvert(Context ctx, long lMsterId, long sourceUnitId, long destUnitId)
        {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                return service.getUnitConvert(ctx, lMsterId, sourceUnitId, destUnitId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// 保存采购申请单明细数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="foodData"></param>
        /// <param name="guId"></param>
        public static void SaveApplyFoodsInfo(Context ctx, DynamicObjectCollection foodData,string guId) {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                // Like UpdateEstAmtByBigData, this returns void, so finishing without an exception
                // is the only sign of success.
                service.SaveApplyFoodsInfo(ctx, foodData, guId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// 删除采购使用的菜品临时表&&预估单信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="guId"></param>
        public static void DeleteApplyFoodsInfo(Context ctx, string guId) {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                // guId is forwarded unchanged. Pairing this delete with an earlier
                // SaveApplyFoodsInfo relies on the caller passing the same string.
                service.DeleteApplyFoodsInfo(ctx, guId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// 查询采购公告板
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="arg"></param>
        /// <returns></returns>
        public static List<Announcement> Announcementlist(Context ctx, AnnouncementArgEntity arg) {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                // arg is forwarded as given, and the returned list is handed back without
                // filtering.
                return service.Announcementlist(ctx,arg);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// 初始化销量&&库存
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static List<ReturnSalesvoEntity> SalesvoluInventory(Context ctx, List<SalesvoluInventoryEntity> obj) {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                // obj is forwarded as given, and the returned list comes straight from the
                // service.
                return service.SalesvoluInventory(ctx,obj);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// ORGIDARR is a long array passed through unchanged, so an empty or null array reaches the
        /// service as given.
        /// </summary>
        public static List<Advertisingpicture> Advertisingpicturelist(Context ctx,long[] ORGIDARR) {
            var service = ServiceFactory.GetUnitsApplyGoodsService(ctx);
            try
            {
                return service.Advertisingpicturelist(ctx, ORGIDARR);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using Kingdee.BOS.Orm.DataEntity;
using System.ServiceModel;
using IxbeNo.Core.BD;
using IxbeNo.DE.Common.BusinessEntity.CD;
using IxbeNo.DE.Common.BusinessEntity.SCMS;
using IxbeNo.DE.Core;

namespace IxbeNo.DE.CentralDistribution.Contracts
{
    /// <summary>
    /// Goods requests and sales forecasting: shop days, food and material grouping, big-data
    /// estimates, and generating outbound, demand and plan bills.
    /// </summary>
    public interface IUnitsApplyGoodsService
    {
        /// <summary>
        /// Returns the shop business days between StartTime and EndTime for the given organisations
        /// and departments.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DataTable GetBillShopDay(Context ctx, DateTime StartTime, DateTime EndTime, DynamicObject ReferOrgObj,
            DynamicObjectCollection Organization, DynamicObjectCollection DepartMent);
        /// <summary>
        /// BillShopDay takes the day strings produced by GetBillShopDay.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetBillFoodGroupBy(Context ctx, List<string> BillShopDay, DynamicObject ReferOrgObj,
            DynamicObjectCollection Organization, DynamicObjectCollection DepartMent, DateTime applyDate, int applyDays, List<string> foodFilter);
        /// <summary>
        /// GUIDStr tags one grouping run. The same GUID is used later by GetFIDListByGUID and
        /// CancelGetMaterialGroupBy to find or undo what this run produced. safeParam is a decimal
        /// safety factor applied to the estimate.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool GetMaterialGroupBy(Context ctx, List<FoodInfo> foodData, List<long> orgIdList, List<string> materialFilter, string GUIDStr,
            DateTime EstimateTime,
            decimal safeParam);
        /// <summary>
        /// 获取要货天数
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="orgId">申请组织</param>
        /// <param name="applyDate">申请组织时间</param>
        /// <returns></returns>
        int GetWyEstimateApplyDay(Context ctx, long orgId, DateTime applyDate);
        /// <summary>
        /// 获取要货预估部分数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="applyDate"></param>
        /// <param name="applyDays"></param>
        /// <returns></returns>
        DynamicObjectCollection GetWyEstimateAmount(Context ctx, long orgId, DateTime applyDate, int applyDays);
        /// <summary>
        /// 获取要货预估食品数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="foodFilter"></param>
        /// <param name="applyDate"></param>
        /// <param name="applyDays"></param>
        /// <returns></returns>
        DynamicObjectCollection GetWyEstimateFood(Context ctx, long orgId,long applyOrg, List<string> foodFilter, DateTime applyDate, int applyDays);
        /// <summary>
        /// 获取宴会单加工数量
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="estimateFidList"></param>
        /// <param name="applyDate"></param>
        /// <param name="applyDays"></param>
        /// <returns></returns>
        DynamicObjectCollection GetFeastOrderFoodQty(Context ctx, List<long> estimateFidList,DateTime applyDate, int applyDays);
        /// <summary>
        /// 存在用户查看但是数据不存在的明细
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="applyDate"></param>
        /// <param name="applyDays"></param>
        /// <returns></returns>
        bool ExistNotFoundBigDataEstAmt(Context ctx, long orgId, DateTime applyDate, int applyDays);
        /// <summary>
        /// 大数据预估过来数据时，更新对应明细预估信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="bigDataEstimateSalesResponse"></param>
        void UpdateEstAmtByBigData(Context ctx, long orgId, List<EstimateSalesItem> bigDataEstimateSalesResponse);
        /// <summary>
        /// 获取食品复加工信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lstEntryId"></param>
        /// <returns></returns>
        DynamicObjectCollection GetFoodMuti(Context ctx, List<long> lstEntryId);
        /// <summary>
        /// 存储影响因子计算结果
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="applyDate"></param>
        /// <param name="applyDays"></param>
        /// <returns></returns>
        DynamicObjectCollection GetFoodInfluence(Context ctx, long orgId, DateTime applyDate, int applyDays,bool incloudFood=true);



        /// <summary>
        /// Undoes a GetMaterialGroupBy run identified by its GUID.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool CancelGetMaterialGroupBy(Context ctx,string GUIDStr);
        /// <summary>
        /// Lists the bill FIDs created under one GUID run.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DataTable GetFIDListByGUID(Context ctx, string GUIDStr);
        /// <summary>
        /// 获取门店
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <returns></returns>
        DynamicObjectCollection GetORGANIZATIONS(Context ctx);
        /// <summary>
        /// 生成销售预测
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="ApplyGoodsTime">申请时间</param>
        /// <param name="NextArrivalGoodsDate">到货时间</param>
        /// <param name="BillShopDay">销售预测字段</param>
        /// <param name="Organization">门店组织</param>
        /// <returns></returns>
        DynamicObjectCollection GetEstimateAmount(Context ctx, DateTime ApplyGoodsTime, DateTime NextArrivalGoodsDate, List<string> BillShopDay, DynamicObjectCollection Organization);

        /// <summary>
        /// 取物料配方 
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="BillShopDay">销售预测字段</param>
        /// <param name="Orgid">门店组织</param>
        /// <param name="ApplyGoodsDate">申请</param>
        /// <param name="ArrivalGoodsDate">到货</param>
        /// <param name="listmaterialGroupId">物料分组</param>
        /// <returns></returns>
        DynamicObjectCollection GetEstimateMaterial(Context ctx, List<string> BillShopDay, string Orgid, DateTime ApplyGoodsDate, DateTime ArrivalGoodsDate, List<long> listmaterialGroupId);



        /// <summary>
        /// 获取商品预测数量字典,key,物料的FID+自然点+业务点,Value:预测数量
        /// </summary>
        /// <param name="ctx">元数据对象</param>
        /// <param name="listShopId"></param>
        /// <param name="ApplyGoodsTime">要货结束时间</param>
        /// <param name="NextArrivalGoodsDate">下次到货时间</param>
        /// <returns>returnAmount</returns>
        Dictionary<string, decimal> GetEstimateAmountInfo(Context ctx, List<long> listShopId, DateTime ApplyGoodsTime, DateTime NextArrivalGoodsDate);


        /// <summary>
        /// 取新品信息
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="BillShopDay">销售预测字段</param>
        /// <param name="Orgid">门店组织</param>
        /// <returns></returns>
        DynamicObjectCollection GetNewMaterialInfo(Context ctx, List<string> BillShopDay, string Orgid);
        /// <summary>
        /// 历史同期销量
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="BillShopDay">生成单据的时间列表</param>
        /// <param name="Orgid">门店组织</param>
        /// <returns></returns>
        DynamicObjectCollection GetHistoryDayAmount(Context ctx, List<string> BillShopDay, string Orgid);
        /// <summary>
        /// 生成最终的销售出库单
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="validEntryRowS">销售出库单明细</param>
        /// <returns></returns>
        List<long> addNewOutStockEntity(Context ctx, IEnumerable<DynamicObject> validEntryRowS);

        /// <summary>
        /// 分餐食品加工计划单
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="validEntry">销售预测单</param>
        /// <returns></returns>
        DynamicObject addEsimateFoodSalePlanEntity(Context ctx, DynamicObjectCollection validEntry);

        /// <summary>
        /// 生成需求预计单
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="validEntryRowS">销售预测单明细</param>
        /// <returns></returns>
        List<long> addNewApplyEntity(Context ctx, IEnumerable<DynamicObject> validEntryRowS);
        /// <summary>
        /// 清除当前用户生成的单据，如果撤销成功返回true
        /// </summary>
        /// <param name="FIDStrings">需要撤销的单据FID，使用“;”分隔</param>
        /// <param name="Type">需要撤销的单据类型："AST"是需求预计单，“SAL”是销售出库单，预测单的话直接更改状态。</param>
        /// <param name="ctx">上下文</param>
        /// <returns></returns>
        bool CancelGetMaterialEstimate(Context ctx, string FIDStrings, string Type);

        /// <summary>
        /// 取换算率
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="lMsterId">物料ID</param>
        /// <param name="sourceUnitId">基本单位ID</param>
        /// <param name="destUnitId">转换单位ID</param>
        /// <returns></returns>
        UnitConvert getUnitConvert(Context ctx, long lMsterId, long sourceUnitId, long destUnitId);

        /// <summary>
        /// Saves staged food rows under guId; DeleteApplyFoodsInfo removes the rows stored under
        /// that same guId.
        /// </summary>
        void SaveApplyFoodsInfo(Context ctx, DynamicObjectCollection foodData, string guId);
        void DeleteApplyFoodsInfo(Context ctx, string guId);
        /// <summary>
        ///获取公告
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="arg">传入参数，目前传入的有客户端时间，；客户端时间只用到相差天数</param>
        /// <returns></returns>
        List<Announcement> Announcementlist(Context ctx, AnnouncementArgEntity arg);
        /// <summary>
        /// 21.12.14 销售退回出库单箱规信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        List<ReturnSalesvoEntity> SalesvoluInventory(Context ctx, List<SalesvoluInventoryEntity> obj);
    
        /// <summary>
        /// 21.12.17 查询门店对应的广告
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="ORGIDARR"></param>
        /// <returns></returns>
        List<Advertisingpicture> Advertisingpicturelist(Context ctx, long[] ORGIDARR);
    }
}

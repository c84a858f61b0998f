using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using IxbeNo.DE.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;

namespace IxbeNo.DE.CentralKitchen.Contracts
{
    /// <summary>
    /// Ids go in as a string array here but as a single string in the other methods, so callers
    /// must build both forms. The DataTable-returning methods and the overloaded GetConvertTimes
    /// keep their differing signatures, so match them exactly when adding callers.
    /// </summary>
    public interface ISPPickMtrlService
    {
        /// <summary>
        /// 检查线边领料单是否存在已提交未审核的关联单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fid">领料单id列表</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool BillIsAssociatedUnAudit(Context ctx, string[] fid);

        /// <summary>
        /// 生成分切工序汇报单
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool CreateMaterialUsed(Context ctx);

        /// <summary>
        /// 获取需要分切的数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="inFid"></param>
        /// <returns></returns>
        DynamicObjectCollection GetSrcDate(Context ctx, string inFid, SubBillType billType);

        /// <summary>
        /// 获取子食堂信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fids"></param>
        /// <param name="lstStorage"></param>
        /// <returns></returns>
        DynamicObjectCollection GetAllSubstationInfo(Context ctx, string fids, List<long> lstStorage , SubBillType billType);

        /// <summary>
        /// 获取组织下的子食堂信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fids"></param>
        /// <param name="orgId"></param>
        /// <param name="lstMaterialId"></param>
        /// <returns></returns>
        DynamicObjectCollection GetOrgSubInfo(Context ctx, string fids, long orgId, List<long> lstMaterialId,SubBillType billType);

        /// <summary>
        /// 获取领用退库单中排除已退库的信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fids">领用退库单单据id</param>
        /// <param name="orgId">收料组织</param>
        /// <param name="lstStorage">子食堂</param>
        /// <returns></returns>
        DynamicObjectCollection GetOrgReturnSubInfo(Context ctx, string fids, long orgId, List<long> lstStorage,DateTime date,SubBillType billType);
        
        /// <summary>
        /// 从pos库取卡食品交易日志
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fid">卡食品交易日志fid</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetPosFoodCardInfo(Context ctx,string fid,SubBillType billType);

        /// <summary>
        /// 获取源单信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fids">来源单据ids</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetSourceBillInfo(Context ctx, string fids,long orgid,SubBillType billType);

        /// <summary>
        /// 获取关联的物料信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fids">物料id串</param>
        /// <param name="billType">订单类型</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetPushedMaterialQty(Context ctx, string fids,SubBillType billType);

        
        /// <summary>
        /// 根据物料编码获得换算率
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="materialid">物料Id</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        decimal GetConvertTimes(Context ctx, long materialid);

        /// <summary>
        /// 根据物料编码获得换算率
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="MaterialId">物料Id</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        decimal GetConvertTimes(Context ctx, long unit, long baseunit, long MaterialId);


        /// <summary>
        /// 判定是否启用保质日期或批号
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="MaterialId"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        int IsOpenLotOrDate(Context ctx, long MaterialId);

        /// <summary>
        /// 获取批号
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="materialId">物料ID</param>
        /// <returns></returns>
        DataTable GetDefaultLotOrDate(Context ctx, long materialId,int isOpenLotOrDate);

        /// <summary>
        /// 根据物料ID 获取库存量
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="FMATERIALID"></param>
        /// <returns></returns>
        DataTable GetStkQty(Kingdee.BOS.Context ctx, long FSTOCKORGID, long FSTOCKID, long FMATERIALID);

        /// <summary>
        /// 批量获取物料库存信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="materialIdList"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetOrgStockQty(Context ctx, long orgId, List<long> materialIdList);

        /// <summary>
        /// 获取商成上次领用数量
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId">库存组织ID</param>
        /// <param name="stockId">领料仓库ID</param>
        /// <param name="materialIdList">物料集合</param>
        /// <returns></returns>
        DynamicObjectCollection GetLastMatInvInfo(Context ctx, long orgId, long stockId, List<long> materialIdList);

        /// <summary>
        /// 获取需要替换的物料信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgid"></param>
        /// <param name="fids"></param>
        /// <returns></returns>
        DynamicObjectCollection GetNeedReplaceInfo(Context ctx, long orgid, string fids,string delegateStr,SubBillType billType);

        /// <summary>
        /// 获取替换的物料信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="fids"></param>
        /// <param name="masterIdList"></param>
        /// <returns></returns>
        DynamicObjectCollection GetReplaceInfo(Context ctx, long orgId, string fids,string delegateStr, List<long> masterIdList, SubBillType billType);

        /// <summary>
        /// 获取替换物料的物料库存量
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="masterIdList"></param>
        /// <returns></returns>
        DynamicObjectCollection GetReplaceMatStkQty(Context ctx, long orgId, List<long> masterIdList);

        /// <summary>
        /// 获取退货物料信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="fids">退货单据ID</param>
        /// <returns></returns>
        DynamicObjectCollection GetReturnReplaceInfo(Context ctx, long orgId, string fids ,DateTime date,string delegateStr,SubBillType billType);
       

        
        /// <summary>
        /// 获取需要分切的物料
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="fids"></param>
        /// <returns></returns>
        DynamicObjectCollection GetFoodMatInfo(Context ctx, long orgId, string fids,SubBillType billType);

        /// <summary>
        /// 批量获取商城库存量
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="stk_MatListDic">key:stockId</param>
        /// <returns></returns>
        DynamicObjectCollection GetLastMatInvInfo(Context ctx, long orgId, Dictionary<long,List<long>> stk_MatListDic);
    }
}

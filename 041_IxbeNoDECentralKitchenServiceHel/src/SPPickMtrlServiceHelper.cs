/*
 * Static helpers for the picking-material service. Each method gets an ISPPickMtrlService from
 * ServiceFactory.GetSPPickMtrlService with the caller's Context, forwards its arguments unchanged,
 * and closes the service in a finally block whether the call returns or throws. Most methods
 * return a DynamicObjectCollection. GetStkQty and GetDefaultLotOrDate return a DataTable, and the
 * rest return bool, int or decimal. Many methods take a SubBillType, which is forwarded as given.
 * The helper shares no state between calls, so the only ordering comes from callers passing one
 * result into another call, such as the int from IsOpenLotOrDate going into GetDefaultLotOrDate.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CentralKitchen.Contracts;
using IxbeNo.DE.Core;
using System;
using System.Collections.Generic;
using System.Data;

namespace IxbeNo.DE.CentralKitchen.ServiceHelper
{
    public class SPPickMtrlServiceHelper
    {
        /// <summary>
        /// 判断制造部生产领料申请单是不是已关联过直接生产领料单
        /// </summary>
        /// <param name="fids">生产领料申请单内码集合</param>
        public static bool BillIsAssociatedUnAudit(Context ctx, string[] fids)
        {
            // Uses the dedicated GetSPPickMtrlService factory method, not the generic
            // GetService<T>. It sits outside the try, so if it throws there is nothing to close.
            ISPPickMtrlService service = ServiceFactory.GetSPPickMtrlService(ctx);
            try
            {
                // fids is forwarded as the same string array, with no null or empty check in the
                // helper.
                return service.BillIsAssociatedUnAudit(ctx, fids);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 生成意外破损单/员工耗用单
        /// </summary>
        public static bool CreateMaterialUsed(Context ctx)
        {
            ISPPickMtrlService service = ServiceFactory.GetSPPickMtrlService(ctx);
            try
            {
                // Takes only the Context, so whatever data CreateMaterialUsed works on is chosen
                // inside the service.
                return service.CreateMaterialUsed(ctx);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 获取源数据(中央工厂领用单单据拆分——根据工厂需求+第一步获取的供应关系)
        /// </summary>
        public static DynamicObjectCollection GetSrcDate(Context ctx, string inFID, SubBillType billType)
        {
            ISPPickMtrlService service = ServiceFactory.GetSPPickMtrlService(ctx);
            try
            {
                // inFID is a single string and billType picks the bill variant; the resulting
                // collection is returned without filtering.
                return service.GetSrcDate(ctx, inFID, billType);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 获取所有供应关系的配送方,配送仓,采购方，配送关系
        /// </summary>
        public static DynamicObjectCollection GetAllSubstationInfo(Context ctx, string fids, List<long> lstStorage, SubBillType billType)
        {
            ISPPickMtrlService service = ServiceFactory.GetSPPickMtrlService(ctx);
            try
            {
                // fids here is one string, not the string array that BillIsAssociatedUnAudit
                // takes, and the helper does no splitting or joining of it; lstStorage is
                // forwarded as the same list.
                return service.GetAllSubstationInfo(ctx, fids, lstStorage, billType);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 根据工厂获取其供应关系配送关系等信息
        /// </summary>
        public static DynamicObjectCollection GetOrgSubInfo(Context ctx, string fids, long orgId, List<long> lstMaterialId, SubBillType billType)
        {
            ISPPickMtrlService service = ServiceFactory.GetSPPickMtrlService(ctx);
            try
            {
                // An empty lstMaterialId is not short-circuited here, so the service is still
                // called and decides what to return.
                return service.GetOrgSubInfo(ctx, fids, orgId, lstMaterialId, billType);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 获取门店退料单的配送关系
        /// </summary>
        /// <param name="date">单据日期，用来判定库存更新日期</param>
        public static DynamicObjectCollection GetOrgReturnSubInfo(Context ctx, string fids, long orgId, List<long> lstStorage, DateTime date, SubBillType billType)
        {
            ISPPickMtrlService service = ServiceFactory.GetSPPickMtrlService(ctx);
            try
            {
                // date is forwarded unchanged, including any time part, because the helper does
                // not truncate it to a day.
                return service.GetOrgReturnSubInfo(ctx, fids, orgId, lstStorage, date, billType);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 中央工厂领用单单据拆分POS单出库时需要获取其子级耗用单的相关信息
        /// </summary>
        public static DynamicObjectCollection GetPosFoodCardInfo(Context ctx, string fid, SubBillType billType)
        {
            ISPPickMtrlService service = ServiceFactory.GetSPPickMtrlService(ctx);
            try
            {
                // Takes a single fid where the neighbouring methods take fids; either way the
                // value is passed through as one string.
                return service.GetPosFoodCardInfo(ctx, fid, billType);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 获取职员耗用单/意外破损单(计划类型为工厂补货)相关信息
        /// </summary>
        public static DynamicObjectCollection GetSourceBillInfo(Context ctx, string fids, long orgid, SubBillType billType)
        {
            ISPPickMtrlService service = ServiceFactory.GetSPPickMtrlService(ctx);
            try
            {
                // orgid, fids and billType are forwarded with no defaulting or validation in the
                // helper.
                return service.GetSourceBillInfo(ctx, fids, orgid, billType);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 获取
        /// </summary>
        public static DynamicObjectCollection GetPushedMaterialQty(Context ctx, string fids, SubBillType billType)
        {
            ISPPickMtrlService service = ServiceFactory.GetSPPickMtrlService(ctx);
            try
            {
                // Returns the collection from the service's GetPushedMaterialQty for fids and
                // billType, unchanged.
                return service.GetPushedMaterialQty(ctx, fids, billType);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// 获取基本单位和辅助单位
        /// </summary>
        public static decimal GetConvertTimes(Context ctx, long materialid)
        {
            ISPPickMtrlService service = ServiceFactory.GetSPPickMtrlService(ctx);
            try
            {
                // This overload needs only the material id, while the overload below takes
                // explicit unit and base-unit ids; the decimal result is returned as the service
                // gives it, with no rounding.
                return service.GetConvertTimes(ctx, materialid);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// 获取基本单位和辅助单位数量互转倍数
        /// </summary>
        public static decimal GetConvertTimes(Context ctx, long unit, long baseunit, long MaterialId = 0)
        {
            ISPPickMtrlService service = ServiceFactory.GetSPPickMtrlService(ctx);
            try
            {
                // When the caller omits MaterialId, the C# default of 0 is substituted at the call
                // site and forwarded, so the service receives 0 rather than a missing value.
                return service.GetConvertTimes(ctx, unit, baseunit, MaterialId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// 获取当前工厂当前物料当前仓库的实时库存
        /// </summary>
        public static DataTable GetStkQty(Context ctx, long FSTOCKORGID, long FSTOCKID, long FMATERIALID)
        {
            ISPPickMtrlService service = ServiceFactory.GetSPPickMtrlService(ctx);
            try
            {
                // FSTOCKORGID, FSTOCKID and FMATERIALID are all long and are forwarded in that
                // order; swapping two of them would still compile, so the caller must keep the
                // order.
                return service.GetStkQty(ctx, FSTOCKORGID, FSTOCKID, FMATERIALID);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        ///  查询当前工厂当前物料的实时库存
        /// </summary>
        public static DynamicObjectCollection GetOrgStockQty(Context ctx, long orgId, List<long> materialIdList)
        {
            ISPPickMtrlService service = ServiceFactory.GetSPPickMtrlService(ctx);
            try
            {
                // materialIdList is sent as one list, so a single service call covers every
                // material in it; an empty list is not caught here.
                return service.GetOrgStockQty(ctx, orgId, materialIdList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// 查询当前库存最后更新日期
        /// </summary>
        public static DynamicObjectCollection GetLastMatInvInfo(Context ctx, long orgId, long stockId, List<long> materialIdList)
        {
            ISPPickMtrlService service = ServiceFactory.GetSPPickMtrlService(ctx);
            try
            {
                // This overload takes one stockId with its material list; the overload at the end
                // of the class takes a dictionary instead.
                return service.GetLastMatInvInfo(ctx, orgId, stockId, materialIdList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// 查询物料勾选批号或者日期管理
        /// </summary>
        public static int IsOpenLotOrDate(Context ctx, long FMATERIALID)
        {
            ISPPickMtrlService service = ServiceFactory.GetSPPickMtrlService(ctx);
            try
            {
                // The int returned here has the same type that GetDefaultLotOrDate expects for
                // isOpenLotOrDate, so callers can pass it straight in.
                return service.IsOpenLotOrDate(ctx, FMATERIALID);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// 获取物料默认的批号或者日期
        /// </summary>
        public static DataTable GetDefaultLotOrDate(Context ctx, long materialId, int isOpenLotOrDate)
        {
            ISPPickMtrlService service = ServiceFactory.GetSPPickMtrlService(ctx);
            try
            {
                // isOpenLotOrDate is passed through without any range check in the helper.
                return service.GetDefaultLotOrDate(ctx, materialId,isOpenLotOrDate);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 根据关联当前领用单的供应关系及出库指定日期获取关联所有供应关系的替代信息，用以生成当前领用单替代关系不为原物料的子级耗用单
        /// </summary>
        public static DynamicObjectCollection GetNeedReplaceInfo(Context ctx, long orgid, string fids, string delegateStr, SubBillType billType)
        {
            ISPPickMtrlService service = ServiceFactory.GetSPPickMtrlService(ctx);
            try
            {
                // delegateStr is forwarded as a raw string alongside fids, and the helper parses
                // or validates neither.
                return service.GetNeedReplaceInfo(ctx, orgid, fids, delegateStr, billType);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 根据生产领料审批单（中央工厂）分单的结果获取是否有可替代的物料
        /// </summary>
        public static DynamicObjectCollection GetReplaceInfo(Context ctx, long orgId, string fids, string delegateStr, List<long> masterIdList, SubBillType billType)
        {
            ISPPickMtrlService service = ServiceFactory.GetSPPickMtrlService(ctx);
            try
            {
                // masterIdList goes through unchanged together with orgId, fids, delegateStr and
                // billType.
                return service.GetReplaceInfo(ctx, orgId, fids, delegateStr, masterIdList, billType);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 门店退料单查询其订货单位库存
        /// </summary>
        public static DynamicObjectCollection GetReplaceMatStkQty(Context ctx, long orgId, List<long> masterIdList)
        {
            ISPPickMtrlService service = ServiceFactory.GetSPPickMtrlService(ctx);
            try
            {
                // Unlike most methods here, this one takes no SubBillType, only the org id and
                // masterIdList.
                return service.GetReplaceMatStkQty(ctx, orgId, masterIdList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 根据当前退料单单据查询其关联供应关系的替代关系信息
        /// </summary>
        public static DynamicObjectCollection GetReturnReplaceInfo(Context ctx, long orgId, string fids, DateTime date, string delegateStr, SubBillType billType)
        {
            ISPPickMtrlService service = ServiceFactory.GetSPPickMtrlService(ctx);
            try
            {
                // Follows the same shape as GetReplaceInfo but adds date before delegateStr; both
                // are forwarded as given, so the caller must keep the argument order.
                return service.GetReturnReplaceInfo(ctx, orgId, fids, date, delegateStr, billType);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// 获取耗用单据的物料信息，用于查询实际库存数据
        /// </summary>
        public static DynamicObjectCollection GetFoodMatInfo(Context ctx, long orgId, string fids, SubBillType billType)
        {
            ISPPickMtrlService service = ServiceFactory.GetSPPickMtrlService(ctx);
            try
            {
                // orgId, fids and billType are passed through, and the collection is returned
                // untouched for the caller's stock lookups.
                return service.GetFoodMatInfo(ctx, orgId, fids, billType);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 查询当前库存最后更新日期
        /// </summary>
        public static DynamicObjectCollection GetLastMatInvInfo(Context ctx, long orgId, Dictionary<long, List<long>> stk_MatListDic)
        {
            ISPPickMtrlService service = ServiceFactory.GetSPPickMtrlService(ctx);
            try
            {
                // stk_MatListDic maps long keys to lists of material ids, so one service call can
                // cover several keys where the overload above handles one stockId. The helper
                // forwards the dictionary as given.
                return service.GetLastMatInvInfo(ctx, orgId, stk_MatListDic);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}

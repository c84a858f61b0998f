using System;
using System.Collections.Generic;
using System.ServiceModel;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using System.ServiceModel.Web;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using Kingdee.BOS.Rpc;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
    /// <summary>
    /// Reports and records for takeaway reconciliation. Methods come in pairs: a detail report for
    /// one organisation (int orgid) and a sum report across organisations (List&lt;string&gt; of
    /// IDs). Keep the ID types consistent with these signatures when adding methods. The 点餐 and 点单
    /// sets run in parallel: GetTakeOutDetail matches GetTakeOutOrderDetail, and AddNewBill matches
    /// AddNewOrderBill. Both difference-record queries take a HashSet&lt;int&gt;, which holds the
    /// shops that actually post differences according to the difference settings, so duplicate
    /// organisations are collapsed. The takeawayparame flag on the POS bill reports switches
    /// whether takeaway bills are included. Date ranges are passed as beginDate and endDate;
    /// whether the bounds are inclusive is defined by the implementation.
    /// </summary>
    [RpcServiceError]
    [ServiceContract]
    public interface ITakeOutRecService
    {
        /// <summary>
        /// 获取点餐外卖流水明细报表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="orgid"></param>
        /// <returns></returns>
        DynamicObjectCollection GetTakeOutDetail(Context ctx, DateTime beginDate, DateTime endDate, int orgid);

        /// <summary>
        /// 获取点餐外卖流水明细-合计报表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="orgidList"></param>
        /// <returns></returns>
        DynamicObjectCollection GetTakeOutDetailSum(Context ctx, DateTime beginDate, DateTime endDate,List<string> orgidList);

        /// <summary>
        /// 获取点餐斩单流水明细报表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="orgid"></param>
        /// <param name="takeawayparame"></param>
        /// <returns></returns>
        DynamicObjectCollection GetPosBilLDetail(Context ctx, DateTime beginDate, DateTime endDate, int orgid, bool takeawayparame);

        /// <summary>
        /// 获取点餐斩单流水明细-合计报表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="orgidList"></param>
        /// <param name="takeawayparame"></param>
        /// <returns></returns>
        DynamicObjectCollection GetPosBilLDetailSum(Context ctx, DateTime beginDate, DateTime endDate, List<string> orgidList, bool takeawayparame);

        /// <summary>
        /// 获取已询库外卖流水记录报表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="orgidList"></param>
        /// <returns></returns>
        DynamicObjectCollection GetTakeOutRecRecord(Context ctx, DateTime beginDate, DateTime endDate,List<string> orgidList);

        /// <summary>
        /// 已询库外卖流水记录
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="TakeOutRecInfoList"></param>
        DynamicObject[] AddNewBill(Context ctx, List<TakeOutRecInfo> TakeOutRecInfoList);

        /// <summary>
        /// 点餐账差记录
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="orgidList">根据帐差设置实际走帐判断的门店</param>
        /// <returns></returns>
        DynamicObjectCollection GetZdDifferRecords(Context ctx, DateTime beginDate, DateTime endDate, HashSet<int> orgidList);

        /// <summary>
        /// 获取点单外卖流水明细报表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="orgid"></param>
        /// <returns></returns>
        DynamicObjectCollection GetTakeOutOrderDetail(Context ctx, DateTime beginDate, DateTime endDate, int orgid);

        /// <summary>
        /// 获取点单外卖流水明细-合计报表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="orgidList"></param>
        /// <returns></returns>
        DynamicObjectCollection GetTakeOutOrderDetailSum(Context ctx, DateTime beginDate, DateTime endDate, List<string> orgidList);

        /// <summary>
        /// 获取点单销售流水明细报表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="orgid"></param>
        /// <returns></returns>
        DynamicObjectCollection GetPosOrderBilLDetail(Context ctx, DateTime beginDate, DateTime endDate, int orgid);

        /// <summary>
        /// 获取点单销售流水明细-合计报表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="orgidList"></param>
        /// <returns></returns>
        DynamicObjectCollection GetPosOrderBilLDetailSum(Context ctx, DateTime beginDate, DateTime endDate, List<string> orgidList);

        /// <summary>
        /// 获取已询库外卖流水订单报表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="orgidList"></param>
        /// <returns></returns>
        DynamicObjectCollection GetTakeOrderRecRecord(Context ctx, DateTime beginDate, DateTime endDate, List<string> orgidList);

        /// <summary>
        /// 已询库外卖流水-订单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="TakeOutRecInfoList"></param>
        /// <returns></returns>
        DynamicObject[] AddNewOrderBill(Context ctx, List<TakeOutRecInfo> TakeOutRecInfoList);

        /// <summary>
        /// 点单账差记录
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="orgidList">根据帐差设置实际走帐判断的门店</param>
        /// <returns></returns>
        DynamicObjectCollection GetOrderDifferRecords(Context ctx, DateTime beginDate, DateTime endDate, HashSet<int> orgidList);
    }
}

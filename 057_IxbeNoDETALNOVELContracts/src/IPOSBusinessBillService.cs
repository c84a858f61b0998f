using System;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm;
using IxbeNo.DE.Common.BusinessEntity.SysOption;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using Kingdee.BOS.Core.DynamicForm;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
    /// <summary>
    /// Contract for POS loss bills over a shop-day range for one organisation. The range arguments
    /// of IsPushBills, HasVchBills, DelteBills and HasHistoryBill describe the same period.
    /// </summary>
    public interface IPOSBusinessBillService 
    {
        /// <summary>
        /// 查询系统中，是否已经下推并且成功生成待报失单据，如果成功生成，则返回非空的dictionary集合
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="beginShopDay"></param>
        /// <param name="endShopDay"></param>
        /// <returns></returns>
        Dictionary<long, string> IsPushBills(Context ctx, int orgId, DateTime beginShopDay, DateTime endShopDay);
        /// <summary>
        /// 查询系统中[TALNOVEL_POSSales_L]是否已经有生成目标单据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="beginShopDay"></param>
        /// <param name="endShopDay"></param>
        /// <returns></returns>
        Dictionary<long, string> HasVchBills(Context ctx, int orgId, DateTime beginShopDay, DateTime endShopDay);
        /// <summary>
        /// 删除报失单据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="beginShopDay"></param>
        /// <param name="endShopDay"></param>
        /// <param name="sourceBillIdNoReset"></param>
        void DelteBills(Context ctx, int orgId, DateTime beginShopDay, DateTime endShopDay, List<long> sourceBillIdNoReset);
        /// <summary>
        /// 根据pk列表查询表[TALNOVEL_POSBusiness]中源头ID集合
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="posBusinessIsPushAndHasVchPKIds"></param>
        /// <returns></returns>
        DynamicObjectCollection GetSourceBillIds(Context ctx, int orgId, List<long> posBusinessIsPushAndHasVchPKIds);

        /// <summary>
        /// 根据营业日范围判断营业报失历史表中是否有单据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="beginShopDay"></param>
        /// <param name="endShopDay"></param>
        /// <returns></returns>
        bool HasHistoryBill(Context ctx, int orgId, DateTime beginShopDay, DateTime endShopDay);
    }
}

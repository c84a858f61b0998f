using System;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm;
using IxbeNo.DE.Common.BusinessEntity.SysOption;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
    /// <summary>
    /// Contract for POS sales bills over a shop-day range for one organisation. It mirrors the
    /// loss-bill contract and adds regeneration.
    /// </summary>
    public interface IPOSSalesBillService
    {
        /// <summary>
        /// 查询系统中，是否已经下推并且成功生成待暴菜单据，如果成功生成，则返回非空的dictionary集合
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="beginShopDay"></param>
        /// <param name="endShopDay"></param>
        /// <returns></returns>
        Dictionary<long, string> IsPushBills(Context ctx, int orgId, DateTime beginShopDay, DateTime endShopDay);

        /// <summary>
        /// 删除报暴单据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="beginShopDay"></param>
        /// <param name="endShopDay"></param>
        /// <param name="sourceBillIdNoReset"></param>
        void DelteBills(Context ctx, int orgId, DateTime beginShopDay, DateTime endShopDay, List<long> sourceBillIdNoReset);
        /// <summary>
        /// 根据条件回写：等待重新生成单据标记
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="beginShopDay"></param>
        /// <param name="endShopDay"></param>
        /// <param name="sourceBillIdNoReset"></param>
        void SetRegenerateFlag(Context ctx, int orgId, DateTime beginShopDay, DateTime endShopDay, List<long> sourceBillIdNoReset);
        /// <summary>
        /// 生成POS单据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        void POSBillGenerate(Context ctx, int orgId);
        /// <summary>
        /// 根据pk列表查询表[TALNOVEL_POSSales]中源头ID集合
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="posSalesIsPushPKIds"></param>
        /// <returns></returns>
        DynamicObjectCollection GetSourceBillIds(Context ctx, int orgId, List<long> posSalesIsPushPKIds);
    }
}

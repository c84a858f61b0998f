/*
 * Defines the coupon state and coupon operation codes used by the retail side. It also looks up a
 * VIP platform card by its card ID in CMK_T_VIP_CARD and returns that card's ID and number as a
 * BaseDataInfo tuple.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.App.Core.RETAIL
{
    /// <summary>
    /// 券状态（FCouponState）：1 发布（分发），2 使用
    /// </summary>
    public enum CouponStateOption
    {
        发布 = 1,
        使用 = 2
    }

    /// <summary>
    /// 券操作（FOpState）：1 正常，2 撤销操作（恢复），3 冲销分发
    /// </summary>
    public enum OpState
    {
        正常操作 = 1,
        撤销操作 = 2,
        冲销分发 = 3
    }

    /// <summary>
    /// VIP平台会员卡的基础资料：Item1 卡ID（FCardID），Item2 卡号
    /// </summary>
    public class BaseDataInfo : Tuple<string, string>
    {
        public BaseDataInfo(string cardId, string number) : base(cardId, number)
        {
        }
    }

    /// <summary>
    /// VIP平台基础资料查询
    /// </summary>
    public static class BaseDataServiceHelper
    {
        /// <summary>
        /// 按卡ID取VIP会员卡；无此卡时返回null
        /// </summary>
        public static BaseDataInfo GetBaseDataInfo(Context ctx, string cardId)
        {
            // A null cardId is sent as an empty string, so the query still runs. It then matches
            // only rows whose FCardID is empty.
            DynamicObjectCollection rows = DBUtils.ExecuteDynamicObject(ctx, "select FCardID, FNUMBER from CMK_T_VIP_CARD where FCardID = @FCardID",
                null, null, System.Data.CommandType.Text, new SqlParam("@FCardID", KDDbType.String, cardId ?? string.Empty));
            // If several rows share the same FCardID, only the first returned row is used.
            return rows.Count == 0 ? null : new BaseDataInfo(Convert.ToString(rows[0]["FCardID"]), Convert.ToString(rows[0]["FNUMBER"]));
        }
    }
}

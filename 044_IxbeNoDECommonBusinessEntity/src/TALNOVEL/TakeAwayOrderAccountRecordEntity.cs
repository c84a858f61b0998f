/*
 * Holds one reconciliation record per order for an organization and business day: the platform and
 * POS order numbers, plus a single settle type and a difference amount.
 */
using System;
using System.ComponentModel;

namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    /// <summary>
    /// Unlike TakeAwayOrderAccountDiffEntity, it leaves out the order time, the channels and the
    /// separate order and POS amounts, keeping only FSettleType and FAmount.
    /// </summary>
    [Description("外卖订单对账记录明细信息")]
    public class TakeAwayOrderAccountRecordEntity
    {
        /// <summary>
        /// 创建组织ID
        /// </summary>
        public long FOrgID
        {
            get;
            set;
        }

        /// <summary>
        /// 平台订单号
        /// </summary>
        public string FOutOrderID
        {
            get;
            set;
        }

        /// <summary>
        /// 外卖订单号
        /// </summary>
        public string FOrderBillNo
        {
            get;
            set;
        }

        /// <summary>
        /// POS订单号
        /// </summary>
        public string FPOSBillNo
        {
            get;
            set;
        }

        /// <summary>
        /// 营业日期
        /// </summary>
        public DateTime FShopDay
        {
            get;
            set;
        }

        /// <summary>
        /// 外卖平台
        /// </summary>
        public int FSettleType
        {
            get;
            set;
        }

        /// <summary>
        /// 差异金额
        /// </summary>
        public decimal FAmount
        {
            // FAmount holds whatever the caller sets, because this type has no logic.
            get;
            set;
        }
    }
}

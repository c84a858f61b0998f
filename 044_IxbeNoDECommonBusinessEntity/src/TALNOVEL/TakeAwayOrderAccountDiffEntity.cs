/*
 * Describes one mismatch found when takeaway platform orders are reconciled against POS bills for
 * an organization and business day. Bill number, channel, settle type and amount each come in an
 * order-side and a POS-side form, so both views of the same sale sit in one record.
 */
using System;
using System.ComponentModel;

namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    /// <summary>
    /// A plain data holder with no constructor or validation: every string may be null and every
    /// number is zero until it is set.
    /// </summary>
    [Description("外卖订单对账差异记录明细信息")]
    public class TakeAwayOrderAccountDiffEntity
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
        /// 订单时间
        /// </summary>
        public DateTime FOrderTime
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
        /// 订单外卖渠道
        /// </summary>
        public string FOrderChannel
        {
            get;
            set;
        }

        /// <summary>
        /// POS外卖渠道
        /// </summary>
        public string FPOSChannel
        {
            get;
            set;
        }

        /// <summary>
        /// 外卖平台
        /// </summary>
        public int FOrderSettleType
        {
            // Settle types are ints, the same type as the settle-type constants in TakeAwayConst,
            // while channels are strings.
            get;
            set;
        }

        /// <summary>
        /// POS外卖支付方式
        /// </summary>
        public int FPOSSettleType
        {
            get;
            set;
        }

        /// <summary>
        /// 外卖订单金额
        /// </summary>
        public decimal FOrderAmount
        {
            get;
            set;
        }

        /// <summary>
        /// POS账单金额
        /// </summary>
        public decimal FPOSAmount
        {
            get;
            set;
        }

        /// <summary>
        /// 差异金额
        /// </summary>
        public decimal FAmount
        {
            // FAmount is stored, not computed. Nothing here derives it from FOrderAmount and
            // FPOSAmount, so whoever fills the record must keep the three consistent.
            get;
            set;
        }
    }
}

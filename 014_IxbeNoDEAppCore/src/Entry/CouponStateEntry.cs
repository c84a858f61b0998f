using System;

namespace IxbeNo.DE.App.Core.Entry
{
    /// <summary>
    /// 优惠券状态记录
    /// </summary>
    public class CouponStateEntry
    {
        /// <summary>
        /// 独立门店ID标识
        /// </summary>
        public long FOrgID { get; set; }
        /// <summary>
        /// 操作员ID
        /// </summary>
        public long FOperaterId { get; set; }
        /// <summary>
        /// 操作时间
        /// </summary>
        public DateTime FOpTime { get; set; }
        /// <summary>
        /// 结账单id
        /// </summary>
        public string FPOSBillId { get; set; }
        /// <summary>
        /// 结账单No
        /// </summary>
        public string FPOSBillNo { get; set; }
        /// <summary>
        /// 单据金额且单据退菜的单据金额
        /// </summary>
        public decimal FPOSBillAmt { get; set; }
        /// <summary>
        /// 卡券状态
        /// 2-卡券已赠送（将销售状态改为赠送，且状态为可用
        /// 3- 卡券占用（用于：转赠送，转赠退回，转退卡、退卡退回、转作废）
        /// 4- 卡券释放（用于：转赠送退回，转退卡退回、转退卡，转作废）
        /// 20-单据退菜退回的代金券，且结账单未退菜，且状态=待接收
        /// </summary>
        public int FCouponState { get; set; }
        /// <summary>
        /// 门店操作类型
        /// 1.新发行代金券-销售;
        /// 2-代金券赠送;
        /// 3-代金券转赠送;
        /// 4-代金券转赠退回;
        /// 5-代金券使用;
        /// 11-代金券（结账单退菜）
        /// 13-代金券退菜退回
        /// 16-代金券转转赠道
        /// </summary>
        public int FOpState { get; set; }
        /// <summary>
        /// 代金券ID
        /// </summary>
        public int FCouponId { get; set; }
        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal FDiscAmt { get; set; }
        /// <summary>
        /// 已经转赠送和转赠送退回的会员ID
        /// </summary>
        public int FGuestID { get; set; }
        /// <summary>
        /// 代金券类型
        /// </summary>
        public string FCouponKind { get; set; }
        /// <summary>
        /// 最低使用金额
        /// </summary>
        public decimal FMinOrderAmt { get; set; }
        /// <summary>
        /// 优惠项目
        /// </summary>
        public int FCouponFoodId { get; set; }
        /// <summary>
        /// 可否转赠
        /// </summary>
        public char FCanForward { get; set; }
        /// <summary>
        /// 有限期
        /// </summary>
        public DateTime FApplyEndDate { get; set; }
        /// <summary>
        /// 批量发行规则ID
        /// </summary>
        public int FBatchRuleId { get; set; }
        /// <summary>
        /// 已经转赠送的来源会员ID
        /// </summary>
        public int ForwardFromGuestId { get; set; }
        /// <summary>
        /// 操作方式来源
        /// </summary>
        public string FOpSourceType { get; set; }
        /// <summary>
        /// 微信公众号名称
        /// </summary>
        public string FWechatPublicName { get; set; }
        /// <summary>
        /// 微信公众号APPID
        /// </summary>
        public string FWechatPublicAPPID { get; set; }


    }
}

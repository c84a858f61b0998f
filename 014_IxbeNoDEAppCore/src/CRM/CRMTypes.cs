using System.Collections.Generic;

namespace IxbeNo.DE.App.Core.CRM
{
    /// <summary>
    /// 查卡方式（FCardIdType，与 CardIdentify.idType 一致）：1 卡内码，2 卡号，3 三方ID，4 会员二维码（按解析出的三方ID查）
    /// </summary>
    public enum filterEnum
    {
        GuestCardId = 1,
        GuestCardNumber = 2,
        ThirdId = 3,
        QRId = 4
    }

    /// <summary>
    /// 会员卡状态值：单据状态 C 已审核，禁用、挂失、冻结状态 B 为是
    /// </summary>
    public static class CRMConst
    {
        public const string DocumentStatus_C = "C";
        public const string ForbidStatus_B = "B";
        public const string RptLostStatus_B = "B";
        public const string FreezeStatus_B = "B";
    }

    /// <summary>
    /// 折扣类别（FDISCKIND）：1、2 按菜品，3 整单折扣比率，4 随机折扣
    /// </summary>
    public enum DiscKind
    {
        DiscByBill = 1,
        DiscByFood = 2,
        Rate = 3,
        Random = 4
    }

    /// <summary>
    /// 收款分类（FPayType）：49 会员卡余额，55 会员积分
    /// </summary>
    public enum CRMPayType
    {
        CardBalance = 49,
        CardCurrency = 55
    }

    /// <summary>
    /// 结算类别（FSettleCategory）：49 会员卡
    /// </summary>
    public enum CRMBalType
    {
        Card = 49
    }

    /// <summary>
    /// 会员卡客户类型：3 企业客户
    /// </summary>
    public enum MemberCardCusType
    {
        EnterpriseCustomer = 3
    }

    /// <summary>
    /// 会员开通结果的微信消息类型（itype）
    /// </summary>
    public enum MessageType
    {
        NoticeSuccess = 24,
        NoticeFail = 25
    }

    /// <summary>
    /// 操作来源（FOpSourceType）：1 POS
    /// </summary>
    public enum OpSourceType
    {
        POS = 1
    }

    /// <summary>
    /// 来源单据类型（FSourceBillType）：1 POS临时储值
    /// </summary>
    public enum CRMSourceBillType
    {
        TempRecharge = 1
    }

    /// <summary>
    /// 储值卡操作类型（FOPERATIONTYPE）
    /// </summary>
    public enum CRMStoredValue
    {
        Charge = 1,
        Consume = 2
    }

    /// <summary>
    /// 收费类型（FCHARGEDSOURCE）
    /// </summary>
    public enum CRMChargeSource
    {
        Undefined = 0
    }

    /// <summary>
    /// 资金方向（FDirectionId）：1 转入，2 转出
    /// </summary>
    public enum CRMChargeCardDirection
    {
        In = 1,
        Out = 2
    }

    /// <summary>
    /// 券的领取方式（RecCprIssue）：1 单张，2 多张
    /// </summary>
    public enum RecYY
    {
        RecSingle = 1,
        RecMul = 2
    }

    /// <summary>
    /// 金额保留的小数位
    /// </summary>
    public static class ComLangDesignationData
    {
        public const int NonNegative = 2;
    }

    /// <summary>
    /// 活动赠券（消费时随单下发的券）
    /// </summary>
    public class CouponMessage
    {
        public long FMemberCouponId { get; set; }
        public string FNumber { get; set; }
        public string CouponNumber { get; set; }
        public int RecCprIssue { get; set; }
    }

    /// <summary>
    /// 问卷奖励
    /// </summary>
    public class QuestionnaireMessage
    {
        public string FQuestPaperID { get; set; }
    }

    /// <summary>
    /// 储值/消费入账结果：入账的流水及随之发放的券号
    /// </summary>
    public class ChargeCardResultInfo
    {
        public ChargeCardResultInfo()
        {
            CouponNumber = new List<string>();
        }

        public object FJournal { get; set; }
        public List<string> CouponNumber { get; set; }
    }
}

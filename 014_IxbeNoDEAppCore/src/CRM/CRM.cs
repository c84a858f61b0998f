/*
 * Holds CRM enums for card deduction order, coupon rule references, card journal kinds and guest
 * gender, plus plain settings structs for deduction and freeze.
 */
namespace IxbeNo.DE.App.Core.CRM
{
    public enum CARDBALANCEDEDUCTTYPE
    {
        PRINCIPALFIRST,
        PRESENTFIRST,
        PRINCIPALONLY,
        PRESENTONLY,
        MEANWHILE
    }

    public enum COUPONRULEREFTYPE
    {
        NONE,
        ONLINECRM,
        RECHARGEPREF,
        GIVECOUPON,
        /// <summary>优惠券领用方案引用。</summary>
        REFTYPE_SCHEME,
        /// <summary>充值方案引用（即充值优惠）。</summary>
        RECHARGE = RECHARGEPREF,
        /// <summary>
        /// The explicit 9 leaves 5 to 8 unnamed, and REFTYPE_SCHEME gets 4 by counting on from
        /// GIVECOUPON.
        /// </summary>
        OTHER = 9
    }

    public struct CardBalanceDeduct
    {
        public CARDBALANCEDEDUCTTYPE deductType;

        public int principalAmtPercent;

        public int presentAmtPercent;
    }

    public enum CardJournalType
    {
        CRM_ConsumeCard,
        CRM_StoreCard,
        CRM_UseConvertIntegral
    }

    public struct CardStoreFreezePara
    {
        public bool FIsFreeze;

        public decimal StoreFreezeRate;

        public int StoreFreezeNum;
    }

    public enum GuestGender
    {
        MALE,
        FEMALE,
        Unknown,
        Gender
    }
}

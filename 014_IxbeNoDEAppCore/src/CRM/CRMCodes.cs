/*
 * Collects the numeric codes that the member, consumption, write-off and stored-value transfer
 * services use for errors, plus one parameter-error message and the card identification channel.
 */
namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 会员业务抛出的错误码（MessageHelper 的编码），以及会员开通结果码（0 成功，-1 失败须通知）
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// These two are literal values; every other member takes a MessageHelper constant, fixed
        /// into this type when it is compiled.
        /// </summary>
        Success = 0,
        FailNotice = -1,
        CardCodeNotExist = MessageHelper.ERROR_MEMBERNOTFOUND,
        BillAllreadyCancel = MessageHelper.ERROR_POSFLOWALREADYWRITEOFF,
        OrgNoneAuthorized = MessageHelper.ERROR_MEMBERSHIPNOTALLOWED,
        ScorePayButScoreZero = MessageHelper.ERROR_SCOREPARA
    }

    /// <summary>
    /// 会员消费、冲销的错误码（MessageHelper 的编码）
    /// </summary>
    public enum BussException
    {
        CRM_PARAM_ERROR = MessageHelper.ERROR_INVALIDPARAMS,
        /// <summary>
        /// Shares its value with ErrorCode.CardCodeNotExist and
        /// ResponseCodes.GuestCardDoesNotExistOrHasBeenLost, so all three test the same code.
        /// </summary>
        CRM_PARAM_CARD_UNFOUND = MessageHelper.ERROR_MEMBERNOTFOUND,
        CRM_PARAM_POSFLOWID_EXISTS = MessageHelper.ERROR_POSFLOWISEXISTS,
        CRM_OP_SAVE_DB_ERROR = MessageHelper.ERROR_ACCOUNTCHANGED,
        CRM_PARAM_POSFLOWID_PROCESSING = MessageHelper.ERROR_BILLPROCESSING,
        CRM_PARAM_POSFLOWID_NULL = MessageHelper.ERROR_FLOWIDISNULL
    }

    /// <summary>
    /// 储值卡转账的错误码（MessageHelper 的编码）
    /// </summary>
    public static class ResponseCodes
    {
        /// <summary>
        /// Declared as int constants rather than enum members, so they compare with integer codes
        /// without a cast.
        /// </summary>
        public const int ParamEmptyError = MessageHelper.ERROR_INVALIDPARAMS;
        public const int GuestCardDoesNotExistOrHasBeenLost = MessageHelper.ERROR_MEMBERNOTFOUND;
        public const int PledgeAccountBalanceInsufficient = MessageHelper.ERROR_PLEDGEINSUFFICIENT;
        public const int StoredValueAccountBalance = MessageHelper.ERROR_PRINCIPALINSUFFICIENT;
    }

    /// <summary>
    /// 异常提示
    /// </summary>
    public static class AppExceptionCode
    {
        public const string PassingParamsError_Msg = "参数错误。";
    }

    /// <summary>
    /// 会员卡的识别方式（CardIdentify.idType）：1 卡内码
    /// </summary>
    public static class ESCardChannel
    {
        public const int InnerId = 1;
    }
}

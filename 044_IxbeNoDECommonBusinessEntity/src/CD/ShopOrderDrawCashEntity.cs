namespace IxbeNo.DE.Common.BusinessEntity.CD
{
    /// <summary>
    /// Request to withdraw cash from one store account; FAccountType picks which account of the
    /// store.
    /// </summary>
    public class ShopOrderDrawCashEntity
    {
        /// <summary>
        /// 组织编号
        /// </summary>
        public int FOrgId { get; set; }
        /// <summary>
        /// 门店编号
        /// </summary>
        public int FDeptId { get; set; }
        /// <summary>
        /// 账户类型
        /// </summary>
        public int FAccountType { get; set; }
        /// <summary>
        /// 申请提现金额
        /// </summary>
        public decimal FDrawAmount { get; set; }

    }

    /// <summary>
    /// Check result for a withdrawal; FFailCode takes a value of FailCode and FFailReason the text
    /// of the same-named member of FailReason.
    /// </summary>
    public class ShopOrderDrawCashAllow
    {
        /// <summary>
        /// 组织编号
        /// </summary>
        public int FOrgId { get; set; }
        /// <summary>
        /// 门店编号
        /// </summary>
        public int FDeptId { get; set; }
        /// <summary>
        /// 是否允许提现
        /// </summary>
        public bool FIsAllow { get; set; }
        /// <summary>
        /// 失败原因编号
        /// </summary>
        public int FFailCode { get; set; }
        /// <summary>
        /// 失败原因
        /// </summary>
        public string FFailReason { get; set; }
    }

    /// <summary>
    /// 原因类型
    /// </summary>
    public class FailCode
    {
        /// <summary>
        /// Withdrawal result codes, 0 for success and 1 to 7 for each refusal. These are public
        /// static fields, not const, so any code can reassign them.
        /// </summary>
        public FailCode()
        {
        }

        /// <summary>
        /// 成功
        /// </summary>
        public static int Success = 0;
        /// <summary>
        /// 门店不允许提现
        /// </summary>
        public static int NoAllow = 1;
        /// <summary>
        /// 超出提现最大金额
        /// </summary>
        public static int MoreTopAmount = 2;
        /// <summary>
        /// 低于提现最低金额
        /// </summary>
        public static int LowerBottomAmount = 3;
        /// <summary>
        /// 提现超出提现周期的提现次数
        /// </summary>
        public static int MoreCycle = 4;
        /// <summary>
        /// 余额不足
        /// </summary>
        public static int BalanceNotEnough = 5;
        /// <summary>
        /// 账户不存在
        /// </summary>
        public static int NotFoundAccount = 6;
        /// <summary>
        /// 账户设置不存在
        /// </summary>
        public static int NotFoundAccountSetup = 7;

    }
    /// <summary>
    /// 失败原因文本
    /// </summary>
    public class FailReason
    {
        /// <summary>
        /// Texts that pair by member name with FailCode; keep both classes in step when adding a
        /// reason. Like FailCode these are static fields that can be reassigned.
        /// </summary>
        public FailReason()
        {
        }

        /// <summary>
        /// 允许提现
        /// </summary>
        public static string Success = "允许提现";
        /// <summary>
        /// 该门店账户不允许提现
        /// </summary>
        public static string NoAllow = "该门店订货账户不允许提现";
        /// <summary>
        /// 提现金额超出提现最高限额
        /// </summary>
        public static string MoreTopAmount = "提现金额超出提现最高限额";
        /// <summary>
        /// 提现金额低于提现最低限额
        /// </summary>
        public static string LowerBottomAmount = "提现金额低于提现最低限额";
        /// <summary>
        /// 提现周期内，提现次数已用完
        /// </summary>
        public static string MoreCycle = "提现周期内，提现次数已用完";
        /// <summary>
        /// 门店账户余额不足
        /// </summary>
        public static string BalanceNotEnough = "门店订货账户余额不足";
        /// <summary>
        /// 不存在该门店账户
        /// </summary>
        public static string NotFoundAccount = "不存在门店订货账户";
        /// <summary>
        /// 不存在账户设置
        /// </summary>
        public static string NotFoundAccountSetup = "不存在门店订货账户设置";

    }
}

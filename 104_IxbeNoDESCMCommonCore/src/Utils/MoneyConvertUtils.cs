using System;

namespace IxbeNo.DE.SCM.Common.Core.Utils
{
    /// <summary>
    /// 金额“分”与“元”的转换工具
    /// </summary>
    public static class MoneyConvertUtils
    {
        /// <summary>
        /// “元”转换为“分”
        /// </summary>
        /// <param name="amount">以“元”为单位的金额</param>
        /// <returns>以“分”为单位的金额</returns>
        public static int YuanToFen(decimal amount)
        {
            // 构造成decimal类型然后乘以100
            return Convert.ToInt32((amount * 100).ToString("g0")); // 格式 g0 去掉小数点后的0
        }

        /// <summary>
        /// “分”转换为“元”
        /// </summary>
        /// <param name="amount">以“分”为单位的金额</param>
        /// <returns>以“元”为单位的金额</returns>
        public static decimal FenToYuan(int amount)
        {
            // Example: 1234 fen gives 12.34 yuan.
            return Convert.ToDecimal(amount) / 100; // 分 除以 100 则为 元
        }
    }
}

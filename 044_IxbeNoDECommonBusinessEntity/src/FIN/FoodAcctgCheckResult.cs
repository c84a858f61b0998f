using System;
using System.Collections.Generic;

namespace IxbeNo.DE.Common.BusinessEntity.FIN
{
    /// <summary>
    /// 餐饮会计档核算检查结果
    /// </summary>
    [Serializable]
    public class FoodAcctgCheckResult
    {
        /// <summary>
        /// 检查项
        /// </summary>
        public int CheckItem { get; set; }

        /// <summary>
        /// 会计档ID
        /// </summary>
        public int AcctgId { get; set; }

        /// <summary>
        /// 单据检查结果
        /// </summary>
        public string BillCheckResult { get; set; }

        /// <summary>
        /// 具体错误信息
        /// </summary>
        public List<FoodAcctgErrorInfo> ShowReslut { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 检查结果
        /// </summary>
        public FoodAcctgCheckResultEnum CheckResult { get; set; }
    }
}

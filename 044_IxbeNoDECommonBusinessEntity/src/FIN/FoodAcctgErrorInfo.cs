using System;

namespace IxbeNo.DE.Common.BusinessEntity.FIN
{
    /// <summary>
    /// 餐饮会计档核算检查结果信息
    /// </summary>
    [Serializable]
    public class FoodAcctgErrorInfo
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="billNO">单据编码</param>
        /// <param name="remarks">检查备注</param>
        public FoodAcctgErrorInfo(string billNO, string remarks)
        {
            // The constructor is the only place both values are set together, so every error entry
            // carries a bill number and a remark.
            this.BillNO = billNO;
            this.Remarks = remarks;
        }

        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillNO { get; set; }

        /// <summary>
        /// 检查备注
        /// </summary>
        public string Remarks { get; set; }
    }
}

/*
 * Holds OrgId, DeptId, SettleTypeId, PayType and ReceiptAccountId, which every payment request
 * class inherits; they are set through the full constructor or one property at a time.
 */
namespace IxbeNo.DE.SCM.Common.BusinessEntity
{
    /// <summary>
    /// 构造必传公共参数
    /// </summary>
    public class BaseReqParameter
    {
        public BaseReqParameter()
        {

        }

        /// <summary>
        /// Copies the arguments as given, with no validation.
        /// </summary>
        public BaseReqParameter(long orgId, long deptId, int settleTypeId, int payType, int receiptAccountId)
        {
            this.OrgId = orgId;
            this.DeptId = deptId;
            this.SettleTypeId = settleTypeId;
            this.PayType = payType;
            this.ReceiptAccountId = receiptAccountId;
        }

        public long OrgId { get; set; }

        public long DeptId { get; set; }

        public int SettleTypeId { get; set; }

        public int PayType { get; set; }

        public int ReceiptAccountId { get; set; }

    }
}

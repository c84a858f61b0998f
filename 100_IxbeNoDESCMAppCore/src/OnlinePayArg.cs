/*
 * Holds the inputs of an online payment request as plain settable properties; nothing here
 * validates or fills them.
 */
namespace IxbeNo.DE.SCM.App.Core
{
    public class OnlinePayArg
    {
        public long FOrgId { get;set; }
        public long FDeptId { get; set; }
        public string FFormId { get; set; }
        public long FSrcBillId { get; set; }

        /// <summary>
        /// Stored as a plain int, not as ReqPayType.
        /// </summary>
        public int FPayType { get; set; }
        public decimal FPayAmount { get; set; }

        public string FOperateSystem { get; set; }
        public string FMobileAppType { get; set; }
    }
}

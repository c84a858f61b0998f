/*
 * Wraps one bill download reply: an id, the ELMBills result, a message and a TakeAWayBillError.
 */
namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    [System.ComponentModel.Description("下载的饿了么账单信息")]
    public class ELMBillRecInfo
    {
        public string id { get; set; }
        public ELMBills result { get; set; }
        public string msg { get; set; }
        public TakeAWayBillError error { get; set; }
    }
}

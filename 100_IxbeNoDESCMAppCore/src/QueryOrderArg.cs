/*
 * Declares order query arguments and the payment request kinds as plain data without behaviour.
 */
namespace IxbeNo.DE.SCM.App.Core
{
    //查询
    public class QueryOrderArg
    {
        public long FOrgId { get;set; }
        public long FDeptId { get; set; }

        public string FMerOrderId { get; set; }
    }

    /// <summary>
    /// With no explicit values, the members are numbered 0, 1 and 2 in declaration order.
    /// </summary>
    public enum ReqPayType
    {
        WXH5, 
        AliH5,
        WXPublic
    }
}

/*
 * Property holders for a remote order reply: a code, message, server time, and a result carrying
 * order status and actual delivery date.
 */
namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    public class RemoteObject
    {
        public string Code { set; get; }
        public string Msg { set; get; }
        public string ServerTime { set; get; }
        public OrderDetails Result { set; get; }
    }
    public class OrderDetails
    {
        public string OrderStatus { set; get; }
        public string ActualDeliveryDate { set; get; }
    }
}

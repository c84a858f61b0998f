namespace IxbeNo.DE.App.SCM.ServicePlugIn
{
    /// <summary>
    /// 微订接口的请求体：所发数据放在 data 中（PurchaseOrderService 推送采购订单时序列化）。
    /// </summary>
    public class k<T>
    {
        public k(T data)
        {
            this.data = data;
        }

        public T data { get; set; }
    }
}

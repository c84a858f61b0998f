/*
 * Request and response shapes for the supply platform's sales order calls, serialised with
 * Json.NET. An upload nests order, then shops, then products. Every response derives from
 * ShXsddRtModel and adds a data member whose shape depends on the call: an untyped object for the
 * query, a list of orders for sent quantities, and a single refund bill for refund quantities.
 */
using System.Collections.Generic;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// 蜀海销售订单上传（platformApi/v1/order/sale/receive）的请求
    /// </summary>
    public class UploadShXsddModel
    {
        public string ent { get; set; }
        public string productType { get; set; }
        public string customerOrderId { get; set; }
        public string bizType { get; set; }
        /// <summary>
        /// Each shop carries its own delivery date and product list, so one upload can cover
        /// several shops.
        /// </summary>
        public List<UploadShXsddModelItem> shops { get; set; }
    }

    /// <summary>
    /// 上传的一个门店：门店编码、送货日期与商品
    /// </summary>
    public class UploadShXsddModelItem
    {
        public string shopCode { get; set; }
        public string deliveryDate { get; set; }
        public List<UploadShXsddModelItemItem> products { get; set; }
    }

    /// <summary>
    /// 上传的一个商品：商品编码（即物料编码）、数量与规格（单位名称）
    /// </summary>
    public class UploadShXsddModelItemItem
    {
        public string productId { get; set; }
        /// <summary>
        /// The quantity is a whole number, unlike the response models, which return quantities as
        /// strings.
        /// </summary>
        public int quantity { get; set; }
        public string spec { get; set; }
    }

    /// <summary>
    /// 蜀海接口的应答：status 200 成功，message 平台的说明
    /// </summary>
    public class ShXsddRtModel
    {
        public int status { get; set; }
        public string message { get; set; }
    }

    /// <summary>
    /// 蜀海销售订单查询的应答：查到时 data 为订单数组，查不到时为文本
    /// </summary>
    public class QueryShXsddModel : ShXsddRtModel
    {
        /// <summary>
        /// Typed as object because the platform sends an array when orders are found and plain text
        /// when they are not, so callers must check the runtime shape before using it.
        /// </summary>
        public object data { get; set; }
    }

    /// <summary>
    /// 蜀海销售订单实发数量的应答：data 为订单列表，每张订单带门店
    /// </summary>
    public class SaleOrderSendQtyRecModel : ShXsddRtModel
    {
        /// <summary>
        /// A list here, while SaleRefundQtyRecModel.data is a single object; the two responses
        /// cannot share one data type.
        /// </summary>
        public List<SaleOrderSendQtyRecData> data { get; set; }
    }

    public class SaleOrderSendQtyRecData
    {
        public List<SaleOrderShopsModel> shops { get; set; }
    }

    /// <summary>
    /// 蜀海退货单数量的应答：data 为一张退货单，带门店
    /// </summary>
    public class SaleRefundQtyRecModel : ShXsddRtModel
    {
        public SaleRefundQtyRecData data { get; set; }
    }

    public class SaleRefundQtyRecData
    {
        public List<SaleRefundShopsModel> shops { get; set; }
    }
}

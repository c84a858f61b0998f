namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    /// <summary>
    /// Fixed codes shared by the takeaway download and reconciliation code, kept per platform in
    /// pairs so each Meituan value has an Ele.me counterpart.
    /// </summary>
    public class TakeAwayConst
    {
        /// <summary>
        /// 结算类型
        /// </summary>
        public const int MTSettleType = 80005;//美团
        /// <summary>
        /// Settlement type IDs are ints while bill, order type and channel IDs are strings, so they
        /// are compared against different kinds of fields.
        /// </summary>
        public const int ELMSettleType = 80006;//饿了么
        /// <summary>
        /// 单据类型
        /// </summary>
        public const string MTBillType = "5b4d8bd80eb550"; //美团
        public const string ElMBillType = "5b4d8c2c0eb59c"; //饿了么

        /// <summary>
        /// 外卖订单类型
        /// </summary>
        public const string MTOrderType = "5c1a3d06fe8639";  //美团

        public const string ELMOrderType = "5c260aa9af181a"; //饿了么

        /// <summary>
        /// 渠道
        /// </summary>
        public const string MTTakeAwayChannel = "5b50005e224e49"; //美团外卖

        public const string ELMTakeAwayChannel = "5b500033224e47"; //饿了么外卖

        /// <summary>
        /// 参数--饿了么
        /// </summary>
        // 表头
        public const string ELMHeadOrderAPI = "eleme.finance.queryHeadOrders";

        // 表身
        public const string ELMBranchOrderAPI = "eleme.finance.queryBranchOrders";

        /// <summary>
        /// Relative paths, joined to a server address such as ServerUrl or the account's own server
        /// URL.
        /// </summary>
        public const string ThirdPlatAPI = "thirdorderapi/thirdpos/getwebapi"; //第三方平台(饿了么、美团等)外卖路径
        public const string ThirdPlatAPI_GetOrders = "thirdorderapi/thirdpos/getorders"; //获取第三方平台外卖单地址
        
        /// <summary>
        /// Page size for order download requests, so a day with more orders needs several requests.
        /// </summary>
        public const int limit = 100;
        public const string RefType = "getHisOrderList";

        public const string ServerUrl = "http://pay.example"; //服务器地址默认
        public const string KDZLTakeout_API = "takeout/zlController/takeout.action"; // 智龙 外卖平台
        
        /// <summary>
        /// 订单状态：待付款（0） 已经付款下单（1） 已出单（14） 订单完成(实收) 订单取消 9 手机取消 16 智龙（ORDER_CHECKOUT）
        /// </summary>
        public const string OrderStatus = "ORDER_CHECKOUT";
    }
}

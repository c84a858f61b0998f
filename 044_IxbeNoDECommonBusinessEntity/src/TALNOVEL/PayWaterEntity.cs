using System.Collections.Generic;

namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    /// <summary>
    /// 支付流水
    /// </summary>
    [System.ComponentModel.Description("支付流水实体")]
    public class PayWaterEntity
    {
        /// <summary>
        /// 返回代码 
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 当前页码 
        /// 仅当reqType为Q时有效
        /// </summary>
        public int pageno { get; set; }
        /// <summary>
        /// 本页数据行数量
        /// 仅当reqType为Q时有效
        /// </summary>
        public int datacount { get; set; }
        /// <summary>
        /// 总页数
        /// 仅当reqType为Q时有效
        /// </summary>
        public int pageMax { get; set; }
        /// <summary>
        /// 返回的信息
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// 查询返回的交易总数
        /// 仅当reqType为Q时有效
        /// </summary>
        public int dataSumCount { get; set; }
        /// <summary>
        /// 请求类型Q查询,A对账,SJ查询实时数据并对账
        /// </summary>
        public string reqType { get; set; }
        /// <summary>
        /// 公司ID
        /// </summary>
        public int forgid { get; set; }
        /// <summary>
        /// 营业日yyyyMMdd
        /// </summary>
        public string billdate { get; set; }
        /// <summary>
        /// 支付方式（支付账户Id)
        /// </summary>
        public int aymentAccountId { get; set; }
        /// <summary>
        /// 结算方式
        /// </summary>
        public int jsfsid { get; set; }
        /// <summary>
        /// 交易明细
        /// </summary>
        public List<PayWaterEntityItem> payDataList { get; set; }

        /// <summary>
        /// The list is created here so payDataList starts empty, not null, even when a response has
        /// no rows.
        /// </summary>
        public PayWaterEntity()
        {
            // A deserializer may still overwrite this with null.
            payDataList = new List<PayWaterEntityItem>();
        }
    }


    /// <summary>
    /// One payment transaction; amounts are decimal while the fee ratio FPoundagePer stays a
    /// string.
    /// </summary>
    public class PayWaterEntityItem
    {
        /// <summary>
        /// 支付时间
        /// </summary>
        public string FPayTime { get; set; }
        /// <summary>
        /// POS订单号
        /// </summary>
        public string FOut_trade_no { get; set; }
        /// <summary>
        /// 支付单号（支付宝交易号）
        /// </summary>
        public string FTrade_no { get; set; }
        /// <summary>
        /// 菜品名称
        /// </summary>
        public string FFoodName { get; set; }
        /// <summary>
        /// 菜品数据
        /// </summary>
        public string FFoodData { get; set; }
        /// <summary>
        /// 支付被扫设备编号
        /// </summary>
        public string FDeviceID { get; set; }
        /// <summary>
        /// 设备名称
        /// </summary>
        public string FDevice_Name { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public string FOperator { get; set; }
        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal FBillAmt { get; set; }
        /// <summary>
        /// 交易金额
        /// </summary>
        public decimal FBusinessAmt { get; set; }
        /// <summary>
        /// 金额立减优惠
        /// </summary>
        public decimal FRedAmt { get; set; }
        /// <summary>
        /// 代金券优惠总金额
        /// </summary>
        public decimal FVoucherAmt { get; set; }
        /// <summary>
        /// 手续费比例
        /// </summary>
        public string FPoundagePer { get; set; }
        /// <summary>
        /// 手续费
        /// </summary>
        public decimal FServiceAmt { get; set; }
        /// <summary>
        /// 收款金额
        /// </summary>
        public decimal FBusinessRevAmt { get; set; }
        /// <summary>
        /// 退款订单号
        /// </summary>
        public string FReOut_trade_no { get; set; }
        /// <summary>
        /// 退款交易流水号
        /// </summary>
        public string FReTrade_no { get; set; }
        /// <summary>
        /// 退款金额
        /// </summary>
        public decimal FReAmt { get; set; }
        /// <summary>
        /// 渠道商户编号
        /// </summary>
        public string FChannelMerId { get; set; }
        /// <summary>
        /// 子商户编号
        /// </summary>
        public string FChannelMerSubId { get; set; }
        /// <summary>
        /// 业务类型标识，HIS：就诊业务
        /// </summary>
        public string BizType { get; set; }

    }
}

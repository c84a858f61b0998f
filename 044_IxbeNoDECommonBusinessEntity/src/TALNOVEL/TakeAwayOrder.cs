using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    /// <summary>
    /// Field names are lower case to match the keys in the platform's order data, so renaming one
    /// breaks the mapping.
    /// </summary>
    [Description("外卖订单信息")]
    public class TakeAwayOrder
    {
        /// <summary>
        /// 创建组织ID
        /// </summary>
        public long FOrgID { get; set; }
        /// <summary>
        /// 订单业务日期
        /// </summary>
        public DateTime FDate { get; set; }

        /// <summary>
        /// 外卖订单号
        /// </summary>
        public string outorderid { get; set; }

        /// <summary>
        /// pos订单的三方Id，与线下单号关联一致
        /// </summary>
        public string cashoid { get; set; }

        /// <summary>
        /// 订单状态(1:已下单,10: 确认订单/预约成功,30: 已发货/配送中,80: 订单生成,90:已完成(已收用户餐费),100: 订单已全部退款,110: 部分商品退款)
        /// </summary>
        public int orderstatus { get; set; }

        /// <summary>
        /// 下单时间 格式 "2013-07-31 10:44:00"
        /// </summary>
        public string createtime { get; set; }

        /// <summary>
        /// 订单总应收价格
        /// </summary>
        public decimal totalprice { get; set; }

        /// <summary>
        /// 实收金额(扣除，商户承担部分补贴，配送费) 
        /// </summary>
        public decimal end_price { get; set; }

        /// <summary>
        /// 客户餐费，若无则返回订单总应收价格 
        /// </summary>
        public decimal customerprice { get; set; }

        /// <summary>
        /// 就餐人数
        /// </summary>
        public int dinners_number { get; set; }

        /// <summary>
        /// 客户姓名 
        /// </summary>
        public string contact { get; set; }

        /// <summary>
        /// 客户电话 
        /// </summary>
        public string mobile { get; set; }

        /// <summary>
        /// 客户地址  
        /// </summary>
        public string address { get; set; }

        /// <summary>
        /// 菜品原价格(含折扣)  
        /// </summary>
        public decimal dish_total_price { get; set; }

        /// <summary>
        /// 店铺抽佣(例如：佣金比例10%，这里返回0.1) 
        /// </summary>
        public decimal shop_rate { get; set; }

        /// <summary>
        /// 平台补贴
        /// </summary>
        public decimal platform_rate { get; set; }

        /// <summary>
        /// 商户调整（调整为负数) 
        /// </summary>
        public decimal service_money { get; set; }

        /// <summary>
        /// 退款金额
        /// </summary>
        public decimal refund_price { get; set; }

        /// <summary>
        /// 订单菜品明细
        /// </summary>
        public List<TakeAwayOrderEntity> items { get; set; }
    }
}

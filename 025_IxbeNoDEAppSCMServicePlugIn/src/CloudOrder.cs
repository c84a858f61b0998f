/*
 * Holds one purchase order as a supplier contact phone, an order header and a list of detail rows.
 * The constructor creates an empty detail list so rows can be added right away, and Test builds a
 * throwaway object with the Chinese labels of the header and detail fields.
 */
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using System.Collections.Generic;

namespace IxbeNo.DE.App.SCM.ServicePlugIn
{
    public class CloudOrder
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CloudOrder()
        {
            // orderDetails starts empty rather than null, though its public setter can still
            // replace it.
            orderDetails = new List<t_scm_purchaseorderdetail>();
        }
        //订单部分
        /// <summary>
        /// 供应商联系电话
        /// </summary>
        public string ProviderContactNum { get; set; }
        /// <summary>
        /// 订单
        /// </summary>
        public t_scm_purchaseorder order { get; set; }
        /// <summary>
        /// 订单详情列表
        /// </summary>
        public List<t_scm_purchaseorderdetail> orderDetails { get; set; }

        /// <summary>
        /// 测试表头
        /// </summary>
        public void Test()
        {
            // Each label is mapped to its own name as a string, and the object is never returned
            // or stored, so calling Test changes nothing on the instance.
            var x = new
                 {
                     供应商联系电话 = "供应商联系电话",
                     订单头 = new
                     {
                         订单流水号 = "订单流水号",
                         餐饮商户ERP产品序列号 = "餐饮商户ERP产品序列号",
                         供应商商户ID = "供应商商户ID",
                         订单编号 = "订单编号",
                         采购组织名称 = "采购组织名称",
                         订单日期 = "订单日期",
                         最早送货日期 = "最早送货日期",
                         餐饮联系人 = "餐饮联系人",
                         采购联系人 = "采购联系人",
                         采购联系电话 = "采购联系电话",
                         门店地址 = "门店地址",
                         订单状态 = "订单状态",
                         ERP服务器地址 = "ERP服务器地址"
                     },
                     订单详情列表 = new List<object>()
                     {
                         new {
                         订单明细编号 = "订单明细编号",
                         订单流水号 = "订单流水号" ,
                         物料ID = "物料ID" ,
                         物料名称 = "物料名称" ,
                         规格 = "规格" ,
                         单位 = "单位" ,
                         单价 = "单价" ,
                         数量 = "数量" ,
                         金额 = "金额"
                         }
                     }

                 };
        }
    }
}

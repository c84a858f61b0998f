using System;

namespace IxbeNo.DE.Common.BusinessEntity
{
    /// <summary>
    /// A food sales list handed to the supply-chain services: its log row records the source bill,
    /// and lists with the same shop day, bill type and bill mark are pushed together.
    /// </summary>
    public class FoodSalesBill
    {
        /// <summary>
        /// 源单内码
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 源单编号
        /// </summary>
        public string BillNO { get; set; }

        /// <summary>
        /// 源单单据类型
        /// </summary>
        public string BillTypeId { get; set; }

        /// <summary>
        /// 餐厅组织ID
        /// </summary>
        public long OrgId { get; set; }

        /// <summary>
        /// 营业日
        /// </summary>
        public DateTime ShopDay { get; set; }

        /// <summary>
        /// 单据标识
        /// </summary>
        public string BillMark { get; set; }
    }
}

using System.Collections.Generic;

namespace IxbeNo.DE.App.Core.Entry
{
    /// <summary>
    ///储值流水表
    /// </summary>
    public class CardJournalEntity
    {
        /// <summary>
        /// Starts foodDetail as an empty list so callers can add items without checking for null.
        /// </summary>
        public CardJournalEntity()
        {
            this.foodDetail = new List<CardJournalFoodEntity>();
        }
        /// <summary>
        /// 储值卡流水ID
        /// </summary>
        public long FID { get; set; }
        /// <summary>
        /// 流水单号
        /// </summary>
        public string FBILLNO { get; set; }
        /// <summary>
        /// 结账ID 可空
        /// </summary>
        public string FPOSBILLID { get; set; }
        /// <summary>
        /// 发卡门店ID
        /// </summary>
        public int FORGID { get; set; }
        /// <summary>
        /// 发卡门店名字
        /// </summary>
        public string FORGNAME { get; set; }
        /// <summary>
        /// 业务类型(付款、充值、退款、退充值)
        /// </summary>
        public string FOPTYPE { get; set; }
        /// <summary>
        /// 卡号
        /// </summary>
        public string  FCARDNUMBER { get; set; }
        /// <summary>
        /// 业务时间
        /// </summary>
        public string FDATE { get; set; }
        /// <summary>
        /// 结账金额（充值、退充值的时候为空）
        /// </summary>
        public decimal FPOSBILLAMT { get; set; }
        /// <summary>
        /// 消费金额（充值、退充值的时候为空）
        /// </summary>
        public decimal FCONSUMEAMOUNT { get; set; }
        /// <summary>
        /// 流向
        /// </summary>
        public string FDIRECTIONID { get; set; }
        /// <summary>
        /// 菜品明细消费
        /// </summary>
        public List<CardJournalFoodEntity> foodDetail { get; set; }


    }
    /// <summary>
    /// 储值流水（菜品明细）
    /// </summary>
    public class CardJournalFoodEntity
    {
        /// <summary>
        /// 结账单ID
        /// </summary>
        public string FPosBillId { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public int FOrgId { get; set; }
        /// <summary>
        /// 餐厅名字
        /// </summary>
        public string FOrgName { get; set; }
        /// <summary>
        /// 消费金额
        /// </summary>
        public decimal FConsumeAmount { get; set; }
        /// <summary>
        /// 菜品ID
        /// </summary>
        public int FoodId { get; set; }
        /// <summary>
        /// 菜品编码
        /// </summary>
        public string FoodNo { get; set; }
        /// <summary>
        /// 菜品名称
        /// </summary>
        public string FoodName { get; set; }
        /// <summary>
        /// 菜品单品金额
        /// </summary>
        public decimal FAmt { get; set; }
        /// <summary>
        /// 菜品单品数量
        /// </summary>
        public decimal FQty { get; set; }

    }
}

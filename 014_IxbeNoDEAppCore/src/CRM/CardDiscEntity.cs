using System;

namespace IxbeNo.DE.App.Core.CRM
{
    /// <summary>
    /// 用于WebApi接收打折请求的实体类
    /// </summary>
    public class CardDiscEntity
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CardDiscEntity()
        {
            // HasRate starts false, so a request asks for no rate regeneration unless the caller
            // sets it.
            this.HasRate = false;
        }

        /// <summary>
        /// 是否重新生成折扣率
        /// </summary>
        public bool HasRate { get; set; }

        /// <summary>
        /// 业务操作类型 1-入座|2-菜品折扣|3-整单折扣|4-整单打折率|5-整单免单
        /// </summary>
        public int FDiscKind { get; set; }

        /// <summary>
        /// 业务组织ID
        /// </summary>
        public int FOrgId { get; set; }
        /// <summary>
        /// 营业日
        /// </summary>
        public DateTime FShopDay { get; set; }
        /// <summary>
        /// 会员卡（类型）ID
        /// </summary>
        public string FGuestCardType { get; set; }
        /// <summary>
        /// 会员卡等级ID
        /// </summary>
        public string FGuestLevelId { get; set; }
        /// <summary>
        /// 折扣方案ID
        /// </summary>
        public int FDiscPrefSchemeID { get; set; }
        /// <summary>
        /// 折扣类型 ：0-普通折扣|1-会员折扣|2-新会员折扣
        /// </summary>
        public int FDiscStyle { get; set; }
        /// <summary>
        /// 折扣率
        /// </summary>
        public decimal FDiscRate { get; set; }

        /// <summary>
        /// 折扣信息
        /// </summary>
        public object FDiscInfo { get; set; }
    }

    /// <summary>
    /// Per-dish discount line; its fields are public so serializers and callers can set them
    /// directly.
    /// </summary>
    public class FoodDiscEntity
    {
        public int FExpFoodId;

        public string FNumber;

        public int FDiscStyle;

        public decimal FDiscRate;

        public decimal FAmt;

        public int FQty;


        /// <summary>
        /// The parameterless constructor lets a deserializer create instances before filling
        /// fields.
        /// </summary>
        public FoodDiscEntity()
        { }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="expfoodId">菜品id</param>
        /// <param name="foodNo">菜品编码</param>
        /// <param name="discStyle">折扣方案类型</param>
        /// <param name="discRate">折扣</param>
        /// <param name="isContainFeel">是否含服务费</param>
        /// <param name="amt">金额</param>
        /// <param name="qty">数量</param>
        public FoodDiscEntity(int expfoodId, string foodNo, int discStyle, decimal discRate,
                                int isContainFeel, decimal amt, int qty)
        {
            // isContainFeel is accepted but never stored, so service-fee inclusion is lost after
            // construction.
            this.FExpFoodId = expfoodId;
            this.FNumber = foodNo;
            this.FDiscStyle = discStyle;
            this.FDiscRate = discRate;
            this.FAmt = amt;
            this.FQty = qty;
        }
    }

    /// <summary>
    /// 收款入账类
    /// </summary>
    public class ReceiptInfo
    {
        /// <summary>
        /// 构造
        /// </summary>
        public ReceiptInfo()
        {
            // Created eagerly so callers can set top-up amounts without a null check, even on
            // receipts that are not top-ups.
            cardBalanceReceiptInfo = new CardBalanceReceiptInfo();
        }

        /// <summary>
        /// 付款方式
        /// </summary>
        public int FPayType { get; set; }

        /// <summary>
        /// 结算方式
        /// </summary>
        public int FReceiptID { get; set; }

        /// <summary>
        /// 结算金额
        /// </summary>
        public decimal FAmt { get; set; }

        /// <summary>
        /// 积分
        /// </summary>
        public int FScore { get; set; }

        /// <summary>
        /// 会员充值信息
        /// </summary>
        public CardBalanceReceiptInfo cardBalanceReceiptInfo;
    }

    /// <summary>
    /// 会员卡充值类
    /// </summary>
    public class CardBalanceReceiptInfo
    {
        /// <summary>
        /// 构造
        /// </summary>
        public CardBalanceReceiptInfo()
        {
            // Principal and present amounts start at zero, while FConsumeType and FConsumePercent
            // stay null until set.
            FPrincipalAmt = 0;
            FPresentAmt = 0;
        }

        /// <summary>
        /// 本金
        /// </summary>
        public decimal FPrincipalAmt { get; set; }

        /// <summary>
        /// 赠送本金(余额赠送)
        /// </summary>
        public decimal FPresentAmt { get; set; }

        /// <summary>
        /// 赠送方式(记次返款赠送)
        /// </summary>
        public string FConsumeType { get; set; }

        /// <summary>
        /// 赠送返款比例赠送)
        /// </summary>
        public string FConsumePercent { get; set; }
    }

    /// <summary>
    /// 单据冻结类
    /// </summary>
    public class StoreFreezeEntity
    {
        ///单据Id
        public long FID { get; set; }

        ///单据编号
        public string FBILLNO { get; set; }

        ///会员卡ID
        public string FGUESTCARDID { get; set; }

        ///冻结时间
        public DateTime FFREEZEDATETIME { get; set; }
        ///解冻时间
        public DateTime FUNFREEZEDATETIME { get; set; }

        ///门店单号
        public string FSTOREBILLNO { get; set; }

        ///门店单据Id
        public string FSTOREBILLID { get; set; }

        ///冻结状态
        public string FFREEZESTATE { get; set; }

        ///冻结本金
        public decimal FFREEZEREAL { get; set; }

        ///冻结赠送金额
        public decimal FFREEZEPRESENT { get; set; }

        ///冻结金额
        public decimal FFREEZEAMT { get; set; }

        ///解冻条件
        public string FUNFREEZECONDITION { get; set; }

        ///单据formId
        public string FFormId { get; set; }

    }

    /// <summary>
    /// 接口账号信息对象
    /// </summary>
    public class PublicInfo
    {
        /// <summary>
        /// 账号Id  
        /// </summary>
        public int FID { get; set; }
        /// <summary>
        /// 微信Id
        /// </summary>
        public string PublicId { get; set; }

        /// <summary>
        /// 微信名
        /// </summary>
        public string PublicName { get; set; }

        /// <summary>
        /// 是否小程序
        /// </summary>
        public Boolean IsBookingApp { get; set; }

    }
}

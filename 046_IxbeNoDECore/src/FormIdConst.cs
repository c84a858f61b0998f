namespace IxbeNo.DE.Core
{
    /// <summary>
    /// Form identifiers passed to the platform when opening, loading metadata or checking
    /// permissions; the value, not the constant name, is what the platform matches, so renaming a
    /// constant is harmless but changing a value points callers at a different form.
    /// </summary>
    public class FormIdConst
    {
		/// <summary>
		/// 公共
		/// </summary>
        public const string DE_Public = "DE_Public";

        /// <summary>
        /// 采购订单
        /// </summary>
        public const string PUR_PurchaseOrder = "PUR_PurchaseOrder";
        /// <summary>
        /// 供应商地理位置
        /// </summary>
        public const string BD_SupplierLocation = "BD_SupplierLocation";
        /// <summary>
        /// 价格类别
        /// </summary>
        public const string PUR_PriceCategory = "PUR_PriceCategory";
        /// <summary>
        /// 采购折扣
        /// </summary>
        public const string BD_PurDiscount = "BD_PurDiscount";
        /// <summary>
        /// 失效价格目录
        /// </summary>
        public const string PUR_InvalidPriceList = "PUR_InvalidPriceList";
        /// <summary>
        /// 采购系统参数
        /// </summary>
        public const string PUR_PurchaseParameter = "PUR_SystemParameter";

        /// <summary>
        /// 采购变更单
        /// </summary>
        public const string PUR_POChanges = "PUR_POChange";
        /// <summary>
        /// 请购申请单
        /// </summary>
        public const string PUR_MRAPP = "PUR_MRAPP";
        /// <summary>
        /// 采购申请单
        /// </summary>
        public const string PUR_Requisition = "PUR_Requisition";
        /// <summary>
        /// 收货通知单
        /// </summary>
        public const string PUR_ReceiveBill = "PUR_ReceiveBill";
        /// <summary>
        /// 退料通知单
        /// </summary>
        public const string PUR_MRB = "PUR_MRB";
        /// <summary>
        /// 销售出库单
        /// </summary>
        public const string SAL_OUTSTOCK = "SAL_OUTSTOCK";
        /// <summary>
        /// 销售退货单
        /// </summary>
        public const string SAL_RETURNSTOCK = "SAL_RETURNSTOCK";

		/// <summary>
		/// 库存系统参数
		/// </summary>
        public const string STK_StockParameter = "STK_StockParameter";
		/// <summary>
		/// 锁定
		/// </summary>
        public const string STK_LockStockBill = "STK_LockStockOperate";
		/// <summary>
		/// 解锁
		/// </summary>
        public const string STK_UnLockStockBill = "STK_UnLockStockOperate";
		/// <summary>
		/// 盘点方案组织范围设置
		/// </summary>
        public const string BD_InvOrganizations = "BD_InvOrganizations";
		/// <summary>
		/// 盘点方案
		/// </summary>
        public const string STK_StockCountScheme = "STK_StockCountScheme";
        //过滤条件
        public const string STK_StkCountSchemeFilterFileds = "STK_StkCountSchemeFilterFileds";
		/// <summary>
		/// 盘点录入单
		/// </summary>
        public const string STK_StockCountInput = "STK_StockCountInput";
		/// <summary>
		/// 调拨订单
		/// </summary>
        public const string STK_TRANSFERIN = "STK_TRANSFERIN";
        /// <summary>
        /// 直接调拨单
        /// </summary>
        public const string STK_TransferDirect = "STK_TransferDirect";
        /// <summary>
        /// 其他入库单
        /// </summary>
        public const string STK_InStock = "STK_InStock";

        /// <summary>
        /// The prefix here differs from the DE_ prefix of its neighbours; the string must match the
        /// registered form id exactly, prefix included.
        /// </summary>
        public const string JALMEREN_StockCountSchemeTemplet = "JALMEREN_StockCountSchemeTemplet";

        /// <summary>
        /// Form id kept with the same value as its name, like most constants in this class.
        /// </summary>
        public const string DE_SP_MATCUST = "DE_SP_MATCUST";
        /// <summary>
        /// 商品损溢单
        /// </summary>
        public const string DE_SCMH_DamageOutStock = "DE_SCMH_DamageOutStock";
        /// <summary>
        /// 调价单
        /// </summary>
        public const string DE_SCMS_AllotPrice = "DE_SCMS_AllotPrice";

        /// <summary>
        /// The value carries a kd_ prefix and a different body from the constant name, so code
        /// searching by the name will not find the form id text.
        /// </summary>
        public const string DE_SCMS_AdditionList = "kd_DE_CD_AdditionList";
        /// <summary>
        /// 配送异常通知单
        /// </summary>
        public const string DE_SCMS_DistUnusualNotice = "DE_SCMS_DistUnusualNotice";
        /// <summary>
        /// 配送管理系统参数
        /// </summary>
        public const string DE_SCMS_SystemParameter = "DE_SCMS_SystemParameter";
        /// <summary>
        /// 配送领料系统参数
        /// </summary>
        public const string JALMEREN_PSLX_SystemParameter = "JALMEREN_PSLX_SystemParameter";

        /// <summary>
        /// 按原料属性选择原料
        /// </summary>
        public const string JALMEREN_MaterialPropertySelect = "JALMEREN_MaterialPropertySelect";
        /// <summary>
        /// 手动选择食材
        /// </summary>
        public const string JALMEREN_MaterialPropertyChoose = "JALMEREN_MaterialPropertyChoose";
        /// <summary>
        /// 配送出库单
        /// </summary>
        public const string DE_CD_OutStock = "DE_CD_OutStock";
        /// <summary>
        /// 原料仓进料验证报表
        /// </summary>
        public const string JALMEREN_DE_TALNOVEL_KCYLCYBB = "JALMEREN_DE_TALNOVEL_KCYLCYBB";
        /// <summary>
        /// 分店申请商品
        /// </summary>
        public const string DE_SCMS_ApplyGools = "DE_SCMS_ApplyGools";
        /// <summary>
        /// 分店退货订单
        /// </summary>
        public const string DE_SCMS_ReturnGoods = "DE_SCMS_ReturnGoods";
        /// <summary>
        /// 物料汇总表
        /// </summary>
        public const string DE_SCMH_ApplyGoodsSum  = "DE_SCMH_ApplyGoodsSum";
        /// <summary>
        /// 配送退料单
        /// </summary>
        public const string DE_SCMS_DRB = "DE_SCMS_DRB";
        /// <summary>
        /// 内部调拨收货单
        /// </summary>
        public const string DE_SCMS_REC = "DE_SCMS_ALLOTRECEIPT";
        /// <summary>
        /// 补货菜式表
        /// </summary>
        public const string DE_TALNOVEL_FoodMaterialList = "DE_TALNOVEL_FoodMaterialList";
        /// <summary>
        /// 估食系统参数
        /// </summary>
        public const string JALMEREN_SCMS_EstSysParameter = "JALMEREN_SCMS_EstimateSystemParameter";
        /// <summary>
        /// 订餐系统参数
        /// </summary>
        public const string JALMEREN_SCMS_OrderSystemParameter = "JALMEREN_SCMS_OrderSystemParameter";
        /// <summary>
        /// 就餐指标
        /// </summary>
        public const string JALMEREN_CateringMealIndicators = "JALMEREN_CateringMealIndicators";
        /// <summary>
        /// 就餐预估计划
        /// </summary>
        public const string JALMEREN_CateringMealPlan = "JALMEREN_CateringMealPlan";
        /// <summary>
        /// 熟食档口经营数据
        /// </summary>
        public const string JALMEREN_FshopBusinessData = "JALMEREN_FshopBusinessData";
        /// <summary>
        /// 团膳餐谱系统参数
        /// </summary>
        public const string JALMEREN_GroupMealSystemParameter = "JALMEREN_GroupMealSystemParameter";

        /// <summary>
        /// 估食单
        /// </summary>
        public const string DE_CD_EstimateGoods = "DE_CD_EstimateGoods";
        /// <summary>
        /// 分店库存明细表
        /// </summary>
        public const string DE_BA_DeptStockDetailRpt = "DE_BA_DeptStockDetailRpt";
        /// <summary>
        /// 配送系统参数
        /// </summary>
        public const string DE_CD_SystemParameter = "DE_CD_SystemParameter";

        /// <summary>
        /// 门店验收商品销量分析列表
        /// </summary>
        public const string DE_MDYGSPXLFA = "DE_MDYGSPXLFA";

        /// <summary>
        /// POS账单信息
        /// </summary>
        public const string JALMEREN_POSBILLINFO = "JALMEREN_POSBILLINFO";

        /// <summary>
        /// 营业财政
        /// </summary>
        public const  string JALMEREN_RevenueFinancial = "JALMEREN_RevenueFinancial";

        //微信
        public const string JALMEREN_TALNOVEL_WeChatOriginalList = "JALMEREN_TALNOVEL_WeChatOriginalList";
        //支付宝
        public const string JALMEREN_TALNOVEL_AlipayOriginalList = "JALMEREN_TALNOVEL_AlipayOriginalList";
        /// <summary>
        /// 对账管理系统参数
        /// </summary>
        public const string JALMEREN_AccountRecord = "JALMEREN_AccountRecord";
        /// <summary>
        /// 第三方对账管理记录
        /// </summary>
        public const string JALMEREN_ThirdReconciliateRecord = "JALMEREN_ThirdReconciliateRecord";
        /// <summary>
        /// 第三方对账报表
        /// </summary>
        public const string JALMEREN_ThirdReconciliateRpt = "JALMEREN_ThirdReconciliateRpt";
        /// <summary>
        /// 外卖对账报表
        /// </summary>
        public const string JALMEREN_TakeOutReconciliateRpt = "JALMEREN_TakeOutReconciliateRpt";
        /// <summary>
        /// 外卖订单对账报表
        /// </summary>
        public const string JALMEREN_TakeOutOrderRecRpt = "JALMEREN_TakeOutOrderRecRpt";
        /// <summary>
        /// 核对账管理
        /// </summary>
        public const string JALMEREN_TALNOVEL_BillReconciliating = "JALMEREN_TALNOVEL_BillReconciliating";
        /// <summary>
        /// 外卖对账记录
        /// </summary>
        public const string JALMEREN_TakeOutRecRecord = "JALMEREN_TakeOutRecRecord";
        /// <summary>
        /// 外卖订单对账记录
        /// </summary>
        public const string JALMEREN_TakeOutOrderRecRecord = "JALMEREN_TakeOutOrderRecRecord";
        /// <summary>
        /// 餐饮财政争端落实表
        /// </summary>
        public const string JALMEREN_TALNOVEL_POSCYTZD = "JALMEREN_TALNOVEL_POSCYTZD";
        /// <summary>
        /// 菜式资料
        /// </summary>
        public const string DE_TALNOVEL_Food = "DE_TALNOVEL_Food";
        /// <summary>
        /// 分店估食选择材料及生成下单 配送估食选择推送方式
        /// </summary>
        public const string DE_CD_ChooseWayPush = "DE_CD_ChooseWayPush";
        /// <summary>
        /// 店铺估食营业额单
        /// </summary>
        public const string DE_StoreEstimateTurnover = "DE_StoreEstimateTurnover";
        /// <summary>
        /// 配送单位申请商品
        /// </summary>
        public const string DE_CD_UnitsApplyGoods = "DE_CD_UnitsApplyGoods";
        /// <summary>
        /// 配送同期申请商品
        /// </summary>
        public const string DE_CD_SamePeriodApplyGoods = "DE_CD_SamePeriodApplyGoods";

        //库存系统参数
        public const string JALMEREN_StockParameter = "JALMEREN_StockParameter";

        /// <summary>
        /// 物luan/损耗领用单
        /// </summary>
        public const string JALMEREN_CustomWYUsage = "JALMEREN_CustomWYUsage";

        /// <summary>
        /// The constants from here on keep their description as a trailing comment instead of a
        /// summary block; the values still follow the name-equals-value pattern.
        /// </summary>
        public const string DE_TALNOVEL_BusinessSet = "DE_TALNOVEL_BusinessSet";//营业设置
        public const string DE_TALNOVEL_Screensavers = "DE_TALNOVEL_Screensavers";//屏保信息
        public const string DE_POS_StationPara = "DE_POS_StationPara";//工位参数
        public const string DE_POS_StationMacIP = "DE_POS_StationMacIP";//工位Mac地址信息
        public const string DE_TALNOVEL_BillQueryRpt = "DE_TALNOVEL_BillQueryRpt";//账单明细表
        public const string DE_TALNOVEL_BillFoodQueryRpt = "DE_TALNOVEL_BillFoodQueryRpt";//账单菜品明细表
        public const string DE_TALNOVEL_BillSettleQueryRpt = "DE_TALNOVEL_BillSettleQueryRpt";//消费结算明细表
        public const string SEC_ResetPOSPassword = "SEC_ResetPOSPassword";//POS登录重置密码
        public const string DE_POSSalesBill = "DE_POSSalesBill";//pos订单
        public const string DE_TALNOVEL_FoodDamage = "DE_TALNOVEL_FoodDamage";//菜品损耗单
        public const string DE_POSBill = "DE_POSBill";//点餐单据
        #region 生产
        /// <summary>
        /// 生产单
        /// </summary>
        public const string PRD_MO = "PRD_MO";
        /// <summary>
        /// Production forms are grouped with the platform's PRD_ forms but use their own prefixes.
        /// </summary>
        public const string DE_CK_MachiningPlan = "DE_CK_MachiningPlan";//加工计划
        public const string JALMEREN_CyStockProductPlan = "JALMEREN_CyStockProductPlan";//餐厅门店生产计划
        public const string JALMEREN_ProductProcess = "JALMEREN_ProductProcess";//生产流程设置
        /// <summary>
        /// 生产领料申请单
        /// </summary>
        public const string PRD_PickMtrl = "PRD_PickMtrl";
        /// <summary>
        /// 生产入库单
        /// </summary>
        public const string PRD_INSTOCK = "PRD_INSTOCK";
        #endregion
        /// <summary>
        /// 采购价格趋势分析
        /// </summary>
        public const string BA_PurchasePriceAnalysisRpt = "BA_PurchasePriceAnalysisRpt";

        /// <summary>
        /// 积分账单--餐饮老板通
        /// </summary>
        public const string CRM_JournalAccount = "CRM_CARDJOURNALACCOUNT";
        /// <summary>
        /// 储值卡基础模版--餐饮老板通
        /// </summary>
        public const string CRM_StoredCard = "CRM_StoredCard";
        /// <summary>
        /// 储值卡种类--餐饮老板通
        /// </summary>
        public const string CRM_StoredCardType = "f3d3e2e688c441abb293c80a83666f76";
        /// <summary>
        /// 消费卡基础模版--餐饮老板通
        /// </summary>
        public const string CRM_ConsumeCard = "CRM_ConsumeCard";
        /// <summary>
        /// 消费卡种类--餐饮老板通
        /// </summary>
        public const string CRM_ConsumeCardType = "b70985e87d4246bb870a7e4659da3a5a";
        /// <summary>
        /// 卡调整--餐饮老板通
        /// </summary>
        public const string CRM_CardModulate = "DE_CRM_CardModulate";
        /// <summary>
        /// 积分兑换--餐饮老板通
        /// </summary>
        public const string CRM_UseConvertIntegral = "DE_CRM_UseConvertIntegral";
        /// <summary>
        /// 积分兑换种类--餐饮老板通
        /// </summary>
        public const string CRM_UseConvertIntegralType = "733971a9abc740f883600e879f79fb59";
        /// <summary>
        /// 卡调整种类--餐饮老板通
        /// </summary>
        public const string CRM_CardModulateType =  "005056946b2ebeee11e405a9473aed76";
        /// <summary>
        /// 客户资料查询--餐饮老板通
        /// </summary>
        public const string CRM_GUEST = "CRM_GUEST";

        /// <summary>
        /// 客户资料--餐饮老板通
        /// </summary>
        public const string CRM_GuestCard = "CRM_GuestCard";
        /// <summary>
        /// 政策设置--餐饮老板通
        /// </summary>
        public const string CRM_GuestCardPolicySet = "CRM_GuestCardPolicySet";
        /// <summary>
        /// 协议管理--餐饮老板通
        /// </summary>
        public const string CRM_AgreeManage = "CRM_AgreeManage";
        /// <summary>
        /// 挂账单--餐饮老板通
        /// </summary>
        public const string CRM_ReceivableNote = "CRM_ReceivableNote";
        /// <summary>
        /// 赊账单--餐饮老板通
        /// </summary>
        public const string CRM_CreditBill = "DE_CRM_CreditBill";
        /// <summary>
        /// 赊账券种类--餐饮老板通
        /// </summary>
        public const string CRM_CreditBillType = "1ea944c13c2745bcaf97bdbfc5ecd1b5";
        /// <summary>
        /// CRM系统参数（WX底层）
        /// </summary>
        public const string CRM_SysParamSettings = "JALMEREN_CRM_SystemParameter";

        /// <summary>
        /// 账单开票记录
        /// </summary>
        public const string CRM_MakeInvoice = "CRM_MakeInvoice";
        /// <summary>
        /// This value is written in the upper-case T_ form used for table names rather than the
        /// form id form used by its neighbours.
        /// </summary>
        public const string CRM_MakeInvoiceEntry = "T_CRM_MAKEINVOICEENTRY";

        /// <summary>
        /// 收银强制点正押充值
        /// </summary>
        public const string CRM_SquareUpPinCard = "CRM_SquareUpPinCard";

        /// <summary>
        /// 冻结资金管理
        /// </summary>
        public const string CRM_FreezeFunds = "JALMEREN_CRM_FreezeFunds";

        /// <summary>
        /// 基础资料--积分账单
        /// </summary>
        public const string CRM_ShareJournal = "JALMEREN_DE_CRM_ShareJournal";

        /// <summary>
        /// Payable and payment bill ids are the platform's own form ids and must stay identical to
        /// them.
        /// </summary>
        public const string AP_Payable = "AP_Payable";
        public const string AP_PAYBILL = "AP_PAYBILL";

        #region -外卖账单-
        /// <summary>
        /// 美团外卖账单
        /// </summary>
        public const string JALMEREN_MTTakeAwayBill = "JALMEREN_MTTakeAwayBill";
        /// <summary>
        /// 饿了么外卖账单
        /// </summary>
        public const string JALMEREN_ELMTakeAwayBill = "JALMEREN_ELMTakeAwayBill";

        #endregion

        #region -外卖订单-
        /// <summary>
        /// 美团外卖订单
        /// </summary>
        public const string JALMEREN_MTTakeAwayOrder = "JALMEREN_MTTakeAwayOrder";
        /// <summary>
        /// 饿了么外卖订单
        /// </summary>
        public const string JALMEREN_ELMTakeAwayOrder = "JALMEREN_ELMTakeAwayOrder";
        #endregion

        /// <summary>
        /// Ids for recording and reconciling takeaway orders; each value is the same text as its
        /// constant name.
        /// </summary>
        public const string JALMEREN_TakeAwayOrderAccountRecord = "JALMEREN_TakeAwayOrderAccountRecord";

        public const string JALMEREN_TakeAwayOrderAccountDiff = "JALMEREN_TakeAwayOrderAccountDiff";

        public const string JALMEREN_TakeoutRecorded = "JALMEREN_TakeoutRecorded";

        /// <summary>
        /// Mobile recharge and withdrawal forms; each value is the same text as its constant name.
        /// </summary>
        public const string JALMEREN_Mobile_RechargeBill = "JALMEREN_Mobile_RechargeBill";
        public const string JALMEREN_Mobile_WithdrawCash = "JALMEREN_Mobile_WithdrawCash";
        public const string JALMEREN_Mobile_IntegralRechargeBill = "JALMEREN_Mobile_IntegralRechargeBill";//微信积分充值订单

        /// <summary>
        /// Each value here is the same text as its constant name; the trailing comment gives the
        /// form's meaning.
        /// </summary>
        public const string JALMEREN_CreditAmountAdjust = "JALMEREN_CreditAmountAdjust"; // 挂账调整单
        public const string JALMEREN_CreditAccountInit = "JALMEREN_CreditAccountInit"; //挂账账户缓存维护
        public const string JALMEREN_Mobile_OnlinePayDetail = "JALMEREN_Mobile_OnlinePayDetail";//在线支付明细
        public const string JALMEREN_RefundApply = "JALMEREN_RefundApply";//退款申请单

        #region 配送扣点
        /// <summary>
        /// 门店配送扣点
        /// </summary>
        public const string JALMEREN_SCMS_ShopPlatFee = "JALMEREN_SCMS_ShopPlatFee";
        #endregion

        #region 基础资料
        /// <summary>
        /// 物料
        /// </summary>
        public const string BD_Material = "BD_MATERIAL";
        /// <summary>
        /// 结算方式
        /// </summary>
        public const string BD_SETTLETYPE = "BD_SETTLETYPE";
        #endregion
    }
}

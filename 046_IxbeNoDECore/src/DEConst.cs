namespace IxbeNo.DE.Core
{
    /// <summary>
    /// Parameter keys, table names, layout ids, bill type ids and permission ids shared across the
    /// distribution modules.
    /// </summary>
    public class DEConst
    {
        /// <summary>
        /// 价目表 参数标识
        /// </summary>
		public const string PARAM_PURPRICEDATE = "";
        /// <summary>
        /// FLimitPurPriceCtl采购价格账套选项标识
        /// </summary>
        public const string PARAM_LIMITPURPRICECTL = "LimitPriceControl";
		/// <summary>
		/// Key of the system parameter for updating the stock point.
		/// </summary>
		public const string PARAM_UPDATESTOCKPOINT = "UpdateStockPoint";


        #region 参数
        /// <summary>
        /// 默认汇率类型参数
        /// </summary>
        public const string PARAM_DEFAULTEXCHANGERATETYPE = "DefaultExchangeRateType_Id";
        /// <summary>
        /// Distribution-side counterpart of the default exchange rate type parameter key.
        /// </summary>
        public const string PARAM_DEFAULTEXCHANGERATETYPE_DE = "DefaultExchangeRateType_Id_DE";
        /// <summary>
        ///允许协商入库
        /// </summary>
        public const string PARAM_NEGOTIATEINSTOCKPRICE = "FChkInstockPrice";
        /// <summary>
        /// 库存盘点参数
        /// </summary>
        public const string PARAM_AUDITUPDATESTKCOUNT = "FIsAuditUpdateStkCount";
        /// <summary>
        /// 入库策略
        /// </summary>
        public const string PARAM_IsAllowEndDateRepeat = "FIsAllowEndDateRepeat";
        /// <summary>
        /// 多计量单位仓库
        /// </summary>
        public const string PARAM_MULTIUNITCHECK = "FMultiUnitCheck";
        /// <summary>
        /// 计价组合支持所有仓位属性
        /// </summary>
        public const string PARAM_GROUPWITHPOSTYPEID = "FIsGroupWithPosTypeId";
        #endregion

        #region 仓位相关表
        /// <summary>
        /// 仓位属性表
        /// </summary>
        public const string TCONST_BINLOCPROPERTY = "t_bd_binlocproperty";
        /// <summary>
        /// 仓位属性值表
        /// </summary>
        public const string TCONST_BINLOCVALUE = "t_bd_binlocvalue";
        #endregion

        #region 单据相关表
        /// <summary>
        /// 预存款单
        /// </summary>
        public const string TCONST_CRM_ADVANCEBILL = "T_CRM_ADVANCEBILL";
        /// <summary>
        /// 赊账单
        /// </summary>
        public const string TCONST_CRM_CreditBill = "T_CRM_CreditBill";
        /// <summary>
        /// 营业财政表
        /// </summary>
        public const string TCONST_TALNOVEL_RevenueFinancial = "T_TALNOVEL_JALMEREN_RevenueFinancial";
        /// <summary>
        /// 充值卡表
        /// </summary>
        public const string TCONST_TALNOVEL_CardRecharge = "T_TALNOVEL_CardRecharge";
		/// <summary>
		/// 估食单
		/// </summary>
        public const string TCONST_ESTIMATEGOODS = "T_DE_EstimateGoods";
        /// <summary>
        /// 估食单单据体
        /// </summary>
        public const string TCONST_ESTIMATEGOODSENTRY = "T_DE_EstimateGoodsEntry";

		/// <summary>
		/// 库存列表快捷菜单（库存查询）
		/// </summary>
        public const string TAG_INVENTORYLIST_FORQUERY = "STK_InventoryList_ForQuery";
        #endregion

        /// <summary>
        /// 配送出库单布局ID
        /// </summary>
        public const string CD_OUTSTOCK_LAYOUTID = "055ca915-9a10-4ada-ac44-20572fcde355";

        /// <summary>
        /// 配送退单布局ID
        /// </summary>
        public const string CD_RETURNSTOCK_LAYOUTID = "4422d312-3972-45bd-80b5-28755533df2f";

        /// <summary>
        /// 配送申请表布局ID
        /// </summary>
        public const string CD_DEPTPICKMTRL_LAYOUTID = "caeabdc3-7d7b-4ce3-8760-2205e293fbc1";


        /// <summary>
        /// 退料通知单布局ID
        /// </summary>
        public const string CD_ReturnedPurchase_LAYOUTID = "a0aaf673-45e1-4102-bb6f-78204cea6e6a";

        /// <summary>
		/// 方案类型("4":EXCEL方式)
		/// </summary>
		public const string COUNTSCHEMETEMPLET = "4";
		/// <summary>
		/// 商场自购采购申请单单据类型
		/// </summary>
        public const string StoreSelfPurchaseOrder = "604ad16362b7e1";

        /// <summary>
        /// 库存锁定权限
        /// </summary>
		public const string LockPermission = "6ff9853429aa4384892b4f5d0f86dd1b";
		/// <summary>
		/// 库存解锁权限
		/// </summary>
        public const string UnLockPermission = "f483e76da3ba4fdb96052059b5d71c6c";
        /// <summary>
        /// 订单锁定权限
        /// </summary>
        public const string OrderLockPermission = "6ff9853429aa4384892b4f5d0f86dd1b";
        /// <summary>
        /// 订单解锁权限
        /// </summary>
        public const string OrderUnLockPermission = "f483e76da3ba4fdb96052059b5d71c6c";


        /// <summary>
        /// 换位单
        /// </summary>
        public const string DE_REPLACE = "5b86345392fea3";

        /// <summary>
        /// 替换比例设置
        /// </summary>
        public const string DE_REPSETUP = "57a18e457ae716";

        /// <summary>
        /// 菜式定价调整单
        /// </summary>
        public const string DE_FOODCOSTCARDALTER = "5c6bd021496add";

        /// <summary>
        /// 批量物料切换
        /// </summary>
        public const string JALMEREN_BATCHSUBSTITUESET = "5b9b573e0acfaf";

        /// <summary>
        /// 批量取消切换
        /// </summary>
        public const string JALMEREN_BATCHSUBSTITUECANCEL = "5b9b576b0acfb1";


        /// <summary>
        /// 配送单位申请商品单据类型
        /// </summary>
        public const string JALMEREN_UnitsApplyGoods = "5566676dc08d72";
        /// <summary>
        /// 配送同区申请商品单据类型
        /// </summary>
        public const string JALMEREN_SamePeriodApplyGoods = "5530a94c64fd8e";
        /// <summary>
        /// 配送系统参数标识
        /// </summary>
        public const string PARAM_ALLOWDISPATCHOVERREQ = "FChkSendExcess";
        /// <summary>
        /// 允许的超发类型标识
        /// </summary>
        public const string PARAM_ALLOWOVERSENDTYPE = "FAllowOverSendType";
        /// <summary>
        /// 自动生成配送出库单参数设置标识
        /// </summary>
        public const string PARAM_AutoCreateOutStock = "FIsAutoCreateOutStock";
        /// <summary>
        /// 拣货单配送出库单审核后自动生成配送出库单参数设置标识
        /// </summary>
        public const string PARAM_PickAutoCreateOutStock = "FIsPickAutoCreateOutStock";
        /// <summary>
        /// 自动生成请购单参数设置标识
        /// </summary>
        public const string PARAM_AutoCreatePurApply = "FAutoCreatePurApply";
        /// <summary>
        /// 自动生成生成采购订单参数设置标识
        /// </summary>
        public const string PARAM_AutoCreatePurOrder = "FAutoCreatePurOrder";
        /// <summary>
        /// 配送申请单自动生成生产计划单
        /// </summary>
        public const string PARAM_AutoCreateProdPlan = "FAutoCreateProdPlan";
        /// <summary>
        /// 配送申请单自动生成生产工单
        /// </summary>
        public const string PARAM_AutoCreateProdOrder = "FAutoCreateProdOrder";
        /// <summary>
        /// 是否自动生成内部调拨单
        /// </summary>
        public const string PARAM_AutoCreateAllotReceipt = "FIsAutoCreateAllotReceipt";
        /// <summary>
        /// 配送价格来源
        /// </summary>
        public const string PARAM_CDPriceSrc = "FRGCDPriceSrc";
        /// <summary>
        /// 配送收货单审核后是否自动生成配送退料单及配送出库单参数 
        /// </summary>
        public const string PARAM_AutoDUNTOCDR = "FIsAutoDUNTOCDR";
        /// <summary>
        /// 自动生成配送退料单参数
        /// </summary>
        public const string PARAM_AutoDRBTOCDRorPSCKD= "FIsAutoDRBTOCDRorPSCKD";
        /// <summary>
        /// 允许仓存倒冲生成配送出库单
        /// </summary>
        public const string PARAM_FStockUpCreate = "FStockUpCreate";
        /// <summary>
        /// 订货点设置生效时间
        /// </summary>
        public const string PARAM_FAdjustEffectWithoutClick = "FAdjustEffectWithoutClick";

        /// <summary>
        /// 生成采购直接调拨单
        /// </summary>
        public const string PARAM_AutoCreatePurDirect = "FAutoCreatePurDirect";

        /// <summary>
        /// 门店要货配送排单策略
        /// </summary>
        public const string PARAM_MdyhOrderScheduling = "F_JALMEREN_MdyhCb";
        /// <summary>
        /// Scheduling switches for the other distribution order sources, stored in the same kind of
        /// field as the store order scheduling switch above.
        /// </summary>
        public const string PARAM_LswlOrderScheduling = "F_JALMEREN_LswlCb";
        public const string PARAM_LsspOrderScheduling = "F_JALMEREN_LsspCb";
        public const string PARAM_ZqyhOrderScheduling = "F_JALMEREN_ZqyhCb";
        /// <summary>
        /// 生成审核后的配送申请单参数
        /// </summary>
        public const string PARAM_ChkAutoBHSQ = "FChkAutoBHSQ";
        /// <summary>
        /// 是否自动生成应付账单
        /// </summary>
        public const string PARAM_AutoCreatePayable = "FIsAutoCreatePayable";
        /// <summary>
        /// 是否自动生成配送异常通知单
        /// </summary>
        public const string PARAM_AutoCreateDistUnusualNotice = "FIsAutoCreateDistUnusualNotice";
        /// <summary>
        /// 配送收货单审核之后触发 配送出库单审核后触发 自动生成内部退货单
        /// </summary>
        public const string PARAM_AutoDRBTOCDR = "FIsAutoDRBTOCDR";

        /// <summary>
        /// 退单货品缺货是否延发
        /// </summary>
        public const string PARAM_ISPOSTPONE = "FIsPostPone";

        /// <summary>
        /// 验收非系统内物料
        /// </summary>
        public const string PARAM_RECEIVENONSTOCK = "FReceiveNonStock";
        /// <summary>
        /// 退货单是否校验非系统内物料
        /// </summary>
        public const string PARAM_RETURNNONSTOCK = "FReturnNonStock";
        /// <summary>
        /// 申请商品校验门店物料启用停用
        /// </summary>
        public const string PARAM_MATCUSTNONSTOCK = "FMatCustNonStock";
        /// <summary>
        /// 生成审核后的内部退货单
        /// </summary>
        public const string PARAM_ChkAutoYHSQ = "FChkAutoYHSQ";
        /// <summary>
        /// 生成审核后的委购单
        /// </summary>
        public const string PARAM_ChkAutoWGZB = "FAutoCreateWGZB";


        /// <summary>
        /// 门店收到配送推送单选项组
        /// </summary>
        public const string PARAM_MatCustRadioGroup = "FMatCustRadioGroup";

        /// <summary>
        /// 禁止系统内已有的物料录入到门店营业菜谱
        /// </summary>
        public const string PARAM_ForbidMatUnStock = "FForbidMatUnStock";


        #region 大数据估食
        /// <summary>
        /// Application id passed to the big data estimation service, kept as a long.
        /// </summary>
        public const long PARAM_BigDataEstAppId = 100001;//大数据估食App
        /// <summary>
        /// Parameter key that turns big data estimation on.
        /// </summary>
        public const string PARAM_FUseBigData = "FUseBigData";
        #endregion
        /// <summary>
        /// 餐厅订餐门店折扣控制类型
        /// </summary>
        public const string CRM_YXZXSystemParameter = "DE_CRM_YXZXSystemParameter";

        /// <summary>
        /// 允许整单优惠折扣（0为全部，1为折扣类型中只有：整单）（底层参数是0和1，0时折扣类型为全部，1时折扣类型中去除明细折扣，只存在整单折扣。）
        /// </summary>
        public const string CRM_YXZXSystemParam_TotalOrderDiscOnly = "FChkDiscKind";

        /// <summary> 会员卡类型 微商城会员卡类型ID </summary>
        public const string CRM_GUESTCARD_WXCARDTYPEID = "577e7f58-0c9e-41ae-a3af-1849abd92be6";
  
    }
}

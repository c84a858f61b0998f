namespace IxbeNo.DE.Common.BusinessEntity.Sales {
    using System.ComponentModel;
    using Kingdee.BOS;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Orm.Metadata.DataEntity;
    using Kingdee.BOS.Core.Metadata;
    using Kingdee.BOS.Core.Util;
    using Kingdee.BOS.Core.DynamicForm;
    using Kingdee.BOS.Core.Metadata.EntityElement;
    using Kingdee.BOS.Core.Metadata.FieldElement;
    using Kingdee.BOS.Orm.Metadata.DataEntity;
    
    
    public partial class SAL_RETURNSTOCK : IdView {
        
        public partial class SAL_RETURNSTOCKFIN : IdView {
            
            #region SAL_RETURNSTOCKFINType
            #endregion
            
            #region 构造函数
            public SAL_RETURNSTOCKFIN(DynamicObject obj) : 
                    base(obj) {
            }
            public SAL_RETURNSTOCKFIN(IDynamicFormModel model, DynamicObject dataEntity) : 
                    base(model, dataEntity) {
            }
            #endregion
            #region 类型转换
            public static implicit operator SAL_RETURNSTOCKFIN(DynamicObject obj) {
                if ((obj != null)) {
                    return new SAL_RETURNSTOCKFIN(obj);
                }
                else {
                    return null;
                }
            }
            #endregion
            #region Extended Properties
            #endregion
            #region Property 单据总额
            public static readonly DynamicProperty BillAllAmountProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 单据总额
            /// </summary>
            [SRCategory("DataCategory_Count")]
            [TypeConverter(typeof(EmptydecimalConverter))]
            [SRDescription("财务页签 - 单据总额")]
            public decimal BillAllAmount {
                get {
                    return ((decimal)(BillAllAmountProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(BillAllAmountProperty, "FBillAllAmount", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 单据总额本位币
            public static readonly DynamicProperty BillAllAmount_LCProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 单据总额本位币
            /// </summary>
            [SRCategory("DataCategory_Count")]
            [TypeConverter(typeof(EmptydecimalConverter))]
            [SRDescription("财务页签 - 单据总额本位币")]
            public decimal BillAllAmount_LC {
                get {
                    return ((decimal)(BillAllAmount_LCProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(BillAllAmount_LCProperty, "FBillAllAmount_LC", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 金额(不含税)
            public static readonly DynamicProperty BillAmountProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 金额(不含税)
            /// </summary>
            [SRCategory("Mapping_Relation")]
            [TypeConverter(typeof(EmptydecimalConverter))]
            [SRDescription("财务页签 - 金额(不含税)")]
            public decimal BillAmount {
                get {
                    return ((decimal)(BillAmountProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(BillAmountProperty, "FBillAmount", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 金额(本位币)
            public static readonly DynamicProperty BillAmount_LCProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 金额(本位币)
            /// </summary>
            [SRCategory("Mapping_Relation")]
            [TypeConverter(typeof(EmptydecimalConverter))]
            [SRDescription("财务页签 - 金额(本位币)")]
            public decimal BillAmount_LC {
                get {
                    return ((decimal)(BillAmount_LCProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(BillAmount_LCProperty, "FBillAmount_LC", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 单据总成本
            public static readonly DynamicProperty BillCostAmountProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 单据总成本
            /// </summary>
            [SRCategory("DataCategory_Count")]
            [TypeConverter(typeof(EmptydecimalConverter))]
            [SRDescription("财务页签 - 单据总成本")]
            public decimal BillCostAmount {
                get {
                    return ((decimal)(BillCostAmountProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(BillCostAmountProperty, "FBillCostAmount", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 单据总成本本位币
            public static readonly DynamicProperty BillCostAmount_LCProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 单据总成本本位币
            /// </summary>
            [SRCategory("DataCategory_Count")]
            [TypeConverter(typeof(EmptydecimalConverter))]
            [SRDescription("财务页签 - 单据总成本本位币")]
            public decimal BillCostAmount_LC {
                get {
                    return ((decimal)(BillCostAmount_LCProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(BillCostAmount_LCProperty, "FBillCostAmount_LC", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 税额
            public static readonly DynamicProperty BillTaxAmountProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 税额
            /// </summary>
            [SRCategory("Mapping_Relation")]
            [TypeConverter(typeof(EmptydecimalConverter))]
            [SRDescription("财务页签 - 税额")]
            public decimal BillTaxAmount {
                get {
                    return ((decimal)(BillTaxAmountProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(BillTaxAmountProperty, "FBillTaxAmount", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 税额本位币
            public static readonly DynamicProperty BillTaxAmount_LCProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 税额本位币
            /// </summary>
            [SRCategory("DataCategory_Count")]
            [TypeConverter(typeof(EmptydecimalConverter))]
            [SRDescription("财务页签 - 税额本位币")]
            public decimal BillTaxAmount_LC {
                get {
                    return ((decimal)(BillTaxAmount_LCProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(BillTaxAmount_LCProperty, "FBillTaxAmount_LC", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 折扣表
            public static readonly DynamicProperty DiscountListIdProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 折扣表。该属性类型与财务页签.折扣表Id属性的类型是一致的
            /// </summary>
            [SRCategory("DataCategory_General")]
            [TypeConverter(typeof(EmptyReferenceObjectConverter))]
            [SRDescription("财务页签 - 折扣表")]
            public IxbeNo.DE.Common.BusinessEntity.Sales.SAL_RETURNSTOCK.SAL_DISCOUNTLIST DiscountListId {
                get {
                    return ((IxbeNo.DE.Common.BusinessEntity.Sales.SAL_RETURNSTOCK.SAL_DISCOUNTLIST)((DynamicObject)(DiscountListIdProperty.GetValue(this.DataEntity))));
                }
            }
            #endregion
            #region Property 折扣表
            /// <summary>
            /// 财务页签 - 折扣表；
            /// 数据库字段:FDiscountListId
            /// </summary>
            public static readonly DynamicProperty DiscountListId_IdProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 折扣表
            /// </summary>
            [SRCategory("DataCategory_General")]
            [TypeConverter(typeof(EmptylongConverter))]
            [SRDescription("财务页签 - 折扣表")]
            public long DiscountListId_Id {
                get {
                    return ((long)(DiscountListId_IdProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(DiscountListId_IdProperty, "FDiscountListId", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 汇率
            public static readonly DynamicProperty ExchangeRateProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 汇率
            /// </summary>
            [SRCategory(@"DataCategory_General,Inventory_COC_General,Inventory_COS_General,Inventory_EXBILL_General,Inventory_OCBINV_General,Inventory_PRD_General,Inventory_ROB_General,Inventory_RPBINV_General,Inventory_SAL_General")]
            [TypeConverter(typeof(EmptydecimalConverter))]
            [SRDescription("财务页签 - 汇率")]
            public decimal ExchangeRate {
                get {
                    return ((decimal)(ExchangeRateProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(ExchangeRateProperty, "FExchangeRate", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 汇率类型
            public static readonly DynamicProperty ExchangeTypeIdProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 汇率类型。该属性类型与财务页签.汇率类型Id属性的类型是一致的
            /// </summary>
            [SRCategory(@"DataCategory_General,Inventory_COC_General,Inventory_COS_General,Inventory_EXBILL_General,Inventory_OCBINV_General,Inventory_PRD_General,Inventory_ROB_General,Inventory_RPBINV_General,Inventory_SAL_General")]
            [TypeConverter(typeof(EmptyReferenceObjectConverter))]
            [SRDescription("财务页签 - 汇率类型")]
            public IxbeNo.DE.Common.BusinessEntity.Sales.SAL_RETURNSTOCK.BD_RATETYPE ExchangeTypeId {
                get {
                    return ((IxbeNo.DE.Common.BusinessEntity.Sales.SAL_RETURNSTOCK.BD_RATETYPE)((DynamicObject)(ExchangeTypeIdProperty.GetValue(this.DataEntity))));
                }
            }
            #endregion
            #region Property 汇率类型
            /// <summary>
            /// 财务页签 - 汇率类型；
            /// 数据库字段:FExchangeTypeId
            /// </summary>
            public static readonly DynamicProperty ExchangeTypeId_IdProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 汇率类型
            /// </summary>
            [SRCategory(@"DataCategory_General,Inventory_COC_General,Inventory_COS_General,Inventory_EXBILL_General,Inventory_OCBINV_General,Inventory_PRD_General,Inventory_ROB_General,Inventory_RPBINV_General,Inventory_SAL_General")]
            [TypeConverter(typeof(EmptylongConverter))]
            [SRDescription("财务页签 - 汇率类型")]
            public long ExchangeTypeId_Id {
                get {
                    return ((long)(ExchangeTypeId_IdProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(ExchangeTypeId_IdProperty, "FExchangeTypeId", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 含税价
            public static readonly DynamicProperty IsIncludedTaxProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 含税价
            /// </summary>
            [SRCategory(@"DataCategory_General,Inventory_COC_General,Inventory_COS_General,Inventory_EXBILL_General,Inventory_OCBINV_General,Inventory_PRD_General,Inventory_ROB_General,Inventory_RPBINV_General,Inventory_SAL_General")]
            [TypeConverter(typeof(EmptybooleanConverter))]
            [SRDescription("财务页签 - 含税价")]
            public bool IsIncludedTax {
                get {
                    return ((bool)(IsIncludedTaxProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(IsIncludedTaxProperty, "FIsIncludedTax", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 本位币
            public static readonly DynamicProperty LocalCurrIdProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 本位币。该属性类型与财务页签.本位币Id属性的类型是一致的
            /// </summary>
            [SRCategory(@"DataCategory_General,Inventory_COC_General,Inventory_COS_General,Inventory_EXBILL_General,Inventory_OCBINV_General,Inventory_PRD_General,Inventory_ROB_General,Inventory_RPBINV_General,Inventory_SAL_General")]
            [TypeConverter(typeof(EmptyReferenceObjectConverter))]
            [SRDescription("财务页签 - 本位币")]
            public IxbeNo.DE.Common.BusinessEntity.Sales.SAL_RETURNSTOCK.BD_CURRENCY LocalCurrId {
                get {
                    return ((IxbeNo.DE.Common.BusinessEntity.Sales.SAL_RETURNSTOCK.BD_CURRENCY)((DynamicObject)(LocalCurrIdProperty.GetValue(this.DataEntity))));
                }
            }
            #endregion
            #region Property 本位币
            /// <summary>
            /// 财务页签 - 本位币；
            /// 数据库字段:FLocalCurrId
            /// </summary>
            public static readonly DynamicProperty LocalCurrId_IdProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 本位币
            /// </summary>
            [SRCategory(@"DataCategory_General,Inventory_COC_General,Inventory_COS_General,Inventory_EXBILL_General,Inventory_OCBINV_General,Inventory_PRD_General,Inventory_ROB_General,Inventory_RPBINV_General,Inventory_SAL_General")]
            [TypeConverter(typeof(EmptylongConverter))]
            [SRDescription("财务页签 - 本位币")]
            public long LocalCurrId_Id {
                get {
                    return ((long)(LocalCurrId_IdProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(LocalCurrId_IdProperty, "FLocalCurrId", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 小数位数
            public static readonly DynamicProperty PrecisionProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 小数位数
            /// </summary>
            [SRCategory("DataCategory_General")]
            [TypeConverter(typeof(EmptylongConverter))]
            [SRDescription("财务页签 - 小数位数")]
            public long Precision {
                get {
                    return ((long)(PrecisionProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(PrecisionProperty, "FPrecision", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 价目表
            public static readonly DynamicProperty PriceListIdProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 价目表。该属性类型与财务页签.价目表Id属性的类型是一致的
            /// </summary>
            [SRCategory(@"DataCategory_General,Inventory_COC_General,Inventory_COS_General,Inventory_EXBILL_General,Inventory_OCBINV_General,Inventory_PRD_General,Inventory_ROB_General,Inventory_RPBINV_General,Inventory_SAL_General")]
            [TypeConverter(typeof(EmptyReferenceObjectConverter))]
            [SRDescription("财务页签 - 价目表")]
            public IxbeNo.DE.Common.BusinessEntity.Sales.SAL_RETURNSTOCK.SAL_PRICELIST PriceListId {
                get {
                    return ((IxbeNo.DE.Common.BusinessEntity.Sales.SAL_RETURNSTOCK.SAL_PRICELIST)((DynamicObject)(PriceListIdProperty.GetValue(this.DataEntity))));
                }
            }
            #endregion
            #region Property 价目表
            /// <summary>
            /// 财务页签 - 价目表；
            /// 数据库字段:FPriceListId
            /// </summary>
            public static readonly DynamicProperty PriceListId_IdProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 价目表
            /// </summary>
            [SRCategory(@"DataCategory_General,Inventory_COC_General,Inventory_COS_General,Inventory_EXBILL_General,Inventory_OCBINV_General,Inventory_PRD_General,Inventory_ROB_General,Inventory_RPBINV_General,Inventory_SAL_General")]
            [TypeConverter(typeof(EmptylongConverter))]
            [SRDescription("财务页签 - 价目表")]
            public long PriceListId_Id {
                get {
                    return ((long)(PriceListId_IdProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(PriceListId_IdProperty, "FPriceListId", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 变更付款条件
            public static readonly DynamicProperty RECEIPTCONDITIONIDProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 变更付款条件。该属性类型与财务页签.变更付款条件Id属性的类型是一致的
            /// </summary>
            [SRCategory(@"DataCategory_General,Inventory_COC_General,Inventory_COS_General,Inventory_OCBINV_General,Inventory_PRD_General,Inventory_ROB_General,Inventory_RPBINV_General,Inventory_SAL_General")]
            [TypeConverter(typeof(EmptyReferenceObjectConverter))]
            [SRDescription("财务页签 - 变更付款条件")]
            public IxbeNo.DE.Common.BusinessEntity.Sales.SAL_RETURNSTOCK.Condition RECEIPTCONDITIONID {
                get {
                    return ((IxbeNo.DE.Common.BusinessEntity.Sales.SAL_RETURNSTOCK.Condition)((DynamicObject)(RECEIPTCONDITIONIDProperty.GetValue(this.DataEntity))));
                }
            }
            #endregion
            #region Property 变更付款条件
            /// <summary>
            /// 财务页签 - 变更付款条件；
            /// 数据库字段:FChageCondition
            /// </summary>
            public static readonly DynamicProperty RECEIPTCONDITIONID_IdProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 变更付款条件
            /// </summary>
            [SRCategory(@"DataCategory_General,Inventory_COC_General,Inventory_COS_General,Inventory_OCBINV_General,Inventory_PRD_General,Inventory_ROB_General,Inventory_RPBINV_General,Inventory_SAL_General")]
            [TypeConverter(typeof(EmptylongConverter))]
            [SRDescription("财务页签 - 变更付款条件")]
            public long RECEIPTCONDITIONID_Id {
                get {
                    return ((long)(RECEIPTCONDITIONID_IdProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(RECEIPTCONDITIONID_IdProperty, "FChageCondition", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 开票方
            public static readonly DynamicProperty ReceiptOrgIdProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 开票方。该属性类型与财务页签.开票方Id属性的类型是一致的
            /// </summary>
            [SRCategory("DataCategory_General")]
            [TypeConverter(typeof(EmptyReferenceObjectConverter))]
            [SRDescription("财务页签 - 开票方")]
            public IxbeNo.DE.Common.BusinessEntity.Sales.SAL_RETURNSTOCK.Organization ReceiptOrgId {
                get {
                    return ((IxbeNo.DE.Common.BusinessEntity.Sales.SAL_RETURNSTOCK.Organization)((DynamicObject)(ReceiptOrgIdProperty.GetValue(this.DataEntity))));
                }
            }
            #endregion
            #region Property 开票方
            /// <summary>
            /// 财务页签 - 开票方；
            /// 数据库字段:FReceiptOrgId
            /// </summary>
            public static readonly DynamicProperty ReceiptOrgId_IdProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 开票方
            /// </summary>
            [SRCategory("DataCategory_General")]
            [TypeConverter(typeof(EmptylongConverter))]
            [SRDescription("财务页签 - 开票方")]
            public long ReceiptOrgId_Id {
                get {
                    return ((long)(ReceiptOrgId_IdProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(ReceiptOrgId_IdProperty, "FReceiptOrgId", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 结算币别
            public static readonly DynamicProperty SettleCurrIdProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 结算币别。该属性类型与财务页签.结算币别Id属性的类型是一致的
            /// </summary>
            [SRCategory("DataCategory_General")]
            [TypeConverter(typeof(EmptyReferenceObjectConverter))]
            [SRDescription("财务页签 - 结算币别")]
            public IxbeNo.DE.Common.BusinessEntity.Sales.SAL_RETURNSTOCK.BD_CURRENCY SettleCurrId {
                get {
                    return ((IxbeNo.DE.Common.BusinessEntity.Sales.SAL_RETURNSTOCK.BD_CURRENCY)((DynamicObject)(SettleCurrIdProperty.GetValue(this.DataEntity))));
                }
            }
            #endregion
            #region Property 结算币别
            /// <summary>
            /// 财务页签 - 结算币别；
            /// 数据库字段:FSettleCurrId
            /// </summary>
            public static readonly DynamicProperty SettleCurrId_IdProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 结算币别
            /// </summary>
            [SRCategory("DataCategory_General")]
            [TypeConverter(typeof(EmptylongConverter))]
            [SRDescription("财务页签 - 结算币别")]
            public long SettleCurrId_Id {
                get {
                    return ((long)(SettleCurrId_IdProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(SettleCurrId_IdProperty, "FSettleCurrId", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 结算方
            public static readonly DynamicProperty SettleOrgIdProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 结算方。该属性类型与财务页签.结算方Id属性的类型是一致的
            /// </summary>
            [SRCategory("DataCategory_General")]
            [TypeConverter(typeof(EmptyReferenceObjectConverter))]
            [SRDescription("财务页签 - 结算方")]
            public IxbeNo.DE.Common.BusinessEntity.Sales.SAL_RETURNSTOCK.Organization SettleOrgId {
                get {
                    return ((IxbeNo.DE.Common.BusinessEntity.Sales.SAL_RETURNSTOCK.Organization)((DynamicObject)(SettleOrgIdProperty.GetValue(this.DataEntity))));
                }
            }
            #endregion
            #region Property 结算方
            /// <summary>
            /// 财务页签 - 结算方；
            /// 数据库字段:FSettleOrgId
            /// </summary>
            public static readonly DynamicProperty SettleOrgId_IdProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 结算方
            /// </summary>
            [SRCategory("DataCategory_General")]
            [TypeConverter(typeof(EmptylongConverter))]
            [SRDescription("财务页签 - 结算方")]
            public long SettleOrgId_Id {
                get {
                    return ((long)(SettleOrgId_IdProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(SettleOrgId_IdProperty, "FSettleOrgId", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 结算类型
            public static readonly DynamicProperty SettleTypeIdProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 结算类型。该属性类型与财务页签.结算类型Id属性的类型是一致的
            /// </summary>
            [SRCategory("DataCategory_General")]
            [TypeConverter(typeof(EmptyReferenceObjectConverter))]
            [SRDescription("财务页签 - 结算类型")]
            public IxbeNo.DE.Common.BusinessEntity.Sales.SAL_RETURNSTOCK.BD_SETTLETYPE SettleTypeId {
                get {
                    return ((IxbeNo.DE.Common.BusinessEntity.Sales.SAL_RETURNSTOCK.BD_SETTLETYPE)((DynamicObject)(SettleTypeIdProperty.GetValue(this.DataEntity))));
                }
            }
            #endregion
            #region Property 结算类型
            /// <summary>
            /// 财务页签 - 结算类型；
            /// 数据库字段:FSettleTypeId
            /// </summary>
            public static readonly DynamicProperty SettleTypeId_IdProperty;
            /// <summary>
            /// 获取/设置 财务页签 - 结算类型
            /// </summary>
            [SRCategory("DataCategory_General")]
            [TypeConverter(typeof(EmptylongConverter))]
            [SRDescription("财务页签 - 结算类型")]
            public long SettleTypeId_Id {
                get {
                    return ((long)(SettleTypeId_IdProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(SettleTypeId_IdProperty, "FSettleTypeId", this.DataEntity, value);
                }
            }
            #endregion
        }
    }
}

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
        
        public class SAL_RETURNSTOCKENTRYTAX : IdView {
            
            #region SAL_RETURNSTOCKENTRYTAXType
            #endregion
            
            #region 构造函数
            public SAL_RETURNSTOCKENTRYTAX(DynamicObject obj) : 
                    base(obj) {
            }
            public SAL_RETURNSTOCKENTRYTAX(IDynamicFormModel model, DynamicObject dataEntity) : 
                    base(model, dataEntity) {
            }
            #endregion
            #region 类型转换
            public static implicit operator SAL_RETURNSTOCKENTRYTAX(DynamicObject obj) {
                if ((obj != null)) {
                    return new SAL_RETURNSTOCKENTRYTAX(obj);
                }
                else {
                    return null;
                }
            }
            #endregion
            #region Extended Properties
            #endregion
            #region Property 扣缴义务人标识
            /// <summary>
            /// 扣税 - 扣缴义务人标识；
            /// 数据库字段:FBUYERWITHHOLDING
            /// </summary>
            public static readonly DynamicProperty BuyerWithholdingProperty = SAL_RETURNSTOCKENTRYTAXType.RegisterSimpleProperty("BuyerWithholding", typeof(bool), null, false, new SimplePropertyAttribute() {
                        Alias = "FBUYERWITHHOLDING", DbType = System.Data.DbType.StringFixedLength});
            /// <summary>
            /// 获取/设置 扣税 - 扣缴义务人标识
            /// </summary>
            [TypeConverter(typeof(EmptybooleanConverter))]
            [SRDescription("扣税 - 扣缴义务人标识")]
            public bool BuyerWithholding {
                get {
                    return ((bool)(BuyerWithholdingProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(BuyerWithholdingProperty, "FBuyerWithholding", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 成本外运金额
            /// <summary>
            /// 内扣法成本信息 - 成本外运金额；
            /// 数据库字段:FCOSTAMOUNT
            /// </summary>
            public static readonly DynamicProperty CostAmountProperty = SAL_RETURNSTOCKENTRYTAXType.RegisterSimpleProperty("CostAmount", typeof(decimal), null, false, new SimplePropertyAttribute() {
                        Alias = "FCOSTAMOUNT"});
            /// <summary>
            /// 获取/设置 内扣法成本信息 - 成本外运金额
            /// </summary>
            [TypeConverter(typeof(EmptydecimalConverter))]
            [SRDescription("内扣法成本信息 - 成本外运金额")]
            public decimal CostAmount {
                get {
                    return ((decimal)(CostAmountProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(CostAmountProperty, "FCostAmount", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 成本外运率
            /// <summary>
            /// 内扣法成本信息 - 成本外运率；
            /// 数据库字段:FCOSTPERCENT
            /// </summary>
            public static readonly DynamicProperty CostPercentProperty = SAL_RETURNSTOCKENTRYTAXType.RegisterSimpleProperty("CostPercent", typeof(decimal), null, false, new SimplePropertyAttribute() {
                        Alias = "FCOSTPERCENT"});
            /// <summary>
            /// 获取/设置 内扣法成本信息 - 成本外运率
            /// </summary>
            [TypeConverter(typeof(EmptydecimalConverter))]
            [SRDescription("内扣法成本信息 - 成本外运率")]
            public decimal CostPercent {
                get {
                    return ((decimal)(CostPercentProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(CostPercentProperty, "FCostPercent", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 被代征人标识
            /// <summary>
            /// 扣税 - 被代征人标识；
            /// 数据库字段:FSELLERWITHHOLDING
            /// </summary>
            public static readonly DynamicProperty SellerWithholdingProperty = SAL_RETURNSTOCKENTRYTAXType.RegisterSimpleProperty("SellerWithholding", typeof(bool), null, false, new SimplePropertyAttribute() {
                        Alias = "FSELLERWITHHOLDING", DbType = System.Data.DbType.StringFixedLength});
            /// <summary>
            /// 获取/设置 扣税 - 被代征人标识
            /// </summary>
            [TypeConverter(typeof(EmptybooleanConverter))]
            [SRDescription("扣税 - 被代征人标识")]
            public bool SellerWithholding {
                get {
                    return ((bool)(SellerWithholdingProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(SellerWithholdingProperty, "FSellerWithholding", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 分录序号
            /// <summary>
            /// 明细单据分录执行跟踪表 - 分录序号；
            /// 数据库字段:FSeq
            /// </summary>
            public static readonly DynamicProperty SeqProperty = SAL_RETURNSTOCKENTRYTAXType.RegisterSimpleProperty("Seq", typeof(int), null, false, new SimplePropertyAttribute() {
                        Alias = "FSeq"});
            /// <summary>
            /// 获取/设置 明细单据分录执行跟踪表 - 分录序号
            /// </summary>
            [TypeConverter(typeof(EmptyintConverter))]
            [SRDescription("明细单据分录执行跟踪表 - 分录序号")]
            public int Seq {
                get {
                    return ((int)(SeqProperty.GetValue(this.DataEntity)));
                }
                set {
                    SeqProperty.SetValue(this.DataEntity, value);
                }
            }
            #endregion
            #region Property 税额
            /// <summary>
            /// 明细单据分录执行跟踪表 - 税额；
            /// 数据库字段:FTAXAMOUNT
            /// </summary>
            public static readonly DynamicProperty TaxAmountProperty = SAL_RETURNSTOCKENTRYTAXType.RegisterSimpleProperty("TaxAmount", typeof(decimal), null, false, new SimplePropertyAttribute() {
                        Alias = "FTAXAMOUNT"});
            /// <summary>
            /// 获取/设置 明细单据分录执行跟踪表 - 税额
            /// </summary>
            [TypeConverter(typeof(EmptydecimalConverter))]
            [SRDescription("明细单据分录执行跟踪表 - 税额")]
            public decimal TaxAmount {
                get {
                    return ((decimal)(TaxAmountProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(TaxAmountProperty, "FTaxAmount", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 税率
            /// <summary>
            /// 明细单据分录执行跟踪表 - 税率；
            /// 数据库字段:FTAXRATE
            /// </summary>
            public static readonly DynamicProperty TaxRateProperty = SAL_RETURNSTOCKENTRYTAXType.RegisterSimpleProperty("TaxRate", typeof(decimal), null, false, new SimplePropertyAttribute() {
                        Alias = "FTAXRATE"});
            /// <summary>
            /// 获取/设置 明细单据分录执行跟踪表 - 税率
            /// </summary>
            [TypeConverter(typeof(EmptydecimalConverter))]
            [SRDescription("明细单据分录执行跟踪表 - 税率")]
            public decimal TaxRate {
                get {
                    return ((decimal)(TaxRateProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(TaxRateProperty, "FTaxRate", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 税率
            /// <summary>
            /// 明细单据分录执行跟踪表 - 税率；
            /// 数据库字段:FTAXRATEID
            /// </summary>
            public static readonly DynamicProperty TaxRateIdProperty = SAL_RETURNSTOCKENTRYTAXType.RegisterComplexProperty("TaxRateId", BillHeadType, false, new DbIgnoreAttribute());
            /// <summary>
            /// 获取/设置 明细单据分录执行跟踪表 - 税率。该属性类型与明细单据分录执行跟踪表.税率Id属性的类型是一致的
            /// </summary>
            [TypeConverter(typeof(EmptyReferenceObjectConverter))]
            [SRDescription("明细单据分录执行跟踪表 - 税率")]
            public IxbeNo.DE.Common.BusinessEntity.Sales.SAL_RETURNSTOCK.BillHead TaxRateId {
                get {
                    return ((IxbeNo.DE.Common.BusinessEntity.Sales.SAL_RETURNSTOCK.BillHead)((DynamicObject)(TaxRateIdProperty.GetValue(this.DataEntity))));
                }
            }
            #endregion
            #region Property 税率Id
            /// <summary>
            /// 明细单据分录执行跟踪表 - 税率Id；
            /// 数据库字段:FTAXRATEID
            /// </summary>
            public static readonly DynamicProperty TaxRateId_IdProperty = SAL_RETURNSTOCKENTRYTAXType.RegisterSimpleProperty("TaxRateId_Id", typeof(long), null, false, new SimplePropertyAttribute() {
                        Alias = "FTAXRATEID"});
            /// <summary>
            /// 获取/设置 明细单据分录执行跟踪表 - 税率Id
            /// </summary>
            [TypeConverter(typeof(EmptylongConverter))]
            [SRDescription("明细单据分录执行跟踪表 - 税率Id")]
            public long TaxRateId_Id {
                get {
                    return ((long)(TaxRateId_IdProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(TaxRateId_IdProperty, "FTaxRateId", this.DataEntity, value);
                }
            }
            #endregion
            #region Property 扣缴义务人标识
            /// <summary>
            /// 扣税 - 扣缴义务人标识；
            /// 数据库字段:FVAT
            /// </summary>
            public static readonly DynamicProperty VATProperty = SAL_RETURNSTOCKENTRYTAXType.RegisterSimpleProperty("VAT", typeof(bool), null, false, new SimplePropertyAttribute() {
                        Alias = "FVAT", DbType = System.Data.DbType.StringFixedLength});
            /// <summary>
            /// 获取/设置 扣税 - 扣缴义务人标识
            /// </summary>
            [TypeConverter(typeof(EmptybooleanConverter))]
            [SRDescription("扣税 - 扣缴义务人标识")]
            public bool VAT {
                get {
                    return ((bool)(VATProperty.GetValue(this.DataEntity)));
                }
                set {
                    this.SetValue(VATProperty, "FVAT", this.DataEntity, value);
                }
            }
            #endregion
        }
    }
}

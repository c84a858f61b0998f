/*
 * Typed wrappers over Kingdee BOS DynamicObject rows for sale order parts: discount list,
 * per-entry tax rows, price list, and order clauses. Each class registers static DynamicProperty
 * descriptors on a dynamic entity type, each tied to a database column alias, and its C#
 * properties read and write the wrapped DataEntity through those descriptors. Getters unbox
 * straight from GetValue. Most setters go through the inherited SetValue helper with a field key,
 * while the Seq setters write directly on the descriptor. Implicit conversions let callers assign
 * a raw DynamicObject to a wrapper variable, and null maps to null.
 */
using System;
using System.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
public partial class SaleOrder:IdView{
public partial class SAL_DISCOUNTLIST : NameNumberView {
        /// <summary>
        /// The static constructor runs once, before the first use of SAL_DISCOUNTLIST, so both
        /// descriptors are registered on SAL_DISCOUNTLISTType before any instance reads through
        /// them.
        /// </summary>
        static SAL_DISCOUNTLIST() {
            // DiscountObject is a string property mapped to column FDISCOUNTOBJECT. Its default
            // value is null.
            DiscountObjectProperty = SAL_DISCOUNTLISTType.RegisterSimpleProperty("DiscountObject", typeof(string), null, false, new object[] { new SimplePropertyAttribute { Alias = "FDISCOUNTOBJECT" } });
            IdProperty = SAL_DISCOUNTLISTType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new object[] { new SimplePropertyAttribute(true) { Alias = "FID" } });
        }
}
public partial class SAL_ORDERENTRYTAX : IdView {
        /// <summary>
        /// The Boolean is declared with DbType.StringFixedLength, so the flag is mapped to a
        /// fixed-length string column rather than a bit column. The same attribute appears on
        /// SellerWithholding, VAT and IsIncludedTax.
        /// </summary>
        public static readonly DynamicProperty BuyerWithholdingProperty= SAL_ORDERENTRYTAXType.RegisterSimpleProperty("BuyerWithholding", typeof(Boolean), null, false, new object[] { new SimplePropertyAttribute { Alias = "FBUYERWITHHOLDING", DbType = DbType.StringFixedLength } });
        public static readonly DynamicProperty CostAmountProperty= SAL_ORDERENTRYTAXType.RegisterSimpleProperty("CostAmount", typeof(Decimal), null, false, new object[] { new SimplePropertyAttribute { Alias = "FCOSTAMOUNT" } });
        public static readonly DynamicProperty CostPercentProperty= SAL_ORDERENTRYTAXType.RegisterSimpleProperty("CostPercent", typeof(Decimal), null, false, new object[] { new SimplePropertyAttribute { Alias = "FCOSTPERCENT" } });
        public static readonly DynamicProperty SellerWithholdingProperty= SAL_ORDERENTRYTAXType.RegisterSimpleProperty("SellerWithholding", typeof(Boolean), null, false, new object[] { new SimplePropertyAttribute { Alias = "FSELLERWITHHOLDING", DbType = DbType.StringFixedLength } });
        /// <summary>
        /// Seq maps to column FSeq and has no DbType override. Its setter is the only one in this
        /// class that bypasses the SetValue helper.
        /// </summary>
        public static readonly DynamicProperty SeqProperty = SAL_ORDERENTRYTAXType.RegisterSimpleProperty("Seq", typeof(Int32), null, false, new object[] { new SimplePropertyAttribute { Alias = "FSeq" } });
        public static readonly DynamicProperty TaxAmountProperty= SAL_ORDERENTRYTAXType.RegisterSimpleProperty("TaxAmount", typeof(Decimal), null, false, new object[] { new SimplePropertyAttribute { Alias = "FTAXAMOUNT" } });
        public static readonly DynamicProperty TaxRateProperty= SAL_ORDERENTRYTAXType.RegisterSimpleProperty("TaxRate", typeof(Decimal), null, false, new object[] { new SimplePropertyAttribute { Alias = "FTAXRATE" } });
        /// <summary>
        /// DbIgnoreAttribute keeps this complex property off any column. The stored key lives in
        /// TaxRateId_Id, which maps to FTAXRATEID, and TaxRateId exposes the referenced record
        /// typed by BillHeadType.
        /// </summary>
        public static readonly DynamicProperty TaxRateIdProperty= SAL_ORDERENTRYTAXType.RegisterComplexProperty("TaxRateId", BillHeadType, false, new object[] { new DbIgnoreAttribute() });
        public static readonly DynamicProperty TaxRateId_IdProperty = SAL_ORDERENTRYTAXType.RegisterSimpleProperty("TaxRateId_Id", typeof(Int64), null, false, new object[] { new SimplePropertyAttribute { Alias = "FTAXRATEID" } });
        public static readonly DynamicProperty VATProperty= SAL_ORDERENTRYTAXType.RegisterSimpleProperty("VAT", typeof(Boolean), null, false, new object[] { new SimplePropertyAttribute { Alias = "FVAT", DbType = DbType.StringFixedLength } });
        /// <summary>
        /// Wraps an existing DynamicObject without a form model. The other constructor also takes
        /// an IDynamicFormModel.
        /// </summary>
        public SAL_ORDERENTRYTAX(DynamicObject obj):base(obj) {
        }
        public SAL_ORDERENTRYTAX(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity) {
        }
        /// <summary>
        /// Lets a DynamicObject be assigned where a SAL_ORDERENTRYTAX is expected. A null input
        /// returns null instead of a wrapper around null, so callers must null-check the result.
        /// </summary>
        public static implicit operator SAL_ORDERENTRYTAX(DynamicObject obj) {
            if (obj != null) {
                return new SAL_ORDERENTRYTAX(obj);
            }
            return null;
        }
        public Boolean BuyerWithholding {
            get {
              // GetValue returns object, so this is an unboxing cast. A stored null throws
              // NullReferenceException, and a value boxed as another type (for example a string)
              // throws InvalidCastException. The same holds for every value-typed getter here.
              return (Boolean)BuyerWithholdingProperty.GetValue(DataEntity);
            }
            set {
              // The write goes through the inherited SetValue with the field key
              // "FBuyerWithholding" rather than the descriptor alone. CostAmount, CostPercent,
              // SellerWithholding, TaxAmount, TaxRate, TaxRateId_Id and VAT follow the same
              // pattern with their own keys.
              this.SetValue(BuyerWithholdingProperty, "FBuyerWithholding", DataEntity, value);
            }
        }
        /// <summary>
        /// 金额:金额
        /// </summary>
        public Decimal CostAmount {
            get {
              return (Decimal)CostAmountProperty.GetValue(DataEntity);
            }
            set {
              this.SetValue(CostAmountProperty, "FCostAmount", DataEntity, value);
            }
        }
        /// <summary>
        /// 费用比率:费用比率
        /// </summary>
        public Decimal CostPercent {
            get {
              return (Decimal)CostPercentProperty.GetValue(DataEntity);
            }
            set {
              this.SetValue(CostPercentProperty, "FCostPercent", DataEntity, value);
            }
        }
        /// <summary>
        /// 卖方代扣代缴:卖方代扣代缴
        /// </summary>
        public Boolean SellerWithholding {
            get {
              return (Boolean)SellerWithholdingProperty.GetValue(DataEntity);
            }
            set {
              this.SetValue(SellerWithholdingProperty, "FSellerWithholding", DataEntity, value);
            }
        }
        /// <summary>
        /// 序号:序号
        /// </summary>
        public Int32 Seq {
            get {
              return (Int32)SeqProperty.GetValue(DataEntity);
            }
            set {
              // Unlike the other setters, this writes the value straight onto DataEntity through
              // the descriptor, with no field key passed to SetValue.
              SeqProperty.SetValue(DataEntity, value);
            }
        }
        /// <summary>
        /// 税额:税额
        /// </summary>
        public Decimal TaxAmount {
            get {
              return (Decimal)TaxAmountProperty.GetValue(DataEntity);
            }
            set {
              this.SetValue(TaxAmountProperty, "FTaxAmount", DataEntity, value);
            }
        }
        /// <summary>
        /// 实际税率:实际税率
        /// </summary>
        public Decimal TaxRate {
            get {
              return (Decimal)TaxRateProperty.GetValue(DataEntity);
            }
            set {
              this.SetValue(TaxRateProperty, "FTaxRate", DataEntity, value);
            }
        }
        /// <summary>
        /// 实际税率:基础资料内码
        /// </summary>
        public BillHead TaxRateId {
            get {
              // A user-defined conversion cannot start from object, so the value is first cast to
              // DynamicObject and then converted to BillHead. If the stored value is not a
              // DynamicObject, the first cast throws InvalidCastException.
              return (BillHead)(DynamicObject)TaxRateIdProperty.GetValue(DataEntity);
            }
        }
        /// <summary>
        /// 实际税率:基础资料内码
        /// </summary>
        public Int64 TaxRateId_Id {
            get {
              return (Int64)TaxRateId_IdProperty.GetValue(DataEntity);
            }
            set {
              // Only the key is settable here. TaxRateId has no setter, so the referenced record
              // is changed by writing this id.
              this.SetValue(TaxRateId_IdProperty, "FTaxRateId", DataEntity, value);
            }
        }
        /// <summary>
        /// 实行增值税政策:实行增值税政策
        /// </summary>
        public Boolean VAT {
            get {
              return (Boolean)VATProperty.GetValue(DataEntity);
            }
            set {
              this.SetValue(VATProperty, "FVAT", DataEntity, value);
            }
        }
}
public partial class SAL_PRICELIST : NameNumberView {
        /// <summary>
        /// SAL_PRICELIST registers its own Id on SAL_PRICELISTType, mapped to FID. Every property
        /// in this class is get-only, so the wrapper only reads price list data.
        /// </summary>
        public static readonly DynamicProperty IdProperty = SAL_PRICELISTType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new object[] { new SimplePropertyAttribute(true) { Alias = "FID" } });
        public static readonly DynamicProperty IsIncludedTaxProperty= SAL_PRICELISTType.RegisterSimpleProperty("IsIncludedTax", typeof(Boolean), null, false, new object[] { new SimplePropertyAttribute { Alias = "FISINCLUDEDTAX", DbType = DbType.StringFixedLength } });
        public static readonly DynamicProperty PriceObjectProperty= SAL_PRICELISTType.RegisterSimpleProperty("PriceObject", typeof(string), null, false, new object[] { new SimplePropertyAttribute { Alias = "FPRICEOBJECT" } });
        public SAL_PRICELIST(DynamicObject obj):base(obj) {
        }
        /// <summary>
        /// Returns null for a null DynamicObject, otherwise a new SAL_PRICELIST wrapping the same
        /// object.
        /// </summary>
        public static implicit operator SAL_PRICELIST(DynamicObject obj) {
            if (obj != null) {
                return new SAL_PRICELIST(obj);
            }
            return null;
        }
        /// <summary>
        /// 依业务对象规则确定，一般用作单据内部的一类数据容器(基类)
        /// </summary>
        public Int64 Id {
            // Unboxes the Int64 key. The read throws if the stored value is null.
            get {
              return (Int64)IdProperty.GetValue(DataEntity);
            }
        }
        /// <summary>
        /// 含税:含税
        /// </summary>
        public Boolean IsIncludedTax {
            get {
              return (Boolean)IsIncludedTaxProperty.GetValue(DataEntity);
            }
        }
        /// <summary>
        /// 指定对象:客户、供应商、组织或组织对象的集合
        /// </summary>
        public string PriceObject {
            get {
              // A reference-type cast, so a null PriceObject comes back as null rather than
              // throwing, unlike the numeric and Boolean getters.
              return (String)PriceObjectProperty.GetValue(DataEntity);
            }
        }
}
public partial class SaleOrderClause : IdView {
        public static readonly DynamicProperty ClauseDescProperty= SaleOrderClauseType.RegisterSimpleProperty("ClauseDesc", typeof(string), null, false, new object[] { new SimplePropertyAttribute { Alias = "FCLAUSEDESC" } });
        /// <summary>
        /// The clause reference is typed by BD_SALCLAUSEType and ignored for storage. Its key
        /// column FCLAUSEID is carried by ClauseId_Id.
        /// </summary>
        public static readonly DynamicProperty ClauseIdProperty= SaleOrderClauseType.RegisterComplexProperty("ClauseId", BD_SALCLAUSEType, false, new object[] { new DbIgnoreAttribute() });
        public static readonly DynamicProperty ClauseId_IdProperty = SaleOrderClauseType.RegisterSimpleProperty("ClauseId_Id", typeof(Int64), null, false, new object[] { new SimplePropertyAttribute { Alias = "FCLAUSEID" } });
        public static readonly DynamicProperty SeqProperty = SaleOrderClauseType.RegisterSimpleProperty("Seq", typeof(Int32), null, false, new object[] { new SimplePropertyAttribute { Alias = "FSeq" } });
        public SaleOrderClause(DynamicObject obj):base(obj) {
        }
        /// <summary>
        /// Same as the object-only constructor, but it also passes a form model to the base IdView.
        /// </summary>
        public SaleOrderClause(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity) {
        }
        /// <summary>
        /// Returns null for null input, so a missing clause row stays null after conversion.
        /// </summary>
        public static implicit operator SaleOrderClause(DynamicObject obj) {
            if (obj != null) {
                return new SaleOrderClause(obj);
            }
            return null;
        }
        /// <summary>
        /// 条款内容:条款内容
        /// </summary>
        public string ClauseDesc {
            get {
              // Returns null when no description is stored, because the cast to String does not
              // unbox.
              return (String)ClauseDescProperty.GetValue(DataEntity);
            }
            set {
              this.SetValue(ClauseDescProperty, "FClauseDesc", DataEntity, value);
            }
        }
        /// <summary>
        /// 销售条款编码:销售条款编码
        /// </summary>
        public BD_SALCLAUSE ClauseId {
            get {
              // Goes through DynamicObject first so the user-defined conversion to BD_SALCLAUSE
              // can apply. There is no setter, so callers change the clause through ClauseId_Id.
              return (BD_SALCLAUSE)(DynamicObject)ClauseIdProperty.GetValue(DataEntity);
            }
        }
        /// <summary>
        /// 销售条款编码:基础资料内码
        /// </summary>
        public Int64 ClauseId_Id {
            get {
              return (Int64)ClauseId_IdProperty.GetValue(DataEntity);
            }
            set {
              // Writes the clause key with field key "FClauseId". The complex ClauseId value
              // itself is not touched by this setter.
              this.SetValue(ClauseId_IdProperty, "FClauseId", DataEntity, value);
            }
        }
        /// <summary>
        /// 序号:序号
        /// </summary>
        public Int32 Seq {
            get {
              return (Int32)SeqProperty.GetValue(DataEntity);
            }
            set {
              // Like SAL_ORDERENTRYTAX.Seq, this writes the row sequence directly on DataEntity
              // instead of using the SetValue helper.
              SeqProperty.SetValue(DataEntity, value);
            }
        }
}
}}

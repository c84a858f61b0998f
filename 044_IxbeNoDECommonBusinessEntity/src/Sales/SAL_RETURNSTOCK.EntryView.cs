/*
 * Presents one row of a detail entry nested in SAL_RETURNSTOCK as a typed view over a Kingdee
 * DynamicObject. Each column is registered once as a static DynamicProperty, and each instance
 * property reads or writes that column on the wrapped DataEntity. Getters call
 * DynamicProperty.GetValue and cast the boxed result. Most setters go through the inherited
 * SetValue helper with a column key string, and a few write the DynamicProperty directly.
 * Reference columns are paired with an _Id column holding the related key, and three child
 * collections are wrapped on first read and cached per instance.
 */
using System;
using Kingdee.BOS.Core;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    public partial class SAL_RETURNSTOCK : Kingdee.BOS.Core.Util.IdView
    {
      #region 属性定义
      
      
      public partial class SAL_RETURNSTOCKENTRY: Kingdee.BOS.Core.Util.IdView
      {
      #region 属性定义(无默认值的字段属性定义)
      /// <summary>
      /// C# runs static field initializers in textual order, so each RegisterProperty call runs
      /// once per type, before the first instance exists. Each call passes the column name, its CLR
      /// type, a numeric argument and a MetaStruct cast from an integer. The returned
      /// DynamicProperty is the handle the matching accessor below uses to reach the column inside
      /// DataEntity.
      /// </summary>
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty AllAmountProperty = RegisterProperty("FAllAmount", typeof(System.Decimal), 55, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      /// <summary>
      /// Every Decimal column in this list is registered with MetaStruct 6. Keep that pairing when
      /// adding another amount or quantity column of the same kind.
      /// </summary>
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty AllAmount_LCProperty = RegisterProperty("FAllAmount_LC", typeof(System.Decimal), 57, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty AmountProperty = RegisterProperty("FAmount", typeof(System.Decimal), 54, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty Amount_LCProperty = RegisterProperty("FAmount_LC", typeof(System.Decimal), 56, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      /// <summary>
      /// Reference column: the stored value is the related DynamicObject, typed here as
      /// BD_FLEXSITEMDETAILV. The companion AuxpropId_Id registration that follows uses the same
      /// numeric argument (7) and the same MetaStruct (2). Every reference/_Id pair in this list
      /// shares its numbers in this way.
      /// </summary>
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty AuxpropIdProperty = RegisterProperty("FAuxpropId", typeof(SAL_RETURNSTOCK.BD_FLEXSITEMDETAILV), 7, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty AuxpropId_IdProperty = RegisterProperty("FAuxpropId_Id", typeof(System.Int64), 7, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      /// <summary>
      /// AuxUnitId, BaseunitId and PriceUnitId are three separate registrations of the UNIT type,
      /// each with its own number and its own _Id column. Setting one of these unit keys leaves the
      /// other two unchanged.
      /// </summary>
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty AuxUnitIdProperty = RegisterProperty("FAuxUnitId", typeof(SAL_RETURNSTOCK.UNIT), 19, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty AuxUnitId_IdProperty = RegisterProperty("FAuxUnitId_Id", typeof(System.Int64), 19, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty AuxUnitQtyProperty = RegisterProperty("FAuxUnitQty", typeof(System.Decimal), 10, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty BaseInvoicedQtyProperty = RegisterProperty("FBaseInvoicedQty", typeof(System.Decimal), 43, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty BaseSumInvoicedQtyProperty = RegisterProperty("FBaseSumInvoicedQty", typeof(System.Decimal), 53, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty BaseunitIdProperty = RegisterProperty("FBaseunitId", typeof(SAL_RETURNSTOCK.UNIT), 16, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty BaseunitId_IdProperty = RegisterProperty("FBaseunitId_Id", typeof(System.Int64), 16, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty BaseunitQtyProperty = RegisterProperty("FBaseunitQty", typeof(System.Decimal), 8, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty BefDisAllAmtProperty = RegisterProperty("FBefDisAllAmt", typeof(System.Decimal), 48, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty BefDisAmtProperty = RegisterProperty("FBefDisAmt", typeof(System.Decimal), 47, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty BOMIdProperty = RegisterProperty("FBOMId", typeof(SAL_RETURNSTOCK.ENG_BOM), 75, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty BOMId_IdProperty = RegisterProperty("FBOMId_Id", typeof(System.Int64), 75, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty CostAmount_LCProperty = RegisterProperty("FCostAmount_LC", typeof(System.Decimal), 60, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty CostPriceProperty = RegisterProperty("FCostPrice", typeof(System.Decimal), 59, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      /// <summary>
      /// Date columns are registered as Nullable&lt;DateTime&gt; with MetaStruct 1, the same
      /// MetaStruct used by the two Boolean columns. Their getters can therefore return null
      /// instead of throwing.
      /// </summary>
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty DeliveryDateProperty = RegisterProperty("FDeliveryDate", typeof(System.Nullable<System.DateTime>), 76, ((Kingdee.BOS.Orm.MetaStruct)(1)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty DiscountProperty = RegisterProperty("FDiscount", typeof(System.Decimal), 41, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      /// <summary>
      /// Child-collection registrations take no MetaStruct argument. The stored value is a
      /// DynamicObjectCollection that the Discount_DetailList getter wraps, and the wrapper is kept
      /// in the private field declared just below.
      /// </summary>
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty Discount_DetailListProperty = RegisterProperty("FDiscount_DetailList", typeof(DynamicObjectCollection), 73);
      
      /// <summary>
      /// 真实的属性字段
      /// </summary>
      private Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.FDiscount_Detail> _Discount_DetailList;
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty DiscountRateProperty = RegisterProperty("FDiscountRate", typeof(System.Decimal), 42, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty EntryTaxRateProperty = RegisterProperty("FEntryTaxRate", typeof(System.Decimal), 45, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty ExpiryDateProperty = RegisterProperty("FExpiryDate", typeof(System.Nullable<System.DateTime>), 74, ((Kingdee.BOS.Orm.MetaStruct)(1)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty FCostAmountProperty = RegisterProperty("FCostAmount", typeof(System.Decimal), 143, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      /// <summary>
      /// Holds the row's link collection, which the FEntity_LinkList getter wraps together with the
      /// form model.
      /// </summary>
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty FEntity_LinkListProperty = RegisterProperty("FEntity_LinkList", typeof(DynamicObjectCollection), 131);
      
      /// <summary>
      /// 真实的属性字段
      /// </summary>
      private Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.FEntity_Link> _FEntity_LinkList;
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty InvoicedQtyProperty = RegisterProperty("FInvoicedQty", typeof(System.Decimal), 44, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IsFreeProperty = RegisterProperty("FIsFree", typeof(System.Boolean), 46, ((Kingdee.BOS.Orm.MetaStruct)(1)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty KeeperIdProperty = RegisterProperty("FKeeperId", typeof(SAL_RETURNSTOCK.Item), 103, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty KeeperId_IdProperty = RegisterProperty("FKeeperId_Id", typeof(System.Int64), 103, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      /// <summary>
      /// Text columns use MetaStruct 3 or 4. KeeperTypeId, OwnerTypeId, Lot_Text, SrcBillNo and
      /// SrcBillTypeID take 3, while Note and OrderNo take 4.
      /// </summary>
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty KeeperTypeIdProperty = RegisterProperty("FKeeperTypeId", typeof(System.String), 100, ((Kingdee.BOS.Orm.MetaStruct)(3)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty LimitDownPriceProperty = RegisterProperty("FLimitDownPrice", typeof(System.Decimal), 49, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty LotProperty = RegisterProperty("FLot", typeof(SAL_RETURNSTOCK.BD_LOTMASTER), 64, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty Lot_IdProperty = RegisterProperty("FLot_Id", typeof(System.Int64), 64, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty Lot_TextProperty = RegisterProperty("FLot_Text", typeof(System.String), 63, ((Kingdee.BOS.Orm.MetaStruct)(3)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty MapIdProperty = RegisterProperty("FMapId", typeof(SAL_RETURNSTOCK.SAL_CUSTMATERIAL), 7569, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty MapId_IdProperty = RegisterProperty("FMapId_Id", typeof(System.Int64), 7569, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty MaterialIdProperty = RegisterProperty("FMaterialId", typeof(SAL_RETURNSTOCK.MATERIAL), 5, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty MaterialId_IdProperty = RegisterProperty("FMaterialId_Id", typeof(System.Int64), 5, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty MustqtyProperty = RegisterProperty("FMustqty", typeof(System.Decimal), 38, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty NoteProperty = RegisterProperty("FNote", typeof(System.String), 21, ((Kingdee.BOS.Orm.MetaStruct)(4)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty OrderNoProperty = RegisterProperty("FOrderNo", typeof(System.String), 72, ((Kingdee.BOS.Orm.MetaStruct)(4)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty OwnerIdProperty = RegisterProperty("FOwnerId", typeof(SAL_RETURNSTOCK.Item), 102, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty OwnerId_IdProperty = RegisterProperty("FOwnerId_Id", typeof(System.Int64), 102, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty OwnerTypeIdProperty = RegisterProperty("FOwnerTypeId", typeof(System.String), 99, ((Kingdee.BOS.Orm.MetaStruct)(3)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty PriceProperty = RegisterProperty("FPrice", typeof(System.Decimal), 50, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty PriceCoefficientProperty = RegisterProperty("FPriceCoefficient", typeof(System.Decimal), 101, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty PriceUnitIdProperty = RegisterProperty("FPriceUnitId", typeof(SAL_RETURNSTOCK.UNIT), 9, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty PriceUnitId_IdProperty = RegisterProperty("FPriceUnitId_Id", typeof(System.Int64), 9, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty PriceUnitQtyProperty = RegisterProperty("FPriceUnitQty", typeof(System.Decimal), 24, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty ProduceDateProperty = RegisterProperty("FProduceDate", typeof(System.Nullable<System.DateTime>), 98, ((Kingdee.BOS.Orm.MetaStruct)(1)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty RealQtyProperty = RegisterProperty("FRealQty", typeof(System.Decimal), 39, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty ReturnTypeProperty = RegisterProperty("FReturnType", typeof(SAL_RETURNSTOCK.ASSISTANTDATAENTRY), 2811, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      /// <summary>
      /// This is the only _Id column registered as string rather than Int64. The ReturnType_Id
      /// accessor therefore reads and writes a string key, and a long cast on this column would
      /// throw.
      /// </summary>
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty ReturnType_IdProperty = RegisterProperty("FReturnType_Id", typeof(string), 2811, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      /// <summary>
      /// The registered name has no leading F, unlike the other columns. The tax-detail getter
      /// passes the model a different key, FTaxDetailSubEntity, alongside this collection.
      /// </summary>
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SAL_RETURNSTOCKENTRYTAXListProperty = RegisterProperty("SAL_RETURNSTOCKENTRYTAXList", typeof(DynamicObjectCollection), 355);
      
      /// <summary>
      /// 真实的属性字段
      /// </summary>
      private Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.SAL_RETURNSTOCKENTRYTAX> _SAL_RETURNSTOCKENTRYTAXList;
      
      /// <summary>
      /// Seq is the only Int32 column and the only one with MetaStruct 5. Its setter bypasses the
      /// SetValue helper.
      /// </summary>
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SeqProperty = RegisterProperty("FSeq", typeof(System.Int32), 18, ((Kingdee.BOS.Orm.MetaStruct)(5)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SrcBillNoProperty = RegisterProperty("FSrcBillNo", typeof(System.String), 71, ((Kingdee.BOS.Orm.MetaStruct)(3)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SrcBillTypeIDProperty = RegisterProperty("FSrcBillTypeID", typeof(System.String), 70, ((Kingdee.BOS.Orm.MetaStruct)(3)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty STOCKFLAGProperty = RegisterProperty("FSTOCKFLAG", typeof(System.Boolean), 115, ((Kingdee.BOS.Orm.MetaStruct)(1)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty StockIdProperty = RegisterProperty("FStockId", typeof(SAL_RETURNSTOCK.BD_Stock), 105, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty StockId_IdProperty = RegisterProperty("FStockId_Id", typeof(System.Int64), 105, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty StocklocIdProperty = RegisterProperty("FStocklocId", typeof(SAL_RETURNSTOCK.BD_FLEXVALUESDETAIL), 8, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty StocklocId_IdProperty = RegisterProperty("FStocklocId_Id", typeof(System.Int64), 8, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty StockstatusIdProperty = RegisterProperty("FStockstatusId", typeof(SAL_RETURNSTOCK.BD_StockStatus), 58, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty StockstatusId_IdProperty = RegisterProperty("FStockstatusId_Id", typeof(System.Int64), 58, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SumInvoicedAmtProperty = RegisterProperty("FSumInvoicedAmt", typeof(System.Decimal), 52, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SumInvoicedQtyProperty = RegisterProperty("FSumInvoicedQty", typeof(System.Decimal), 50108, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SumRecievedAmtProperty = RegisterProperty("FSumRecievedAmt", typeof(System.Decimal), 50109, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SysPriceProperty = RegisterProperty("FSysPrice", typeof(System.Decimal), 50103, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty TaxAmountProperty = RegisterProperty("FTaxAmount", typeof(System.Decimal), 100006, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty TaxAmount_LCProperty = RegisterProperty("FTaxAmount_LC", typeof(System.Decimal), 153, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty TaxCombinationProperty = RegisterProperty("FTaxCombination", typeof(SAL_RETURNSTOCK.BD_TAXMIX), 2784, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty TaxCombination_IdProperty = RegisterProperty("FTaxCombination_Id", typeof(System.Int64), 2784, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty TaxNetPriceProperty = RegisterProperty("FTaxNetPrice", typeof(System.Decimal), 146, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty TaxPriceProperty = RegisterProperty("FTaxPrice", typeof(System.Decimal), 100317, ((Kingdee.BOS.Orm.MetaStruct)(6)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty UnitIdProperty = RegisterProperty("FUnitId", typeof(SAL_RETURNSTOCK.UNIT), 13, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      
      public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty UnitId_IdProperty = RegisterProperty("FUnitId_Id", typeof(System.Int64), 13, ((Kingdee.BOS.Orm.MetaStruct)(2)));
      #endregion

      #region 构造方法
      /// <summary>
      /// Wraps an existing row without a form model. The two-argument overload also hands the
      /// IDynamicFormModel to the base class, and this.Model is later passed to the link and
      /// tax-detail collection views.
      /// </summary>
      public SAL_RETURNSTOCKENTRY(DynamicObject obj) : base(obj){}
      public SAL_RETURNSTOCKENTRY(Kingdee.BOS.Core.DynamicForm.IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity){}
      /// <summary>
      /// Lets a plain DynamicObject be assigned to this type, as in SAL_RETURNSTOCKENTRY e = row;.
      /// The conversion allocates a new wrapper each time, so converting the same row twice gives
      /// two distinct view objects over one DynamicObject.
      /// </summary>
      public static implicit operator SAL_RETURNSTOCK.SAL_RETURNSTOCKENTRY(DynamicObject obj)
      {
          // The object cast makes this a reference comparison, so no equality operator on
          // DynamicObject is used. A null row yields null rather than a wrapper around null, which
          // keeps null checks on the result meaningful.
          return ((object)obj != null ? new SAL_RETURNSTOCK.SAL_RETURNSTOCKENTRY(obj) : null);
      }
      #endregion

      #region 属性定义(有默认值的字段属性定义)
      
      public decimal AllAmount
      {
           get
           {
                 // The boxed value is unboxed straight to decimal. A stored 12.5m returns 12.5,
                 // but a stored null throws NullReferenceException, and a boxed int 12 throws
                 // InvalidCastException, because unboxing needs the exact type. Every decimal
                 // getter here behaves the same way.
                 return (decimal)AllAmountProperty.GetValue(this.DataEntity);
           }
            set
            {
                  // The setter passes the property handle, the column key and DataEntity to the
                  // inherited SetValue. That is the path every setter below takes unless its
                  // comment says otherwise.
                  this.SetValue(AllAmountProperty, "FAllAmount", this.DataEntity, value);
            }
      }
      
      public decimal AllAmount_LC
      {
           get
           {
                 // Reads the _LC twin of AllAmount. The two are independent columns, so writing
                 // one never recomputes the other here.
                 return (decimal)AllAmount_LCProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(AllAmount_LCProperty, "FAllAmount_LC", this.DataEntity, value);
            }
      }
      
      public decimal Amount
      {
           get
           {
                 return (decimal)AmountProperty.GetValue(this.DataEntity);
           }
            set
            {
                  // Amount and Amount_LC, like AllAmount and AllAmount_LC, are stored separately.
                  // A caller changing one must set its twin itself if the two are to stay in step.
                  this.SetValue(AmountProperty, "FAmount", this.DataEntity, value);
            }
      }
      
      public decimal Amount_LC
      {
           get
           {
                 return (decimal)Amount_LCProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(Amount_LCProperty, "FAmount_LC", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 属性描表
      /// </summary>
      public SAL_RETURNSTOCK.BD_FLEXSITEMDETAILV AuxpropId
      {
           get
           {
                 // The (DynamicObject) cast types the stored object first, and the conversion to
                 // BD_FLEXSITEMDETAILV then wraps it. The inner cast lets the wrapper's conversion
                 // from DynamicObject apply.
                 return (SAL_RETURNSTOCK.BD_FLEXSITEMDETAILV)(DynamicObject)AuxpropIdProperty.GetValue(this.DataEntity);
           }
            set
            {
                  // Writes the wrapped DynamicObject straight into the column and bypasses the
                  // inherited SetValue. A null value stores null instead of dereferencing
                  // value.DataEntity. Only the reference column changes here, and AuxpropId_Id is
                  // not written by this line.
                  AuxpropIdProperty.SetValue(this.DataEntity,((value==null)?null:value.DataEntity));
            }
      }
      /// <summary>
      /// 属性描表ID
      /// </summary>
      public long AuxpropId_Id
      {
           get
           {
                 // Unboxes the key to long, so the column must hold a boxed Int64. A null or a
                 // boxed int makes the cast throw.
                 return (long)AuxpropId_IdProperty.GetValue(this.DataEntity);
           }
            set
            {
                  // The ID setter hands SetValue the reference column's key FAuxpropId, not
                  // FAuxpropId_Id. Every _Id setter in this class passes its base field's key in
                  // the same way.
                  this.SetValue(AuxpropId_IdProperty, "FAuxpropId", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 换算单位
      /// </summary>
      public SAL_RETURNSTOCK.UNIT AuxUnitId
      {
           get
           {
                 // This reference has a getter but no setter here. Code that needs a different
                 // auxiliary unit writes AuxUnitId_Id instead.
                 return (SAL_RETURNSTOCK.UNIT)(DynamicObject)AuxUnitIdProperty.GetValue(this.DataEntity);
           }
      }
      /// <summary>
      /// 换算单位ID
      /// </summary>
      public long AuxUnitId_Id
      {
           get
           {
                 return (long)AuxUnitId_IdProperty.GetValue(this.DataEntity);
           }
            set
            {
                  // Passes FAuxUnitId as the key, following the base-field rule of the other _Id
                  // setters.
                  this.SetValue(AuxUnitId_IdProperty, "FAuxUnitId", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 换算分子
      /// </summary>
      public decimal AuxUnitQty
      {
           get
           {
                 // The conversion numerator is a plain stored decimal. Reading it performs no
                 // calculation against BaseunitQty or PriceUnitQty.
                 return (decimal)AuxUnitQtyProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(AuxUnitQtyProperty, "FAuxUnitQty", this.DataEntity, value);
            }
      }
      
      public decimal BaseInvoicedQty
      {
           get
           {
                 return (decimal)BaseInvoicedQtyProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(BaseInvoicedQtyProperty, "FBaseInvoicedQty", this.DataEntity, value);
            }
      }
      
      public decimal BaseSumInvoicedQty
      {
           get
           {
                 // Kept separately from BaseInvoicedQty and from SumInvoicedQty further down, so
                 // each getter reads only its own column.
                 return (decimal)BaseSumInvoicedQtyProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(BaseSumInvoicedQtyProperty, "FBaseSumInvoicedQty", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 基本单位
      /// </summary>
      public SAL_RETURNSTOCK.UNIT BaseunitId
      {
           get
           {
                 // A read-only view of the base unit. Changes go through BaseunitId_Id.
                 return (SAL_RETURNSTOCK.UNIT)(DynamicObject)BaseunitIdProperty.GetValue(this.DataEntity);
           }
      }
      /// <summary>
      /// 基本单位ID
      /// </summary>
      public long BaseunitId_Id
      {
           get
           {
                 return (long)BaseunitId_IdProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(BaseunitId_IdProperty, "FBaseunitId", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 基本数量
      /// </summary>
      public decimal BaseunitQty
      {
           get
           {
                 // The base quantity is read as stored. No conversion through AuxUnitQty or the
                 // unit references happens in this accessor.
                 return (decimal)BaseunitQtyProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(BaseunitQtyProperty, "FBaseunitQty", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 折前全额
      /// </summary>
      public decimal BefDisAllAmt
      {
           get
           {
                 // Pre-discount amounts are stored columns like the others. Setting Discount or
                 // DiscountRate does not rewrite them here.
                 return (decimal)BefDisAllAmtProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(BefDisAllAmtProperty, "FBefDisAllAmt", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 不含税折前金额
      /// </summary>
      public decimal BefDisAmt
      {
           get
           {
                 return (decimal)BefDisAmtProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(BefDisAmtProperty, "FBefDisAmt", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 物料清单
      /// </summary>
      public SAL_RETURNSTOCK.ENG_BOM BOMId
      {
           get
           {
                 // A read-only view of the related ENG_BOM row. The key is changed through
                 // BOMId_Id.
                 return (SAL_RETURNSTOCK.ENG_BOM)(DynamicObject)BOMIdProperty.GetValue(this.DataEntity);
           }
      }
      /// <summary>
      /// 物料清单ID
      /// </summary>
      public long BOMId_Id
      {
           get
           {
                 return (long)BOMId_IdProperty.GetValue(this.DataEntity);
           }
            set
            {
                  // Uses the key FBOMId, following the base-field rule for ID setters.
                  this.SetValue(BOMId_IdProperty, "FBOMId", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 本位币折后成本金额
      /// </summary>
      public decimal CostAmount_LC
      {
           get
           {
                 return (decimal)CostAmount_LCProperty.GetValue(this.DataEntity);
           }
            set
            {
                  // A stored decimal with its own key FCostAmount_LC. It is a separate column from
                  // FCostAmount further down.
                  this.SetValue(CostAmount_LCProperty, "FCostAmount_LC", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 成本单价
      /// </summary>
      public decimal CostPrice
      {
           get
           {
                 return (decimal)CostPriceProperty.GetValue(this.DataEntity);
           }
            set
            {
                  // The cost price is stored as given, and nothing here multiplies it by a
                  // quantity.
                  this.SetValue(CostPriceProperty, "FCostPrice", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 预计交货
      /// </summary>
      public System.Nullable<DateTime> DeliveryDate
      {
           get
           {
                 // Casting to Nullable<DateTime> turns a stored null into a null result instead of
                 // throwing, unlike the decimal and long getters.
                 return (System.Nullable<DateTime>)DeliveryDateProperty.GetValue(this.DataEntity);
           }
            set
            {
                  // A null DeliveryDate is passed through to SetValue as null, so the column can
                  // be cleared this way.
                  this.SetValue(DeliveryDateProperty, "FDeliveryDate", this.DataEntity, value);
            }
      }
      
      public decimal Discount
      {
           get
           {
                 return (decimal)DiscountProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(DiscountProperty, "FDiscount", this.DataEntity, value);
            }
      }
      
      public Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.FDiscount_Detail> Discount_DetailList
      {
           get
           {
                  // The view is built on the first read and kept in _Discount_DetailList, so a
                  // second read returns the same object. It wraps the DynamicObjectCollection the
                  // entity held at that first read. Unlike the link and tax-detail lists, it uses
                  // the plain DynamicObjectViewCollection, with no model and no entity key.
                  _Discount_DetailList = _Discount_DetailList ?? new Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.FDiscount_Detail>((Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection)Discount_DetailListProperty.GetValue(this.DataEntity));
                  return _Discount_DetailList;
           }
      }
      /// <summary>
      /// 折扣率
      /// </summary>
      public decimal DiscountRate
      {
           get
           {
                 return (decimal)DiscountRateProperty.GetValue(this.DataEntity);
           }
            set
            {
                  // DiscountRate and Discount are separate columns. Setting one here does not
                  // change the other.
                  this.SetValue(DiscountRateProperty, "FDiscountRate", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 明细行税率
      /// </summary>
      public decimal EntryTaxRate
      {
           get
           {
                 return (decimal)EntryTaxRateProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(EntryTaxRateProperty, "FEntryTaxRate", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 到期日
      /// </summary>
      public System.Nullable<DateTime> ExpiryDate
      {
           get
           {
                 // Same nullable handling as DeliveryDate: an empty expiry date reads back as
                 // null.
                 return (System.Nullable<DateTime>)ExpiryDateProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(ExpiryDateProperty, "FExpiryDate", this.DataEntity, value);
            }
      }
      
      public decimal FCostAmount
      {
           get
           {
                 return (decimal)FCostAmountProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(FCostAmountProperty, "FEntryCostAmount", this.DataEntity, value);
            }
      }
      
      public Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.FEntity_Link> FEntity_LinkList
      {
           get
           {
                  // Cached the same way as Discount_DetailList. This view is a
                  // DynamicObjectViewCollection4Model, which is given this.Model and the key
                  // FEntity_Link along with the stored collection, so the model in place at the
                  // first read is the one it keeps.
                  _FEntity_LinkList = _FEntity_LinkList ?? new Kingdee.BOS.Core.Util.DynamicObjectViewCollection4Model<SAL_RETURNSTOCK.FEntity_Link>(this.Model, "FEntity_Link", (Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection)FEntity_LinkListProperty.GetValue(this.DataEntity));
                  return _FEntity_LinkList;
           }
      }
      /// <summary>
      /// 已开票数量
      /// </summary>
      public decimal InvoicedQty
      {
           get
           {
                 return (decimal)InvoicedQtyProperty.GetValue(this.DataEntity);
           }
            set
            {
                  // Invoiced quantity in the entry's own unit, kept apart from BaseInvoicedQty.
                  this.SetValue(InvoicedQtyProperty, "FInvoicedQty", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 赠品
      /// </summary>
      public bool IsFree
      {
           get
           {
                 // Unboxes to bool. A stored null throws, so a row used here must have this column
                 // initialised.
                 return (bool)IsFreeProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(IsFreeProperty, "FIsFree", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 保管者
      /// </summary>
      public SAL_RETURNSTOCK.Item KeeperId
      {
           get
           {
                 // Read-only. The keeper's key is changed through KeeperId_Id, and its type
                 // through KeeperTypeId.
                 return (SAL_RETURNSTOCK.Item)(DynamicObject)KeeperIdProperty.GetValue(this.DataEntity);
           }
      }
      /// <summary>
      /// 保管者ID
      /// </summary>
      public long KeeperId_Id
      {
           get
           {
                 return (long)KeeperId_IdProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(KeeperId_IdProperty, "FKeeperId", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 保管者类型
      /// </summary>
      public string KeeperTypeId
      {
           get
           {
                 // A string cast passes a stored null through as null, so no empty-string default
                 // is substituted.
                 return (string)KeeperTypeIdProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(KeeperTypeIdProperty, "FKeeperTypeId", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 最低售价
      /// </summary>
      public decimal LimitDownPrice
      {
           get
           {
                 return (decimal)LimitDownPriceProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(LimitDownPriceProperty, "FLimitDownPrice", this.DataEntity, value);
            }
      }
      
      public SAL_RETURNSTOCK.BD_LOTMASTER Lot
      {
           get
           {
                 // Read-only lot reference. Its key and text live in the separate Lot_Id and
                 // Lot_Text columns.
                 return (SAL_RETURNSTOCK.BD_LOTMASTER)(DynamicObject)LotProperty.GetValue(this.DataEntity);
           }
      }
      
      public long Lot_Id
      {
           get
           {
                 return (long)Lot_IdProperty.GetValue(this.DataEntity);
           }
            set
            {
                  // Uses the key FLot, not FLot_Id.
                  this.SetValue(Lot_IdProperty, "FLot", this.DataEntity, value);
            }
      }
      
      public string Lot_Text
      {
           get
           {
                 // The lot text is a separate column (FLot_Text) with a different registration
                 // number from FLot and FLot_Id.
                 return (string)Lot_TextProperty.GetValue(this.DataEntity);
           }
            set
            {
                  // Writes straight through the DynamicProperty and skips the inherited SetValue,
                  // as Seq does. Setting the text leaves Lot_Id unchanged.
                  Lot_TextProperty.SetValue(this.DataEntity, value);
            }
      }
      /// <summary>
      /// 客户物料编码
      /// </summary>
      public SAL_RETURNSTOCK.SAL_CUSTMATERIAL MapId
      {
           get
           {
                 // Read-only reference to the SAL_CUSTMATERIAL row. Use MapId_Id to change it.
                 return (SAL_RETURNSTOCK.SAL_CUSTMATERIAL)(DynamicObject)MapIdProperty.GetValue(this.DataEntity);
           }
      }
      /// <summary>
      /// 客户物料编码Id
      /// </summary>
      public long MapId_Id
      {
           get
           {
                 return (long)MapId_IdProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(MapId_IdProperty, "FMapId", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 物料编码
      /// </summary>
      public SAL_RETURNSTOCK.MATERIAL MaterialId
      {
           get
           {
                 // Read-only material reference. The key is changed through MaterialId_Id, which
                 // passes FMaterialId to SetValue.
                 return (SAL_RETURNSTOCK.MATERIAL)(DynamicObject)MaterialIdProperty.GetValue(this.DataEntity);
           }
      }
      /// <summary>
      /// 物料ID
      /// </summary>
      public long MaterialId_Id
      {
           get
           {
                 return (long)MaterialId_IdProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(MaterialId_IdProperty, "FMaterialId", this.DataEntity, value);
            }
      }
      
      public decimal Mustqty
      {
           get
           {
                 // A stored decimal read as is. No comparison with RealQty is made here.
                 return (decimal)MustqtyProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(MustqtyProperty, "FMustqty", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 备注
      /// </summary>
      public string Note
      {
           get
           {
                 return (string)NoteProperty.GetValue(this.DataEntity);
           }
            set
            {
                  // Note goes through SetValue like the other text columns, unlike Lot_Text.
                  this.SetValue(NoteProperty, "FNote", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 订单号
      /// </summary>
      public string OrderNo
      {
           get
           {
                 return (string)OrderNoProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(OrderNoProperty, "FOrderNo", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 货主
      /// </summary>
      public SAL_RETURNSTOCK.Item OwnerId
      {
           get
           {
                 // Read-only owner reference. Paired with OwnerId_Id for the key and with
                 // OwnerTypeId for the type string.
                 return (SAL_RETURNSTOCK.Item)(DynamicObject)OwnerIdProperty.GetValue(this.DataEntity);
           }
      }
      /// <summary>
      /// 货主ID
      /// </summary>
      public long OwnerId_Id
      {
           get
           {
                 return (long)OwnerId_IdProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(OwnerId_IdProperty, "FOwnerId", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 货主类型
      /// </summary>
      public string OwnerTypeId
      {
           get
           {
                 return (string)OwnerTypeIdProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(OwnerTypeIdProperty, "FOwnerTypeId", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 单价
      /// </summary>
      public decimal Price
      {
           get
           {
                 // Price is a stored value. Changing it here does not recompute Amount, AllAmount
                 // or the tax figures.
                 return (decimal)PriceProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(PriceProperty, "FPrice", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 金额换算系数
      /// </summary>
      public decimal PriceCoefficient
      {
           get
           {
                 // The coefficient is stored as given, and no accessor in this class applies it to
                 // Price or Amount.
                 return (decimal)PriceCoefficientProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(PriceCoefficientProperty, "FPriceCoefficient", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 计价单位
      /// </summary>
      public SAL_RETURNSTOCK.UNIT PriceUnitId
      {
           get
           {
                 // Read-only price unit. Its key is written through PriceUnitId_Id.
                 return (SAL_RETURNSTOCK.UNIT)(DynamicObject)PriceUnitIdProperty.GetValue(this.DataEntity);
           }
      }
      /// <summary>
      /// 计价单位ID
      /// </summary>
      public long PriceUnitId_Id
      {
           get
           {
                 return (long)PriceUnitId_IdProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(PriceUnitId_IdProperty, "FPriceUnitId", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 计价单位数量
      /// </summary>
      public decimal PriceUnitQty
      {
           get
           {
                 // The quantity in the price unit is independent of BaseunitQty and AuxUnitQty in
                 // this class.
                 return (decimal)PriceUnitQtyProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(PriceUnitQtyProperty, "FPriceUnitQty", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 生产日期
      /// </summary>
      public System.Nullable<DateTime> ProduceDate
      {
           get
           {
                 // Nullable like the other date columns, so an unset production date reads as
                 // null.
                 return (System.Nullable<DateTime>)ProduceDateProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(ProduceDateProperty, "FProduceDate", this.DataEntity, value);
            }
      }
      
      public decimal RealQty
      {
           get
           {
                 // RealQty and Mustqty are read and written independently here.
                 return (decimal)RealQtyProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(RealQtyProperty, "FRealQty", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 退货类型
      /// </summary>
      public SAL_RETURNSTOCK.ASSISTANTDATAENTRY ReturnType
      {
           get
           {
                 // Read-only view of the ASSISTANTDATAENTRY row.
                 return (SAL_RETURNSTOCK.ASSISTANTDATAENTRY)(DynamicObject)ReturnTypeProperty.GetValue(this.DataEntity);
           }
      }
      /// <summary>
      /// 退货类型ID
      /// </summary>
      public string ReturnType_Id
      {
           get
           {
                 // Casts to string to match the string registration of ReturnType_IdProperty. A
                 // null key returns null rather than throwing.
                 return (string)ReturnType_IdProperty.GetValue(this.DataEntity);
           }
            set
            {
                  // Passes the key FReturnType, following the base-field rule.
                  this.SetValue(ReturnType_IdProperty, "FReturnType", this.DataEntity, value);
            }
      }
      
      public Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.SAL_RETURNSTOCKENTRYTAX> SAL_RETURNSTOCKENTRYTAXList
      {
           get
           {
                  // Cached on the first read like the other collection views. The model view
                  // receives the key FTaxDetailSubEntity, which differs from the registered
                  // property name SAL_RETURNSTOCKENTRYTAXList, together with this.Model.
                  _SAL_RETURNSTOCKENTRYTAXList = _SAL_RETURNSTOCKENTRYTAXList ?? new Kingdee.BOS.Core.Util.DynamicObjectViewCollection4Model<SAL_RETURNSTOCK.SAL_RETURNSTOCKENTRYTAX>(this.Model, "FTaxDetailSubEntity", (Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection)SAL_RETURNSTOCKENTRYTAXListProperty.GetValue(this.DataEntity));
                  return _SAL_RETURNSTOCKENTRYTAXList;
           }
      }
      /// <summary>
      /// 行号
      /// </summary>
      public int Seq
      {
           get
           {
                 // Unboxes to int, matching the Int32 registration. A boxed long would throw here.
                 return (int)SeqProperty.GetValue(this.DataEntity);
           }
            set
            {
                  // Writes the row number directly and bypasses SetValue.
                  SeqProperty.SetValue(this.DataEntity, value);
            }
      }
      /// <summary>
      /// 原始单据编号
      /// </summary>
      public string SrcBillNo
      {
           get
           {
                 // Source bill number and type are plain strings, and no lookup is made from them
                 // here.
                 return (string)SrcBillNoProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(SrcBillNoProperty, "FSrcBillNo", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 原始单据类型
      /// </summary>
      public string SrcBillTypeID
      {
           get
           {
                 return (string)SrcBillTypeIDProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(SrcBillTypeIDProperty, "FSrcBillTypeID", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 分录明细已计算库存属性
      /// </summary>
      public bool STOCKFLAG
      {
           get
           {
                 // Unboxes to bool. A stored null throws.
                 return (bool)STOCKFLAGProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(STOCKFLAGProperty, "FStockFlag", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 仓库
      /// </summary>
      public SAL_RETURNSTOCK.BD_Stock StockId
      {
           get
           {
                 // Read-only warehouse reference. Its key is set through StockId_Id.
                 return (SAL_RETURNSTOCK.BD_Stock)(DynamicObject)StockIdProperty.GetValue(this.DataEntity);
           }
      }
      /// <summary>
      /// 仓库ID
      /// </summary>
      public long StockId_Id
      {
           get
           {
                 return (long)StockId_IdProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(StockId_IdProperty, "FStockId", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 货位
      /// </summary>
      public SAL_RETURNSTOCK.BD_FLEXVALUESDETAIL StocklocId
      {
           get
           {
                 // Same double cast as AuxpropId: the stored object is typed as DynamicObject,
                 // then converted to the BD_FLEXVALUESDETAIL wrapper.
                 return (SAL_RETURNSTOCK.BD_FLEXVALUESDETAIL)(DynamicObject)StocklocIdProperty.GetValue(this.DataEntity);
           }
            set
            {
                  // One of only two reference setters in this class, along with AuxpropId. It
                  // stores value.DataEntity directly, or null for a null value, and leaves
                  // StocklocId_Id untouched.
                  StocklocIdProperty.SetValue(this.DataEntity,((value==null)?null:value.DataEntity));
            }
      }
      /// <summary>
      /// 货位ID
      /// </summary>
      public long StocklocId_Id
      {
           get
           {
                 return (long)StocklocId_IdProperty.GetValue(this.DataEntity);
           }
            set
            {
                  // Passes FStocklocId as the key, like every other _Id setter.
                  this.SetValue(StocklocId_IdProperty, "FStocklocId", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 库存状态
      /// </summary>
      public SAL_RETURNSTOCK.BD_StockStatus StockstatusId
      {
           get
           {
                 // Read-only stock status reference. Its key is changed through StockstatusId_Id.
                 return (SAL_RETURNSTOCK.BD_StockStatus)(DynamicObject)StockstatusIdProperty.GetValue(this.DataEntity);
           }
      }
      /// <summary>
      /// 库存状态ID
      /// </summary>
      public long StockstatusId_Id
      {
           get
           {
                 return (long)StockstatusId_IdProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(StockstatusId_IdProperty, "FStockstatusId", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 已开票金额
      /// </summary>
      public decimal SumInvoicedAmt
      {
           get
           {
                 // Stored cumulative amount. Nothing here sums child rows to produce it.
                 return (decimal)SumInvoicedAmtProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(SumInvoicedAmtProperty, "FSumInvoicedAmt", this.DataEntity, value);
            }
      }
      
      public decimal SumInvoicedQty
      {
           get
           {
                 // SumInvoicedQty, BaseSumInvoicedQty and InvoicedQty are three separate columns
                 // read independently.
                 return (decimal)SumInvoicedQtyProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(SumInvoicedQtyProperty, "FSumInvoicedQty", this.DataEntity, value);
            }
      }
      
      public decimal SumRecievedAmt
      {
           get
           {
                 // Stored decimal, unboxed exactly like the other amount getters.
                 return (decimal)SumRecievedAmtProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(SumRecievedAmtProperty, "FSumRecievedAmt", this.DataEntity, value);
            }
      }
      /// <summary>
      /// 系统价格
      /// </summary>
      public decimal SysPrice
      {
           get
           {
                 // SysPrice is kept apart from Price and LimitDownPrice. Setting it does not
                 // change either.
                 return (decimal)SysPriceProperty.GetValue(this.DataEntity);
           }
            set
            {
                  this.SetValue(SysPriceProperty, "FSysPrice", this.DataEntity, value);
            }
      }
      #endregion

      }
      #endregion
    }
}

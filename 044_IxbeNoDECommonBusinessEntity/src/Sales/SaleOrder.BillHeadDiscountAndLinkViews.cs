/*
 * Gives typed, nested views for the sales order over dynamic ORM objects: the bill head, assistant
 * data, payment condition, discount detail rows, downstream link rows, department, bill of
 * materials and material. Each view class registers its DynamicProperty descriptors once, as
 * static fields, and exposes C# properties that pass the wrapped DataEntity to those descriptors
 * on every access. Values are read at call time and never cached in fields. A DynamicObject
 * becomes a view through the constructor or an implicit conversion that maps null to null. Only
 * the discount detail and link row views have setters: the discount setters call the descriptor
 * directly, while the link setters go through the inherited SetValue with a per-field key.
 */
using System.ComponentModel;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Orm.Metadata.DataEntity;
   
    /// <summary>
    /// 销售订单 实体
    /// </summary>
    public partial class SaleOrder : Kingdee.BOS.Core.Util.IdView
{
	#region BillHead
	/// <summary>
	/// 销售订单-单据头 sheet 实体
	/// </summary>	
	[Kingdee.BOS.Core.Util.HotUpdate]
	[Description("销售订单-单据头")]
	public partial class BillHead : Kingdee.BOS.Core.Util.NameNumberMasterIdView
	{
		#region Property Info
		/// <summary>
		/// These descriptors are static, so each is registered once when BillHead is first used and
		/// shared by every BillHead instance; the getters below only pair them with the wrapped
		/// DataEntity.
		/// </summary>
		public static readonly DynamicProperty IdProperty = BillHeadType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias="FID" });
		/// <summary>
		/// TaxType is a complex property marked with DbIgnoreAttribute, while its numeric key is
		/// registered apart as TaxType_Id with its own Alias, so the referenced object and its key
		/// are two distinct properties read by different getters.
		/// </summary>
		public static readonly DynamicProperty TaxTypeProperty = BillHeadType.RegisterComplexProperty("TaxType", BD_TAXTYPEType, false, new DbIgnoreAttribute() { });
		public static readonly DynamicProperty TaxType_IdProperty = BillHeadType.RegisterSimpleProperty("TaxType_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias="FTAXTYPEID" });
		#endregion
		#region Load by Model
		/// <summary>
		/// The getters read through DataEntity each time they are called, so changes made to the
		/// dynamic object after wrapping show up through this view.
		/// </summary>
		public BillHead(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base(obj)
        { }
		/// <summary>
		/// A null input gives null, not a view around null, so code converting a reference that may
		/// be missing must check the result before reading a property. Each conversion builds a new
		/// BillHead, so converting the same object twice gives two instances that are not
		/// reference-equal.
		/// </summary>
		public static implicit operator BillHead(Kingdee.BOS.Orm.DataEntity.DynamicObject obj)
        {
			if(obj != null)
				return new BillHead(obj);
			return null;
        }
        #endregion
        #region Simple Property
		[Description("内码")]
		[DisplayName("内码")]
        public long Id
        {
            get
            {
                // This is an unboxing cast: the stored value must be a boxed long, and a null or a
                // value boxed as another numeric type such as int makes it throw instead of
                // returning 0.
                return (long)IdProperty.GetValue(this.DataEntity);
            }
        }
		[Description("税制")]
		[DisplayName("税制")]
        public SaleOrder.BD_TAXTYPE TaxType
        {
            get
            {
                // The first cast fixes the static type as DynamicObject, so the cast to BD_TAXTYPE
                // starts from the same source type that the view classes here accept in their
                // conversions.
                return (SaleOrder.BD_TAXTYPE)(DynamicObject)TaxTypeProperty.GetValue(this.DataEntity);
            }
        }
		[Description("税制")]
		[DisplayName("TaxType_Id")]
        public long TaxType_Id
        {
            get
            {
                // Reads the separately stored key and does not derive it from TaxType, so either
                // getter can be used without loading the other.
                return (long)TaxType_IdProperty.GetValue(this.DataEntity);
            }
        }
        #endregion
	}
	#endregion
	#region BOS_ASSISTANTDATA_SELECT
	/// <summary>
	/// 基础资料 实体
	/// </summary>	
	[Kingdee.BOS.Core.Util.HotUpdate]
	[Description("基础资料")]
	public partial class BOS_ASSISTANTDATA_SELECT : Kingdee.BOS.Core.Util.NameNumberView
	{
		#region Property Info
		/// <summary>
		/// Unlike the numeric keys elsewhere here, this Id is a string stored under the alias
		/// FEntryId, so a missing value comes back as null from the cast instead of failing an
		/// unboxing.
		/// </summary>
		public static readonly DynamicProperty IdProperty = BOS_ASSISTANTDATA_SELECTType.RegisterSimpleProperty("Id", typeof(string), null, false, new SimplePropertyAttribute(true) { Alias="FEntryId" });
		#endregion
		#region Load by Model
		public BOS_ASSISTANTDATA_SELECT(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base(obj)
        { }
		/// <summary>
		/// Same null-to-null rule as the other views, with a fresh wrapper on each non-null
		/// conversion.
		/// </summary>
		public static implicit operator BOS_ASSISTANTDATA_SELECT(Kingdee.BOS.Orm.DataEntity.DynamicObject obj)
        {
			if(obj != null)
				return new BOS_ASSISTANTDATA_SELECT(obj);
			return null;
        }
        #endregion
        #region Simple Property
		[Description("内码")]
		[DisplayName("内码")]
        public string Id
        {
            get
            {
                return (string)IdProperty.GetValue(this.DataEntity);
            }
        }
        #endregion
	}
	#endregion
	#region Condition
	/// <summary>
	/// 付款条件 实体
	/// </summary>	
	[Kingdee.BOS.Core.Util.HotUpdate]
	[Description("付款条件")]
	public partial class Condition : Kingdee.BOS.Core.Util.NameNumberView
	{
		#region Property Info
		/// <summary>
		/// FPAYRATE uses the parameterless SimplePropertyAttribute while Id passes true, as the Id
		/// descriptors of the other name-and-number views do; here the property name and Alias are
		/// identical.
		/// </summary>
		public static readonly DynamicProperty FPAYRATEProperty = ConditionType.RegisterSimpleProperty("FPAYRATE", typeof(decimal), null, false, new SimplePropertyAttribute() { Alias="FPAYRATE" });
		public static readonly DynamicProperty IdProperty = ConditionType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias="FID" });
		#endregion
		#region Load by Model
		public Condition(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base(obj)
        { }
		public static implicit operator Condition(Kingdee.BOS.Orm.DataEntity.DynamicObject obj)
        {
			if(obj != null)
				return new Condition(obj);
			return null;
        }
        #endregion
        #region Simple Property
		/// <summary>
		/// 百分比*100
		/// </summary>
		[Description("付款比例(%)")]
		[DisplayName("付款比例")]
        public decimal FPAYRATE
        {
            get
            {
                // The value is returned exactly as stored, with no scaling, so a stored 30 reads
                // as 30, not 0.3; any conversion to a fraction is left to the caller.
                return (decimal)FPAYRATEProperty.GetValue(this.DataEntity);
            }
        }
		[Description("内码")]
		[DisplayName("内码")]
        public long Id
        {
            get
            {
                return (long)IdProperty.GetValue(this.DataEntity);
            }
        }
        #endregion
	}
	#endregion
	#region FDiscount_Detail
	/// <summary>
	/// 折扣率*100000 实体
	/// </summary>	
	[Kingdee.BOS.Core.Util.HotUpdate]
	[Description("折扣率*100000")]
	public partial class FDiscount_Detail : Kingdee.BOS.Core.Util.DynamicObjectView4Model
	{
		#region Property Info
		/// <summary>
		/// Of the ten descriptors registered for this row, only FDetailID passes true to
		/// SimplePropertyAttribute; FEntryID, Seq and the rest use the parameterless form.
		/// </summary>
		public static readonly DynamicProperty ComputeModeProperty = FDiscount_DetailType.RegisterSimpleProperty("ComputeMode", typeof(string), null, false, new SimplePropertyAttribute() { Alias="FCOMPUTEMODE" });
		public static readonly DynamicProperty DescriptionProperty = FDiscount_DetailType.RegisterSimpleProperty("Description", typeof(string), null, false, new SimplePropertyAttribute() { Alias="FDESCRIPTION" });
		public static readonly DynamicProperty DiscountProperty = FDiscount_DetailType.RegisterSimpleProperty("Discount", typeof(decimal), null, false, new SimplePropertyAttribute() { Alias="FDISCOUNT" });
		public static readonly DynamicProperty DiscountEntryIdProperty = FDiscount_DetailType.RegisterSimpleProperty("DiscountEntryId", typeof(long), null, false, new SimplePropertyAttribute() { Alias="FDISCOUNTENTRYID" });
		public static readonly DynamicProperty DiscountRateProperty = FDiscount_DetailType.RegisterSimpleProperty("DiscountRate", typeof(decimal), null, false, new SimplePropertyAttribute() { Alias="FDISCOUNTRATE" });
		public static readonly DynamicProperty DiscountTypeProperty = FDiscount_DetailType.RegisterSimpleProperty("DiscountType", typeof(string), null, false, new SimplePropertyAttribute() { Alias="FDISCOUNTTYPE" });
		public static readonly DynamicProperty EndAmountProperty = FDiscount_DetailType.RegisterSimpleProperty("EndAmount", typeof(decimal), null, false, new SimplePropertyAttribute() { Alias="FENDAMOUNT" });
		public static readonly DynamicProperty FDetailIDProperty = FDiscount_DetailType.RegisterSimpleProperty("FDetailID", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias="FDetailID" });
		public static readonly DynamicProperty FEntryIDProperty = FDiscount_DetailType.RegisterSimpleProperty("FEntryID", typeof(long), null, false, new SimplePropertyAttribute() { Alias="FEntryID" });
		public static readonly DynamicProperty SeqProperty = FDiscount_DetailType.RegisterSimpleProperty("Seq", typeof(long), null, false, new SimplePropertyAttribute() { Alias="FSEQ" });
		#endregion
		#region Load by Model
		public FDiscount_Detail(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base(obj)
        { }
		/// <summary>
		/// The second constructor passes a form model along with the row. The implicit operator
		/// below uses only the one-argument form, so code that needs the model bound has to call
		/// this constructor directly.
		/// </summary>
		public FDiscount_Detail(Kingdee.BOS.Core.DynamicForm.IDynamicFormModel model, Kingdee.BOS.Orm.DataEntity.DynamicObject dataEntity) : base(model, dataEntity)
        { }
		public static implicit operator FDiscount_Detail(Kingdee.BOS.Orm.DataEntity.DynamicObject obj)
        {
			if(obj != null)
				return new FDiscount_Detail(obj);
			return null;
        }
        #endregion
        #region Simple Property
		[Description("计算方式")]
		[DisplayName("计算方式")]
        public string ComputeMode
        {
            get
            {
                return (string)ComputeModeProperty.GetValue(this.DataEntity);
            }
            set
            {
                 // Setters in this class write straight through the descriptor with no field key,
                 // unlike FSaleOrderEntry_Link, whose setters route through the inherited
                 // SetValue.
                 ComputeModeProperty.SetValue(this.DataEntity, value);
            }
        }
		[Description("说明")]
		[DisplayName("说明")]
        public string Description
        {
            get
            {
                return (string)DescriptionProperty.GetValue(this.DataEntity);
            }
            set
            {
                 DescriptionProperty.SetValue(this.DataEntity, value);
            }
        }
		[Description("折扣率")]
		[DisplayName("折扣率")]
        public decimal Discount
        {
            get
            {
                // Discount and DiscountRate are separate decimals, and neither accessor computes
                // one from the other, so code that changes one must also set the other if the two
                // are meant to match.
                return (decimal)DiscountProperty.GetValue(this.DataEntity);
            }
            set
            {
                 DiscountProperty.SetValue(this.DataEntity, value);
            }
        }
		[Description("折扣条件.分录序号")]
		[DisplayName("序号")]
        public long DiscountEntryId
        {
            get
            {
                // DiscountEntryId, FDetailID, FEntryID and Seq are all read by unboxing to long,
                // so the row must hold a boxed long in each of them, or the getter throws.
                return (long)DiscountEntryIdProperty.GetValue(this.DataEntity);
            }
            set
            {
                 DiscountEntryIdProperty.SetValue(this.DataEntity, value);
            }
        }
		[Description("折扣率*100000")]
		[DisplayName("折扣率%")]
        public decimal DiscountRate
        {
            get
            {
                return (decimal)DiscountRateProperty.GetValue(this.DataEntity);
            }
            set
            {
                 DiscountRateProperty.SetValue(this.DataEntity, value);
            }
        }
		[Description("折扣类型")]
		[DisplayName("折扣类型")]
        public string DiscountType
        {
            get
            {
                // Like ComputeMode and Description, this string is returned as stored, and an
                // unset value reads as null with no default put in its place.
                return (string)DiscountTypeProperty.GetValue(this.DataEntity);
            }
            set
            {
                 DiscountTypeProperty.SetValue(this.DataEntity, value);
            }
        }
		[Description("二阶结果金额")]
		[DisplayName("二阶结果金额")]
        public decimal EndAmount
        {
            get
            {
                // This is a stored value only: nothing in this class recalculates it when Discount
                // or DiscountRate is set.
                return (decimal)EndAmountProperty.GetValue(this.DataEntity);
            }
            set
            {
                 EndAmountProperty.SetValue(this.DataEntity, value);
            }
        }
		[Description("FDetailID")]
		[DisplayName("FDetailID")]
        public long FDetailID
        {
            get
            {
                return (long)FDetailIDProperty.GetValue(this.DataEntity);
            }
            set
            {
                 FDetailIDProperty.SetValue(this.DataEntity, value);
            }
        }
		[Description("数据主键")]
		[DisplayName("数据主键")]
        public long FEntryID
        {
            get
            {
                return (long)FEntryIDProperty.GetValue(this.DataEntity);
            }
            set
            {
                 FEntryIDProperty.SetValue(this.DataEntity, value);
            }
        }
		[Description("序号")]
		[DisplayName("序号")]
        public long Seq
        {
            get
            {
                return (long)SeqProperty.GetValue(this.DataEntity);
            }
            set
            {
                 SeqProperty.SetValue(this.DataEntity, value);
            }
        }
        #endregion
	}
	#endregion
	#region FSaleOrderEntry_Link
	/// <summary>
	/// 下游单据关联查询附加表 sheet 实体
	/// </summary>	
	[Kingdee.BOS.Core.Util.HotUpdate]
	[Description("下游单据关联查询附加表")]
	public partial class FSaleOrderEntry_Link : Kingdee.BOS.Core.Util.IdView
	{
		#region Property Info
		/// <summary>
		/// None of these nine descriptors passes true to SimplePropertyAttribute. For SBillId, SId
		/// and STableId, the Alias adds an F to the property name, which matters for the setter
		/// keys below.
		/// </summary>
		public static readonly DynamicProperty FLnkAmountProperty = FSaleOrderEntry_LinkType.RegisterSimpleProperty("FLnkAmount", typeof(decimal), null, false, new SimplePropertyAttribute() { Alias="FLnkAmount" });
		public static readonly DynamicProperty FLnkSeOrder2MoAmountProperty = FSaleOrderEntry_LinkType.RegisterSimpleProperty("FLnkSeOrder2MoAmount", typeof(decimal), null, false, new SimplePropertyAttribute() { Alias="FLnkSeOrder2MoAmount" });
		public static readonly DynamicProperty FLnkSeOrder2MoSStateProperty = FSaleOrderEntry_LinkType.RegisterSimpleProperty("FLnkSeOrder2MoSState", typeof(string), null, false, new SimplePropertyAttribute() { Alias="FLnkSeOrder2MoSState" });
		public static readonly DynamicProperty FLnkSeOrder2MoTrackerIdProperty = FSaleOrderEntry_LinkType.RegisterSimpleProperty("FLnkSeOrder2MoTrackerId", typeof(string), null, false, new SimplePropertyAttribute() { Alias="FLnkSeOrder2MoTrackerId" });
		public static readonly DynamicProperty FLnkSStateProperty = FSaleOrderEntry_LinkType.RegisterSimpleProperty("FLnkSState", typeof(string), null, false, new SimplePropertyAttribute() { Alias="FLnkSState" });
		public static readonly DynamicProperty FLnkTrackerIdProperty = FSaleOrderEntry_LinkType.RegisterSimpleProperty("FLnkTrackerId", typeof(string), null, false, new SimplePropertyAttribute() { Alias="FLnkTrackerId" });
		public static readonly DynamicProperty SBillIdProperty = FSaleOrderEntry_LinkType.RegisterSimpleProperty("SBillId", typeof(long), null, false, new SimplePropertyAttribute() { Alias="FSBillId" });
		public static readonly DynamicProperty SIdProperty = FSaleOrderEntry_LinkType.RegisterSimpleProperty("SId", typeof(long), null, false, new SimplePropertyAttribute() { Alias="FSId" });
		public static readonly DynamicProperty STableIdProperty = FSaleOrderEntry_LinkType.RegisterSimpleProperty("STableId", typeof(long), null, false, new SimplePropertyAttribute() { Alias="FSTableId" });
		#endregion
		#region Load by Model
		public FSaleOrderEntry_Link(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base(obj)
        { }
		public FSaleOrderEntry_Link(Kingdee.BOS.Core.DynamicForm.IDynamicFormModel model, Kingdee.BOS.Orm.DataEntity.DynamicObject dataEntity) : base(model, dataEntity)
        { }
		public static implicit operator FSaleOrderEntry_Link(Kingdee.BOS.Orm.DataEntity.DynamicObject obj)
        {
			if(obj != null)
				return new FSaleOrderEntry_Link(obj);
			return null;
        }
        #endregion
        #region Simple Property
		[Description("下游累计下达数量")]
		[DisplayName("下游累计下达数量")]
        public decimal FLnkAmount
        {
            get
            {
                return (decimal)FLnkAmountProperty.GetValue(this.DataEntity);
            }
            set
            {
                 // Writes go through the inherited SetValue with a key made of
                 // FSaleOrderEntry_Link_ and the Alias, not the property name. For example,
                 // SBillId, with Alias FSBillId, uses FSaleOrderEntry_Link_FSBillId. A new setter
                 // keeps the pattern only if its key is built the same way.
                 SetValue(FLnkAmountProperty, "FSaleOrderEntry_Link_FLnkAmount", this.DataEntity, value);
            }
        }
		[Description("下游累计下达基本数量")]
		[DisplayName("下游累计下达基本数量")]
        public decimal FLnkSeOrder2MoAmount
        {
            get
            {
                // The same unboxing rule as the other decimal getters applies: a null value, or
                // one not boxed as decimal, throws.
                return (decimal)FLnkSeOrder2MoAmountProperty.GetValue(this.DataEntity);
            }
            set
            {
                 SetValue(FLnkSeOrder2MoAmountProperty, "FSaleOrderEntry_Link_FLnkSeOrder2MoAmount", this.DataEntity, value);
            }
        }
		[Description("下游累计下达源状态")]
		[DisplayName("下游累计下达源状态")]
        public string FLnkSeOrder2MoSState
        {
            get
            {
                // The state and tracker fields are strings, so an unset value reads as null and no
                // default is put in its place.
                return (string)FLnkSeOrder2MoSStateProperty.GetValue(this.DataEntity);
            }
            set
            {
                 SetValue(FLnkSeOrder2MoSStateProperty, "FSaleOrderEntry_Link_FLnkSeOrder2MoSState", this.DataEntity, value);
            }
        }
		[Description("下游累计下达追溯标识")]
		[DisplayName("下游累计下达追溯标识")]
        public string FLnkSeOrder2MoTrackerId
        {
            get
            {
                return (string)FLnkSeOrder2MoTrackerIdProperty.GetValue(this.DataEntity);
            }
            set
            {
                 SetValue(FLnkSeOrder2MoTrackerIdProperty, "FSaleOrderEntry_Link_FLnkSeOrder2MoTrackerId", this.DataEntity, value);
            }
        }
		[Description("下游累计作业源状态")]
		[DisplayName("下游累计作业数源状态")]
        public string FLnkSState
        {
            get
            {
                return (string)FLnkSStateProperty.GetValue(this.DataEntity);
            }
            set
            {
                 // The key suffix matches the property name here only because this Alias equals
                 // the name; the rule is the Alias.
                 SetValue(FLnkSStateProperty, "FSaleOrderEntry_Link_FLnkSState", this.DataEntity, value);
            }
        }
		[Description("下游累计作业追溯标识")]
		[DisplayName("下游累计作业追溯标识")]
        public string FLnkTrackerId
        {
            get
            {
                return (string)FLnkTrackerIdProperty.GetValue(this.DataEntity);
            }
            set
            {
                 SetValue(FLnkTrackerIdProperty, "FSaleOrderEntry_Link_FLnkTrackerId", this.DataEntity, value);
            }
        }
		[Description("原始单据内码")]
		[DisplayName("SBillId")]
        public long SBillId
        {
            get
            {
                // SBillId, SId and STableId unbox to long, so a missing value throws instead of
                // reading as 0.
                return (long)SBillIdProperty.GetValue(this.DataEntity);
            }
            set
            {
                 SetValue(SBillIdProperty, "FSaleOrderEntry_Link_FSBillId", this.DataEntity, value);
            }
        }
		[Description("原始单据体内码")]
		[DisplayName("SId")]
        public long SId
        {
            get
            {
                return (long)SIdProperty.GetValue(this.DataEntity);
            }
            set
            {
                 SetValue(SIdProperty, "FSaleOrderEntry_Link_FSId", this.DataEntity, value);
            }
        }
		[Description("原始单据体内码")]
		[DisplayName("STableId")]
        public long STableId
        {
            get
            {
                return (long)STableIdProperty.GetValue(this.DataEntity);
            }
            set
            {
                 // The key ends in FSTableId, the Alias, while the property is named STableId.
                 SetValue(STableIdProperty, "FSaleOrderEntry_Link_FSTableId", this.DataEntity, value);
            }
        }
        #endregion
	}
	#endregion
	#region Department
	/// <summary>
	/// 部门 实体
	/// </summary>	
	[Kingdee.BOS.Core.Util.HotUpdate]
	[Description("部门")]
	public partial class Department : Kingdee.BOS.Core.Util.NameNumberMasterIdView
	{
		#region Property Info
		/// <summary>
		/// The Id descriptor keeps the property name Id, while its Alias is FDEPTID rather than the
		/// FID used by BillHead and ENG_BOM.
		/// </summary>
		public static readonly DynamicProperty IdProperty = DepartmentType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias="FDEPTID" });
		#endregion
		#region Load by Model
		public Department(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base(obj)
        { }
		public static implicit operator Department(Kingdee.BOS.Orm.DataEntity.DynamicObject obj)
        {
			if(obj != null)
				return new Department(obj);
			return null;
        }
        #endregion
        #region Simple Property
		[Description("内码")]
		[DisplayName("内码")]
        public long Id
        {
            get
            {
                // This getter is read-only, like the other master-data views here; this view
                // offers no way to write the Id.
                return (long)IdProperty.GetValue(this.DataEntity);
            }
        }
        #endregion
	}
	#endregion
	#region ENG_BOM
	/// <summary>
	/// 物料清单 实体
	/// </summary>	
	[Kingdee.BOS.Core.Util.HotUpdate]
	[Description("物料清单")]
	public partial class ENG_BOM : Kingdee.BOS.Core.Util.NameNumberMasterIdView
	{
		#region Property Info
		/// <summary>
		/// Same shape as the BillHead Id: it passes true to SimplePropertyAttribute and uses Alias
		/// FID.
		/// </summary>
		public static readonly DynamicProperty IdProperty = ENG_BOMType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias="FID" });
		#endregion
		#region Load by Model
		public ENG_BOM(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base(obj)
        { }
		public static implicit operator ENG_BOM(Kingdee.BOS.Orm.DataEntity.DynamicObject obj)
        {
			if(obj != null)
				return new ENG_BOM(obj);
			return null;
        }
        #endregion
        #region Simple Property
		[Description("内码")]
		[DisplayName("内码")]
        public long Id
        {
            get
            {
                return (long)IdProperty.GetValue(this.DataEntity);
            }
        }
        #endregion
	}
	#endregion
	#region Item
	/// <summary>
	/// 物料 实体
	/// </summary>	
	[Kingdee.BOS.Core.Util.HotUpdate]
	[Description("物料")]
	public partial class Item : Kingdee.BOS.Core.Util.NameNumberMasterIdView
	{
		#region Property Info
		/// <summary>
		/// Item's Id passes no argument to SimplePropertyAttribute, unlike every other Id
		/// descriptor in this file, and uses Alias FMATERIALID.
		/// </summary>
		public static readonly DynamicProperty IdProperty = ItemType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias="FMATERIALID" });
		#endregion
		#region Load by Model
		public Item(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base(obj)
        { }
		public static implicit operator Item(Kingdee.BOS.Orm.DataEntity.DynamicObject obj)
        {
			// Same null-to-null conversion as the other views, with a new Item built for each
			// non-null object.
			if(obj != null)
				return new Item(obj);
			return null;
        }
        #endregion
        #region Simple Property
		[Description("内码")]
		[DisplayName("内码")]
        public long Id
        {
            get
            {
                // The cast unboxes to long, so a missing or int-boxed material key throws instead
                // of reading as 0.
                return (long)IdProperty.GetValue(this.DataEntity);
            }
        }
        #endregion
	}
	#endregion
}
}

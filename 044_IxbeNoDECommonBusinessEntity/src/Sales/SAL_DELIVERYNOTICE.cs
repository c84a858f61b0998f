using System;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.Metadata;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;


namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
	/// <summary>
	/// -SAL_DELIVERYNOTICE-交货通知单;
	/// 对象说明:定义了ERP系统交货通知单的业务字段以及控制方式;
	/// 应用范围:交货通知单相关功能,及相关流程处理等;
	/// </summary>
	public partial class SAL_DELIVERYNOTICE: IdView
	{
		#region 类型引用
		/// <summary>
		/// 交货通知单 -
		/// </summary>
		protected static readonly DynamicObjectType SAL_DELIVERYNOTICEType; 
		/// <summary>
		/// 辅助资料 -
		/// </summary>
		protected static readonly DynamicObjectType ASSISTANTDATAENTRYType; 
		/// <summary>
		/// 基础资料-币别 -
		/// </summary>
		protected static readonly DynamicObjectType BD_CurrencyType; 
		/// <summary>
		/// 货币 -
		/// </summary>
		protected static readonly DynamicObjectType BD_CURRENCYType; 
		/// <summary>
		/// 联系人 -
		/// </summary>
		protected static readonly DynamicObjectType BD_CUSTCONTACTType; 
		/// <summary>
		/// 联系信息表 -
		/// </summary>
		protected static readonly DynamicObjectType BD_CUSTCONTACTIONType; 
		/// <summary>
		/// 客户地址 -
		/// </summary>
		protected static readonly DynamicObjectType BD_CUSTLOCATIONType; 
		/// <summary>
		/// 客户 -
		/// </summary>
		protected static readonly DynamicObjectType BD_CUSTOMERType; 
		/// <summary>
		/// 部门 -
		/// </summary>
		protected static readonly DynamicObjectType BD_DepartmentType; 
		/// <summary>
		/// 核算项目实体表 -
		/// </summary>
		protected static readonly DynamicObjectType BD_FLEXSITEMDETAILVType; 
		/// <summary>
		/// 核算项目值对应表 -
		/// </summary>
		protected static readonly DynamicObjectType BD_FLEXVALUESDETAILType; 
		/// <summary>
		/// 货主 -
		/// </summary>
		protected static readonly DynamicObjectType BD_InvPtyType; 
		/// <summary>
		/// 批号档案 -
		/// </summary>
		protected static readonly DynamicObjectType BD_LOTMASTERType; 
		/// <summary>
		/// 物料 -
		/// </summary>
		protected static readonly DynamicObjectType BD_MATERIALType; 
		/// <summary>
		/// 物料分类 -
		/// </summary>
		protected static readonly DynamicObjectType BD_MATERIALCATEGORYType; 
		/// <summary>
		/// 通用物料运行参数 -
		/// </summary>
		protected static readonly DynamicObjectType BD_MaterialPlanEntryType; 
		/// <summary>
		/// 基础资料-物料分组 -
		/// </summary>
		protected static readonly DynamicObjectType BD_OperatorGroupType; 
		/// <summary>
		/// 汇率类型 -
		/// </summary>
		protected static readonly DynamicObjectType BD_RATETYPEType; 
		/// <summary>
		/// 收发条件 -
		/// </summary>
		protected static readonly DynamicObjectType BD_RecConditionType; 
		/// <summary>
		/// 折扣表 -
		/// </summary>
		protected static readonly DynamicObjectType BD_SAL_DiscountListType; 
		/// <summary>
		/// 价目表 -
		/// </summary>
		protected static readonly DynamicObjectType BD_SAL_PriceListType; 
		/// <summary>
		/// 业务员 -
		/// </summary>
		protected static readonly DynamicObjectType BD_SalerType; 
		/// <summary>
		/// 业务员 -
		/// </summary>
		protected static readonly DynamicObjectType BD_SALESMANENTRYType; 
		/// <summary>
		/// 基础资料-结算方式 -
		/// </summary>
		protected static readonly DynamicObjectType BD_SETTLETYPEType; 
		/// <summary>
		/// 仓库 -
		/// </summary>
		protected static readonly DynamicObjectType BD_StockType; 
		/// <summary>
		/// 仓库 -
		/// </summary>
		protected static readonly DynamicObjectType BD_STOCKType; 
		/// <summary>
		/// 基础资料-库存状态 -
		/// </summary>
		protected static readonly DynamicObjectType BD_StockStatusType; 
		/// <summary>
		/// -BD_TAXMIX-税组合 -
		/// </summary>
		protected static readonly DynamicObjectType BD_TAXMIXType; 
		/// <summary>
		/// -BD_TAXMIXENTRY-税组合明细 -
		/// </summary>
		protected static readonly DynamicObjectType BD_TAXMIXENTRYType; 
		/// <summary>
		/// 基础资料-税率 -
		/// </summary>
		protected static readonly DynamicObjectType BD_TaxRateType; 
		/// <summary>
		/// 税种 -
		/// </summary>
		protected static readonly DynamicObjectType BD_TAXTYPEType; 
		/// <summary>
		/// 计量单位 -
		/// </summary>
		protected static readonly DynamicObjectType BD_UNITType; 
		/// <summary>
		/// 单据头 -
		/// </summary>
		protected static readonly DynamicObjectType BillHeadType; 
		/// <summary>
		/// 辅助资料选择值 -
		/// </summary>
		protected static readonly DynamicObjectType BOS_ASSISTANTDATA_SELECTType; 
		/// <summary>
		/// 交货、收货条件 -
		/// </summary>
		protected static readonly DynamicObjectType ConditionType; 
		/// <summary>
		/// 部门组织 -
		/// </summary>
		protected static readonly DynamicObjectType DepartmentType; 
		/// <summary>
		/// 产品结构表 -
		/// </summary>
		protected static readonly DynamicObjectType ENG_BOMType; 
		/// <summary>
		/// -FDiscount_Detail-折扣表折扣明细 -
		/// </summary>
		protected static readonly DynamicObjectType FDiscount_DetailType; 
		/// <summary>
		/// FEntity_Link -
		/// </summary>
		protected static readonly DynamicObjectType FEntity_LinkType; 
		/// <summary>
		/// 核算项目值表体 -
		/// </summary>
		protected static readonly DynamicObjectType FLEXVALUESENTRYType; 
		/// <summary>
		/// 子项 -
		/// </summary>
		protected static readonly DynamicObjectType ItemType; 
		/// <summary>
		/// 物料 -
		/// </summary>
		protected static readonly DynamicObjectType MATERIALType; 
		/// <summary>
		/// 物料 -
		/// </summary>
		protected static readonly DynamicObjectType MaterialBaseType; 
		/// <summary>
		/// 物料货主 -
		/// </summary>
		protected static readonly DynamicObjectType MaterialInvPtyType; 
		/// <summary>
		/// 物料销售组织 -
		/// </summary>
		protected static readonly DynamicObjectType MaterialSaleType; 
		/// <summary>
		/// 物料仓库 -
		/// </summary>
		protected static readonly DynamicObjectType MaterialStockType; 
		/// <summary>
		/// 基础资料-组织架构 -
		/// </summary>
		protected static readonly DynamicObjectType OrganizationType; 
		/// <summary>
		/// 客户物料对应表 -
		/// </summary>
		protected static readonly DynamicObjectType SAL_CUSTMATERIALType; 
		/// <summary>
		/// -SAL_DELIVERYNOTICEENTRY-交货通知单明细信息 -
		/// </summary>
		protected static readonly DynamicObjectType SAL_DELIVERYNOTICEENTRYType; 
		/// <summary>
		/// -SAL_DELIVERYNOTICEENTRYTAX-交货通知单明细(税) -
		/// </summary>
		protected static readonly DynamicObjectType SAL_DELIVERYNOTICEENTRYTAXType; 
		/// <summary>
		/// -SAL_DELIVERYNOTICEFIN-交货通知单实体信息 -
		/// </summary>
		protected static readonly DynamicObjectType SAL_DELIVERYNOTICEFINType; 
		/// <summary>
		/// 折扣表 -
		/// </summary>
		protected static readonly DynamicObjectType SAL_DISCOUNTLISTType; 
		/// <summary>
		/// 价目表 -
		/// </summary>
		protected static readonly DynamicObjectType SAL_PRICELISTType; 
		/// <summary>
		/// 供应商 -
		/// </summary>
		protected static readonly DynamicObjectType SupplierType; 
		/// <summary>
		/// 计量单位 -
		/// </summary>
		protected static readonly DynamicObjectType UNITType; 
		/// <summary>
		/// 计量单位转换率 -
		/// </summary>
		protected static readonly DynamicObjectType UNITCONVERTRATEType; 
		/// <summary>
		/// 用户 -
		/// </summary>
		protected static readonly DynamicObjectType UserType; 
		/// <summary>
		/// 基础资料-物料分组 -
		/// </summary>
		protected static readonly DynamicObjectType V_BD_OPERATORGROUPType; 
		/// <summary>
		/// 操作员 -
		/// </summary>
		protected static readonly DynamicObjectType V_BD_SALESMANType; 
		/// <summary>
		/// 基础资料-库管员 -
		/// </summary>
		protected static readonly DynamicObjectType V_BD_WAREHOUSEWORKERSType; 
		#endregion
		#region 属性定义
		
		/// <summary>
		/// ApproveDate - 审核日期
		/// </summary>
		public static readonly DynamicProperty ApproveDateProperty;
		
		/// <summary>
		/// ApproverID - 审核人
		/// </summary>
		public static readonly DynamicProperty ApproverIDProperty;
		
		/// <summary>
		/// ApproverID_Id - 审核人
		/// </summary>
		public static readonly DynamicProperty ApproverID_IdProperty;
		
		/// <summary>
		/// BillNo - 单据编号
		/// </summary>
		public static readonly DynamicProperty BillNoProperty;
		
		/// <summary>
		/// BillTypeID - 单据类型
		/// </summary>
		public static readonly DynamicProperty BillTypeIDProperty;
		
		/// <summary>
		/// CancelDate - 作废日期
		/// </summary>
		public static readonly DynamicProperty CancelDateProperty;
		
		/// <summary>
		/// CancellerID - 作废人
		/// </summary>
		public static readonly DynamicProperty CancellerIDProperty;
		
		/// <summary>
		/// CancellerID_Id - 作废人
		/// </summary>
		public static readonly DynamicProperty CancellerID_IdProperty;
		
		/// <summary>
		/// CancelStatus - 作废状态
		/// </summary>
		public static readonly DynamicProperty CancelStatusProperty;
		
		/// <summary>
		/// CarriageNO - 物流跟踪号
		/// </summary>
		public static readonly DynamicProperty CarriageNOProperty;
		
		/// <summary>
		/// CarrierID - 送货方式
		/// </summary>
		public static readonly DynamicProperty CarrierIDProperty;
		
		/// <summary>
		/// CarrierID_Id - 送货方式
		/// </summary>
		public static readonly DynamicProperty CarrierID_IdProperty;
		
		/// <summary>
		/// CreateDate - 创建日期
		/// </summary>
		public static readonly DynamicProperty CreateDateProperty;
		
		/// <summary>
		/// CreatorId - 创建人
		/// </summary>
		public static readonly DynamicProperty CreatorIdProperty;
		
		/// <summary>
		/// CreatorId_Id - 创建人
		/// </summary>
		public static readonly DynamicProperty CreatorId_IdProperty;
		
		/// <summary>
		/// CustomerID - 客户
		/// </summary>
		public static readonly DynamicProperty CustomerIDProperty;
		
		/// <summary>
		/// CustomerID_Id - 客户
		/// </summary>
		public static readonly DynamicProperty CustomerID_IdProperty;
		
		/// <summary>
		/// Date - 交货日期
		/// </summary>
		public static readonly DynamicProperty DateProperty;
		
		/// <summary>
		/// DeliveryDeptID - 发货部门
		/// </summary>
		public static readonly DynamicProperty DeliveryDeptIDProperty;
		
		/// <summary>
		/// DeliveryDeptID_Id - 发货部门
		/// </summary>
		public static readonly DynamicProperty DeliveryDeptID_IdProperty;
		
		/// <summary>
		/// DeliveryOrgID - 发货组织
		/// </summary>
		public static readonly DynamicProperty DeliveryOrgIDProperty;
		
		/// <summary>
		/// DeliveryOrgID_Id - 发货组织
		/// </summary>
		public static readonly DynamicProperty DeliveryOrgID_IdProperty;
		
		/// <summary>
		/// DocumentStatus - 单据状态
		/// </summary>
		public static readonly DynamicProperty DocumentStatusProperty;
		
		/// <summary>
		/// FCLOSEDATE - 关闭日期
		/// </summary>
		public static readonly DynamicProperty FCLOSEDATEProperty;
		
		/// <summary>
		/// FCLOSERID - 关闭人
		/// </summary>
		public static readonly DynamicProperty FCLOSERIDProperty;
		
		/// <summary>
		/// FCLOSERID_Id - 关闭人
		/// </summary>
		public static readonly DynamicProperty FCLOSERID_IdProperty;
		
		/// <summary>
		/// FCLOSESTATUS - 关闭状态
		/// </summary>
		public static readonly DynamicProperty FCLOSESTATUSProperty;
		
		/// <summary>
		/// FRECEIPTCONDITIONID - 收货条件
		/// </summary>
		public static readonly DynamicProperty FRECEIPTCONDITIONIDProperty;
		
		/// <summary>
		/// FRECEIPTCONDITIONID_Id - 收货条件
		/// </summary>
		public static readonly DynamicProperty FRECEIPTCONDITIONID_IdProperty;
		
		/// <summary>
		/// HeadDeliveryWay - 交货方式
		/// </summary>
		public static readonly DynamicProperty HeadDeliveryWayProperty;
		
		/// <summary>
		/// HeadDeliveryWay_Id - 交货方式
		/// </summary>
		public static readonly DynamicProperty HeadDeliveryWay_IdProperty;
		
		/// <summary>
		/// HeadLocAddress - 收货地址
		/// </summary>
		public static readonly DynamicProperty HeadLocAddressProperty;
		
		/// <summary>
		/// HeadLocId - 交货地点
		/// </summary>
		public static readonly DynamicProperty HeadLocIdProperty;
		
		/// <summary>
		/// HeadLocId_Id - 交货地点
		/// </summary>
		public static readonly DynamicProperty HeadLocId_IdProperty;
		
		/// <summary>
		/// IsSysClose - 系统关闭
		/// </summary>
		public static readonly DynamicProperty IsSysCloseProperty;
		
		/// <summary>
		/// ModifierId - 修改人
		/// </summary>
		public static readonly DynamicProperty ModifierIdProperty;
		
		/// <summary>
		/// ModifierId_Id - 修改人
		/// </summary>
		public static readonly DynamicProperty ModifierId_IdProperty;
		
		/// <summary>
		/// ModifyDate - 修改日期
		/// </summary>
		public static readonly DynamicProperty ModifyDateProperty;
		
		/// <summary>
		/// Note - 备注
		/// </summary>
		public static readonly DynamicProperty NoteProperty;
		
		/// <summary>
		/// OwnerIdHead - 货主
		/// </summary>
		public static readonly DynamicProperty OwnerIdHeadProperty;
		
		/// <summary>
		/// OwnerIdHead_Id - 货主
		/// </summary>
		public static readonly DynamicProperty OwnerIdHead_IdProperty;
		
		/// <summary>
		/// OwnerTypeIdHead - 货主类型
		/// </summary>
		public static readonly DynamicProperty OwnerTypeIdHeadProperty;
		
		/// <summary>
		/// PayerID - 付款方
		/// </summary>
		public static readonly DynamicProperty PayerIDProperty;
		
		/// <summary>
		/// PayerID_Id - 付款方
		/// </summary>
		public static readonly DynamicProperty PayerID_IdProperty;
		
		/// <summary>
		/// ReceiverID - 收货方
		/// </summary>
		public static readonly DynamicProperty ReceiverIDProperty;
		
		/// <summary>
		/// ReceiverID_Id - 收货方
		/// </summary>
		public static readonly DynamicProperty ReceiverID_IdProperty;
		
		/// <summary>
		/// SAL_DELIVERYNOTICEENTRYList - 交货通知单明细信息
		/// </summary>
		public static readonly DynamicProperty SAL_DELIVERYNOTICEENTRYListProperty;
		/// <summary>
		/// This is the cache for the detail view. It stays null until the first read of
		/// SAL_DELIVERYNOTICEENTRYList.
		/// </summary>
		private DynamicObjectViewCollection<SAL_DELIVERYNOTICEENTRY> _SAL_DELIVERYNOTICEENTRYList;
		
		/// <summary>
		/// SAL_DELIVERYNOTICEFINList - 交货通知单实体信息
		/// </summary>
		public static readonly DynamicProperty SAL_DELIVERYNOTICEFINListProperty;
		/// <summary>
		/// This is the cache for the finance view. It stays null until the first read of
		/// SAL_DELIVERYNOTICEFINList.
		/// </summary>
		private DynamicObjectViewCollection<SAL_DELIVERYNOTICEFIN> _SAL_DELIVERYNOTICEFINList;
		
		/// <summary>
		/// SaleDeptID - 销售部门
		/// </summary>
		public static readonly DynamicProperty SaleDeptIDProperty;
		
		/// <summary>
		/// SaleDeptID_Id - 销售部门
		/// </summary>
		public static readonly DynamicProperty SaleDeptID_IdProperty;
		
		/// <summary>
		/// SaleGroupID - 销售组
		/// </summary>
		public static readonly DynamicProperty SaleGroupIDProperty;
		
		/// <summary>
		/// SaleGroupID_Id - 销售组
		/// </summary>
		public static readonly DynamicProperty SaleGroupID_IdProperty;
		
		/// <summary>
		/// SaleOrgId - 销售组织
		/// </summary>
		public static readonly DynamicProperty SaleOrgIdProperty;
		
		/// <summary>
		/// SaleOrgId_Id - 销售组织
		/// </summary>
		public static readonly DynamicProperty SaleOrgId_IdProperty;
		
		/// <summary>
		/// SalesManID - 销售员
		/// </summary>
		public static readonly DynamicProperty SalesManIDProperty;
		
		/// <summary>
		/// SalesManID_Id - 销售员
		/// </summary>
		public static readonly DynamicProperty SalesManID_IdProperty;
		
		/// <summary>
		/// SettleID - 收款条件
		/// </summary>
		public static readonly DynamicProperty SettleIDProperty;
		
		/// <summary>
		/// SettleID_Id - 收款条件
		/// </summary>
		public static readonly DynamicProperty SettleID_IdProperty;
		
		/// <summary>
		/// StockerGroupID - 库管员组
		/// </summary>
		public static readonly DynamicProperty StockerGroupIDProperty;
		
		/// <summary>
		/// StockerGroupID_Id - 库管员组
		/// </summary>
		public static readonly DynamicProperty StockerGroupID_IdProperty;
		
		/// <summary>
		/// StockerID - 仓管员
		/// </summary>
		public static readonly DynamicProperty StockerIDProperty;
		
		/// <summary>
		/// StockerID_Id - 仓管员
		/// </summary>
		public static readonly DynamicProperty StockerID_IdProperty;
		
		#endregion
		/// <summary>
		/// 构造函数
		/// </summary>
		public SAL_DELIVERYNOTICE(DynamicObject obj):base(obj){}
		
		/// <summary>
		/// Use this constructor when a form model is present. The collection views pass this.Model
		/// to their wrappers, so entry edits can go through the model.
		/// </summary>
		public SAL_DELIVERYNOTICE(IDynamicFormModel model, DynamicObject dataEntity):base(model, dataEntity){}
		
		/// <summary>
		/// Lets a raw DynamicObject be used wherever this wrapper is expected. A null object yields
		/// null instead of a wrapper around nothing.
		/// </summary>
		public static implicit operator SAL_DELIVERYNOTICE(DynamicObject obj)
		{
			// Without this check the wrapper would hold a null data entity, and every property
			// read would fail later instead of here.
			if (obj == null)
			{
				return null;
			}
			else
			{
				return new SAL_DELIVERYNOTICE(obj);
			}
		}
		#region 属性

		/// <summary>
		/// ApproveDate - 审核日期
		/// </summary>
		public DateTime? ApproveDate
		{
			get
			{
				// Unboxing to DateTime? turns a stored null into null. Any other stored type
				// throws InvalidCastException.
				return (DateTime? )(ApproveDateProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				// SetValue receives both the property and the form field key "FApproveDate". Keep
				// the key identical to the form's field key.
				this.SetValue(ApproveDateProperty, "FApproveDate", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// ApproverID - 审核人
		/// </summary>
		public User ApproverID
		{
			get
			{
				// The reference is read-only. Set ApproverID_Id instead, and the user object is
				// read back from the data entity.
				return (User) ( (DynamicObject)(ApproverIDProperty.GetValue(this.DataEntity)));
			}
		}
		
		/// <summary>
		/// ApproverID_Id - 审核人
		/// </summary>
		public long ApproverID_Id
		{
			get
			{
				// Unboxing to long throws when the stored value is null or not a boxed long, for
				// example an int. Callers get no default 0 from this getter.
				return (long)(ApproverID_IdProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				// Only the id is written. The ApproverID object is whatever the data entity holds
				// after SetValue.
				this.SetValue(ApproverID_IdProperty, "FApproverID", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// BillNo - 单据编号
		/// </summary>
		public string BillNo
		{
			get
			{
				return (string)(BillNoProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(BillNoProperty, "FBillNo", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// BillTypeID - 单据类型
		/// </summary>
		public string BillTypeID
		{
			get
			{
				return (string)(BillTypeIDProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(BillTypeIDProperty, "FBillTypeID", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// CancelDate - 作废日期
		/// </summary>
		public DateTime? CancelDate
		{
			get
			{
				return (DateTime? )(CancelDateProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(CancelDateProperty, "FCancelDate", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// CancellerID - 作废人
		/// </summary>
		public User CancellerID
		{
			get
			{
				// Read-only reference. Change it through CancellerID_Id.
				return (User) ( (DynamicObject)(CancellerIDProperty.GetValue(this.DataEntity)));
			}
		}
		
		/// <summary>
		/// CancellerID_Id - 作废人
		/// </summary>
		public long CancellerID_Id
		{
			get
			{
				// The stored value must be a boxed long; null or another numeric type makes this
				// unboxing throw.
				return (long)(CancellerID_IdProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(CancellerID_IdProperty, "FCancellerID", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// CancelStatus - 作废状态
		/// </summary>
		public string CancelStatus
		{
			get
			{
				return (string)(CancelStatusProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(CancelStatusProperty, "FCancelStatus", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// CarriageNO - 物流跟踪号
		/// </summary>
		public string CarriageNO
		{
			get
			{
				return (string)(CarriageNOProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(CarriageNOProperty, "FCarriageNO", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// CarrierID - 送货方式
		/// </summary>
		public Supplier CarrierID
		{
			get
			{
				// The carrier is typed as Supplier. It is read-only here and changed through
				// CarrierID_Id.
				return (Supplier) ( (DynamicObject)(CarrierIDProperty.GetValue(this.DataEntity)));
			}
		}
		
		/// <summary>
		/// CarrierID_Id - 送货方式
		/// </summary>
		public long CarrierID_Id
		{
			get
			{
				return (long)(CarrierID_IdProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(CarrierID_IdProperty, "FCarrierID", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// CreateDate - 创建日期
		/// </summary>
		public DateTime? CreateDate
		{
			get
			{
				return (DateTime? )(CreateDateProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(CreateDateProperty, "FCreateDate", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// CreatorId - 创建人
		/// </summary>
		public User CreatorId
		{
			get
			{
				// Read-only reference. Change it through CreatorId_Id.
				return (User) ( (DynamicObject)(CreatorIdProperty.GetValue(this.DataEntity)));
			}
		}
		
		/// <summary>
		/// CreatorId_Id - 创建人
		/// </summary>
		public long CreatorId_Id
		{
			get
			{
				return (long)(CreatorId_IdProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(CreatorId_IdProperty, "FCreatorId", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// CustomerID - 客户
		/// </summary>
		public BD_CUSTOMER CustomerID
		{
			get
			{
				// Read-only customer reference. Set CustomerID_Id to change it.
				return (BD_CUSTOMER) ( (DynamicObject)(CustomerIDProperty.GetValue(this.DataEntity)));
			}
		}
		
		/// <summary>
		/// CustomerID_Id - 客户
		/// </summary>
		public long CustomerID_Id
		{
			get
			{
				return (long)(CustomerID_IdProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				// Writing the customer id does not by itself clear PayerID_Id or ReceiverID_Id.
				// Those are separate fields with their own keys.
				this.SetValue(CustomerID_IdProperty, "FCustomerID", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// Date - 交货日期
		/// </summary>
		public DateTime? Date
		{
			get
			{
				// A null stored date yields null rather than throwing.
				return (DateTime? )(DateProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(DateProperty, "FDate", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// DeliveryDeptID - 发货部门
		/// </summary>
		public Department DeliveryDeptID
		{
			get
			{
				// Read-only department reference. Change it through DeliveryDeptID_Id.
				return (Department) ( (DynamicObject)(DeliveryDeptIDProperty.GetValue(this.DataEntity)));
			}
		}
		
		/// <summary>
		/// DeliveryDeptID_Id - 发货部门
		/// </summary>
		public long DeliveryDeptID_Id
		{
			get
			{
				return (long)(DeliveryDeptID_IdProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(DeliveryDeptID_IdProperty, "FDeliveryDeptID", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// DeliveryOrgID - 发货组织
		/// </summary>
		public Organization DeliveryOrgID
		{
			get
			{
				// Read-only organisation reference. Change it through DeliveryOrgID_Id.
				return (Organization) ( (DynamicObject)(DeliveryOrgIDProperty.GetValue(this.DataEntity)));
			}
		}
		
		/// <summary>
		/// DeliveryOrgID_Id - 发货组织
		/// </summary>
		public long DeliveryOrgID_Id
		{
			get
			{
				return (long)(DeliveryOrgID_IdProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(DeliveryOrgID_IdProperty, "FDeliveryOrgID", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// DocumentStatus - 单据状态
		/// </summary>
		public string DocumentStatus
		{
			get
			{
				// The status is held as a string; this wrapper applies no check on its values.
				return (string)(DocumentStatusProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(DocumentStatusProperty, "FDocumentStatus", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// FCLOSEDATE - 关闭日期
		/// </summary>
		public DateTime? FCLOSEDATE
		{
			get
			{
				// Here the property name and the field key are both "FCLOSEDATE", unlike most
				// fields, which add an F prefix only to the key.
				return (DateTime? )(FCLOSEDATEProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(FCLOSEDATEProperty, "FCLOSEDATE", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// FCLOSERID - 关闭人
		/// </summary>
		public User FCLOSERID
		{
			get
			{
				// Read-only reference. Change it through FCLOSERID_Id.
				return (User) ( (DynamicObject)(FCLOSERIDProperty.GetValue(this.DataEntity)));
			}
		}
		
		/// <summary>
		/// FCLOSERID_Id - 关闭人
		/// </summary>
		public long FCLOSERID_Id
		{
			get
			{
				return (long)(FCLOSERID_IdProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(FCLOSERID_IdProperty, "FCLOSERID", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// FCLOSESTATUS - 关闭状态
		/// </summary>
		public string FCLOSESTATUS
		{
			get
			{
				// The close state is a string field, separate from the bool IsSysClose. This
				// wrapper does not keep the two in step.
				return (string)(FCLOSESTATUSProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(FCLOSESTATUSProperty, "FCLOSESTATUS", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// FRECEIPTCONDITIONID - 收货条件
		/// </summary>
		public Condition FRECEIPTCONDITIONID
		{
			get
			{
				// Read-only receipt-condition reference. Change it through FRECEIPTCONDITIONID_Id.
				return (Condition) ( (DynamicObject)(FRECEIPTCONDITIONIDProperty.GetValue(this.DataEntity)));
			}
		}
		
		/// <summary>
		/// FRECEIPTCONDITIONID_Id - 收货条件
		/// </summary>
		public long FRECEIPTCONDITIONID_Id
		{
			get
			{
				return (long)(FRECEIPTCONDITIONID_IdProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(FRECEIPTCONDITIONID_IdProperty, "FRECEIPTCONDITIONID", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// HeadDeliveryWay - 交货方式
		/// </summary>
		public ASSISTANTDATAENTRY HeadDeliveryWay
		{
			get
			{
				// This is read-only. To change the referenced record, set HeadDeliveryWay_Id; the
				// referenced object is read back from the data entity.
				return (ASSISTANTDATAENTRY) ( (DynamicObject)(HeadDeliveryWayProperty.GetValue(this.DataEntity)));
			}
		}
		
		/// <summary>
		/// HeadDeliveryWay_Id - 交货方式
		/// </summary>
		public string HeadDeliveryWay_Id
		{
			get
			{
				// This id is read as a string, unlike the other _Id properties, which are long.
				// The cast throws if the stored value is not a string.
				return (string)(HeadDeliveryWay_IdProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				// The value is passed to SetValue as a string id with the key "FHeadDeliveryWay".
				// Assigning a numeric id is not possible through this property.
				this.SetValue(HeadDeliveryWay_IdProperty, "FHeadDeliveryWay", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// HeadLocAddress - 收货地址
		/// </summary>
		public string HeadLocAddress
		{
			get
			{
				return (string)(HeadLocAddressProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(HeadLocAddressProperty, "FHeadLocAddress", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// HeadLocId - 交货地点
		/// </summary>
		public BD_CUSTCONTACTION HeadLocId
		{
			get
			{
				// Read-only. The id behind it is written under the key "FBase".
				return (BD_CUSTCONTACTION) ( (DynamicObject)(HeadLocIdProperty.GetValue(this.DataEntity)));
			}
		}
		
		/// <summary>
		/// HeadLocId_Id - 交货地点
		/// </summary>
		public long HeadLocId_Id
		{
			get
			{
				return (long)(HeadLocId_IdProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				// The form field key here is "FBase", not "FHeadLocId". The key passed to SetValue
				// must match the form's field key, so renaming it to follow the property name
				// would break the model-side update.
				this.SetValue(HeadLocId_IdProperty, "FBase", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// IsSysClose - 系统关闭
		/// </summary>
		public bool IsSysClose
		{
			get
			{
				// Unboxing to bool throws if the stored value is null.
				return (bool)(IsSysCloseProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(IsSysCloseProperty, "FIsSysClose", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// ModifierId - 修改人
		/// </summary>
		public User ModifierId
		{
			get
			{
				// Read-only reference. Change it through ModifierId_Id.
				return (User) ( (DynamicObject)(ModifierIdProperty.GetValue(this.DataEntity)));
			}
		}
		
		/// <summary>
		/// ModifierId_Id - 修改人
		/// </summary>
		public long ModifierId_Id
		{
			get
			{
				return (long)(ModifierId_IdProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(ModifierId_IdProperty, "FModifierId", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// ModifyDate - 修改日期
		/// </summary>
		public DateTime? ModifyDate
		{
			get
			{
				return (DateTime? )(ModifyDateProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(ModifyDateProperty, "FModifyDate", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// Note - 备注
		/// </summary>
		public string Note
		{
			get
			{
				return (string)(NoteProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(NoteProperty, "FNote", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// OwnerIdHead - 货主
		/// </summary>
		public Item OwnerIdHead
		{
			get
			{
				// Read-only owner reference typed as Item. Change it through OwnerIdHead_Id.
				return (Item) ( (DynamicObject)(OwnerIdHeadProperty.GetValue(this.DataEntity)));
			}
		}
		
		/// <summary>
		/// OwnerIdHead_Id - 货主
		/// </summary>
		public long OwnerIdHead_Id
		{
			get
			{
				return (long)(OwnerIdHead_IdProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				// Only the owner id is written here. OwnerTypeIdHead is a separate string field
				// set on its own.
				this.SetValue(OwnerIdHead_IdProperty, "FOwnerIdHead", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// OwnerTypeIdHead - 货主类型
		/// </summary>
		public string OwnerTypeIdHead
		{
			get
			{
				return (string)(OwnerTypeIdHeadProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(OwnerTypeIdHeadProperty, "FOwnerTypeIdHead", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// PayerID - 付款方
		/// </summary>
		public BD_CUSTCONTACTION PayerID
		{
			get
			{
				// The payer is a BD_CUSTCONTACTION reference, read-only. Change it through
				// PayerID_Id.
				return (BD_CUSTCONTACTION) ( (DynamicObject)(PayerIDProperty.GetValue(this.DataEntity)));
			}
		}
		
		/// <summary>
		/// PayerID_Id - 付款方
		/// </summary>
		public long PayerID_Id
		{
			get
			{
				return (long)(PayerID_IdProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(PayerID_IdProperty, "FPayerID", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// ReceiverID - 收货方
		/// </summary>
		public BD_CUSTCONTACTION ReceiverID
		{
			get
			{
				// The receiver is a BD_CUSTCONTACTION reference, read-only. Change it through
				// ReceiverID_Id.
				return (BD_CUSTCONTACTION) ( (DynamicObject)(ReceiverIDProperty.GetValue(this.DataEntity)));
			}
		}
		
		/// <summary>
		/// ReceiverID_Id - 收货方
		/// </summary>
		public long ReceiverID_Id
		{
			get
			{
				return (long)(ReceiverID_IdProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(ReceiverID_IdProperty, "FReceiverID", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// SAL_DELIVERYNOTICEENTRYList - 交货通知单明细信息
		/// </summary>
		public DynamicObjectViewCollection<SAL_DELIVERYNOTICEENTRY> SAL_DELIVERYNOTICEENTRYList
		{
			get
			{
				// The view is built on first read and cached in this instance, so later reads
				// return the same wrapper. It binds the entry key "FEntity" and the model captured
				// at that moment. If the underlying collection is later replaced on the data
				// entity, this cached view still points at the old one.
				this._SAL_DELIVERYNOTICEENTRYList = this._SAL_DELIVERYNOTICEENTRYList ?? new DynamicObjectViewCollection4Model<SAL_DELIVERYNOTICEENTRY>(this.Model, "FEntity", (DynamicObjectCollection)(SAL_DELIVERYNOTICEENTRYListProperty.GetValue(this.DataEntity)));
				return this._SAL_DELIVERYNOTICEENTRYList;
			}
		}
		
		/// <summary>
		/// SAL_DELIVERYNOTICEFINList - 交货通知单实体信息
		/// </summary>
		public DynamicObjectViewCollection<SAL_DELIVERYNOTICEFIN> SAL_DELIVERYNOTICEFINList
		{
			get
			{
				// This is the same lazy caching as the detail list, but bound to the entry key
				// "SubHeadEntity". The wrapper is created once, from whatever collection the data
				// entity holds at that first read.
				this._SAL_DELIVERYNOTICEFINList = this._SAL_DELIVERYNOTICEFINList ?? new DynamicObjectViewCollection4Model<SAL_DELIVERYNOTICEFIN>(this.Model, "SubHeadEntity", (DynamicObjectCollection)(SAL_DELIVERYNOTICEFINListProperty.GetValue(this.DataEntity)));
				return this._SAL_DELIVERYNOTICEFINList;
			}
		}
		
		/// <summary>
		/// SaleDeptID - 销售部门
		/// </summary>
		public Department SaleDeptID
		{
			get
			{
				// Read-only department reference. Change it through SaleDeptID_Id.
				return (Department) ( (DynamicObject)(SaleDeptIDProperty.GetValue(this.DataEntity)));
			}
		}
		
		/// <summary>
		/// SaleDeptID_Id - 销售部门
		/// </summary>
		public long SaleDeptID_Id
		{
			get
			{
				return (long)(SaleDeptID_IdProperty.GetValue(this.DataEntity));
			}
			set
		 	{
				this.SetValue(SaleDeptID_IdProperty, "FSaleDeptID", this.DataEntity, value);
			}
		}
		
		/// <summary>
		/// SaleGroupID - 销售组
		/// </summary>
		public V_BD_OPERATORGROUP SaleGroupID
		{
			get
			{
				// Read-only sales-group reference. Only the reference getter is declared here; no
				// writable id property for it appears in this class.
				return (V_BD_OPERATORGROUP) ( (DynamicObject)(SaleGroupIDProperty.GetValue(this.DataEntity)));
			}
		}
		#endregion
	}
}

using Kingdee.BOS;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
	public partial class SAL_RETURNSTOCK : IdView
	{
		/// <summary>
		/// View over a customer record held in DataEntity. Every reference field has a pair: a
		/// complex property registered with DbIgnoreAttribute, so it is not written as a column,
		/// and a simple _Id property whose Alias names the column that stores the key.
		/// </summary>
		public class BD_CUSTOMER : NameNumberMasterIdView
		{
			/// <summary>
			/// _BD_CUSTCONTACTList DynamicProperty
			/// </summary>
			public static readonly DynamicProperty BD_CUSTCONTACTListProperty = BD_CUSTOMERType.RegisterCollectionProperty("BD_CUSTCONTACT", BD_CUSTCONTACTType);

			/// <summary>
			/// Filled on first read of BD_CUSTCONTACTList and then reused for the life of this
			/// view.
			/// </summary>
			private DynamicObjectViewCollection<BD_CUSTCONTACT> _BD_CUSTCONTACTList;
		
			/// <summary>
			/// CustTypeId DynamicProperty
			/// </summary>
			public static readonly DynamicProperty CustTypeIdProperty = BD_CUSTOMERType.RegisterComplexProperty("CustTypeId", BOS_ASSISTANTDATA_SELECTType, false, new DbIgnoreAttribute());
		
			/// <summary>
			/// CustTypeId_Id DynamicProperty
			/// </summary>
			public static readonly DynamicProperty CustTypeId_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("CustTypeId_Id", typeof(string), null, false, new SimplePropertyAttribute{Alias="FCUSTTYPEID"});
		
			/// <summary>
			/// DISCOUNTLIST DynamicProperty
			/// </summary>
			public static readonly DynamicProperty DISCOUNTLISTIDProperty = BD_CUSTOMERType.RegisterComplexProperty("DISCOUNTLISTID", BD_SAL_DiscountListType, false, new DbIgnoreAttribute());
		
			/// <summary>
			/// DISCOUNTLISTID_Id DynamicProperty
			/// </summary>
			public static readonly DynamicProperty DISCOUNTLISTID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("DISCOUNTLISTID_Id", typeof(long), null, false, new SimplePropertyAttribute{Alias="FDISCOUNTLISTID"});
		
			/// <summary>
			/// Id DynamicProperty
			/// </summary>
			public static readonly DynamicProperty IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true){Alias="FCUSTID"});
		
			/// <summary>
			/// PRICELIST DynamicProperty
			/// </summary>
			public static readonly DynamicProperty PRICELISTIDProperty = BD_CUSTOMERType.RegisterComplexProperty("PRICELISTID", BD_SAL_PriceListType, false, new DbIgnoreAttribute());
		
			/// <summary>
			/// PRICELISTID_Id DynamicProperty
			/// </summary>
			public static readonly DynamicProperty PRICELISTID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("PRICELISTID_Id", typeof(long), null, false, new SimplePropertyAttribute{Alias="FPRICELISTID"});
		
			/// <summary>
			/// RECCONDITIONID DynamicProperty
			/// </summary>
			public static readonly DynamicProperty RECCONDITIONIDProperty = BD_CUSTOMERType.RegisterComplexProperty("RECCONDITIONID", BD_RecConditionType, false, new DbIgnoreAttribute());
		
			/// <summary>
			/// RECCONDITIONID_Id DynamicProperty
			/// </summary>
			public static readonly DynamicProperty RECCONDITIONID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("RECCONDITIONID_Id", typeof(long), null, false, new SimplePropertyAttribute{Alias="FRECCONDITIONID"});
		
			/// <summary>
			/// SALDEPTID DynamicProperty
			/// </summary>
			public static readonly DynamicProperty SALDEPTIDProperty = BD_CUSTOMERType.RegisterComplexProperty("SALDEPTID", BD_DepartmentType, false, new DbIgnoreAttribute());
		
			/// <summary>
			/// SALDEPTID_Id DynamicProperty
			/// </summary>
			public static readonly DynamicProperty SALDEPTID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("SALDEPTID_Id", typeof(long), null, false, new SimplePropertyAttribute{Alias="FSALDEPTID"});
		
			/// <summary>
			/// SALGROUP DynamicProperty
			/// </summary>
			public static readonly DynamicProperty SALGROUPIDProperty = BD_CUSTOMERType.RegisterComplexProperty("SALGROUPID", BD_OperatorGroupType, false, new DbIgnoreAttribute());
		
			/// <summary>
			/// SALGROUPID_Id DynamicProperty
			/// </summary>
			public static readonly DynamicProperty SALGROUPID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("SALGROUPID_Id", typeof(long), null, false, new SimplePropertyAttribute{Alias="FSALGROUPID"});
		
			/// <summary>
			/// SELLER DynamicProperty
			/// </summary>
			public static readonly DynamicProperty SELLERProperty = BD_CUSTOMERType.RegisterComplexProperty("SELLER", BD_SalerType, false, new DbIgnoreAttribute());
		
			/// <summary>
			/// SELLER_Id DynamicProperty
			/// </summary>
			public static readonly DynamicProperty SELLER_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("SELLER_Id", typeof(long), null, false, new SimplePropertyAttribute{Alias="FSELLER"});
		
			/// <summary>
			/// SETTLETYPE DynamicProperty
			/// </summary>
			public static readonly DynamicProperty SETTLETYPEIDProperty = BD_CUSTOMERType.RegisterComplexProperty("SETTLETYPEID", BD_SETTLETYPEType, false, new DbIgnoreAttribute());
		
			/// <summary>
			/// SETTLETYPEID_Id DynamicProperty
			/// </summary>
			public static readonly DynamicProperty SETTLETYPEID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("SETTLETYPEID_Id", typeof(long), null, false, new SimplePropertyAttribute{Alias="FSETTLETYPEID"});
		
			/// <summary>
			/// TaxType DynamicProperty
			/// </summary>
			public static readonly DynamicProperty TaxTypeProperty = BD_CUSTOMERType.RegisterComplexProperty("TaxType", BOS_ASSISTANTDATA_SELECTType, false, new DbIgnoreAttribute());
		
			/// <summary>
			/// TaxType_Id DynamicProperty
			/// </summary>
			public static readonly DynamicProperty TaxType_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("TaxType_Id", typeof(string), null, false, new SimplePropertyAttribute{Alias="FTAXTYPE"});
		
			/// <summary>
			/// TRADINGCUR DynamicProperty
			/// </summary>
			public static readonly DynamicProperty TRADINGCURRIDProperty = BD_CUSTOMERType.RegisterComplexProperty("TRADINGCURRID", BD_CurrencyType, false, new DbIgnoreAttribute());
		
			/// <summary>
			/// TRADINGCURRID_Id DynamicProperty
			/// </summary>
			public static readonly DynamicProperty TRADINGCURRID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("TRADINGCURRID_Id", typeof(long), null, false, new SimplePropertyAttribute{Alias="FTRADINGCURRID"});
		
			/// <summary>
			/// 构造函数 用于内部创建对象
			/// </summary>
			public BD_CUSTOMER(DynamicObject obj):base(obj)
			{
			}

			/// <summary>
			/// 支持强制类型转换(type cast) 【对象构建器】
			/// </summary>
			/// <param name="obj"></param>
			/// <returns></returns>
			public static implicit operator BD_CUSTOMER(DynamicObject obj)
			{
				// A null record gives a null view rather than a view over nothing, so the getters
				// that cast through DynamicObject return null when a reference is empty.
				if(obj != null)
				{
					// A new wrapper is built on every conversion. Two conversions of the same
					// record are equal in data but are not the same object.
					return new BD_CUSTOMER(obj);
				}
				// Callers must check the result for null before reading members, because a null
				// view has no DataEntity.
				return null;
			}
		
			/// <summary>
			/// _BD_CUSTCONTACTList
			/// </summary>
			
			public DynamicObjectViewCollection<BD_CUSTCONTACT> BD_CUSTCONTACTList
			{
				get
				{
					// The wrapper is bound to the collection object read at first access. It never
					// reads the property again, so if DataEntity later holds a different
					// collection, this view still shows the first one. The cast assumes the stored
					// value is a DynamicObjectCollection; any other type throws
					// InvalidCastException.
					_BD_CUSTCONTACTList = _BD_CUSTCONTACTList ?? new DynamicObjectViewCollection<BD_CUSTCONTACT>((DynamicObjectCollection)BD_CUSTCONTACTListProperty.GetValue(DataEntity));
					return _BD_CUSTCONTACTList;
				}
			}
		
			/// <summary>
			/// CustTypeId
			/// 【基础资料管理中心】【bos_flexsitemdetailv】基础资料管理字段选择模型
			/// </summary>
			public BOS_ASSISTANTDATA_SELECT CustTypeId
			{
				get
				{
					// Going through DynamicObject first makes the implicit operator do the
					// conversion, so an unset reference comes back as null instead of throwing.
					return (BOS_ASSISTANTDATA_SELECT)(DynamicObject)CustTypeIdProperty.GetValue(DataEntity);
				}
			}

			/// <summary>
			/// CustTypeId_Id
			/// 
			/// </summary>
			
			public string CustTypeId_Id
			{
				get
				{
					// The key is a string here, unlike the numeric keys of the other references. A
					// null stored value is returned as null.
					return (string)CustTypeId_IdProperty.GetValue(DataEntity);
				}
			}
		
			/// <summary>
			/// DISCOUNTLIST
			/// 销售价目表表头
			/// </summary>
			public BD_SAL_DiscountList DISCOUNTLISTID
			{
				get
				{
					// Only the referenced record is read here. DISCOUNTLISTID_Id is a separate
					// property and is not kept in step by this getter.
					return (BD_SAL_DiscountList)(DynamicObject)DISCOUNTLISTIDProperty.GetValue(DataEntity);
				}
			}

			/// <summary>
			/// DISCOUNTLISTID_Id
			/// 
			/// </summary>
			
			public long DISCOUNTLISTID_Id
			{
				get
				{
					// Unboxing to long throws NullReferenceException if nothing is stored, and
					// InvalidCastException if the stored box holds another numeric type such as
					// int.
					return (long)DISCOUNTLISTID_IdProperty.GetValue(DataEntity);
				}
			}

			/// <summary>
			/// Id
			/// 
			/// </summary>
			
			public long Id
			{
				get
				{
					// Id is the only property registered with SimplePropertyAttribute(true). It
					// maps to FCUSTID.
					return (long)IdProperty.GetValue(DataEntity);
				}
			}
		
			/// <summary>
			/// PRICELIST
			/// 价目单表头
			/// </summary>
			public BD_SAL_PriceList PRICELISTID
			{
				get
				{
					return (BD_SAL_PriceList)(DynamicObject)PRICELISTIDProperty.GetValue(DataEntity);
				}
			}

			/// <summary>
			/// PRICELISTID_Id
			/// 
			/// </summary>
			
			public long PRICELISTID_Id
			{
				get
				{
					return (long)PRICELISTID_IdProperty.GetValue(DataEntity);
				}
			}
		
			/// <summary>
			/// RECCONDITIONID
			/// 【公共要素中心】【BD_RecCondition】收款条件表头
			/// </summary>
			public BD_RecCondition RECCONDITIONID
			{
				get
				{
					return (BD_RecCondition)(DynamicObject)RECCONDITIONIDProperty.GetValue(DataEntity);
				}
			}

			/// <summary>
			/// RECCONDITIONID_Id
			/// 
			/// </summary>
			
			public long RECCONDITIONID_Id
			{
				get
				{
					return (long)RECCONDITIONID_IdProperty.GetValue(DataEntity);
				}
			}
		
			/// <summary>
			/// SALDEPTID
			/// 【公共要素中心】【BD_Department】部门表
			/// </summary>
			public BD_Department SALDEPTID
			{
				get
				{
					return (BD_Department)(DynamicObject)SALDEPTIDProperty.GetValue(DataEntity);
				}
			}

			/// <summary>
			/// SALDEPTID_Id
			/// 
			/// </summary>
			
			public long SALDEPTID_Id
			{
				get
				{
					return (long)SALDEPTID_IdProperty.GetValue(DataEntity);
				}
			}
		
			/// <summary>
			/// SALGROUP
			/// 【公共要素中心】【BD_OperatorGroup】业务员组表
			/// </summary>
			public BD_OperatorGroup SALGROUPID
			{
				get
				{
					return (BD_OperatorGroup)(DynamicObject)SALGROUPIDProperty.GetValue(DataEntity);
				}
			}

			/// <summary>
			/// SALGROUPID_Id
			/// 
			/// </summary>
			
			public long SALGROUPID_Id
			{
				get
				{
					return (long)SALGROUPID_IdProperty.GetValue(DataEntity);
				}
			}
		
			/// <summary>
			/// SELLER
			/// 【公共要素中心】【BD_Saler】业务员表
			/// </summary>
			public BD_Saler SELLER
			{
				get
				{
					return (BD_Saler)(DynamicObject)SELLERProperty.GetValue(DataEntity);
				}
			}

			/// <summary>
			/// SELLER_Id
			/// 
			/// </summary>
			
			public long SELLER_Id
			{
				get
				{
					return (long)SELLER_IdProperty.GetValue(DataEntity);
				}
			}
		
			/// <summary>
			/// SETTLETYPE
			/// 【公共要素中心】【BD_SETTLETYPE】结算方式表头
			/// </summary>
			public BD_SETTLETYPE SETTLETYPEID
			{
				get
				{
					return (BD_SETTLETYPE)(DynamicObject)SETTLETYPEIDProperty.GetValue(DataEntity);
				}
			}

			/// <summary>
			/// SETTLETYPEID_Id
			/// 
			/// </summary>
			
			public long SETTLETYPEID_Id
			{
				get
				{
					return (long)SETTLETYPEID_IdProperty.GetValue(DataEntity);
				}
			}
		
			/// <summary>
			/// TaxType
			/// 【基础资料管理中心】【bos_flexsitemdetailv】基础资料管理字段选择模型
			/// </summary>
			public BOS_ASSISTANTDATA_SELECT TaxType
			{
				get
				{
					return (BOS_ASSISTANTDATA_SELECT)(DynamicObject)TaxTypeProperty.GetValue(DataEntity);
				}
			}

			/// <summary>
			/// TaxType_Id
			/// 
			/// </summary>
			
			public string TaxType_Id
			{
				get
				{
					return (string)TaxType_IdProperty.GetValue(DataEntity);
				}
			}
		
			/// <summary>
			/// TRADINGCUR
			/// 【公共要素中心】【BD_Currency】核算币别
			/// </summary>
			public BD_Currency TRADINGCURRID
			{
				get
				{
					return (BD_Currency)(DynamicObject)TRADINGCURRIDProperty.GetValue(DataEntity);
				}
			}

			/// <summary>
			/// TRADINGCURRID_Id
			/// 
			/// </summary>
			
			public long TRADINGCURRID_Id
			{
				get
				{
					return (long)TRADINGCURRID_IdProperty.GetValue(DataEntity);
				}
			}
		
		}
		
		/// <summary>
		/// Department view that exposes only its key. Its Id maps to FDEPTID, as opposed to
		/// FSALDEPTID, the customer's link column.
		/// </summary>
		public class BD_Department : NameNumberMasterIdView
		{
			/// <summary>
			/// Id DynamicProperty
			/// </summary>
			public static readonly DynamicProperty IdProperty = BD_DepartmentType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true){Alias="FDEPTID"});
		
			/// <summary>
			/// 构造函数 用于内部创建对象
			/// </summary>
			public BD_Department(DynamicObject obj):base(obj)
			{
			}

			/// <summary>
			/// 支持强制类型转换(type cast) 【对象构建器】
			/// </summary>
			/// <param name="obj"></param>
			/// <returns></returns>
			public static implicit operator BD_Department(DynamicObject obj)
			{
				// Same rule as the other conversions: null in, null out, and a new wrapper each
				// time.
				if(obj != null)
				{
					return new BD_Department(obj);
				}
				return null;
			}
		
			/// <summary>
			/// Id
			/// 
			/// </summary>
			
			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(DataEntity);
				}
			}
		
		}
		
		public partial class BD_FLEXSITEMDETAILV : IdView
		{
#if LEFT_OUT_DUPLICATE // registered, with their initializers, in SAL_RETURNSTOCK.FlexItemDetailProperties.cs
			/// <summary>
			/// F_101 DynamicProperty
			/// </summary>
			public static readonly DynamicProperty F10001Property;
		
			/// <summary>
			/// F_101_Id DynamicProperty
			/// </summary>
			public static readonly DynamicProperty F10001_IdProperty;
		
			/// <summary>
			/// F_102 DynamicProperty
			/// </summary>
			public static readonly DynamicProperty F10002Property;
		
			/// <summary>
			/// F_102_Id DynamicProperty
			/// </summary>
			public static readonly DynamicProperty F10002_IdProperty;
		
			/// <summary>
			/// F_104 DynamicProperty
			/// </summary>
			public static readonly DynamicProperty F10004Property;
		
			/// <summary>
			/// F_104_Id DynamicProperty
			/// </summary>
			public static readonly DynamicProperty F10004_IdProperty;
		
			/// <summary>
			/// F_105 DynamicProperty
			/// </summary>
			public static readonly DynamicProperty F10005Property;
		
			/// <summary>
			/// F_105_Id DynamicProperty
			/// </summary>
			public static readonly DynamicProperty F10005_IdProperty;
		
			/// <summary>
			/// F_106 DynamicProperty
			/// </summary>
			public static readonly DynamicProperty F10006Property;
		
			/// <summary>
			/// F_107 DynamicProperty
			/// </summary>
			public static readonly DynamicProperty F10007Property;
		
			/// <summary>
			/// F_107_Id DynamicProperty
			/// </summary>
			public static readonly DynamicProperty F10007_IdProperty;
		
			/// <summary>
			/// F_109 DynamicProperty
			/// </summary>
			public static readonly DynamicProperty F10009Property;
		
			/// <summary>
			/// F_109_Id DynamicProperty
			/// </summary>
			public static readonly DynamicProperty F10009_IdProperty;
		
			/// <summary>
			/// F_111 DynamicProperty
			/// </summary>
			public static readonly DynamicProperty F10011Property;
		
			/// <summary>
			/// F_111_Id DynamicProperty
			/// </summary>
			public static readonly DynamicProperty F10011_IdProperty;
		
			/// <summary>
			/// OP_CODE DynamicProperty
			/// </summary>
			public static readonly DynamicProperty OPCODEProperty;
#endif
			/// <summary>
			/// 构造函数 用于内部创建对象
			/// </summary>
			public BD_FLEXSITEMDETAILV(DynamicObject obj):base(obj)
			{
			}

			/// <summary>
			/// 构造函数 用于内部创建对象
			/// </summary>
			/// <param name="model"></param>
			/// <param name="dataEntity"></param>
			public BD_FLEXSITEMDETAILV(IDynamicFormModel model,DynamicObject dataEntity):base(model,dataEntity)
			{
			}
		
			/// <summary>
			/// 支持强制类型转换(type cast) 【对象构建器】
			/// </summary>
			/// <param name="obj"></param>
			/// <returns></returns>
			public static implicit operator BD_FLEXSITEMDETAILV(DynamicObject obj)
			{
				// The conversion always uses the single-argument constructor. A view that needs a
				// form model must be built with the two-argument constructor directly.
				if(obj != null)
				{
					return new BD_FLEXSITEMDETAILV(obj);
				}
				return null;
			}

			/// <summary>
			/// F_101
			/// 【基础资料管理中心】【BD_Customer】分配客户信息表头
			/// </summary>
			public BD_CUSTOMER F10001
			{
				get
				{
					// BD_CUSTOMER is the nested view above, so a customer reached this way exposes
					// the contact list and links shown there.
					return (BD_CUSTOMER)(DynamicObject)F10001Property.GetValue(DataEntity);
				}
				set
				{
					// The cast to object forces a reference comparison, so any equality operator
					// on the view type is bypassed. A null value clears the reference. Otherwise
					// the underlying record is stored, not the wrapper itself.
					F10001Property.SetValue(DataEntity, ((object)value == null)?null:value.DataEntity);
				}
			}

			/// <summary>
			/// F_101_Id
			/// 
			/// </summary>
			
			public long F10001_Id
			{
				get
				{
					// Same unboxing rule as the other long keys: an empty or differently boxed
					// value throws.
					return (long)F10001_IdProperty.GetValue(DataEntity);
				}
				set
				{
					// Writes only the key. F10001 is not updated by this setter, and setting
					// F10001 does not write this key, so both must be set when both are read
					// later.
					F10001_IdProperty.SetValue(DataEntity, value);
				}
			}
		
			/// <summary>
			/// F_102
			/// 【基础资料管理中心】【BD_Supplier】分配供应商信息表头
			/// </summary>
			public Supplier F10002
			{
				get
				{
					return (Supplier)(DynamicObject)F10002Property.GetValue(DataEntity);
				}
				set
				{
					F10002Property.SetValue(DataEntity, ((object)value == null)?null:value.DataEntity);
				}
			}

			/// <summary>
			/// F_102_Id
			/// 
			/// </summary>
			
			public long F10002_Id
			{
				get
				{
					return (long)F10002_IdProperty.GetValue(DataEntity);
				}
				set
				{
					F10002_IdProperty.SetValue(DataEntity, value);
				}
			}
		
			/// <summary>
			/// F_104
			/// 【基础资料管理中心】【BD_ASSISTANTDATAENTRY】辅助资料项表体
			/// </summary>
			public ASSISTANTDATAENTRY F10004
			{
				get
				{
					return (ASSISTANTDATAENTRY)(DynamicObject)F10004Property.GetValue(DataEntity);
				}
				set
				{
					F10004Property.SetValue(DataEntity, ((object)value == null)?null:value.DataEntity);
				}
			}

			/// <summary>
			/// F_104_Id
			/// 
			/// </summary>
			
			public string F10004_Id
			{
				get
				{
					// The assistant data keys F10004_Id and F10005_Id are strings. The other keys
					// in this view are long values.
					return (string)F10004_IdProperty.GetValue(DataEntity);
				}
				set
				{
					F10004_IdProperty.SetValue(DataEntity, value);
				}
			}
		
			/// <summary>
			/// F_105
			/// 【基础资料管理中心】【BD_ASSISTANTDATAENTRY】辅助资料项表体
			/// </summary>
			public ASSISTANTDATAENTRY F10005
			{
				get
				{
					return (ASSISTANTDATAENTRY)(DynamicObject)F10005Property.GetValue(DataEntity);
				}
				set
				{
					F10005Property.SetValue(DataEntity, ((object)value == null)?null:value.DataEntity);
				}
			}

			/// <summary>
			/// F_105_Id
			/// 
			/// </summary>
			
			public string F10005_Id
			{
				get
				{
					return (string)F10005_IdProperty.GetValue(DataEntity);
				}
				set
				{
					F10005_IdProperty.SetValue(DataEntity, value);
				}
			}
		
			/// <summary>
			/// F_106
			/// 
			/// </summary>
			
			public long F10006
			{
				get
				{
					// F10006 has no referenced record, only a plain long value, so it follows the
					// same unboxing rule as the key properties.
					return (long)F10006Property.GetValue(DataEntity);
				}
				set
				{
					F10006Property.SetValue(DataEntity, value);
				}
			}
		
			/// <summary>
			/// F_107
			/// 【基础资料管理中心】【BD_ACCOUNT】会计科目表头
			/// </summary>
			public ORMBD_ACCOUN F10007
			{
				get
				{
					// ORMBD_ACCOUN is used under that exact name. The value is read the same way
					// as the other references, and null is returned when it is unset.
					return (ORMBD_ACCOUN)(DynamicObject)F10007Property.GetValue(DataEntity);
				}
				set
				{
					F10007Property.SetValue(DataEntity, ((object)value == null)?null:value.DataEntity);
				}
			}

			/// <summary>
			/// F_107_Id
			/// 
			/// </summary>
			
			public long F10007_Id
			{
				get
				{
					return (long)F10007_IdProperty.GetValue(DataEntity);
				}
				set
				{
					F10007_IdProperty.SetValue(DataEntity, value);
				}
			}
		
			/// <summary>
			/// F_109
			/// 【财务会计】【BD_AccountBook】账簿
			/// </summary>
			public AccountBook F10009
			{
				get
				{
					return (AccountBook)(DynamicObject)F10009Property.GetValue(DataEntity);
				}
				set
				{
					F10009Property.SetValue(DataEntity, ((object)value == null)?null:value.DataEntity);
				}
			}

			/// <summary>
			/// F_109_Id
			/// 
			/// </summary>
			
			public long F10009_Id
			{
				get
				{
					return (long)F10009_IdProperty.GetValue(DataEntity);
				}
				set
				{
					F10009_IdProperty.SetValue(DataEntity, value);
				}
			}
		
			/// <summary>
			/// F_111
			/// 【基础资料管理中心】【BD_AccountGroup】会计科目分组表头
			/// </summary>
			public BD_AccountGroup F10011
			{
				get
				{
					return (BD_AccountGroup)(DynamicObject)F10011Property.GetValue(DataEntity);
				}
				set
				{
					F10011Property.SetValue(DataEntity, ((object)value == null)?null:value.DataEntity);
				}
			}
		}
	}
}

/*
 * Typed wrappers over DynamicObject for return-document lookup views. The warehouse-worker view
 * registers its fields once as static DynamicProperty descriptors, and each getter reads the
 * wrapped DataEntity through them. The salesman view adds nothing to its base.
 */
using System;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using static IxbeNo.DE.Common.BusinessEntity.Sales.SAL_RETURNSTOCK;
namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
	/// <summary>
	/// 退货单(SAL_RETURNSTOCK)
	/// </summary>
	public partial class SAL_RETURNSTOCK:IdView
	{
		public partial class V_BD_SALESMAN:NameNumberView
		{
		}
		public partial class V_BD_WAREHOUSEWORKERS:NameNumberView
		{
			/// <summary>
			/// Static initializers run in declaration order, so the descriptors are registered in
			/// the order listed.
			/// </summary>
			public static readonly DynamicProperty BD_WHYENTRYListProperty=V_BD_WAREHOUSEWORKERSType.RegisterCollectionProperty(nameof(BD_WHYENTRY),BD_WHYENTRYType);
			private DynamicObjectViewCollection<BD_WHYENTRY> _BD_WHYENTRYList;
			/// <summary>
			/// The database layer ignores the department object; its key is kept through DEPTID_Id
			/// under column alias FDEPTID.
			/// </summary>
			public static readonly DynamicProperty DEPTIDProperty=V_BD_WAREHOUSEWORKERSType.RegisterComplexProperty("DEPTID",BD_DepartmentType,false/*是否可以为空*/,new DbIgnoreAttribute());
			public static readonly DynamicProperty DEPTID_IdProperty=V_BD_WAREHOUSEWORKERSType.RegisterSimpleProperty("DEPTID_Id",typeof(Int64),null/*默认值*/,false/*是否可以为空*/,new SimplePropertyAttribute(){Alias="FDEPTID"});
			public static readonly DynamicProperty IdProperty=V_BD_WAREHOUSEWORKERSType.RegisterSimpleProperty("Id",typeof(Int64),null/*默认值*/,false/*是否可以为空*/,new SimplePropertyAttribute(true){Alias="FID"});
			public V_BD_WAREHOUSEWORKERS(DynamicObject obj):base(obj)
			{
			}
			
			/// <summary>
			/// A null source gives null rather than a wrapper around nothing.
			/// </summary>
			public static implicit operator V_BD_WAREHOUSEWORKERS(DynamicObject obj)
			{
				if(obj!=null)
				{
					return new V_BD_WAREHOUSEWORKERS(obj);
				}
				return null;
			}
			
			
			public DynamicObjectViewCollection<BD_WHYENTRY> BD_WHYENTRYList
			{
				get
				{
					// The wrapper is built on first access and then reused, so every read shares
					// one view over the entry collection.
					_BD_WHYENTRYList=_BD_WHYENTRYList??new DynamicObjectViewCollection<BD_WHYENTRY>((DynamicObjectCollection)BD_WHYENTRYListProperty.GetValue(this.DataEntity));
					return _BD_WHYENTRYList;
				}
			}
			public BD_Department DEPTID
			{
				get
				{
					return (BD_Department)(DynamicObject)DEPTIDProperty.GetValue(this.DataEntity);
				}
			}
			public Int64 DEPTID_Id
			{
				get
				{
					// This unboxing cast needs the stored value to be a boxed Int64.
					return (Int64)DEPTID_IdProperty.GetValue(this.DataEntity);
				}
			}
			public Int64 Id
			{
				get
				{
					return (Int64)IdProperty.GetValue(this.DataEntity);
				}
			}
		}
	}
}

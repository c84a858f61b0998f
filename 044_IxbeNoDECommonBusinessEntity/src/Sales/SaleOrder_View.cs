/*
 * Wraps Kingdee DynamicObject records as typed, read-only views nested in SaleOrder for a unit
 * conversion rate, a user, an operator group and a salesman. Each nested class registers its
 * fields once, in static initializers, as DynamicProperty entries on a type object held by
 * SaleOrder, with Alias naming the database column. Its getters then read those properties from
 * the wrapped DataEntity. Implicit conversions let a raw DynamicObject be assigned straight to a
 * view type.
 */
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.Util;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
	public partial class SaleOrder : IdView
	{
		public partial class UNIT : NameNumberMasterIdView
		{
		}
		public class UNITCONVERTRATE : IdView
		{
			public static readonly DynamicProperty ConvertTypeProperty = SaleOrder.UNITCONVERTRATEType.RegisterSimpleProperty("ConvertType", typeof(string), null, false, new SimplePropertyAttribute() { Alias="FCONVERTTYPE"});
			public string ConvertType
			{
				get
				{
					return (string)ConvertTypeProperty.GetValue(DataEntity);
				}
			}
			public UNITCONVERTRATE(DynamicObject obj):base(obj){}
			/// <summary>
			/// A null record converts to null instead of a wrapper, so reading an absent reference
			/// through these views yields null.
			/// </summary>
			public static implicit operator UNITCONVERTRATE(DynamicObject obj)
			{
				if (obj == null) return null;
				return new UNITCONVERTRATE(obj);
			}
		}
		public class User : IdView
		{
			public static readonly DynamicProperty NameProperty = SaleOrder.UserType.RegisterSimpleProperty("Name", typeof(string), null, false, new SimplePropertyAttribute() { Alias="FNAME"});
			public string Name
			{
				get
				{
					return (string)NameProperty.GetValue(DataEntity);
				}
			}
			public User(DynamicObject obj):base(obj){}
			public static implicit operator User(DynamicObject obj)
			{
				if (obj == null) return null;
				return new User(obj);
			}
		}
		public class V_BD_OPERATORGROUP : NameNumberView
		{
			/// <summary>
			/// Unlike the plain fields, this registration passes true to SimplePropertyAttribute,
			/// and Id maps to FEntryId rather than FID.
			/// </summary>
			public static readonly DynamicProperty IdProperty = SaleOrder.V_BD_OPERATORGROUPType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias="FEntryId"});
			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(DataEntity);
				}
			}
			public V_BD_OPERATORGROUP(DynamicObject obj):base(obj){}
			public static implicit operator V_BD_OPERATORGROUP(DynamicObject obj)
			{
				if (obj == null) return null;
				return new V_BD_OPERATORGROUP(obj);
			}
		}
		public class V_BD_SALESMAN : NameNumberView
		{
			public static readonly DynamicProperty BD_SALESMANENTRYListProperty = SaleOrder.V_BD_SALESMANType.RegisterCollectionProperty("BD_SALESMANENTRY", SaleOrder.BD_SALESMANENTRYType, null);
			private DynamicObjectViewCollection<BD_SALESMANENTRY> _BD_SALESMANENTRYList;
			public DynamicObjectViewCollection<BD_SALESMANENTRY> BD_SALESMANENTRYList
			{
				get
				{
					// The collection view is built on the first read and cached, so later reads
					// return the same wrapper over the collection found at that time.
					_BD_SALESMANENTRYList = _BD_SALESMANENTRYList ?? new DynamicObjectViewCollection<BD_SALESMANENTRY>((DynamicObjectCollection)BD_SALESMANENTRYListProperty.GetValue(DataEntity));
					return _BD_SALESMANENTRYList;
				}
			}
			/// <summary>
			/// DeptId is registered as a complex property with DbIgnoreAttribute, so the department
			/// row is not a column here; its key is stored separately in DeptId_Id under FDEPTID.
			/// </summary>
			public static readonly DynamicProperty DeptIdProperty = SaleOrder.V_BD_SALESMANType.RegisterComplexProperty("DeptId", SaleOrder.BD_DepartmentType, false, new DbIgnoreAttribute());
			public BD_Department DeptId
			{
				get
				{
					// The stored value is cast to DynamicObject first and then to BD_Department.
					return (BD_Department)(DynamicObject)DeptIdProperty.GetValue(DataEntity);
				}
			}
			public static readonly DynamicProperty DeptId_IdProperty = SaleOrder.V_BD_SALESMANType.RegisterSimpleProperty("DeptId_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias="FDEPTID"});
			public long DeptId_Id
			{
				get
				{
					return (long)DeptId_IdProperty.GetValue(DataEntity);
				}
			}
			public static readonly DynamicProperty IdProperty = SaleOrder.V_BD_SALESMANType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias="FID"});
			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(DataEntity);
				}
			}
			public V_BD_SALESMAN(DynamicObject obj):base(obj){}
			public static implicit operator V_BD_SALESMAN(DynamicObject obj)
			{
				if (obj == null) return null;
				return new V_BD_SALESMAN(obj);
			}
		}
	}
}

/*
 * Gives typed, read-only access to salesman and warehouse-worker records that are held as
 * DynamicObject instances inside SAL_DELIVERYNOTICE. Each nested view registers its properties
 * once, as static DynamicProperty fields on its dynamic type. Every getter then reads through
 * those descriptors from the wrapped DataEntity. Department data appears twice: once as a complex
 * property marked with DbIgnoreAttribute, and once as a separate Int64 key mapped to the FDEPTID
 * alias. Implicit conversions let callers assign a DynamicObject straight to either view type.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    public partial class SAL_DELIVERYNOTICE : IdView
    {
        public class V_BD_SALESMAN : NameNumberView
        {
            public static readonly DynamicProperty BD_SALESMANENTRYListProperty = V_BD_SALESMANType.RegisterCollectionProperty("BD_SALESMANENTRY", BD_SALESMANENTRYType, (Type)null);

            /// <summary>
            /// Holds the wrapper for the entry collection; it stays empty until
            /// BD_SALESMANENTRYList is first read.
            /// </summary>
            private DynamicObjectViewCollection<SAL_DELIVERYNOTICE.BD_SALESMANENTRY> _BD_SALESMANENTRYList;

            /// <summary>
            /// 部门
            /// </summary>
            public static readonly DynamicProperty DeptIdProperty = V_BD_SALESMANType.RegisterComplexProperty("DeptId", BD_DepartmentType, false, new DbIgnoreAttribute());

            /// <summary>
            /// 部门_Id
            /// </summary>
            public static readonly DynamicProperty DeptId_IdProperty = V_BD_SALESMANType.RegisterSimpleProperty("DeptId_Id", typeof(Int64), null, false, new SimplePropertyAttribute() { Alias = "FDEPTID" });

            public static readonly DynamicProperty IdProperty = V_BD_SALESMANType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) { Alias = "FID" });

            public V_BD_SALESMAN(DynamicObject obj) : base(obj)
            {
            }

            /// <summary>
            /// A null object yields a null view rather than a view around null, so callers can
            /// still test a missing reference with == null.
            /// </summary>
            public static implicit operator SAL_DELIVERYNOTICE.V_BD_SALESMAN(DynamicObject obj)
            {
                if (obj == null)
                {
                    return null;
                }
                return new SAL_DELIVERYNOTICE.V_BD_SALESMAN(obj);
            }

            public DynamicObjectViewCollection<SAL_DELIVERYNOTICE.BD_SALESMANENTRY> BD_SALESMANENTRYList
            {
                // The first call wraps the collection stored in DataEntity and keeps that wrapper,
                // so every later call returns the same instance.
                get { return _BD_SALESMANENTRYList = _BD_SALESMANENTRYList ?? new DynamicObjectViewCollection<SAL_DELIVERYNOTICE.BD_SALESMANENTRY>((DynamicObjectCollection)BD_SALESMANENTRYListProperty.GetValue(DataEntity)); }
            }

            public SAL_DELIVERYNOTICE.BD_Department DeptId
            {
                // The returned DynamicObject becomes a BD_Department through that type's implicit
                // conversion from DynamicObject.
                get { return (DynamicObject)DeptIdProperty.GetValue(DataEntity); }
            }

            public Int64 DeptId_Id
            {
                // Unboxing to Int64 throws if the stored value is null or is a boxed type other
                // than Int64.
                get { return (Int64)(DeptId_IdProperty.GetValue(DataEntity)); }
            }

            public Int64 Id
            {
                // The same unboxing rule applies here to the value stored under the FID alias.
                get { return (Int64)(IdProperty.GetValue(DataEntity)); }
            }
        }

        /// <summary>
        /// Follows the same pattern as V_BD_SALESMAN, but with upper-case DEPTID names and no entry
        /// collection.
        /// </summary>
        public class V_BD_WAREHOUSEWORKERS : NameNumberView
        {
            /// <summary>
            /// 部门
            /// </summary>
            public static readonly DynamicProperty DEPTIDProperty = V_BD_WAREHOUSEWORKERSType.RegisterComplexProperty("DEPTID", BD_DepartmentType, false, new DbIgnoreAttribute());

            /// <summary>
            /// 部门_Id
            /// </summary>
            public static readonly DynamicProperty DEPTID_IdProperty = V_BD_WAREHOUSEWORKERSType.RegisterSimpleProperty("DEPTID_Id", typeof(Int64), null, false, new SimplePropertyAttribute() { Alias = "FDEPTID" });

            public static readonly DynamicProperty IdProperty = V_BD_WAREHOUSEWORKERSType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) { Alias = "FID" });

            public V_BD_WAREHOUSEWORKERS(DynamicObject obj) : base(obj)
            {
            }

            /// <summary>
            /// As with the salesman view, a null object maps to a null view.
            /// </summary>
            public static implicit operator SAL_DELIVERYNOTICE.V_BD_WAREHOUSEWORKERS(DynamicObject obj)
            {
                if (obj == null)
                {
                    return null;
                }
                return new SAL_DELIVERYNOTICE.V_BD_WAREHOUSEWORKERS(obj);
            }

            public SAL_DELIVERYNOTICE.BD_Department DEPTID
            {
                get { return (DynamicObject)DEPTIDProperty.GetValue(DataEntity); }
            }

            public Int64 DEPTID_Id
            {
                // Throws, as in the salesman view, if the stored department key is null or is not
                // a boxed Int64.
                get { return (Int64)(DEPTID_IdProperty.GetValue(DataEntity)); }
            }

            public Int64 Id
            {
                get { return (Int64)(IdProperty.GetValue(DataEntity)); }
            }
        }
    }
}

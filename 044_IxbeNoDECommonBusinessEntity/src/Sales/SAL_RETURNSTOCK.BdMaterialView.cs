/*
 * Wraps a material record held as a DynamicObject in a read-only view whose only member is its
 * Int64 key, bound to the FMATERIALID column, and lets a record be cast straight to this view.
 */
using System;
using System.Xml.Serialization;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Util;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
	public partial class SAL_RETURNSTOCK : IdView
	{
		/// <summary>
		/// DynamicObjectType:BD_MATERIAL
		/// </summary>
		public class BD_MATERIAL : NameNumberMasterIdView
		{
			/// <summary>
			/// Read-only view of a material record keyed by FMATERIALID.
			/// </summary>
			public BD_MATERIAL(DynamicObject obj) : base(obj) { }
			/// <summary>
			/// A null record converts to a null view rather than a view with no DataEntity, and
			/// each non-null conversion builds a new wrapper.
			/// </summary>
			public static implicit operator SAL_RETURNSTOCK.BD_MATERIAL(DynamicObject obj)
			{
				 return  obj == null ? null : new SAL_RETURNSTOCK.BD_MATERIAL(obj);
			}
			
            
           	/// <summary>
           	/// Primary key property; the alias FMATERIALID is the column it binds to.
           	/// </summary>
           	public static readonly DynamicProperty IdProperty = SAL_RETURNSTOCK.BD_MATERIALType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true){Alias = "FMATERIALID"});
        
			
			public Int64 Id
			{
			    // Unboxing to Int64 throws if nothing is stored or the box holds another numeric
			    // type such as int.
			    get{ return (Int64)IdProperty.GetValue(this.DataEntity);}
			}
		}
		
	}
}

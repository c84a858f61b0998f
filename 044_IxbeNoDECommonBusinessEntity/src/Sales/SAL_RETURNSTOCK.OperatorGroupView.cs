/*
 * Wraps a BD_OperatorGroup DynamicObject in a typed view that adds a read-only Int64 Id. Unlike
 * most sibling views, it derives from NameNumberView rather than NameNumberMasterIdView.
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
		/// DynamicObjectType:BD_OperatorGroup
		/// </summary>
		public class BD_OperatorGroup : NameNumberView
		{
			public BD_OperatorGroup(DynamicObject obj) : base(obj) { }
			/// <summary>
			/// Null becomes null. Otherwise a new view is created around the same object on each
			/// conversion.
			/// </summary>
			public static implicit operator SAL_RETURNSTOCK.BD_OperatorGroup(DynamicObject obj)
			{
				 return  obj == null ? null : new SAL_RETURNSTOCK.BD_OperatorGroup(obj);
			}
			
            
           	/// <summary>
           	/// The key is aliased FEntryId here, not FID. Static initialization registers it once.
           	/// </summary>
           	public static readonly DynamicProperty IdProperty = SAL_RETURNSTOCK.BD_OperatorGroupType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true){Alias = "FEntryId"});
        
			
			public Int64 Id
			{
			    // The cast unboxes, so the stored value must be a boxed Int64. There is no setter.
			    get{ return (Int64)IdProperty.GetValue(this.DataEntity);}
			}
		}
		
	}
}

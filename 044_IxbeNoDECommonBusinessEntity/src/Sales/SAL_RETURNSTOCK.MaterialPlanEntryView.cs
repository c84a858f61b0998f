/*
 * Provides a read-only typed view over a BD_MaterialPlanEntry DynamicObject. It exposes PlanBOMId,
 * a DbIgnore complex reference into ENG_BOMType, and PlanBOMId_Id, its Int64 key stored under
 * FPLANBOMID. Both getters read through static DynamicProperty fields from the wrapped DataEntity.
 * Neither property has a setter.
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
		/// DynamicObjectType:BD_MaterialPlanEntry
		/// </summary>
		public class BD_MaterialPlanEntry : IdView
		{
        	
    		/// <summary>
    		/// Marked DbIgnore, so the stored form of this reference is the PlanBOMId_Id key beside
    		/// it.
    		/// </summary>
    		public static readonly DynamicProperty PlanBOMIdProperty = SAL_RETURNSTOCK.BD_MaterialPlanEntryType.RegisterComplexProperty("PlanBOMId", SAL_RETURNSTOCK.ENG_BOMType, false, new DbIgnoreAttribute());
        	
    	    
    	    public static readonly DynamicProperty PlanBOMId_IdProperty = SAL_RETURNSTOCK.BD_MaterialPlanEntryType.RegisterSimpleProperty("PlanBOMId_Id", typeof(Int64), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(){Alias = "FPLANBOMID"});
        
        
			public BD_MaterialPlanEntry(DynamicObject obj) : base(obj) { }
			/// <summary>
			/// Null in gives null out. Every other object is wrapped in a new view.
			/// </summary>
			public static implicit operator SAL_RETURNSTOCK.BD_MaterialPlanEntry(DynamicObject obj)
			{
				 return  obj == null ? null : new SAL_RETURNSTOCK.BD_MaterialPlanEntry(obj);
			}
			
			public SAL_RETURNSTOCK.ENG_BOM PlanBOMId
			{
			    // Casting the returned object to DynamicObject first is what lets the conversion
			    // to ENG_BOM apply.
			    get{ return ( SAL_RETURNSTOCK.ENG_BOM)(DynamicObject)PlanBOMIdProperty.GetValue(this.DataEntity);}
			}
			
			public Int64 PlanBOMId_Id
			{
			    // Unboxes the key. The stored value must be a boxed Int64.
			    get{ return (Int64)PlanBOMId_IdProperty.GetValue(this.DataEntity);}
			}
		}
		
	}
}

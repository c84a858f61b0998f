/*
 * Provides a typed view over a BD_FLEXVALUESDETAIL DynamicObject with three slots. F10001 is a
 * complex reference into FLEXVALUESENTRYType, marked DbIgnore. F10001_Id is the Int64 key stored
 * under FF10001. OPCODE is a string. Every accessor reads and writes through its static
 * DynamicProperty on the wrapped DataEntity.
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
		/// DynamicObjectType:BD_FLEXVALUESDETAIL
		/// </summary>
		public class BD_FLEXVALUESDETAIL : IdView
		{
        	
    		/// <summary>
    		/// DbIgnore means this reference is not stored itself. The paired F10001_Id slot
    		/// carries the stored key.
    		/// </summary>
    		public static readonly DynamicProperty F10001Property = SAL_RETURNSTOCK.BD_FLEXVALUESDETAILType.RegisterComplexProperty("F10001", SAL_RETURNSTOCK.FLEXVALUESENTRYType, false, new DbIgnoreAttribute());
        	
    	    
    	    public static readonly DynamicProperty F10001_IdProperty = SAL_RETURNSTOCK.BD_FLEXVALUESDETAILType.RegisterSimpleProperty("F10001_Id", typeof(Int64), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(){Alias = "FF10001"});
            
    	    
    	    public static readonly DynamicProperty OPCODEProperty = SAL_RETURNSTOCK.BD_FLEXVALUESDETAILType.RegisterSimpleProperty("OPCODE", typeof(string), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(){Alias = "FOPCODE"});
		
		
			public BD_FLEXVALUESDETAIL(DynamicObject obj) : base(obj) { }
			/// <summary>
			/// Besides the bare object, this constructor also accepts a form model and hands it to
			/// the base view.
			/// </summary>
			public BD_FLEXVALUESDETAIL(IDynamicFormModel model, DynamicObject dataEntity):base(model, dataEntity){}
			/// <summary>
			/// Null stays null. Otherwise each conversion builds a new view around the same object.
			/// </summary>
			public static implicit operator SAL_RETURNSTOCK.BD_FLEXVALUESDETAIL(DynamicObject obj)
			{
				 return  obj == null ? null : new SAL_RETURNSTOCK.BD_FLEXVALUESDETAIL(obj);
			}
			
			public SAL_RETURNSTOCK.FLEXVALUESENTRY F10001
			{
			    // GetValue returns object. Casting to DynamicObject first is what lets the
			    // conversion to FLEXVALUESENTRY apply.
			    get{ return ( SAL_RETURNSTOCK.FLEXVALUESENTRY)(DynamicObject)F10001Property.GetValue(this.DataEntity);}
			    // A null value stores null. Otherwise the wrapper is cast to DynamicObjectView and
			    // its underlying DataEntity is stored, not the wrapper. Only F10001Property is
			    // written here.
			    set{ F10001Property.SetValue(this.DataEntity, value==null?null:((Kingdee.BOS.Orm.DataEntity.DynamicObjectView)value).DataEntity);}
			}
			
			public Int64 F10001_Id
			{
			    get{ return (Int64)F10001_IdProperty.GetValue(this.DataEntity);}
			    set{ F10001_IdProperty.SetValue(this.DataEntity, value);}
			}
			
			public string OPCODE
			{
			    get{ return (string)OPCODEProperty.GetValue(this.DataEntity);}
			    set{ OPCODEProperty.SetValue(this.DataEntity, value);}
			}
		}
		
	}
}

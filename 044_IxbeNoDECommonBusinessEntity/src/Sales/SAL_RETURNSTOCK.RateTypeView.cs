/*
 * Wraps a BD_RATETYPE DynamicObject in a typed view with three read-only Int64 members: Digits, Id
 * and ReverseDigits. Each static DynamicProperty is registered once on BD_RATETYPEType, in
 * declaration order. Each getter reads its slot from the wrapped DataEntity. A DynamicObject
 * converts implicitly into the view.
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
		/// DynamicObjectType:BD_RATETYPE
		/// </summary>
		public class BD_RATETYPE : NameNumberMasterIdView
		{
			public BD_RATETYPE(DynamicObject obj) : base(obj) { }
			/// <summary>
			/// Null yields null. Any other object is wrapped in a new view per conversion.
			/// </summary>
			public static implicit operator SAL_RETURNSTOCK.BD_RATETYPE(DynamicObject obj)
			{
				 return  obj == null ? null : new SAL_RETURNSTOCK.BD_RATETYPE(obj);
			}
			
            
           	/// <summary>
           	/// Digits is a plain Int64 slot stored under FDIGITS and registered with the
           	/// parameterless attribute.
           	/// </summary>
           	public static readonly DynamicProperty DigitsProperty = SAL_RETURNSTOCK.BD_RATETYPEType.RegisterSimpleProperty("Digits", typeof(Int64), null, false, new SimplePropertyAttribute(){Alias = "FDIGITS"});
                   
           	/// <summary>
           	/// Id is the only property here registered with SimplePropertyAttribute(true). Its
           	/// stored field is FRATETYPEID.
           	/// </summary>
           	public static readonly DynamicProperty IdProperty = SAL_RETURNSTOCK.BD_RATETYPEType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true){Alias = "FRATETYPEID"});
                   
           	/// <summary>
           	/// Same shape as Digits, stored under FREVERSEDIGITS.
           	/// </summary>
           	public static readonly DynamicProperty ReverseDigitsProperty = SAL_RETURNSTOCK.BD_RATETYPEType.RegisterSimpleProperty("ReverseDigits", typeof(Int64), null, false, new SimplePropertyAttribute(){Alias = "FREVERSEDIGITS"});
        
			
			/// <summary>
			/// All three getters unbox, so each slot must hold a boxed Int64. None of them has a
			/// setter.
			/// </summary>
			public Int64 Digits
			{
			    get{ return (Int64)DigitsProperty.GetValue(this.DataEntity);}
			}
			public Int64 Id
			{
			    get{ return (Int64)IdProperty.GetValue(this.DataEntity);}
			}
			public Int64 ReverseDigits
			{
			    get{ return (Int64)ReverseDigitsProperty.GetValue(this.DataEntity);}
			}
		}
		
	}
}

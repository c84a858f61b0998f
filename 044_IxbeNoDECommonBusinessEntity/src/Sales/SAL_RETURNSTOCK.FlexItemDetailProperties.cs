/*
 * Declares the properties of the BD_FLEXSITEMDETAILV type and gives typed access to two of them
 * over the wrapped DataEntity. Most slots come in pairs. One is a complex property that points at
 * another shared type and is marked DbIgnore. The other is a simple _Id property whose alias, such
 * as FF10001, names the stored field. F10006 and OPCODE have no complex partner. In this part of
 * the partial class, only F10011_Id and OPCODE get typed accessors. The other slots are read and
 * written through their DynamicProperty fields with GetValue and SetValue on DataEntity.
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
		/// DynamicObjectType:BD_FLEXSITEMDETAILV
		/// </summary>
		public partial class BD_FLEXSITEMDETAILV : IdView
		{
    		/// <summary>
    		/// The complex F10001 reference is marked DbIgnore, so its stored form is the paired
    		/// F10001_Id slot with the alias FF10001. That slot holds an Int64 key into
    		/// BD_CUSTOMERType.
    		/// </summary>
    		public static readonly DynamicProperty F10001Property = SAL_RETURNSTOCK.BD_FLEXSITEMDETAILVType.RegisterComplexProperty("F10001", SAL_RETURNSTOCK.BD_CUSTOMERType, false, new DbIgnoreAttribute());
    	    public static readonly DynamicProperty F10001_IdProperty = SAL_RETURNSTOCK.BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("F10001_Id", typeof(Int64), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(){Alias = "FF10001"});
    	    /// <summary>
    	    /// Same pairing as F10001, but the reference resolves against SupplierType and the key
    	    /// is stored under FF10002.
    	    /// </summary>
    	    public static readonly DynamicProperty F10002Property = SAL_RETURNSTOCK.BD_FLEXSITEMDETAILVType.RegisterComplexProperty("F10002", SAL_RETURNSTOCK.SupplierType, false, new DbIgnoreAttribute());
    	    public static readonly DynamicProperty F10002_IdProperty = SAL_RETURNSTOCK.BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("F10002_Id", typeof(Int64), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(){Alias = "FF10002"});
    	    public static readonly DynamicProperty F10004Property = SAL_RETURNSTOCK.BD_FLEXSITEMDETAILVType.RegisterComplexProperty("F10004", SAL_RETURNSTOCK.ASSISTANTDATAENTRYType, false, new DbIgnoreAttribute());
    	    /// <summary>
    	    /// Unlike the other key slots, F10004_Id and F10005_Id are typed string, because both
    	    /// point at ASSISTANTDATAENTRYType. Any value passed to SetValue for them must
    	    /// therefore be a string, not an Int64.
    	    /// </summary>
    	    public static readonly DynamicProperty F10004_IdProperty = SAL_RETURNSTOCK.BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("F10004_Id", typeof(string), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(){Alias = "FF10004"});
    	    public static readonly DynamicProperty F10005Property = SAL_RETURNSTOCK.BD_FLEXSITEMDETAILVType.RegisterComplexProperty("F10005", SAL_RETURNSTOCK.ASSISTANTDATAENTRYType, false, new DbIgnoreAttribute());
    	    public static readonly DynamicProperty F10005_IdProperty = SAL_RETURNSTOCK.BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("F10005_Id", typeof(string), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(){Alias = "FF10005"});
    	    /// <summary>
    	    /// F10006 is a plain Int64 stored under FF10006, with no complex reference beside it.
    	    /// </summary>
    	    public static readonly DynamicProperty F10006Property = SAL_RETURNSTOCK.BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("F10006", typeof(Int64), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(){Alias = "FF10006"});
    	    public static readonly DynamicProperty F10007Property = SAL_RETURNSTOCK.BD_FLEXSITEMDETAILVType.RegisterComplexProperty("F10007", SAL_RETURNSTOCK.ORMBD_ACCOUNType, false, new DbIgnoreAttribute());
    	    public static readonly DynamicProperty F10007_IdProperty = SAL_RETURNSTOCK.BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("F10007_Id", typeof(Int64), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(){Alias = "FF10007"});
    	    /// <summary>
    	    /// The F10009 and F10011 pairs follow the same pattern, targeting AccountBookType and
    	    /// BD_AccountGroupType with Int64 keys.
    	    /// </summary>
    	    public static readonly DynamicProperty F10009Property = SAL_RETURNSTOCK.BD_FLEXSITEMDETAILVType.RegisterComplexProperty("F10009", SAL_RETURNSTOCK.AccountBookType, false, new DbIgnoreAttribute());
    	    public static readonly DynamicProperty F10009_IdProperty = SAL_RETURNSTOCK.BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("F10009_Id", typeof(Int64), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(){Alias = "FF10009"});
    	    public static readonly DynamicProperty F10011Property = SAL_RETURNSTOCK.BD_FLEXSITEMDETAILVType.RegisterComplexProperty("F10011", SAL_RETURNSTOCK.BD_AccountGroupType, false, new DbIgnoreAttribute());
    	    public static readonly DynamicProperty F10011_IdProperty = SAL_RETURNSTOCK.BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("F10011_Id", typeof(Int64), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(){Alias = "FF10011"});
    	    /// <summary>
    	    /// OPCODE is a free string slot stored under FOPCODE. It is not tied to any referenced
    	    /// type.
    	    /// </summary>
    	    public static readonly DynamicProperty OPCODEProperty = SAL_RETURNSTOCK.BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("OPCODE", typeof(string), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(){Alias = "FOPCODE"});

			/// <summary>
			/// Exposes the key half of the F10011 pair. Reading or writing it does not touch the
			/// complex F10011 slot.
			/// </summary>
			public Int64 F10011_Id
			{
			    // The cast unboxes, so the slot must hold a boxed Int64 when this getter is read.
			    get{ return (Int64)F10011_IdProperty.GetValue(this.DataEntity);}
			    set{ F10011_IdProperty.SetValue(this.DataEntity, value);}
			}
			
			/// <summary>
			/// A plain pass-through to OPCODEProperty. Null is stored and returned as is.
			/// </summary>
			public string OPCODE
			{
			    get{ return (string)OPCODEProperty.GetValue(this.DataEntity);}
			    set{ OPCODEProperty.SetValue(this.DataEntity, value);}
			}
		}
		
	}
}

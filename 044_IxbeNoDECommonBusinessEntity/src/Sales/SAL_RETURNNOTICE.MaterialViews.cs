/*
 * Defines read-only typed views, nested in SAL_RETURNNOTICE, over DynamicObject records for a
 * material and its MaterialBase, MaterialInvPty, MaterialSale and MaterialStock rows. Each view
 * wraps one DynamicObject, given to its constructor or produced by an implicit conversion. Every
 * getter reads DataEntity through a static DynamicProperty registered once against the matching
 * type descriptor. MATERIAL exposes five row sets as lazily cached view collections, four of whose
 * element types are declared here. Reference fields pair an object-valued property marked DbIgnore
 * with a separately registered _Id property that carries the column alias, and no property has a
 * setter.
 */
using System;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
	public partial class SAL_RETURNNOTICE : IdView
	{
		#region MATERIAL
		/// <summary>
		/// MATERIAL
		/// </summary>
		public class MATERIAL : NameNumberMasterIdView
		{
			#region MATERIAL(DynamicObject obj)
			/// <summary>
			/// Passes the given DynamicObject to the NameNumberMasterIdView base. Nothing here
			/// checks it for null, so a null passed directly reaches the base unchanged.
			/// </summary>
			public MATERIAL(DynamicObject obj) : base(obj)
			{
			}
			#endregion

			#region DynamicObject convert to MATERIAL
			/// <summary>
			///  DynamicObject convert to MATERIAL.
			/// </summary>
			/// <param name="obj">DynamicObject Object.</param>
			/// <returns>MATERIAL Object.</returns>
			public static implicit operator MATERIAL(DynamicObject obj)
			{
				// A null source yields a null view instead of a wrapper around null. Code that
				// assigns a possibly missing DynamicObject to a MATERIAL variable must therefore
				// still test the result for null.
				if(obj!=null)
				{
					// Each conversion builds a new wrapper. Two conversions of the same
					// DynamicObject give distinct MATERIAL instances that both wrap that same
					// object.
					return new MATERIAL(obj);
				}
				return null;
			}
			#endregion

			#region BD_MaterialPlanEntryList
			/// <summary>
			/// 物料供应
			/// </summary>
			public static readonly DynamicProperty BD_MaterialPlanEntryListProperty=MATERIALType.RegisterCollectionProperty("BD_MaterialPlanEntry",BD_MaterialPlanEntryType,null);

			/// <summary>
			/// Cache for the wrapper built on the first read of BD_MaterialPlanEntryList. It stays
			/// null until then and belongs to this view instance alone.
			/// </summary>
			DynamicObjectViewCollection<BD_MaterialPlanEntry> _BD_MaterialPlanEntryList;
			/// <summary>
			/// 物料供应
			/// </summary>
			public  DynamicObjectViewCollection<BD_MaterialPlanEntry> BD_MaterialPlanEntryList
			{
				get
				{
					 // Example: the first read finds the cache null, casts the stored value to
					 // DynamicObjectCollection and wraps it. A second read returns that same
					 // wrapper without calling GetValue again, so the wrapper stays tied to the
					 // collection object fetched on the first read. If the stored value is some
					 // other type, the cast throws.
					 _BD_MaterialPlanEntryList=_BD_MaterialPlanEntryList ?? new DynamicObjectViewCollection<BD_MaterialPlanEntry>((DynamicObjectCollection)BD_MaterialPlanEntryListProperty.GetValue(this.DataEntity));
					 return _BD_MaterialPlanEntryList;
				}
			}
			#endregion

			#region Id
			/// <summary>
			/// 物料内码
			/// </summary>
			public static readonly DynamicProperty IdProperty=MATERIALType.RegisterSimpleProperty("Id",typeof(long),null,false,new SimplePropertyAttribute(true){Alias="FMATERIALID"});
			/// <summary>
			/// 物料内码
			/// </summary>
			public  long Id
			{
				get
				{
					// Unboxing cast: the stored value must be a boxed long. Unboxing null throws
					// NullReferenceException, and a boxed int throws InvalidCastException.
					return (long)@IdProperty.GetValue(this.DataEntity);
				}
			}
			#endregion

			#region MaterialBaseList
			/// <summary>
			/// 基本
			/// </summary>
			public static readonly DynamicProperty MaterialBaseListProperty=MATERIALType.RegisterCollectionProperty("MaterialBase",MaterialBaseType,null);

			/// <summary>
			/// Per-instance cache for the MaterialBase collection view, filled by the getter below
			/// with the same lazy pattern as BD_MaterialPlanEntryList.
			/// </summary>
			DynamicObjectViewCollection<MaterialBase> _MaterialBaseList;
			/// <summary>
			/// 基本
			/// </summary>
			public  DynamicObjectViewCollection<MaterialBase> MaterialBaseList
			{
				get
				{
					 // The assignment runs on every read. After the first read it simply stores
					 // the existing wrapper back into the field.
					 _MaterialBaseList=_MaterialBaseList ?? new DynamicObjectViewCollection<MaterialBase>((DynamicObjectCollection)MaterialBaseListProperty.GetValue(this.DataEntity));
					 return _MaterialBaseList;
				}
			}
			#endregion

			#region MaterialInvPtyList
			/// <summary>
			/// 存货类别
			/// </summary>
			public static readonly DynamicProperty MaterialInvPtyListProperty=MATERIALType.RegisterCollectionProperty("MaterialInvPty",MaterialInvPtyType,null);

			/// <summary>
			/// Caches the MaterialInvPty collection view. Like the other cached lists in MATERIAL,
			/// it is never cleared or reset in this class.
			/// </summary>
			DynamicObjectViewCollection<MaterialInvPty> _MaterialInvPtyList;
			/// <summary>
			/// 存货类别
			/// </summary>
			public  DynamicObjectViewCollection<MaterialInvPty> MaterialInvPtyList
			{
				get
				{
					 _MaterialInvPtyList=_MaterialInvPtyList ?? new DynamicObjectViewCollection<MaterialInvPty>((DynamicObjectCollection)MaterialInvPtyListProperty.GetValue(this.DataEntity));
					 return _MaterialInvPtyList;
				}
			}
			#endregion

			#region MaterialSaleList
			/// <summary>
			/// 销售
			/// </summary>
			public static readonly DynamicProperty MaterialSaleListProperty=MATERIALType.RegisterCollectionProperty("MaterialSale",MaterialSaleType,null);

			/// <summary>
			/// Cache for the MaterialSale rows. Because it is an instance field, each MATERIAL
			/// wrapper builds its own collection view, even over the same DynamicObject.
			/// </summary>
			DynamicObjectViewCollection<MaterialSale> _MaterialSaleList;
			/// <summary>
			/// 销售
			/// </summary>
			public  DynamicObjectViewCollection<MaterialSale> MaterialSaleList
			{
				get
				{
					 _MaterialSaleList=_MaterialSaleList ?? new DynamicObjectViewCollection<MaterialSale>((DynamicObjectCollection)MaterialSaleListProperty.GetValue(this.DataEntity));
					 return _MaterialSaleList;
				}
			}
			#endregion

			#region MaterialStockList
			/// <summary>
			/// 库存
			/// </summary>
			public static readonly DynamicProperty MaterialStockListProperty=MATERIALType.RegisterCollectionProperty("MaterialStock",MaterialStockType,null);

			/// <summary>
			/// Caches the MaterialStock collection view read through MaterialStockListProperty,
			/// with one wrapper per MATERIAL instance.
			/// </summary>
			DynamicObjectViewCollection<MaterialStock> _MaterialStockList;
			/// <summary>
			/// 库存
			/// </summary>
			public  DynamicObjectViewCollection<MaterialStock> MaterialStockList
			{
				get
				{
					 _MaterialStockList=_MaterialStockList ?? new DynamicObjectViewCollection<MaterialStock>((DynamicObjectCollection)MaterialStockListProperty.GetValue(this.DataEntity));
					 return _MaterialStockList;
				}
			}
			#endregion

			#region Specification
			/// <summary>
			/// 规格型号
			/// </summary>
			public static readonly DynamicProperty SpecificationProperty=MATERIALType.RegisterSimpleProperty("Specification",typeof(LocaleValue),null,false,new SimplePropertyAttribute(){Alias="FSPECIFICATION"},new DbIgnoreAttribute());
			/// <summary>
			/// 规格型号
			/// </summary>
			public  LocaleValue Specification
			{
				get
				{
					// Specification is registered with DbIgnoreAttribute and also given the
					// FSPECIFICATION alias. The getter returns the stored value cast to
					// LocaleValue, so the stored value must be a LocaleValue, not a plain string.
					return (LocaleValue)@SpecificationProperty.GetValue(this.DataEntity);
				}
			}
			#endregion
		}
		#endregion

		#region MaterialBase
		/// <summary>
		/// MaterialBase
		/// </summary>
		public class MaterialBase : IdView
		{
			#region MaterialBase(DynamicObject obj)
			/// <summary>
			/// Row view used as the element type of MATERIAL.MaterialBaseList. The object passed in
			/// is handed to the IdView base.
			/// </summary>
			public MaterialBase(DynamicObject obj) : base(obj)
			{
			}
			#endregion

			#region DynamicObject convert to MaterialBase
			/// <summary>
			///  DynamicObject convert to MaterialBase.
			/// </summary>
			/// <param name="obj">DynamicObject Object.</param>
			/// <returns>MaterialBase Object.</returns>
			public static implicit operator MaterialBase(DynamicObject obj)
			{
				// Same null rule as the other conversions: null in gives null out, and any other
				// input gives a fresh wrapper per call.
				if(obj!=null)
				{
					return new MaterialBase(obj);
				}
				return null;
			}
			#endregion

			#region BaseUnitId
			/// <summary>
			/// 基本单位
			/// </summary>
			public static readonly DynamicProperty BaseUnitIdProperty=MaterialBaseType.RegisterComplexProperty("BaseUnitId",BD_UNITType,false,new DbIgnoreAttribute());
			/// <summary>
			/// 基本单位
			/// </summary>
			public  BD_UNIT BaseUnitId
			{
				get
				{
					// The stored unit is fetched as an object, cast to DynamicObject and then
					// converted to BD_UNIT. BaseUnitIdProperty is DbIgnore, while BaseUnitId_Id
					// below carries the FBASEUNITID alias. The object and the long key come from
					// separately registered properties and are read independently; nothing here
					// keeps them consistent.
					return (BD_UNIT)(DynamicObject)@BaseUnitIdProperty.GetValue(this.DataEntity);
				}
			}
			#endregion

			#region BaseUnitId_Id
			/// <summary>
			/// 基本单位_Id
			/// </summary>
			public static readonly DynamicProperty BaseUnitId_IdProperty=MaterialBaseType.RegisterSimpleProperty("BaseUnitId_Id",typeof(long),null,false,new SimplePropertyAttribute(){Alias="FBASEUNITID"});
			/// <summary>
			/// 基本单位_Id
			/// </summary>
			public  long BaseUnitId_Id
			{
				get
				{
					// Returns the unit key as a long. As with Id, a null or non-long stored value
					// makes the unboxing cast throw.
					return (long)@BaseUnitId_IdProperty.GetValue(this.DataEntity);
				}
			}
			#endregion

			#region CategoryID
			/// <summary>
			/// 物料分组
			/// </summary>
			public static readonly DynamicProperty CategoryIDProperty=MaterialBaseType.RegisterComplexProperty("CategoryID",BD_MATERIALCATEGORYType,false,new DbIgnoreAttribute());
			/// <summary>
			/// 物料分组
			/// </summary>
			public  BD_MATERIALCATEGORY CategoryID
			{
				get
				{
					// Converts the category reference to a BD_MATERIALCATEGORY view. Its key is
					// read separately, from CategoryID_IdProperty.
					return (BD_MATERIALCATEGORY)(DynamicObject)@CategoryIDProperty.GetValue(this.DataEntity);
				}
			}
			#endregion

			#region CategoryID_Id
			/// <summary>
			/// 物料分组_Id
			/// </summary>
			public static readonly DynamicProperty CategoryID_IdProperty=MaterialBaseType.RegisterSimpleProperty("CategoryID_Id",typeof(long),null,false,new SimplePropertyAttribute(){Alias="FCATEGORYID"});
			/// <summary>
			/// 物料分组_Id
			/// </summary>
			public  long CategoryID_Id
			{
				get
				{
					return (long)@CategoryID_IdProperty.GetValue(this.DataEntity);
				}
			}
			#endregion

			#region ErpClsID
			/// <summary>
			/// ERP分类
			/// </summary>
			public static readonly DynamicProperty ErpClsIDProperty=MaterialBaseType.RegisterSimpleProperty("ErpClsID",typeof(string),null,false,new SimplePropertyAttribute(){Alias="FERPCLSID"});
			/// <summary>
			/// ERP分类
			/// </summary>
			public  string ErpClsID
			{
				get
				{
					// ErpClsID is stored as a string and returned unchanged. No mapping of its
					// codes happens in this view, and a null value comes back as null.
					return (string)@ErpClsIDProperty.GetValue(this.DataEntity);
				}
			}
			#endregion

			#region TaxType
			/// <summary>
			/// 增值税类型
			/// </summary>
			public static readonly DynamicProperty TaxTypeProperty=MaterialBaseType.RegisterComplexProperty("TaxType",BOS_ASSISTANTDATA_SELECTType,false,new DbIgnoreAttribute());
			/// <summary>
			/// 增值税类型
			/// </summary>
			public  BOS_ASSISTANTDATA_SELECT TaxType
			{
				get
				{
					// Unlike the unit and category references, TaxType pairs with a string key,
					// TaxType_Id, rather than a long.
					return (BOS_ASSISTANTDATA_SELECT)(DynamicObject)@TaxTypeProperty.GetValue(this.DataEntity);
				}
			}
			#endregion

			#region TaxType_Id
			/// <summary>
			/// 增值税类型_Id
			/// </summary>
			public static readonly DynamicProperty TaxType_IdProperty=MaterialBaseType.RegisterSimpleProperty("TaxType_Id",typeof(string),null,false,new SimplePropertyAttribute(){Alias="FTAXTYPE"});
			/// <summary>
			/// 增值税类型_Id
			/// </summary>
			public  string TaxType_Id
			{
				get
				{
					// Because TaxType_Id is a string, an absent key yields null here instead of
					// throwing, as the long _Id getters do.
					return (string)@TaxType_IdProperty.GetValue(this.DataEntity);
				}
			}
			#endregion
		}
		#endregion

		#region MaterialInvPty
		/// <summary>
		/// MaterialInvPty
		/// </summary>
		public class MaterialInvPty : IdView
		{
			#region MaterialInvPty(DynamicObject obj)
			/// <summary>
			/// Row view for MATERIAL.MaterialInvPtyList, exposing the InvPtyId reference, its long
			/// key and the IsEnable flag.
			/// </summary>
			public MaterialInvPty(DynamicObject obj) : base(obj)
			{
			}
			#endregion

			#region DynamicObject convert to MaterialInvPty
			/// <summary>
			///  DynamicObject convert to MaterialInvPty.
			/// </summary>
			/// <param name="obj">DynamicObject Object.</param>
			/// <returns>MaterialInvPty Object.</returns>
			public static implicit operator MaterialInvPty(DynamicObject obj)
			{
				if(obj!=null)
				{
					return new MaterialInvPty(obj);
				}
				return null;
			}
			#endregion

			#region InvPtyId
			/// <summary>
			/// 存货类别
			/// </summary>
			public static readonly DynamicProperty InvPtyIdProperty=MaterialInvPtyType.RegisterComplexProperty("InvPtyId",BD_InvPtyType,false,new DbIgnoreAttribute());
			/// <summary>
			/// 存货类别
			/// </summary>
			public  BD_InvPty InvPtyId
			{
				get
				{
					// Converts the stored DynamicObject to a BD_InvPty view through the same
					// two-step cast used for units.
					return (BD_InvPty)(DynamicObject)@InvPtyIdProperty.GetValue(this.DataEntity);
				}
			}
			#endregion

			#region InvPtyId_Id
			/// <summary>
			/// 存货类别_Id
			/// </summary>
			public static readonly DynamicProperty InvPtyId_IdProperty=MaterialInvPtyType.RegisterSimpleProperty("InvPtyId_Id",typeof(long),null,false,new SimplePropertyAttribute(){Alias="FINVPTYID"});
			/// <summary>
			/// 存货类别_Id
			/// </summary>
			public  long InvPtyId_Id
			{
				get
				{
					return (long)@InvPtyId_IdProperty.GetValue(this.DataEntity);
				}
			}
			#endregion

			#region IsEnable
			/// <summary>
			/// 启用
			/// </summary>
			public static readonly DynamicProperty IsEnableProperty=MaterialInvPtyType.RegisterSimpleProperty("IsEnable",typeof(bool),null,false,new SimplePropertyAttribute(){Alias="FISENABLE",DbType=System.Data.DbType.StringFixedLength});
			/// <summary>
			/// 启用
			/// </summary>
			public  bool IsEnable
			{
				get
				{
					// IsEnable is registered as bool, but its attribute declares DbType
					// StringFixedLength, so the database side holds a fixed-length string. The
					// cast here needs the value to be present already as a boxed bool, and it
					// throws on null.
					return (bool)@IsEnableProperty.GetValue(this.DataEntity);
				}
			}
			#endregion
		}
		#endregion

		#region MaterialSale
		/// <summary>
		/// MaterialSale
		/// </summary>
		public class MaterialSale : IdView
		{
			#region MaterialSale(DynamicObject obj)
			/// <summary>
			/// Row view for MATERIAL.MaterialSaleList, holding two unit references, each with its
			/// own long key.
			/// </summary>
			public MaterialSale(DynamicObject obj) : base(obj)
			{
			}
			#endregion

			#region DynamicObject convert to MaterialSale
			/// <summary>
			///  DynamicObject convert to MaterialSale.
			/// </summary>
			/// <param name="obj">DynamicObject Object.</param>
			/// <returns>MaterialSale Object.</returns>
			public static implicit operator MaterialSale(DynamicObject obj)
			{
				if(obj!=null)
				{
					return new MaterialSale(obj);
				}
				return null;
			}
			#endregion

			#region SalePriceUnitId
			/// <summary>
			/// 计价单位
			/// </summary>
			public static readonly DynamicProperty SalePriceUnitIdProperty=MaterialSaleType.RegisterComplexProperty("SalePriceUnitId",BD_UNITType,false,new DbIgnoreAttribute());
			/// <summary>
			/// 计价单位
			/// </summary>
			public  BD_UNIT SalePriceUnitId
			{
				get
				{
					// Reads the pricing unit reference. It can differ from SaleUnitId, since the
					// two come from distinct properties with distinct aliases.
					return (BD_UNIT)(DynamicObject)@SalePriceUnitIdProperty.GetValue(this.DataEntity);
				}
			}
			#endregion

			#region SalePriceUnitId_Id
			/// <summary>
			/// 计价单位_Id
			/// </summary>
			public static readonly DynamicProperty SalePriceUnitId_IdProperty=MaterialSaleType.RegisterSimpleProperty("SalePriceUnitId_Id",typeof(long),null,false,new SimplePropertyAttribute(){Alias="FSALEPRICEUNITID"});
			/// <summary>
			/// 计价单位_Id
			/// </summary>
			public  long SalePriceUnitId_Id
			{
				get
				{
					return (long)@SalePriceUnitId_IdProperty.GetValue(this.DataEntity);
				}
			}
			#endregion

			#region SaleUnitId
			/// <summary>
			/// 销售单位
			/// </summary>
			public static readonly DynamicProperty SaleUnitIdProperty=MaterialSaleType.RegisterComplexProperty("SaleUnitId",BD_UNITType,false,new DbIgnoreAttribute());
			/// <summary>
			/// 销售单位
			/// </summary>
			public  BD_UNIT SaleUnitId
			{
				get
				{
					return (BD_UNIT)(DynamicObject)@SaleUnitIdProperty.GetValue(this.DataEntity);
				}
			}
			#endregion

			#region SaleUnitId_Id
			/// <summary>
			/// 销售单位_Id
			/// </summary>
			public static readonly DynamicProperty SaleUnitId_IdProperty=MaterialSaleType.RegisterSimpleProperty("SaleUnitId_Id",typeof(long),null,false,new SimplePropertyAttribute(){Alias="FSALEUNITID"});
			/// <summary>
			/// 销售单位_Id
			/// </summary>
			public  long SaleUnitId_Id
			{
				get
				{
					return (long)@SaleUnitId_IdProperty.GetValue(this.DataEntity);
				}
			}
			#endregion
		}
		#endregion

		#region MaterialStock
		/// <summary>
		/// MaterialStock
		/// </summary>
		public partial class MaterialStock : IdView
		{
			#region MaterialStock(DynamicObject obj)
			/// <summary>
			/// Row view for MATERIAL.MaterialStockList, covering unit references, shelf-life values
			/// and stock flags.
			/// </summary>
			public MaterialStock(DynamicObject obj) : base(obj)
			{
			}
			#endregion

			#region DynamicObject convert to MaterialStock
			/// <summary>
			///  DynamicObject convert to MaterialStock.
			/// </summary>
			/// <param name="obj">DynamicObject Object.</param>
			/// <returns>MaterialStock Object.</returns>
			public static implicit operator MaterialStock(DynamicObject obj)
			{
				if(obj!=null)
				{
					return new MaterialStock(obj);
				}
				// A null DynamicObject returns null rather than a wrapper.
				return null;
			}
			#endregion

			#region AuxUnitID
			/// <summary>
			/// 辅助单位
			/// </summary>
			public static readonly DynamicProperty AuxUnitIDProperty=MaterialStockType.RegisterComplexProperty("AuxUnitID",BD_UNITType,false,new DbIgnoreAttribute());
			/// <summary>
			/// 辅助单位
			/// </summary>
			public  BD_UNIT AuxUnitID
			{
				get
				{
					// Auxiliary unit reference, read the same way as StoreUnitID. Both are
					// DbIgnore objects whose keys come from AuxUnitID_Id and StoreUnitID_Id.
					return (BD_UNIT)(DynamicObject)@AuxUnitIDProperty.GetValue(this.DataEntity);
				}
			}
			#endregion

			#region AuxUnitID_Id
			/// <summary>
			/// 辅助单位_Id
			/// </summary>
			public static readonly DynamicProperty AuxUnitID_IdProperty=MaterialStockType.RegisterSimpleProperty("AuxUnitID_Id",typeof(long),null,false,new SimplePropertyAttribute(){Alias="FAUXUNITID"});
			/// <summary>
			/// 辅助单位_Id
			/// </summary>
			public  long AuxUnitID_Id
			{
				get
				{
					return (long)@AuxUnitID_IdProperty.GetValue(this.DataEntity);
				}
			}
			#endregion

			#region ExpPeriod
			/// <summary>
			/// 保质期(天)
			/// </summary>
			public static readonly DynamicProperty ExpPeriodProperty=MaterialStockType.RegisterSimpleProperty("ExpPeriod",typeof(long),null,false,new SimplePropertyAttribute(){Alias="FEXPPERIOD"});
			/// <summary>
			/// 保质期(天)
			/// </summary>
			public  long ExpPeriod
			{
				get
				{
					// Returns the raw long ExpPeriod. Nothing here converts it or combines it with
					// ExpUnit.
					return (long)@ExpPeriodProperty.GetValue(this.DataEntity);
				}
			}
			#endregion

			#region ExpUnit
			/// <summary>
			/// 有效期单位
			/// </summary>
			public static readonly DynamicProperty ExpUnitProperty=MaterialStockType.RegisterSimpleProperty("ExpUnit",typeof(string),null,false,new SimplePropertyAttribute(){Alias="FEXPUNIT"});
			/// <summary>
			/// 有效期单位
			/// </summary>
			public  string ExpUnit
			{
				get
				{
					// ExpUnit is a plain string returned as stored. A null value is possible and
					// is not replaced by a default here.
					return (string)@ExpUnitProperty.GetValue(this.DataEntity);
				}
			}
			#endregion

			#region IsBatchManage
			/// <summary>
			/// 启用批次
			/// </summary>
			public static readonly DynamicProperty IsBatchManageProperty=MaterialStockType.RegisterSimpleProperty("IsBatchManage",typeof(bool),null,false,new SimplePropertyAttribute(){Alias="FISBATCHMANAGE",DbType=System.Data.DbType.StringFixedLength});
			/// <summary>
			/// 启用批次
			/// </summary>
			public  bool IsBatchManage
			{
				get
				{
					// On the database side this is a fixed-length string column; here it is a
					// bool. The unboxing cast requires a boxed bool and throws on null.
					return (bool)@IsBatchManageProperty.GetValue(this.DataEntity);
				}
			}
			#endregion

			#region IsExpParToFlot
			/// <summary>
			/// 入库超额允许上浮
			/// </summary>
			public static readonly DynamicProperty IsExpParToFlotProperty=MaterialStockType.RegisterSimpleProperty("IsExpParToFlot",typeof(bool),null,false,new SimplePropertyAttribute(){Alias="FISEXPPARTOFLOT",DbType=System.Data.DbType.StringFixedLength});
			/// <summary>
			/// 入库超额允许上浮
			/// </summary>
			public  bool IsExpParToFlot
			{
				get
				{
					return (bool)@IsExpParToFlotProperty.GetValue(this.DataEntity);
				}
			}
			#endregion

			#region IsKFPeriod
			/// <summary>
			/// 启用保质期管理
			/// </summary>
			public static readonly DynamicProperty IsKFPeriodProperty=MaterialStockType.RegisterSimpleProperty("IsKFPeriod",typeof(bool),null,false,new SimplePropertyAttribute(){Alias="FISKFPERIOD",DbType=System.Data.DbType.StringFixedLength});
			/// <summary>
			/// 启用保质期管理
			/// </summary>
			public  bool IsKFPeriod
			{
				get
				{
					// IsKFPeriod and ExpPeriod are separate values, and this view does not check
					// ExpPeriod against the flag.
					return (bool)@IsKFPeriodProperty.GetValue(this.DataEntity);
				}
			}
			#endregion

			#region StoreUnitID
			/// <summary>
			/// 库存单位
			/// </summary>
			public static readonly DynamicProperty StoreUnitIDProperty=MaterialStockType.RegisterComplexProperty("StoreUnitID",BD_UNITType,false,new DbIgnoreAttribute());
			/// <summary>
			/// 库存单位
			/// </summary>
			public  BD_UNIT StoreUnitID
			{
				get
				{
					// Stock unit reference, read through the two-step cast. StoreUnitID_Id below
					// is registered separately with the FSTOREUNITID alias.
					return (BD_UNIT)(DynamicObject)@StoreUnitIDProperty.GetValue(this.DataEntity);
				}
			}
			#endregion

			#region StoreUnitID_Id
			/// <summary>
			/// 库存单位_Id
			/// </summary>
			public static readonly DynamicProperty StoreUnitID_IdProperty=MaterialStockType.RegisterSimpleProperty("StoreUnitID_Id",typeof(long),null,false,new SimplePropertyAttribute(){Alias="FSTOREUNITID"});
			/// <summary>
			/// 库存单位_Id
			/// </summary>
			public  long StoreUnitID_Id
			{
				get
				{
					// As with every long getter in these views, a null stored value throws when
					// unboxed rather than yielding zero.
					return (long)@StoreUnitID_IdProperty.GetValue(this.DataEntity);
				}
			}
			#endregion
		}
		#endregion
	}
}

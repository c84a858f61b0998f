using System;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    /// <summary>
    /// 销售管理-销售订单-动态对象类
    /// </summary>
    public partial class SaleOrder : IdView
    {
        /// <summary>
        /// 销售管理-销售订单明细(动态对象类)
        /// </summary>
        public partial class SaleOrderEntry : IdView
        {
            #region 对象静态属性.

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata AllAmountProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "AllAmount",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FALLAMOUNT", TableGroup = "F" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata AllAmount_LCProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "AllAmount_LC",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FALLAMOUNT_LC", TableGroup = "F" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata AmountProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "Amount",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FAMOUNT", TableGroup = "F" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata Amount_LCProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "Amount_LC",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FAMOUNT_LC", TableGroup = "F" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static ComplexPropertyMetadata AuxPropIdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterComplexProperty(
                        "AuxPropId",
                        SaleOrder.BD_FLEXSITEMDETAILVType,
                        false
                        , new DbIgnoreAttribute()
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata AuxPropId_IdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "AuxPropId_Id",
                        typeof(long),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FAUXPROPID" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata BaseDeliJoinQtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "BaseDeliJoinQty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FBASEDELIJOINQTY", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata BaseDeliQtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "BaseDeliQty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FBASEDELIQTY", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata BaseInvoiceJoinQtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "BaseInvoiceJoinQty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FBASEINVOICEJOINQTY", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata BasePurJoinQtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "BasePurJoinQty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FBASEPURJOINQTY", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata BasePurOrderQtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "BasePurOrderQty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FBASEPURORDERQTY", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata BasePurReqQtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "BasePurReqQty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FBASEPURREQQTY", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata BaseReturnQtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "BaseReturnQty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FBASERETURNQTY", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata BaseRNoticeQtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "BaseRNoticeQty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FBASERNOTICEQTY", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata BaseStockOutQtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "BaseStockOutQty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FBASESTOCKOUTQTY", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static ComplexPropertyMetadata BaseUnitIdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterComplexProperty(
                        "BaseUnitId",
                        SaleOrder.UNITType,
                        false
                        , new DbIgnoreAttribute()
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata BaseUnitId_IdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "BaseUnitId_Id",
                        typeof(long),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FBASEUNITID" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata BaseUnitQtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "BaseUnitQty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FBASEUNITQTY" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata BefDisAllAmtProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "BefDisAllAmt",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FBEFDISALLAMT", TableGroup = "F" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata BefDisAmtProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "BefDisAmt",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FBEFDISAMT", TableGroup = "F" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static ComplexPropertyMetadata BomIdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterComplexProperty(
                        "BomId",
                        SaleOrder.ENG_BOMType,
                        false
                        , new DbIgnoreAttribute()
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata BomId_IdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "BomId_Id",
                        typeof(long),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FBOMID" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata ChangeFlagProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "ChangeFlag",
                        typeof(string),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FCHANGEFLAG" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata DeliJoinQtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "DeliJoinQty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FDELIJOINQTY", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata DeliQtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "DeliQty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FDELIQTY", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata DeliveryControlProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "DeliveryControl",
                        typeof(bool),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FDELIVERYCONTROL", DbType = System.Data.DbType.StringFixedLength, TableGroup = "D" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata DeliveryDateProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "DeliveryDate",
                        typeof(System.Nullable<System.DateTime>),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FDELIVERYDATE", TableGroup = "D" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata DeliveryMaxQtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "DeliveryMaxQty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FDELIVERYMAXQTY", TableGroup = "D" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata DeliveryMinQtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "DeliveryMinQty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FDELIVERYMINQTY", TableGroup = "D" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata DiscountProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "Discount",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FDISCOUNT", TableGroup = "F" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static CollectionPropertyMetadata Discount_DetailListProperty =
                    SaleOrder.SaleOrderEntryType.RegisterCollectionProperty("Discount_Detail", SaleOrder.FDiscount_DetailType
                         , null
                    );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata DiscountRateProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "DiscountRate",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FDISCOUNTRATE", TableGroup = "F" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata ExpiryDateProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "ExpiryDate",
                        typeof(System.Nullable<System.DateTime>),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FEXPIRYDATE" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata ExpPeriodProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "ExpPeriod",
                        typeof(long),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FEXPPERIOD" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata ExpUnitProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "ExpUnit",
                        typeof(string),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FEXPUNIT" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata FLOCKFLAGProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "FLOCKFLAG",
                        typeof(bool),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FLOCKFLAG", DbType = System.Data.DbType.StringFixedLength }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata FreezeDateProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "FreezeDate",
                        typeof(System.Nullable<System.DateTime>),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FFREEZEDATE" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static ComplexPropertyMetadata FreezerIdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterComplexProperty(
                        "FreezerId",
                        SaleOrder.UserType,
                        false
                        , new DbIgnoreAttribute()
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata FreezerId_IdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "FreezerId_Id",
                        typeof(long),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FFREEZERID" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static CollectionPropertyMetadata FSaleOrderEntry_LinkListProperty =
                    SaleOrder.SaleOrderEntryType.RegisterCollectionProperty("FSaleOrderEntry_Link", SaleOrder.FSaleOrderEntry_LinkType
                         , null
                    );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata InvoiceAmountProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "InvoiceAmount",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FINVOICEAMOUNT", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata InvoiceJoinQtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "InvoiceJoinQty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FINVOICEJOINQTY", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata InvoiceQtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "InvoiceQty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FINVOICEQTY", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata IsFreeProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "IsFree",
                        typeof(bool),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FISFREE", DbType = System.Data.DbType.StringFixedLength, TableGroup = "F" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata LimitDownPriceProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "LimitDownPrice",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FLIMITDOWNPRICE", TableGroup = "F" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata LOCKQTYProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "LOCKQTY",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FLOCKQTY" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static ComplexPropertyMetadata LotProperty =
                    SaleOrder.SaleOrderEntryType.RegisterComplexProperty(
                        "Lot",
                        SaleOrder.BD_LOTMASTERType,
                        false
                        , new DbIgnoreAttribute()
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata Lot_IdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "Lot_Id",
                        typeof(long),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FLOT" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata Lot_TextProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "Lot_Text",
                        typeof(string),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FLOT_Text" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static ComplexPropertyMetadata MapIdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterComplexProperty(
                        "MapId",
                        SaleOrder.SAL_CUSTMATERIALType,
                        false
                        , new DbIgnoreAttribute()
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata MapId_IdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "MapId_Id",
                        typeof(long),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FMAPID" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static ComplexPropertyMetadata MaterialIdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterComplexProperty(
                        "MaterialId",
                        SaleOrder.MATERIALType,
                        false
                        , new DbIgnoreAttribute()
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata MaterialId_IdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "MaterialId_Id",
                        typeof(long),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FMATERIALID" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata MrpCloseStatusProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "MrpCloseStatus",
                        typeof(string),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FMRPCLOSESTATUS" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata MrpFreezeStatusProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "MrpFreezeStatus",
                        typeof(string),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FMRPFREEZESTATUS" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata MrpTerminateStatusProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "MrpTerminateStatus",
                        typeof(string),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FMRPTERMINATESTATUS" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata NoteProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "Note",
                        typeof(string),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FNOTE" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static CollectionPropertyMetadata OrderEntryPlanListProperty =
                    SaleOrder.SaleOrderEntryType.RegisterCollectionProperty("OrderEntryPlan", SaleOrder.OrderEntryPlanType
                         , null
                    );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static ComplexPropertyMetadata OwnerIdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterComplexProperty(
                        "OwnerId",
                        SaleOrder.ItemType,
                        false
                        , new DbIgnoreAttribute()
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata OwnerId_IdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "OwnerId_Id",
                        typeof(long),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FOWNERID" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata OwnerTypeIdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "OwnerTypeId",
                        typeof(string),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FOWNERTYPEID" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata PlanDeliveryDateProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "PlanDeliveryDate",
                        typeof(System.Nullable<System.DateTime>),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FPLANDELIVERYDATE", TableGroup = "D" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata PriceProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "Price",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FPRICE", TableGroup = "F" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata PriceCoefficientProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "PriceCoefficient",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FPRICECOEFFICIENT", TableGroup = "F" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static ComplexPropertyMetadata PriceUnitIdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterComplexProperty(
                        "PriceUnitId",
                        SaleOrder.UNITType,
                        false
                        , new DbIgnoreAttribute()
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata PriceUnitId_IdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "PriceUnitId_Id",
                        typeof(long),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FPRICEUNITID", TableGroup = "F" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata PriceUnitQtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "PriceUnitQty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FPRICEUNITQTY", TableGroup = "F" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata ProduceDateProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "ProduceDate",
                        typeof(System.Nullable<System.DateTime>),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FPRODUCEDATE" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata PurJoinQtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "PurJoinQty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FPURJOINQTY", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata PurOrderQtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "PurOrderQty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FPURORDERQTY", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata PurReqQtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "PurReqQty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FPURREQQTY", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata QtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "Qty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FQTY" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static ComplexPropertyMetadata ReceiptOrgIdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterComplexProperty(
                        "ReceiptOrgId",
                        SaleOrder.OrganizationType,
                        false
                        , new DbIgnoreAttribute()
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata ReceiptOrgId_IdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "ReceiptOrgId_Id",
                        typeof(long),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FRECEIPTORGID", TableGroup = "F" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata ReceiveAmountProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "ReceiveAmount",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FRECEIVEAMOUNT", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata RemainDeliQtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "RemainDeliQty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FREMAINDELIQTY", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata RemainOutQtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "RemainOutQty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FREMAINOUTQTY", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata ReturnQtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "ReturnQty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FRETURNQTY", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata RNoticeQtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "RNoticeQty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FRNOTICEQTY", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static CollectionPropertyMetadata SAL_ORDERENTRYTAXListProperty =
                    SaleOrder.SaleOrderEntryType.RegisterCollectionProperty("SAL_ORDERENTRYTAX", SaleOrder.SAL_ORDERENTRYTAXType
                         , null
                    );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata SeqProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "Seq",
                        typeof(int),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FSeq" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static ComplexPropertyMetadata SettleOrgIdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterComplexProperty(
                        "SettleOrgId",
                        SaleOrder.OrganizationType,
                        false
                        , new DbIgnoreAttribute()
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata SettleOrgId_IdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "SettleOrgId_Id",
                        typeof(long),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FSETTLEORGID", TableGroup = "F" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata SrcBillIdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "SrcBillId",
                        typeof(string),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FSRCBILLID", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata SrcBillNoProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "SrcBillNo",
                        typeof(string),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FSRCBILLNO", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static ComplexPropertyMetadata SrcBillTypeIdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterComplexProperty(
                        "SrcBillTypeId",
                        SaleOrder.ObjectTypeType,
                        false
                        , new DbIgnoreAttribute()
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata SrcBillTypeId_IdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "SrcBillTypeId_Id",
                        typeof(string),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FSRCBILLTYPEID", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static ComplexPropertyMetadata StockOrgIdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterComplexProperty(
                        "StockOrgId",
                        SaleOrder.OrganizationType,
                        false
                        , new DbIgnoreAttribute()
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata StockOrgId_IdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "StockOrgId_Id",
                        typeof(long),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FSTOCKORGID" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata StockOutQtyProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "StockOutQty",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FSTOCKOUTQTY", TableGroup = "R" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata SysPriceProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "SysPrice",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FSYSPRICE", TableGroup = "F" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata TaxAmountProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "TaxAmount",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FTAXAMOUNT", TableGroup = "F" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata TaxAmount_LCProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "TaxAmount_LC",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FTAXAMOUNT_LC", TableGroup = "F" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static ComplexPropertyMetadata TaxCombinationProperty =
                    SaleOrder.SaleOrderEntryType.RegisterComplexProperty(
                        "TaxCombination",
                        SaleOrder.BD_TAXMIXType,
                        false
                        , new DbIgnoreAttribute()
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata TaxCombination_IdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "TaxCombination_Id",
                        typeof(long),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FTAXCOMBINATION", TableGroup = "F" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata TaxNetPriceProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "TaxNetPrice",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FTAXNETPRICE", TableGroup = "F" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata TaxPriceProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "TaxPrice",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FTAXPRICE", TableGroup = "F" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata TaxRateProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "TaxRate",
                        typeof(decimal),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FTAXRATE", TableGroup = "F" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata TerminateDateProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "TerminateDate",
                        typeof(System.Nullable<System.DateTime>),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FTERMINATEDATE" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static ComplexPropertyMetadata TerminaterIdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterComplexProperty(
                        "TerminaterId",
                        SaleOrder.UserType,
                        false
                        , new DbIgnoreAttribute()
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata TerminaterId_IdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "TerminaterId_Id",
                        typeof(long),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FTERMINATERID" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata TransportLeadTimeProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "TransportLeadTime",
                        typeof(long),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FTRANSPORTLEADTIME", TableGroup = "D" }
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static ComplexPropertyMetadata UnitIdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterComplexProperty(
                        "UnitId",
                        SaleOrder.UNITType,
                        false
                        , new DbIgnoreAttribute()
                );

            /// <summary>
            /// DataEntityType
            /// </summary>
            public static SimplePropertyMetadata UnitId_IdProperty =
                    SaleOrder.SaleOrderEntryType.RegisterSimpleProperty(
                        "UnitId_Id",
                        typeof(long),
                        default(object),
                        false
                        , new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias = "FUNITID" }
                );

            #endregion
        }
    }
}

/*
 * Registers the columns of each SAL_DELIVERYNOTICE entry row with an ORM entity type, in the
 * static constructor of the nested SAL_DELIVERYNOTICEENTRY class. Each statement calls one of
 * three registration methods on the shared SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType and
 * stores the result in a static field of the entry class. Simple properties name a CLR type and a
 * column alias. Reference fields get two registrations: a complex property marked DbIgnore and a
 * long _Id property that carries the column. Collection properties attach child entity types
 * without any column. The C# runtime runs this constructor once, before the entry class is first
 * used, so every field is set before any code can read it.
 */
namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    public partial class SAL_DELIVERYNOTICE : Kingdee.BOS.Core.Util.IdView
    {
        /// <summary>
        /// 送货通知单
        /// </summary>
        public partial class SAL_DELIVERYNOTICEENTRY : Kingdee.BOS.Core.Util.IdView
        {
            /// <summary>
            /// Runs once per application domain, before the first access to any static member or
            /// the first instance of SAL_DELIVERYNOTICEENTRY. That timing is what guarantees every
            /// Property field below is filled before use. If any registration throws, the runtime
            /// wraps the error in a TypeInitializationException, and every later use of this class
            /// fails with that same exception.
            /// </summary>
            static SAL_DELIVERYNOTICEENTRY()
            {
                #region FAllAmount 价税总额
                // Each simple registration passes the property name, its CLR type, null and false
                // for the two middle arguments, and a SimplePropertyAttribute whose Alias names
                // the column. TableGroup "F" is set here and on the other amount, price, discount
                // and tax fields. It is not set on Qty, BaseUnitQty, the dates, or the stock and
                // material keys.
                AllAmountProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("AllAmount", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FALLAMOUNT",
                    TableGroup = @"F"
                });
                #endregion
                #region FAllAmount_LC 价税总额
                // The _LC twin of AllAmount is a separate decimal with its own column,
                // FALLAMOUNT_LC, in the same table group. Nothing in this code ties its value to
                // AllAmount.
                AllAmount_LCProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("AllAmount_LC", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FALLAMOUNT_LC",
                    TableGroup = @"F"
                });
                #endregion
                #region FAmount 折前金额
                // Amount and BefDisAmt share the same region label but are distinct properties,
                // mapped to FAMOUNT and FBEFDISAMT respectively.
                AmountProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("Amount", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FAMOUNT",
                    TableGroup = @"F"
                });
                #endregion
                #region FAmount_LC 折前金额
                // Pairs with Amount the same way AllAmount_LC pairs with AllAmount: it has its own
                // column and is also in group F.
                Amount_LCProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("Amount_LC", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FAMOUNT_LC",
                    TableGroup = @"F"
                });
                #endregion
                #region FAuxpropID 辅助属性
                // The complex half of a reference points at the referenced entity type, here
                // BD_FLEXSITEMDETAILVType. Its DbIgnoreAttribute gives it no column of its own,
                // and the third argument is false on every complex registration in this
                // constructor.
                AuxpropIDProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterComplexProperty("AuxpropID", SAL_DELIVERYNOTICE.BD_FLEXSITEMDETAILVType, false, new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
                // The paired AuxpropID_Id long holds the stored key under column FAUXPROPID. A
                // change to the column name belongs on this _Id registration, not on the complex
                // property above it.
                AuxpropID_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("AuxpropID_Id", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FAUXPROPID"
                });
                #endregion
                #region FBACKUPSTOCKID 备货仓库
                // BACKUPSTOCKID and StockID both reference BD_StockType. Only their names and the
                // aliases on their _Id twins tell the two apart.
                BACKUPSTOCKIDProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterComplexProperty("BACKUPSTOCKID", SAL_DELIVERYNOTICE.BD_StockType, false, new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
                // Maps to FBACKUPSTOCKID, whereas the StockID_Id registration further down maps to
                // FSHIPMENTSTOCKID.
                BACKUPSTOCKID_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("BACKUPSTOCKID_Id", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FBACKUPSTOCKID"
                });
                #endregion
                #region FBACKUPSTOCKLOCID 备货仓位
                // Uses the same BD_FLEXVALUESDETAILType as StockLocID and is kept apart from it
                // only by name and by the _Id alias below.
                BACKUPSTOCKLOCIDProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterComplexProperty("BACKUPSTOCKLOCID", SAL_DELIVERYNOTICE.BD_FLEXVALUESDETAILType, false, new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
                // Key column is FBACKUPSTOCKLOCID; like every _Id twin in this constructor, it is
                // typed long.
                BACKUPSTOCKLOCID_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("BACKUPSTOCKLOCID_Id", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FBACKUPSTOCKLOCID"
                });
                #endregion
                #region FBASETRANSFERQTY 已调拨数量
                // The property name repeats its column name minus the F prefix. Like most quantity
                // columns here, it has no table group.
                BASETRANSFERQTYProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("BASETRANSFERQTY", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FBASETRANSFERQTY"
                });
                #endregion
                #region FBaseUnitID 库存单位
                // BaseUnitID, PriceUnitId and UnitID all reference UNITType, so three unit links
                // on one row share one referenced type and differ only in their key columns.
                BaseUnitIDProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterComplexProperty("BaseUnitID", SAL_DELIVERYNOTICE.UNITType, false, new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
                // Key column is FBASEUNITID with no table group, whereas PriceUnitId_Id is placed
                // in group F.
                BaseUnitID_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("BaseUnitID_Id", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FBASEUNITID"
                });
                #endregion
                #region FBaseUnitQty 库存数量
                // BaseUnitQty is a decimal with no table group, kept in a column apart from Qty.
                BaseUnitQtyProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("BaseUnitQty", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FBASEUNITQTY"
                });
                #endregion
                #region FBefDisAllAmt 折扣前价税总额
                // BefDisAllAmt and AllAmount are separate columns, FBEFDISALLAMT and FALLAMOUNT.
                // No calculation between them is made in this registration.
                BefDisAllAmtProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("BefDisAllAmt", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FBEFDISALLAMT",
                    TableGroup = @"F"
                });
                #endregion
                #region FBefDisAmt 折前金额
                BefDisAmtProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("BefDisAmt", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FBEFDISAMT",
                    TableGroup = @"F"
                });
                #endregion
                #region FBomID BOM版本
                // References ENG_BOMType; the BOM key itself is stored through BomID_Id in FBOMID.
                BomIDProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterComplexProperty("BomID", SAL_DELIVERYNOTICE.ENG_BOMType, false, new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
                BomID_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("BomID_Id", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FBOMID"
                });
                #endregion
                #region FCarryLeadTime 运输提前期
                // CarryLeadTime is registered as long rather than decimal, so it holds whole
                // numbers only.
                CarryLeadTimeProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("CarryLeadTime", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FCARRYLEADTIME"
                });
                #endregion
                #region FCLOSESTATUS CLOSESTATUS
                // CLOSESTATUS is a plain string column; this registration enforces no set of
                // allowed values.
                CLOSESTATUSProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("CLOSESTATUS", typeof(string), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FCLOSESTATUS"
                });
                #endregion
                #region FCustMatID 客户物料
                // References SAL_CUSTMATERIALType; the key is stored by CustMatID_Id in
                // FCUSTMATID.
                CustMatIDProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterComplexProperty("CustMatID", SAL_DELIVERYNOTICE.SAL_CUSTMATERIALType, false, new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
                CustMatID_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("CustMatID_Id", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FCUSTMATID"
                });
                #endregion
                #region FDeliveryDate 承诺交货日期
                // DeliveryDate is typed DateTime?, as are FEXPIRYDATE, PlanDeliveryDate and
                // PRODUCEDATE. An entry may therefore hold no date, and readers get null rather
                // than a default DateTime.
                DeliveryDateProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("DeliveryDate", typeof(System.DateTime?), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FDELIVERYDATE"
                });
                #endregion
                #region FDeliveryLAddress 交货地点
                // The registered name DeliveryLAddress and its column FDELIVERYADDRESS are spelled
                // differently, so searching for either spelling alone misses the other.
                DeliveryLAddressProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("DeliveryLAddress", typeof(string), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FDELIVERYADDRESS"
                });
                #endregion
                #region FDeliveryLoc 交货地点
                // DeliveryLoc is a reference to BD_CUSTCONTACTIONType, separate from the free-text
                // DeliveryLAddress string even though both regions carry the same label.
                DeliveryLocProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterComplexProperty("DeliveryLoc", SAL_DELIVERYNOTICE.BD_CUSTCONTACTIONType, false, new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
                DeliveryLoc_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("DeliveryLoc_Id", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FDELIVERYLOC"
                });
                #endregion
                #region FDiscount 折扣额
                // Discount sits in group F alongside DiscountRate. The region that follows nests
                // the Discount_Detail collection inside this one.
                DiscountProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("Discount", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FDISCOUNT",
                    TableGroup = @"F"
                });
                #region FDiscount_Detail 费用明细

                // A collection registration takes the property name, the child entity type
                // FDiscount_DetailType and null, with no SimplePropertyAttribute, so no alias or
                // table group is given. The static field appends List to the registered name.
                Discount_DetailListProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterCollectionProperty("Discount_Detail", SAL_DELIVERYNOTICE.FDiscount_DetailType, null);
                #endregion
                #endregion
                #region FDiscountRate 折扣率
                DiscountRateProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("DiscountRate", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FDISCOUNTRATE",
                    TableGroup = @"F"
                });
                #endregion
                #region FBaseActualQty 基本实发数
                // This property keeps the F prefix of its column, FBaseActualQty, unlike most
                // names here, which drop it; the static field follows the same spelling.
                FBaseActualQtyProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("FBaseActualQty", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FBASEACTUALQTY"
                });
                #endregion
                #region FBASEJOINOUTQTY 基本关联出库数
                // FBASEJOINOUTQTY and FBASESUMOUTQTY keep the prefix too, while JoinOutQty and
                // SumOutQty drop it. Each of the four has its own column.
                FBASEJOINOUTQTYProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("FBASEJOINOUTQTY", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FBASEJOINOUTQTY"
                });
                #endregion
                #region FBASESUMOUTQTY 基本累计出库数
                FBASESUMOUTQTYProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("FBASESUMOUTQTY", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FBASESUMOUTQTY"
                });
                #endregion
                #region FEntity_Link 源单关联关系

                // Registers the FEntity_Link child collection of FEntity_LinkType with the prefix
                // kept in its name, unlike Discount_Detail.
                FEntity_LinkListProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterCollectionProperty("FEntity_Link", SAL_DELIVERYNOTICE.FEntity_LinkType, null);
                #endregion
                #region FEXPIRYDATE 到期日
                // Nullable like the other dates. FEXPPERIOD, registered below, is a long, so the
                // period is a whole number whose unit this code does not fix.
                FEXPIRYDATEProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("FEXPIRYDATE", typeof(System.DateTime?), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FEXPIRYDATE"
                });
                #endregion
                #region FEXPPERIOD 有效期
                FEXPPERIODProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("FEXPPERIOD", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FEXPPERIOD"
                });
                #endregion
                #region FISFREE 赠品
                // IsFree is a bool in code, but its column is declared with
                // DbType.StringFixedLength, so the stored form is a fixed-length string. It is
                // also the only bool placed in table group F.
                IsFreeProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("IsFree", typeof(bool), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FISFREE",
                    DbType = System.Data.DbType.StringFixedLength,
                    TableGroup = @"F"
                });
                #endregion
                #region FJoinOutQty 已关联出库数量
                JoinOutQtyProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("JoinOutQty", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FJOINOUTQTY"
                });
                #endregion
                #region FLIMITDOWNPRICE LIMITDOWNPRICE
                // LimitDownPrice maps to FLIMITDOWNPRICE and sits in group F with the other
                // prices.
                LimitDownPriceProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("LimitDownPrice", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FLIMITDOWNPRICE",
                    TableGroup = @"F"
                });
                #endregion
                #region FLOT 批号
                // Lot references BD_LOTMASTERType through Lot_Id. The separate Lot_Text string
                // keeps a directly entered lot value in its own column, per its region label.
                LotProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterComplexProperty("Lot", SAL_DELIVERYNOTICE.BD_LOTMASTERType, false, new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
                Lot_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("Lot_Id", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FLOT"
                });
                #endregion
                #region FLOT_Text 批号-指定录入
                // The alias FLOT_Text keeps mixed case, unlike the upper-case aliases around it,
                // so any case-sensitive column lookup must match it exactly.
                Lot_TextProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("Lot_Text", typeof(string), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FLOT_Text"
                });
                #endregion
                #region FMATERIALID 物料
                // References MATERIALType; MaterialID_Id stores the key in FMATERIALID.
                MaterialIDProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterComplexProperty("MaterialID", SAL_DELIVERYNOTICE.MATERIALType, false, new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
                MaterialID_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("MaterialID_Id", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FMATERIALID"
                });
                #endregion
                #region FNOTE 行备注
                // NoteEntry maps to FNOTE, so the property name and the column name do not match.
                NoteEntryProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("NoteEntry", typeof(string), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FNOTE"
                });
                #endregion
                #region FORDERNO 订单号
                OrderNoProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("OrderNo", typeof(string), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FORDERNO"
                });
                #endregion
                #region FORDERSEQ 订单序号
                // OrderSeq is a string, not a number, so ordering by it compares text: "10" sorts
                // before "9".
                OrderSeqProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("OrderSeq", typeof(string), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FORDERSEQ"
                });
                #endregion
                #region FOUTCONTROL 允许超发货
                // OutContROL keeps its mixed-case spelling and, like IsFree, pairs a bool with a
                // fixed-length string column, but it has no table group.
                OutContROLProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("OutContROL", typeof(bool), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FOUTCONTROL",
                    DbType = System.Data.DbType.StringFixedLength
                });
                #endregion
                #region FOUTMAXQTY 超发货上限(%)
                // OutMaxQty and OutMinQty are plain decimals. Their percentage meaning comes only
                // from the region labels, and no range is checked here.
                OutMaxQtyProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("OutMaxQty", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FOUTMAXQTY"
                });
                #endregion
                #region FOUTMINQTY 超发货下限(%)
                OutMinQtyProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("OutMinQty", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FOUTMINQTY"
                });
                #endregion
                #region FPLANDELIVERYDATE 计划交货日期
                // PlanDeliveryDate is a separate nullable column from DeliveryDate; neither
                // registration refers to the other.
                PlanDeliveryDateProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("PlanDeliveryDate", typeof(System.DateTime?), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FPLANDELIVERYDATE"
                });
                #endregion
                #region FPRICE 单价
                PriceProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("Price", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FPRICE",
                    TableGroup = @"F"
                });
                #endregion
                #region FPRICECOEFFICIENT 销售系数
                PriceCoefficientProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("PriceCoefficient", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FPRICECOEFFICIENT",
                    TableGroup = @"F"
                });
                #endregion
                #region FPRICEUNITID 计价单位
                // PriceUnitId references UNITType like UnitID, but its key property below is in
                // group F, while UnitID_Id is not.
                PriceUnitIdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterComplexProperty("PriceUnitId", SAL_DELIVERYNOTICE.UNITType, false, new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
                PriceUnitId_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("PriceUnitId_Id", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FPRICEUNITID",
                    TableGroup = @"F"
                });
                #endregion
                #region FPRICEUNITQTY 计价数量
                // PriceUnitQty is the only quantity placed in group F, next to the price fields;
                // Qty and BaseUnitQty have no group.
                PriceUnitQtyProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("PriceUnitQty", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FPRICEUNITQTY",
                    TableGroup = @"F"
                });
                #endregion
                #region FPRODUCEDATE 生产日期
                PRODUCEDATEProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("PRODUCEDATE", typeof(System.DateTime?), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FPRODUCEDATE"
                });
                #endregion
                #region FQTY 数量
                QtyProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("Qty", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FQTY"
                });
                #endregion
                #region FREMAINOUTQTY RemainOutQty
                // RemainOutQty is a stored decimal in its own column; no formula in this code
                // links it to Qty or SumOutQty.
                RemainOutQtyProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("RemainOutQty", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FREMAINOUTQTY"
                });
                #endregion
                #region T_SAL_DELIVERYNOTICEENTRYTAX 分录税项
                // Registers the entry's tax rows as a child collection of
                // SAL_DELIVERYNOTICEENTRYTAXType under that same name.
                SAL_DELIVERYNOTICEENTRYTAXListProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterCollectionProperty("SAL_DELIVERYNOTICEENTRYTAX", SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYTAXType, null);
                #endregion
                #region FSeq 行号
                // Seq is the only int registered here, and its alias FSeq is mixed case.
                SeqProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("Seq", typeof(int), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FSeq"
                });
                #endregion
                #region FSRCBILLNO 上游原始单据编号
                SrcBillNoProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("SrcBillNo", typeof(string), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FSRCBILLNO"
                });
                #endregion
                #region FSRCTYPE 来源单类型
                // SrcType is stored as a plain string, alongside SrcBillNo.
                SrcTypeProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("SrcType", typeof(string), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FSRCTYPE"
                });
                #endregion
                #region FSHIPMENTSTOCKID 发货仓库
                // StockID maps through StockID_Id to FSHIPMENTSTOCKID, so the shorter property
                // name hides the SHIPMENT part of the column name.
                StockIDProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterComplexProperty("StockID", SAL_DELIVERYNOTICE.BD_StockType, false, new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
                StockID_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("StockID_Id", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FSHIPMENTSTOCKID"
                });
                #endregion
                #region FSHIPMENTSTOCKLOCID 发货仓位
                // StockLocID likewise maps through StockLocID_Id to FSHIPMENTSTOCKLOCID.
                StockLocIDProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterComplexProperty("StockLocID", SAL_DELIVERYNOTICE.BD_FLEXVALUESDETAILType, false, new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
                StockLocID_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("StockLocID_Id", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FSHIPMENTSTOCKLOCID"
                });
                #endregion
                #region FSTOCKSTATUSID 库存状态
                // References BD_StockStatusType, with the key stored in FSTOCKSTATUSID.
                StockStatusIdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterComplexProperty("StockStatusId", SAL_DELIVERYNOTICE.BD_StockStatusType, false, new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
                StockStatusId_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("StockStatusId_Id", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FSTOCKSTATUSID"
                });
                #endregion
                #region FSUMOUTQTY 累计出库执行数
                SumOutQtyProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("SumOutQty", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FSUMOUTQTY"
                });
                #endregion
                #region FSYSPRICE 系统单价
                SysPriceProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("SysPrice", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FSYSPRICE",
                    TableGroup = @"F"
                });
                #endregion
                #region FTAXAMOUNT 价税合计
                // TaxAmount and TaxAmount_LC share a region label but have separate columns,
                // FTAXAMOUNT and FTAXAMOUNT_LC, both in group F.
                TaxAmountProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("TaxAmount", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FTAXAMOUNT",
                    TableGroup = @"F"
                });
                #endregion
                #region FTAXAMOUNT_LC 价税合计
                TaxAmount_LCProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("TaxAmount_LC", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FTAXAMOUNT_LC",
                    TableGroup = @"F"
                });
                #endregion
                #region FTAXCOMBINATION 税组合
                // References BD_TAXMIXType; the key below is placed in group F like the tax
                // amounts.
                TaxCombinationProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterComplexProperty("TaxCombination", SAL_DELIVERYNOTICE.BD_TAXMIXType, false, new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
                TaxCombination_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("TaxCombination_Id", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FTAXCOMBINATION",
                    TableGroup = @"F"
                });
                #endregion
                #region FTAXNETPRICE 含税单价
                TaxNetPriceProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("TaxNetPrice", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FTAXNETPRICE",
                    TableGroup = @"F"
                });
                #endregion
                #region FTAXPRICE 税额
                TaxPriceProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("TaxPrice", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FTAXPRICE",
                    TableGroup = @"F"
                });
                #endregion
                #region FTAXRATE 税率(%)
                TaxRateProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("TaxRate", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FTAXRATE",
                    TableGroup = @"F"
                });
                #endregion
                #region FTRANSFERQTY 已生成调拨单数量
                // TRANSFERQTY and BASETRANSFERQTY are separate decimals in FTRANSFERQTY and
                // FBASETRANSFERQTY; no conversion between them is done here.
                TRANSFERQTYProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("TRANSFERQTY", typeof(decimal), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FTRANSFERQTY"
                });
                #endregion
                #region FUNITID 单位
                // UnitID is the last registration. When the next pair completes, the static
                // constructor ends with every field above assigned.
                UnitIDProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterComplexProperty("UnitID", SAL_DELIVERYNOTICE.UNITType, false, new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
                UnitID_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYType.RegisterSimpleProperty("UnitID_Id", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute
                {
                    Alias = @"FUNITID"
                });
                #endregion
            }
        }
    }
}

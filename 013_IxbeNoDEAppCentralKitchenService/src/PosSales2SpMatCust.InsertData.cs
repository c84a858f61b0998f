/*
 * Creates and adjusts rows of a material consumption entry while a bill is converted, as helper
 * methods of a conversion plug-in. CaculateInsertData looks up the material, stock, unit, owner,
 * food and combine objects for one new row. It converts the base quantity into the entry, stock
 * and auxiliary units and hands a filled MatCustDataEntity and a key-to-object dictionary to
 * InsertIntoObject, which appends the row; InsertIntoSubObject does the same for sub-entry rows.
 * DoQtyAlter later moves quantity between BaseQty and ReplaceBaseQty on an existing row.
 * InitBillMaterialStockProperty fills empty lot, date and auxiliary-property fields from reference
 * rows, and InsertPriceToFEntity writes reference prices taken from inventory.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.BD.ServiceHelper;
using IxbeNo.Core.BD;
using IxbeNo.Core.BD.ServiceArgs;
using IxbeNo.DE.CentralKitchen.ServiceHelper;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core.TALNOVEL.Entry;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    public partial class PosSales2SpMatCust : Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.AbstractConvertPlugIn
    {
        /// <summary>
        /// 替换数量方法
        /// </summary>
        /// <param name="dataEntity"></param>
        /// <param name="MaterialId"></param>
        /// <param name="addBaaseQty"></param>
        /// <param name="businessInfo"></param>
        private void DoQtyAlter(DynamicObject dataEntity, long MaterialId, decimal addBaaseQty, BusinessInfo businessInfo)
        {
            //计算基本数量
            DynamicObject newMaterial = dataEntity["MaterialId"] as DynamicObject;
            long UnitId = Convert.ToInt64(dataEntity["UnitId_id"]);
            long BaseUnitId = Convert.ToInt64(dataEntity["BaseUnitId_id"]);
            // The row's unit and base unit ids drive every conversion below, keyed by the
            // material's msterId; SourceUnitId stays the base unit for all later calls while only
            // DestUnitId is switched.
            var convertArgs = new IxbeNo.Core.BD.ServiceArgs.GetUnitConvertRateArgs();
            convertArgs.MasterId = Convert.ToInt64(newMaterial["msterId"]);
            convertArgs.SourceUnitId = BaseUnitId;
            convertArgs.DestUnitId = UnitId;
            var uc = IxbeNo.BD.ServiceHelper.UnitConvertServiceHelper.GetUnitConvertRate(this.Context, convertArgs);
            decimal BaseQty = new decimal();
            Int32 seq = Convert.ToInt32(dataEntity["SEQ"]);
            decimal ReplaceBaseQty = Convert.ToDecimal(dataEntity["ReplaceBaseQty"]);
            BaseQty = Convert.ToDecimal(dataEntity["BaseQty"]);

            // The added amount moves out of the replacement quantity into the base quantity, so
            // BaseQty + ReplaceBaseQty stays the same: a row with BaseQty 10 and ReplaceBaseQty
            // -10 given addBaaseQty 4 ends with BaseQty 14 and ReplaceBaseQty -14, still summing
            // to 0; a negative addBaaseQty moves it the other way.
            decimal newBaseQty = BaseQty + addBaaseQty;
            ReplaceBaseQty -= addBaaseQty;
            // Qty and ReplaceQty are derived from the new base figures through the base-to-unit
            // rate, so they must be computed before DestUnitId is changed below.
            dataEntity["Qty"] = uc.ConvertQty(newBaseQty, "");
            dataEntity["ReplaceBaseQty"] = ReplaceBaseQty;
            dataEntity["BaseQty"] = newBaseQty;
            dataEntity["ReplaceQty"] = uc.ConvertQty(ReplaceBaseQty, "");
            long StockUnitId = Convert.ToInt64(dataEntity["StockUnitId_Id"]);
            // When the stock unit equals the entry unit the converted Qty is reused; otherwise the
            // same args are pointed at the stock unit and the base quantity is converted again.
            if (StockUnitId == UnitId)
            {
                dataEntity["StockActualQty"] = dataEntity["Qty"];
            }
            else
            {
                convertArgs.DestUnitId = StockUnitId;
                var stockuc = IxbeNo.BD.ServiceHelper.UnitConvertServiceHelper.GetUnitConvertRate(this.Context, convertArgs);
                decimal Qty = stockuc.ConvertQty(newBaseQty, "");
                dataEntity["StockActualQty"] = Qty;
            }
            //计算辅助单位数量
            if (dataEntity["ExtAuxUnitId"] != null)
            {
                // Only rows whose auxiliary unit object is set get their auxiliary quantities
                // refreshed; ExtAuxUnitQty and SecActualQty both receive the base quantity
                // converted to that unit, so they match after this call.
                long ExtAuxUnitId = Convert.ToInt64(dataEntity["ExtAuxUnitId_id"]);
                convertArgs.DestUnitId = ExtAuxUnitId;
                var extauxuc = IxbeNo.BD.ServiceHelper.UnitConvertServiceHelper.GetUnitConvertRate(this.Context, convertArgs);
                dataEntity["ExtAuxUnitQty"] = extauxuc.ConvertQty(newBaseQty, "");
                dataEntity["SecActualQty"] = extauxuc.ConvertQty(newBaseQty, "");
            }
        }

        /// <summary>
        /// 根据顺序取值计算插入数据字典
        /// </summary>
        /// <param name="objcol"></param>
        /// <param name="referDyObj"></param>
        /// <param name="orgId"></param>
        /// <param name="matInfo"></param>
        /// <param name="businessInfo"></param>
        private void CaculateInsertData(DynamicObjectCollection objcol, DynamicObject referDyObj, long orgId, MatInfo matInfo, BusinessInfo businessInfo)
        {
            //创建数据对象
            MatCustDataEntity dataEntity = new MatCustDataEntity();
            // Holds the reference objects looked up below, keyed by the names InsertIntoObject
            // reads; Dictionary.Add throws on a repeated key, so each key is added once, and the
            // optional keys Lot, AuxPropId, ExtAuxUnitId and SecUnitId are added under the same
            // conditions InsertIntoObject uses to read them.
            Dictionary<string, DynamicObject> id_DyObjDictionary = new Dictionary<string, DynamicObject>();
            //赋值
            dataEntity.SEQ = objcol.Count + 1; //从原来的集合数+1取得
            dataEntity.MaterialId = matInfo.MaterialId;
            dataEntity.BaseQty = matInfo.BaseQty;
            dataEntity.StockId = matInfo.StockId;
            dataEntity.FoodId = matInfo.FoodId;
            dataEntity.CombineId = matInfo.CombineId;
            // Owner, keeper and parent owner all take the given organisation; InsertIntoObject
            // writes all three from OwnerId, which gives the same value.
            dataEntity.OwnerId = orgId;
            dataEntity.KeeperId = orgId;
            dataEntity.ParentOwnerId = orgId;

            //通过编码查找料品动态对象
            DynamicObject newMaterial_DyObj = CommonServiceHelper.GetDynamicObjectValue(Context, "FMaterialId", dataEntity.MaterialId.ToString(), businessInfo);

            //通过编码查找仓库动态对象
            DynamicObject newStock_DyObj = CommonServiceHelper.GetDynamicObjectValue(Context, "FStockId", dataEntity.StockId.ToString(), businessInfo);
            //取单位编码
            dataEntity.UnitId = Convert.ToInt64(((newMaterial_DyObj["MaterialProduce"] as DynamicObjectCollection))[0]["BOMUnitId_id"]);
            // The entry unit comes from the first MaterialProduce row's BOM unit, the base unit
            // from the first MaterialBase row and the stock unit from the first MaterialStock row;
            // an empty subcollection would make the [0] index throw.
            dataEntity.BaseUnitId = Convert.ToInt64((newMaterial_DyObj["MaterialBase"] as DynamicObjectCollection)[0]["BaseUnitId_id"]);
            dataEntity.StockUnitId = Convert.ToInt64((newMaterial_DyObj["MaterialStock"] as DynamicObjectCollection)[0]["StoreUnitId_id"]);
            //取单位动态对象
            DynamicObject newUnit_DyObj = CommonServiceHelper.GetDynamicObjectValue(Context, "FUnitId", dataEntity.UnitId.ToString(), businessInfo);
            DynamicObject newBaseUnit_DyObj = CommonServiceHelper.GetDynamicObjectValue(Context, "FBaseUnitId", dataEntity.BaseUnitId.ToString(), businessInfo);
            DynamicObject newStockUnit_DyObj = CommonServiceHelper.GetDynamicObjectValue(Context, "FStockUnitId", dataEntity.StockUnitId.ToString(), businessInfo);
            // One owner object is fetched and stored under OwnerId, KeeperId and ParentOwnerId.
            DynamicObject newOwner_DyObj = CommonServiceHelper.GetDynamicObjectValue(Context, "FOwnerId", dataEntity.OwnerId.ToString(), businessInfo);

            //构造字典
            id_DyObjDictionary.Add("StockId", newStock_DyObj);
            id_DyObjDictionary.Add("MaterialId", newMaterial_DyObj);
            id_DyObjDictionary.Add("UnitId", newUnit_DyObj);
            id_DyObjDictionary.Add("BaseUnitId", newBaseUnit_DyObj);
            id_DyObjDictionary.Add("StockUnitId", newStockUnit_DyObj);
            id_DyObjDictionary.Add("OwnerId", newOwner_DyObj);
            id_DyObjDictionary.Add("KeeperId", newOwner_DyObj);
            id_DyObjDictionary.Add("ParentOwnerId", newOwner_DyObj);

            // Food and combine objects are looked up under the FSumFoodId and FCombineId fields
            // but stored as FoodId and CombineId, the keys InsertIntoObject reads.
            DynamicObject newFood_DyObj = CommonServiceHelper.GetDynamicObjectValue(Context, "FSumFoodId", dataEntity.FoodId.ToString(), businessInfo);
            id_DyObjDictionary.Add("FoodId", newFood_DyObj);
            DynamicObject combine_DyObj = CommonServiceHelper.GetDynamicObjectValue(Context, "FCombineId", dataEntity.CombineId.ToString(), businessInfo);
            id_DyObjDictionary.Add("CombineId", combine_DyObj);
            var convertArgs = new IxbeNo.Core.BD.ServiceArgs.GetUnitConvertRateArgs();
            convertArgs.MasterId = Convert.ToInt64(newMaterial_DyObj["msterId"]);
            // Base-to-entry-unit conversion keyed by the material's msterId; the args object is
            // reused later with DestUnitId switched to the stock and auxiliary units.
            convertArgs.SourceUnitId = Convert.ToInt64(newBaseUnit_DyObj["Id"]);
            convertArgs.DestUnitId = Convert.ToInt64(newUnit_DyObj["Id"]);

            var uc = IxbeNo.BD.ServiceHelper.UnitConvertServiceHelper.GetUnitConvertRate(this.Context, convertArgs);
            dataEntity.BaseActualQty = matInfo.BaseQty;//本单实际消耗数量
            // ReplaceBaseQty starts at the negative of the base quantity so the two sum to zero,
            // e.g. BaseQty 5 gives ReplaceBaseQty -5; DoQtyAlter keeps that sum when it moves
            // quantity between them.
            dataEntity.ReplaceBaseQty = -matInfo.BaseQty;//本单补单数量，一开始为负
            dataEntity.Qty = uc.ConvertQty(dataEntity.BaseQty, "");//计算数量
            dataEntity.ActualQty = uc.ConvertQty(dataEntity.BaseActualQty, "");//计算实际数量
            dataEntity.ReplaceQty = uc.ConvertQty(dataEntity.ReplaceBaseQty, "");//计算替代数量

            //获取批号信息
            if (referDyObj != null && referDyObj.GetDynamicValue<long>("FLot") != 0)
            {
                // Lot, dates and auxiliary property are copied only from a non-null reference row
                // and only when its value is non-zero or non-default; otherwise the fields keep
                // their defaults and InsertIntoObject leaves them unset.
                dataEntity.Lot = referDyObj.GetDynamicValue<long>("FLot");
                DynamicObject newLot_DyObj = CommonServiceHelper.GetDynamicObjectValue(Context, "FLot", dataEntity.Lot.ToString(), businessInfo);
                id_DyObjDictionary.Add("Lot", newLot_DyObj);

            }

            //日期类型需做非空判断
            if (referDyObj != null && referDyObj["FExpiryDate"] != null && Convert.ToDateTime(referDyObj["FExpiryDate"]) != new DateTime())
            {
                // Both dates are taken together, gated on the expiry date alone; InsertIntoObject
                // then writes them only if ProduceDate is not the default DateTime.
                dataEntity.ProduceDate = referDyObj.GetDynamicValue<DateTime>("FProduceDate");
                dataEntity.ExpiryDate = referDyObj.GetDynamicValue<DateTime>("FExpiryDate");
            }
            //辅助属性
            if (referDyObj != null && referDyObj.GetDynamicValue<long>("FAUXPROPID") != 0)
            {
                dataEntity.AuxPropId = referDyObj.GetDynamicValue<long>("FAUXPROPID");
                // The auxiliary property is a flex field, so it is resolved through
                // GetRelatedFlexDynamicObject rather than the plain lookup.
                DynamicObject newAuxPropId_DyObj = CommonServiceHelper.GetRelatedFlexDynamicObject(Context, "FAUXPROPID", dataEntity.AuxPropId, businessInfo);
                id_DyObjDictionary.Add("AuxPropId", newAuxPropId_DyObj);
            }

            //库存数量
            if (dataEntity.StockUnitId == dataEntity.UnitId)
            {
                dataEntity.StockQty = dataEntity.Qty;
            }
            else
            {
                // Stock quantity is converted from matInfo.BaseQty, the same value copied into
                // dataEntity.BaseQty, with the args now targeting the stock unit.
                convertArgs.DestUnitId = dataEntity.StockUnitId;
                var stockuc = IxbeNo.BD.ServiceHelper.UnitConvertServiceHelper.GetUnitConvertRate(this.Context, convertArgs);
                decimal Qty = stockuc.ConvertQty(matInfo.BaseQty, "");
                dataEntity.StockQty = Qty;
            }
            //取辅单位
            Int64 AuxUnitId = Convert.ToInt64((newMaterial_DyObj["MaterialStock"] as DynamicObjectCollection)[0]["AuxUnitID_id"]);
            // A non-zero auxiliary unit on the material's first MaterialStock row becomes both
            // SecUnitId and ExtAuxUnitId, and both auxiliary quantities get the base quantity
            // converted to it; zero leaves those fields out of the row.
            if (AuxUnitId != 0)
            {
                dataEntity.SecUnitId = AuxUnitId;
                dataEntity.ExtAuxUnitId = AuxUnitId;

                DynamicObject newAuxUnitId_DyObj = CommonServiceHelper.GetDynamicObjectValue(Context, "FExtAuxUnitId", dataEntity.SecUnitId.ToString(), businessInfo);
                DynamicObject newSecUnitId_DyObj = CommonServiceHelper.GetDynamicObjectValue(Context, "FSecUnitId", dataEntity.SecUnitId.ToString(), businessInfo);

                convertArgs.DestUnitId = dataEntity.SecUnitId;
                var AuxUnit = IxbeNo.BD.ServiceHelper.UnitConvertServiceHelper.GetUnitConvertRate(this.Context, convertArgs);
                dataEntity.ExtAuxUnitQty = AuxUnit.ConvertQty(dataEntity.BaseQty, "");
                dataEntity.SecActualQty = AuxUnit.ConvertQty(dataEntity.BaseQty, "");
                id_DyObjDictionary.Add("ExtAuxUnitId", newAuxUnitId_DyObj);
                id_DyObjDictionary.Add("SecUnitId", newSecUnitId_DyObj);
            }

            //加入到当前集合中
            InsertIntoObject(objcol, dataEntity, id_DyObjDictionary, businessInfo);
        }

        /// <summary>
        /// 插入数据到子单据体
        /// </summary>
        /// <param name="subObjcol"></param>
        /// <param name="subEntity"></param>
        /// <param name="id_DyObjDictionary"></param>
        /// <param name="businessInfo"></param>
        private void InsertIntoSubObject(DynamicObjectCollection subObjcol, MatCustDataSubEntity subEntity, Dictionary<string, DynamicObject> id_DyObjDictionary, BusinessInfo businessInfo)
        {
            // Builds one sub-entry row from the collection's item type; each reference field is
            // written twice, as the _id value and as the looked-up object, and every dictionary
            // key read here must be present or the indexer throws KeyNotFoundException.
            DynamicObject newData = new DynamicObject(subObjcol.DynamicCollectionItemPropertyType);//新的子单据体Dy对象

            newData["SEQ"] = subEntity.SEQ;
            newData["SubMaterialId_id"] = subEntity.SubMaterialId;
            newData["SubMaterialId"] = id_DyObjDictionary["SubMaterialId"];
            newData["ParentMaterialId_id"] = subEntity.ParentMaterialId;
            newData["ParentMaterialId"] = id_DyObjDictionary["ParentMaterialId"];
            newData["FoodId_id"] = subEntity.FoodId;
            newData["FoodId"] = id_DyObjDictionary["FoodId"];
            newData["FoodCombineId_id"] = subEntity.FoodCombineId;
            newData["FoodCombineId"] = id_DyObjDictionary["FoodCombineId"];
            newData["SubStockId_id"] = subEntity.SubStockId;
            newData["SubStockId"] = id_DyObjDictionary["SubStockId"];
            newData["SubUnitId_id"] = subEntity.SubUnitId;
            newData["SubUnitId"] = id_DyObjDictionary["SubUnitId"];
            newData["SubBaseUnitId_id"] = subEntity.SubBaseUnitId;
            newData["SubBaseUnitId"] = id_DyObjDictionary["SubBaseUnitId"];
            newData["ParentUnitId_id"] = subEntity.ParentUnitId;
            newData["ParentUnitId"] = id_DyObjDictionary["ParentUnitId"];
            newData["ParentBaseUnitId_id"] = subEntity.ParentBaseUnitId;
            newData["ParentBaseUnitId"] = id_DyObjDictionary["ParentBaseUnitId"];
            // Stock status is not passed in; it is the default stock status object of the sub
            // stock, with its id copied into the _id field.
            newData["SubStockStatusId_id"] = (id_DyObjDictionary["SubStockId"]["DefstockStatusid"] as DynamicObject)["id"];
            newData["SubStockStatusId"] = id_DyObjDictionary["SubStockId"]["DefstockStatusid"] as DynamicObject;
            // The class-level billType picks the source bill type text: POSSales gives
            // DE_POSSalesBill, any other value DE_TALNOVEL_FoodDamage.
            newData["SubSrcBillType"] = billType.Equals(Core.SubBillType.POSSales) ? "DE_POSSalesBill" : ("DE_TALNOVEL_FoodDamage"); //子单据体来源单据类型
            newData["SubActualBaseQty"] = subEntity.SubActualBaseQty;
            newData["ParentBaseQty"] = subEntity.ParentBaseQty;
            newData["SubActualQty"] = subEntity.SubActualQty;
            newData["ParentQty"] = subEntity.ParentQty;

            //添加到子单据体列表集合中
            subObjcol.Add(newData);
        }

        /// <summary>
        /// 新增物料替代单据体数据
        /// </summary>
        /// <param name="objcol">当前单据体集合</param>
        /// <param name="Entity">生成的数据对象</param>
        /// <param name="id_DyObjDictionary">数据字典</param>
        /// <param name="businessInfo"></param>
        private void InsertIntoObject(DynamicObjectCollection objcol, MatCustDataEntity Entity, Dictionary<string, DynamicObject> id_DyObjDictionary, BusinessInfo businessInfo)
        {
            // Appends one entry row from the entity and dictionary CaculateInsertData prepared;
            // MaterialId, StockId, FoodId, CombineId, UnitId, BaseUnitId, StockUnitId and OwnerId
            // must be in the dictionary, and the stock status again comes from the stock's default
            // status object.
            DynamicObject newData = new DynamicObject(objcol.DynamicCollectionItemPropertyType);//新的单据体Dy对象

            newData["SEQ"] = Entity.SEQ;
            newData["MaterialId_id"] = Entity.MaterialId;
            newData["MaterialId"] = id_DyObjDictionary["MaterialId"];
            newData["StockId_id"] = Entity.StockId;
            newData["StockId"] = id_DyObjDictionary["StockId"];
            newData["SumFoodId_id"] = Entity.FoodId;
            newData["SumFoodId"] = id_DyObjDictionary["FoodId"];
            newData["CombineId_id"] = Entity.CombineId;
            newData["CombineId"] = id_DyObjDictionary["CombineId"];
            newData["SrcBillType"] = billType.Equals(Core.SubBillType.POSSales) ? "DE_POSSalesBill" : ("DE_TALNOVEL_FoodDamage");
            newData["Qty"] = Entity.Qty;
            newData["ActualQty"] = Entity.ActualQty;
            newData["ReplaceQty"] = Entity.ReplaceQty;
            newData["StockActualQty"] = Entity.StockQty;
            newData["BaseQty"] = Entity.BaseQty;
            newData["BaseActualQty"] = Entity.BaseActualQty;
            newData["ReplaceBaseQty"] = Entity.ReplaceBaseQty;
            newData["UnitId_id"] = Entity.UnitId;
            newData["UnitId"] = id_DyObjDictionary["UnitId"];
            newData["BaseUnitId_id"] = Entity.BaseUnitId;
            newData["BaseUnitId"] = id_DyObjDictionary["BaseUnitId"];
            newData["StockUnitId_id"] = Entity.StockUnitId;
            newData["StockUnitId"] = id_DyObjDictionary["StockUnitId"];
            newData["StockStatusId_id"] = (id_DyObjDictionary["StockId"]["DefstockStatusid"] as DynamicObject)["id"];
            newData["StockStatusId"] = id_DyObjDictionary["StockId"]["DefstockStatusid"] as DynamicObject;
            newData["OwnerId_id"] = Entity.OwnerId;
            newData["OwnerId"] = id_DyObjDictionary["OwnerId"];
            newData["ParentOwnerId_id"] = Entity.OwnerId;
            newData["ParentOwnerId"] = id_DyObjDictionary["OwnerId"];
            newData["KeeperId_id"] = Entity.OwnerId;
            newData["KeeperId"] = id_DyObjDictionary["OwnerId"];
            // Owner, keeper and parent owner type fields are fixed to organisation types, matching
            // the organisation id written above.
            newData["OWNERTYPEID"] = "BD_OwnerOrg";
            newData["KeeperTypeId"] = "BD_KeeperOrg";
            newData["ParentOwnerTypeId"] = "BD_OwnerOrg";

            // The optional blocks below use the same conditions under which CaculateInsertData
            // added Lot, AuxPropId, ExtAuxUnitId and SecUnitId to the dictionary, so each lookup
            // finds its key; Lot_Text takes the lot object's Name.
            if (Entity.Lot != 0)
            {
                newData["Lot_id"] = Entity.Lot;
                newData["Lot"] = id_DyObjDictionary["Lot"];
                newData["Lot_Text"] = id_DyObjDictionary["Lot"]["Name"].ToString();
            }
            DateTime p = Entity.ProduceDate;
            // A default ProduceDate leaves both dates unset, even when ExpiryDate holds a value.
            if (Entity.ProduceDate != new DateTime())
            {
                newData["ProduceDate"] = Entity.ProduceDate;
                newData["ExpiryDate"] = Entity.ExpiryDate;
            }
            if (Entity.AuxPropId != 0)
            {
                newData["AuxPropId_id"] = Entity.AuxPropId;
                newData["AuxPropId"] = id_DyObjDictionary["AuxPropId"];
            }
            if (Entity.SecUnitId != 0)
            {
                newData["ExtAuxUnitId_id"] = Entity.SecUnitId;
                newData["ExtAuxUnitId"] = id_DyObjDictionary["ExtAuxUnitId"];
                newData["SecUnitId_id"] = Entity.SecUnitId;
                newData["SecUnitId"] = id_DyObjDictionary["SecUnitId"];
                newData["ExtAuxUnitQty"] = Entity.ExtAuxUnitQty;
                newData["SecActualQty"] = Entity.SecActualQty;
            }
            //添加到集合中
            objcol.Add(newData);
        }

        /// <summary>
        /// 初始化单据的批号、日期以及辅助属性
        /// </summary>
        /// <param name="dyObjList"></param>
        /// <param name="referDyCol"></param>
        /// <param name="businessInfo"></param>
        private void InitBillMaterialStockProperty(List<DynamicObject> dyObjList, DynamicObjectCollection referDyCol, BusinessInfo businessInfo)
        {
            // For each given row, the first reference row with the same material and stock ids
            // supplies lot, dates and auxiliary property; values already on the row are kept, and
            // rows with no match are left unchanged.
            foreach (DynamicObject dyObj in dyObjList)
            {
                long materialId = dyObj.GetDynamicValue<long>("MaterialId_id");
                long stockId = dyObj.GetDynamicValue<long>("StockId_id");

                List<DynamicObject> ddd = referDyCol.Where(p => p.GetDynamicValue<long>("FMaterialId") == materialId &&
                p.GetDynamicValue<long>("FStockId") == stockId)
                .ToList();
                if (ddd.Count != 0)
                {
                    DynamicObject d = ddd.First();

                    long FLot = d.GetDynamicValue<long>("FLot");
                    // A lot is filled only when the row has no lot object and the reference lot is
                    // non-zero.
                    if (dyObj["Lot"] == null && FLot != 0)
                    {
                        DynamicObject newLot_DyObj = CommonServiceHelper.GetDynamicObjectValue(Context, "FLot", FLot.ToString(), businessInfo);
                        dyObj["Lot_id"] = FLot;
                        dyObj["Lot"] = newLot_DyObj;
                        dyObj["Lot_Text"] = (newLot_DyObj["Name"]).ToString();
                    }
                    //物料到期日,需判断日期是否为空
                    if (dyObj["ExpiryDate"] == null
                      || dyObj.GetDynamicValue<DateTime>("ExpiryDate") == new DateTime())
                    {
                        // Dates are filled only when the row's expiry is null or default and the
                        // reference expiry is non-null and non-default; produce and expiry dates
                        // are then copied as a pair.
                        if (d["FExpiryDate"] != null)
                        {
                            //原来的"到期日"
                            if (d.GetDynamicValue<DateTime>("FExpiryDate") != new DateTime())
                            {
                                DateTime produceDate = d.GetDynamicValue<DateTime>("FProduceDate");
                                DateTime expiryDate = d.GetDynamicValue<DateTime>("FExpiryDate");
                                dyObj["ProduceDate"] = produceDate;
                                dyObj["ExpiryDate"] = expiryDate;
                            }
                        }
                    }
                    long FAuxPropId = d.GetDynamicValue<long>("FAuxPropId");
                    if (dyObj["AuxPropId"] == null && FAuxPropId != 0)
                    {
                        DynamicObject newAuxPropId_DyObj = CommonServiceHelper.GetRelatedFlexDynamicObject(Context, "FAUXPROPID", FAuxPropId, businessInfo);
                        dyObj["AuxPropId_id"] = FAuxPropId;
                        dyObj["AuxPropId"] = newAuxPropId_DyObj;
                    }
                }
            }
        }

        /// <summary>
        /// 根据物料获取成本价格,计算引用价与引用金额
        /// </summary>
        /// <param name="billHeadData"></param>
        /// <param name="stockOrgId"></param>
        /// <param name="storageId"></param>
        private void InsertPriceToFEntity(ExtendedDataEntity billHeadData, Int64 stockOrgId, Int64 storageId)
        {
            // Rows are split two ways: those with a non-zero base quantity and no lot add their
            // material master id once, and those with a lot add a (material, lot) clause; rows
            // with zero base quantity are left out of the query.
            decimal Price = 0;
            decimal Qty = 0;
            int priceDigits = 6;
            int amountDigits = 2;
            List<string> lotMaters = new List<string>();
            List<long> mastersIds = new List<long>();
            DynamicObjectCollection entity = (DynamicObjectCollection)billHeadData["Entity"];

            foreach (DynamicObject item in entity)
            {
                // Rows are identified by the material's msterId, the same id the inventory query
                // compares with FMATERIALID.
                long id = Convert.ToInt64((item["MaterialId"] as DynamicObject)["msterId"]);
                long lot = item.GetDynamicValue<long>("lot_Id", 0);
                decimal baseQty = item.GetDynamicValue<decimal>("BASEQTY", 0);
                if (!mastersIds.Contains(id) && baseQty != 0 && lot == 0)
                {
                    mastersIds.Add(id);
                    continue;
                }
                if (baseQty != 0 && lot != 0)
                {
                    lotMaters.Add(string.Format(" (FMATERIALID={0} and FLot = {1})", id, lot));
                    continue;
                }
            }

            // The filter joins both parts with OR, e.g. ids 101 and 102 plus a lotted row 103/7
            // give " FMATERIALID in (101,102) OR  (FMATERIALID=103 and FLot = 7)"; the SQL wraps
            // it in parentheses so the OR stays inside the stock and organisation conditions.
            StringBuilder materialFilter = new StringBuilder();
            if (mastersIds.Count > 0)
            {
                materialFilter.AppendFormat(" FMATERIALID in ({0})", string.Join(",", mastersIds));
            }
            if (lotMaters.Count > 0)
            {
                if (mastersIds.Count > 0)
                {
                    materialFilter.Append(" OR ");
                }
                materialFilter.Append(string.Join(" OR ", lotMaters));
            }

            // With no row to price there is no query and no price is written.
            if (materialFilter.Length == 0)
            {
                return;
            }

            //获取成本价格
            string sql = string.Format($@"SELECT FMATERIALID,FLOT,FDEPrice
                FROM (
                    SELECT FMATERIALID,FLOT,FDEPrice,ROW_NUMBER()OVER(PARTITION BY FMATERIALID,FLOT ORDER BY HaveQty DESC,HaveFlot DESC,FUPDATETIME DESC,FLOT) num  
                    FROM (
                        SELECT FMATERIALID,FLOT,FDEPrice,FUPDATETIME,
                        CASE WHEN FLOT <> 0 THEN 1 ELSE 0 END AS HaveFlot,
                        CASE WHEN FBASEQTY > 0 THEN 1 ELSE 0 END AS HaveQty
                        FROM T_STK_INVENTORY 
                        WHERE FSTOCKSTATUSID = 10000 AND FSTOCKORGID = {stockOrgId} AND FOWNERID={stockOrgId} AND FSTOCKID = {storageId} AND ({materialFilter.ToString()})
                        ) ST
                    ) SST
                WHERE num = 1");


            // The query returns one inventory row per material and lot in the given stock, with
            // the stock organisation as both stock org and owner and a fixed stock status;
            // ROW_NUMBER keeps a row with positive base quantity first, then the latest
            // FUPDATETIME. For unlotted rows the material-only filter also returns lotted
            // inventory, but only the FLOT 0 row matches below.
            DynamicObjectCollection PriceEndInit = DBUtils.ExecuteDynamicObject(this.Context, sql);

            // Price and amount precision come from the bill head currency, read for each matched
            // row.
            DynamicObject currObj = billHeadData["CurrID"] as DynamicObject;


            foreach (DynamicObject item in entity)
            {
                long id = Convert.ToInt64((item["MaterialId"] as DynamicObject)["msterId"]);
                long lot = item.GetDynamicValue<long>("lot_Id", 0);
                Qty = Convert.ToDecimal(item["Qty"]);
                decimal baseQty = item.GetDynamicValue<decimal>("BASEQTY", 0);

                // Rows with zero Qty are skipped, which also keeps the price division below from
                // dividing by zero.
                if (Qty == 0) continue;
                foreach (DynamicObject inventoryRow in PriceEndInit)
                {
                    // An inventory row matches on material master id and lot, with lot 0 matching
                    // FLOT 0; the first match sets the prices and the loop stops, and rows with no
                    // match keep their existing values.
                    if (inventoryRow.GetDynamicValue<Int64>("FMATERIALID", 0) == id && inventoryRow.GetDynamicValue<Int64>("FLOT", 0) == lot)
                    {
                        Price = inventoryRow.GetDynamicValue<decimal>("FDEPrice", 0);
                        priceDigits = int.Parse(currObj["PriceDigits"].ToString());
                        amountDigits = int.Parse(currObj["AmountDigits"].ToString());
                        // FDEPrice is applied per base unit: ReferenceAmount is Price × BaseQty
                        // rounded to amountDigits away from zero, and ReferencePrice spreads that
                        // over Qty, e.g. Price 2, BaseQty 12 and Qty 1 give ReferencePrice 24 and
                        // ReferenceAmount 24.
                        int roundType = Convert.ToInt32(currObj["RoundType"]);
                        //参考单价
                        item["ReferencePrice"] = FieldFormatterUtil.MathRound(Price * Convert.ToDecimal(item["BaseQty"]) / Qty, BOSEnums.Enu_RoundType.Common, priceDigits);
                        //参考成本
                        item["ReferenceAmount"] = Math.Round(Price * Convert.ToDecimal(item["BaseQty"]), amountDigits, MidpointRounding.AwayFromZero);

                        break;
                    }
                }
            }
        }
    }
}

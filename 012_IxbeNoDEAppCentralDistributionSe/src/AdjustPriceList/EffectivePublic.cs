/*
 * Rewrites a distribution price list from one price adjustment document. SetEffective stores the
 * context, loads the price list named in the header, applies the adjustment rows in order and
 * saves the whole list in one call. A row with an adjust number edits entries that match on
 * material, unit, quantity, auxiliary property, lot and its before dates. A row without one
 * inserts an entry or edits or shortens the latest-expiring match by date rules. The rows'
 * material ids go to the save as the option variable PATMaterialIds. A failed save is logged once
 * per validation error and raised as KDException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Log;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.Core.BD;
using IxbeNo.Core.SCM;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Util;
using IxbeNo.BD.ServiceHelper;
using System.ComponentModel;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.AdjustPriceList
{
    /// <summary>
    /// One instance is meant for one document. SetEffective sets ctx for the helpers, and
    /// PATMaterialIds keeps growing across calls made on the same instance.
    /// </summary>
    public class EffectivePublic
    {

        /// <summary>
        /// Set only by SetEffective. LoadPriceListArray and SaveSalPriceList read it, so they
        /// depend on SetEffective having run first.
        /// </summary>
        private Kingdee.BOS.Context ctx;
        /// <summary>
        /// 将结果反写会价目表
        /// </summary>
        /// <param name="dosAdjustPrice"></param>
        /// <param name="cxt"></param>
        /// <returns></returns>
        public bool SetEffective(DynamicObject dosAdjustPrice, Context cxt)
        {
            // Must come before the load and save, because both read the context from this field
            // rather than from a parameter.
            this.ctx = cxt;

            // Rows are applied in row order against the same in-memory price list, so a later row
            // sees entries inserted or changed by an earlier one.
            DynamicObjectCollection doSalAdjustPriceMaterials = dosAdjustPrice["SCMS_ADJUSTPRICERESULT"] as DynamicObjectCollection;
            // The header price list must be filled in: its Id selects the price list to load and
            // its PriceObject is read on the next lines.
            var priceListObj = dosAdjustPrice["FPriceListIdHead"] as DynamicObject;

            //根据价目表id加载价目表数据包
            DynamicObject[] doPriceListArray = LoadPriceListArray(priceListObj["Id"]);
            string sPriceObject = priceListObj["PriceObject"].ToString();
            //更新或者插入价目表数据包
            UpdateSalPriceList(doSalAdjustPriceMaterials, doPriceListArray, sPriceObject, cxt);

            //保存价目单数据包
            bool result = SaveSalPriceList(doPriceListArray,doSalAdjustPriceMaterials);

            // Carries the save result back to the plug-in. A failed save surfaces as KDException
            // from SaveSalPriceList.
            return result;
        }



        ///<summary>
        ///加载指定价目表数据
        ///</summary>
        ///<returns></returns>
        private DynamicObject[] LoadPriceListArray(object lPriceList)
        {
            // The view service loads by an array of ids, so the single header id is wrapped in a
            // one-element list and one price list comes back.
            List<object> cBillID = new List<object>();
            cBillID.Add(lPriceList);

            IMetaDataService metaDataService = ServiceFactory.GetMetaDataService(this.ctx);
            // The distribution price list form's metadata supplies the object type, so the loaded
            // entity has the same shape the save in SaveSalPriceList is given.
            FormMetadata oForm = (FormMetadata)metaDataService.Load(this.ctx, "DE_SCMS_AllotPrice", true);
            BusinessInfo oBusinessInfo = oForm.BusinessInfo;
            DynamicObjectType cDynamicObjectType = oBusinessInfo.GetDynamicObjectType();

            IViewService oViewService = ServiceHelper.GetService<IViewService>();
            return oViewService.Load(this.ctx, cBillID.ToArray(), cDynamicObjectType);
        }

        /// <summary>
        /// 更新或者保存价目表数据
        /// </summary>
        /// <param name="docSalAdjustPriceMaterials"></param>
        /// <param name="doPriceListArray"></param>
        /// <param name="sPriceObject"></param>
        /// <param name="cxt"></param>
        private void UpdateSalPriceList(DynamicObjectCollection docSalAdjustPriceMaterials, DynamicObject[] doPriceListArray, string sPriceObject, Context cxt)
        {
            //更新或者保存价目表数据
            DynamicObject doPriceList = doPriceListArray[0];
            //价目表明细
            DynamicObjectCollection docPriceListMaterials = doPriceList["SCMS_PRICELISTENTRY"] as DynamicObjectCollection;
            // Each adjustment row is handled by itself; rows of the same material are not merged
            // or grouped.
            int materialCount = docSalAdjustPriceMaterials.Count;
            DynamicObject doSalAdjustPriceMaterial;
            for (int row = 0; row < materialCount; row++)
            {
                doSalAdjustPriceMaterial = docSalAdjustPriceMaterials[row];
                // A filled adjust number marks a row that changes an existing price-list entry. An
                // empty or blank one marks a new price that goes through the insert path.
                if (!string.IsNullOrWhiteSpace(doSalAdjustPriceMaterial["AdjustNo"].ToString()))//判断调价单号是否存在
                {//存在,则更新有效期
                    UpdatePriceListByMaterialsOrGroup((DynamicObject)doSalAdjustPriceMaterial, docPriceListMaterials, sPriceObject, row);
                }
                else
                {//不存在则表示新相同的价目

                    //判断是否物料影响物料价格，是查询所有物料相联系的物料类型，然后判断是否存在相同的物料属性是否影响物料价格


                    #region==========判断是否物料影响物料价格，是查询所有物料相联系的物料类型，然后判断是否存在相同的物料属性是否影响物料价格=====================
                    bool isAffectPrice = false;
                    // Any auxiliary property of the row's material flagged IsAffectPrice sets
                    // isAffectPrice, and once true it stays true for the rest of the loop. For
                    // example, flags false, true, false give true. No material or no properties
                    // leave it false.
                    if ((DynamicObject)doSalAdjustPriceMaterial["MaterialId"] != null)
                    {
                        var docMaterialAuxPty = ((DynamicObject)doSalAdjustPriceMaterial["MaterialId"])["MaterialAuxPty"] as
                            DynamicObjectCollection;
                        if (docMaterialAuxPty != null && docMaterialAuxPty.Count > 0)
                        {
                            foreach (DynamicObject itemAuxPty in docMaterialAuxPty)
                            {
                                if (itemAuxPty != null)
                                {//标记一个为影响价格，及不带你新的记录
                                    if (!Convert.ToBoolean(isAffectPrice))
                                    {
                                        isAffectPrice = Convert.ToBoolean(itemAuxPty["IsAffectPrice"]);
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                    // The price object and the auxiliary-property flag are handed over together
                    // with the row and the entry collection that the insert path may extend.
                    InsertPriceListByMaterialsOrGroup(doSalAdjustPriceMaterial, docPriceListMaterials, isAffectPrice, sPriceObject,cxt);
                }
            }
        }



        /// <summary>
        /// 保存价目表数据包
        /// </summary>
        /// <param name="doPriceListArray"></param>
        /// <param name="docSalAdjustPriceDatas"></param>
        /// <returns></returns>
        private bool SaveSalPriceList(DynamicObject[] doPriceListArray, DynamicObjectCollection docSalAdjustPriceDatas)
        {
            // Starts as true and is set to false only on a failed save, which then throws.
            bool result = true;

            ISaveService saveService = ServiceHelper.GetService<ISaveService>();
            IMetaDataService metaDataService = ServiceHelper.GetService<IMetaDataService>();
            ILogService logService = ServiceHelper.GetService<ILogService>();
            // Loads the same form metadata as the load step, so the save validates against the
            // business info the entities were built from.
            FormMetadata oForm = (FormMetadata)metaDataService.Load(this.ctx, "DE_SCMS_AllotPrice", true);
            BusinessInfo oBusinessInfo = oForm.BusinessInfo;
            //保存完调价表之后，更新物料配置表中的价格
            foreach (DynamicObject item in docSalAdjustPriceDatas)
            {
                // A row without a material converts to 0, so id 0 can also be collected.
                var materialID = Convert.ToInt64(item["MaterialId_Id"]);
                // The dictionary serves as a set: a material appearing on several rows is added
                // once.
                if (!PATMaterialIds.ContainsKey(materialID))
                {
                    PATMaterialIds.Add(materialID, materialID);
                }
            }
            var oper = OperateOption.Create();
            // The collected ids travel with the save as an option variable named PATMaterialIds,
            // where code running during the save can read them.
            oper.SetVariableValue("PATMaterialIds", PATMaterialIds);
            // Every loaded price list is saved in one call, carrying all entries inserted or
            // changed by the row loop.
            IOperationResult saveResult = saveService.Save(this.ctx, oBusinessInfo, doPriceListArray,oper,"");
            if (!saveResult.IsSuccess)
            {
                result = false;
                StringBuilder sb = new StringBuilder();
                // Each validation error is appended to the message and also written to the log
                // under the price-list form id, so none is lost if the exception text is cut.
                foreach (var info in saveResult.ValidationErrors)
                {
                    sb.Append(info.Message);
                    sb.Append("\r\n");

                    LogObject obj = new LogObject()
                    {
                        Description = info.Message,
                        Environment = OperatingEnvironment.Client,
                        OperateName = "配送调价表更新配送价目表失败！",
                        ObjectTypeId = "DE_SCMS_AllotPrice"

                    };
                    logService.WriteLog(this.ctx, obj);
                }
                // The exception carries every message out of SetEffective, one per line after the
                // fixed heading. For example, two validation errors give two lines.
                throw new KDException("", "配送调价表更新配送价目表失败！原因如下：\r\n" + sb);
            }
            return result;
        }

        #region==================方法二（配送二开）=====================
        /// <summary>
        /// 批量更新价目表明细
        /// </summary>
        /// <param name="doSalAdjustPriceMaterial"></param>
        /// <param name="docPriceListMaterials"></param>
        /// <param name="sPriceObject"></param>
        /// <param name="i"></param>
        private void UpdatePriceListByMaterialsOrGroup(DynamicObject doSalAdjustPriceMaterial, DynamicObjectCollection docPriceListMaterials, string sPriceObject, int i)
        {
            //更新有效期【旧的记录更新失效日期】
            long lMaterialId = 0;        //价目表物料ID
            long lAdjustMaterialId = 0;       //调价单中的物料ID
            long lUnitId = 0;            //价目表单位ID
            long lAdjustUnitId = 0;           //调价单中的单位ID
            decimal dToQty = 0;            //价目表批号
            decimal dAdjustToQty = 0;           //调价单中的批号
            string sEffectiveDate = "";  //价目表物料生效时间
            string sAdjustEffectiveDate = ""; //调价单中的物料生效时间
            string sUnEffectiveDate = "";//价目表物料失效时间
            string sAdjustUnEffectiveDate = ""; //调价单中的物料失效时间
            long lMatAuxPty = 0;         //价目表辅助属性
            long lAdjustMatAuxPty = 0;        //调价单中的辅助属性
            string sLot = string.Empty;
            string sAdjustLot = string.Empty;
            // Every price-list entry is compared with the row, and the loop does not stop at the
            // first hit. If several entries match, each one is overwritten.
            for (int row = 0; row < docPriceListMaterials.Count; row++)
            {
                DynamicObject doPriceListMaterial = docPriceListMaterials[row];
                #region==========根据物料、辅助属性、单位、数量、生效日期、失效日期 这几个字段判断价目表明细中有没有相对应的记录=====================
                #region ==========单位、数量转换==================
                // Match key: the entry's price unit against the row's unit, then material,
                // quantity, auxiliary property and lot. The entry's current dates are checked
                // against the row's before-effective and before-expiry dates.
                lUnitId = Convert.ToInt64(doPriceListMaterial["PriceUnitId_Id"]);
                lAdjustUnitId = Convert.ToInt64(doSalAdjustPriceMaterial["MatUnitId_Id"]);
                #endregion==========单位、数量转换==================

                lMaterialId = Convert.ToInt64(doPriceListMaterial["MaterialId_Id"]);
                lAdjustMaterialId = Convert.ToInt64(doSalAdjustPriceMaterial["MaterialId_Id"]);
                // The row's quantity is compared with the sheet row's quantity field.
                dToQty = (decimal)Convert.ToInt64(doPriceListMaterial["ToQty"]);
                // Convert.ToInt64 rounds a decimal to the nearest whole number, halves to even,
                // before the compare. For example, 10.4 and 10 both become 10 and count as equal.
                dAdjustToQty = (decimal)Convert.ToInt64(doSalAdjustPriceMaterial["ToQty"]);

                // Dates compare as trimmed text, so both sides must format the same date the same
                // way. A null value becomes an empty string and only matches another empty value.
                sEffectiveDate = Convert.ToString(doPriceListMaterial["EffectiveDate"]).Trim();
                sAdjustEffectiveDate = Convert.ToString(doSalAdjustPriceMaterial["BeforeEffDate"]).Trim();
                sUnEffectiveDate = Convert.ToString(doPriceListMaterial["ExpiryDate"]).Trim();
                sAdjustUnEffectiveDate = Convert.ToString(doSalAdjustPriceMaterial["BeforeUnEffDate"]).Trim();

                lMatAuxPty = Convert.ToInt64(doPriceListMaterial["AuxPropId_Id"]);
                lAdjustMatAuxPty = Convert.ToInt64(doSalAdjustPriceMaterial["AuxPropId_Id"]);

                // Lot texts are trimmed so surrounding spaces do not break an otherwise equal
                // match.
                sLot = Convert.ToString(doPriceListMaterial["Lot_Text"]).Trim();
                sAdjustLot = Convert.ToString(doSalAdjustPriceMaterial["Lot_Text"]).Trim();


                if (lMaterialId == lAdjustMaterialId
                    && lUnitId == lAdjustUnitId
                    && dToQty == dAdjustToQty
                    && lMatAuxPty == lAdjustMatAuxPty
                    && sLot == sAdjustLot
                    && sEffectiveDate == sAdjustEffectiveDate
                    && sUnEffectiveDate == sAdjustUnEffectiveDate)
                {
                    // A match takes the row's after values for price, down price, lot, tax and
                    // both dates. The entry moves into the new period in place instead of gaining
                    // a sibling entry.
                    doPriceListMaterial["Price"] = doSalAdjustPriceMaterial["AfterPrice"];
                    doPriceListMaterial["DownPrice"] = doSalAdjustPriceMaterial["AfterDownPrice"];
                    doPriceListMaterial["Lot_Text"] = doSalAdjustPriceMaterial["Lot_Text"];
                    doPriceListMaterial["EffectiveDate"] = doSalAdjustPriceMaterial["AfterEffDate"];
                    doPriceListMaterial["ExpiryDate"] = doSalAdjustPriceMaterial["AfterUnEffDate"];
                    doPriceListMaterial["FTaxPrice"] = doSalAdjustPriceMaterial["AfterTaxPrice"];
                    doPriceListMaterial["FTaxRate"] = doSalAdjustPriceMaterial["TaxRate"];

                }
            }
            #endregion
        }
        #endregion==================方法二=====================
        /// <summary>
        /// 批量新增价目表明细
        /// </summary>
        /// <param name="doSalAdjustPriceMaterial"></param>
        /// <param name="docPriceListMaterials"></param>
        /// <param name="isAffectPrice"></param>
        /// <param name="sPriceObject"></param>
        /// <param name="cxt"></param>
        private void InsertPriceListByMaterialsOrGroup(DynamicObject doSalAdjustPriceMaterial, DynamicObjectCollection docPriceListMaterials, bool isAffectPrice, string sPriceObject, Context cxt)
        {
            // Item type of the entry collection, so new entries are built with the price list's
            // own entry schema.
            var doPriceListMaterialDynamicObjectType = docPriceListMaterials.DynamicCollectionItemPropertyType;
            #region==========根据物料、辅助属性、单位、数量、和失效日期 这几个字段判断价目表明细中有没有相对应的记录,并且取失效日期最大的一条=====================
            DynamicObject dObject = null;
            // Picks the latest-expiring entry that is not disabled (ForbidStatus B) and matches on
            // material, auxiliary property, unit, quantity and lot text. Dates are left out of
            // this match, unlike the adjust-number path, and the branches below compare them
            // instead.
            dObject
                = (from p in docPriceListMaterials
                        where ((DynamicObject)p["MaterialId"] != null
                               && Convert.ToInt64(p["MaterialId_Id"]) == Convert.ToInt64(doSalAdjustPriceMaterial["MaterialId_Id"])
                               && Convert.ToInt64(p["AuxPropId_Id"]) == Convert.ToInt64(doSalAdjustPriceMaterial["AuxPropId_Id"])
                               && Convert.ToInt64(p["PriceUnitId_Id"]) == Convert.ToInt64(doSalAdjustPriceMaterial["MatUnitId_Id"])
                               && Convert.ToDecimal(p["ToQty"]) == Convert.ToInt64(doSalAdjustPriceMaterial["ToQty"])
                               && p["ForbidStatus"].ToString() != "B"//价目表失效状态禁用掉的不管
                               && Convert.ToString(p["Lot_Text"]) == Convert.ToString(doSalAdjustPriceMaterial["Lot_Text"])//批号
            )
                        orderby p["ExpiryDate"]
                            descending
                        select p).FirstOrDefault();

            #endregion

            // Wraps the adjustment row. Its EffectiveDate and ExpiryDate are the new period that
            // the branches below compare with the found entry.
            MetaAdjustEntryData oMetaAdjustEntryData =
                new MetaAdjustEntryData(doSalAdjustPriceMaterial);

            //如果价目表明细中没有对应的记录，则表示有新记录，插入新纪录，也就是正常生效的操作
            if (dObject == null)
            {
                // No matching entry means a plain new price, so the row is appended as a new
                // entry.
                InsertPriceEntry(oMetaAdjustEntryData, docPriceListMaterials, doPriceListMaterialDynamicObjectType, cxt);
            }
            else
            {
                #region==========如果价目表明细中有对应的记录=====================
                // The entry's Id is kept so the branches below can fetch the same entry again from
                // the collection.
                long lPriceListEntryId = Convert.ToInt64(dObject["Id"]);
                DateTime sEffectiveDate = Convert.ToDateTime(dObject["EffectiveDate"]);
                DateTime sUnEffectiveDate = Convert.ToDateTime(dObject["ExpiryDate"]);

                #region==========如果新记录和旧记录的生效日期和失效日期相同则更新价目表的价格=====================
                // Same period on both sides: the existing entry's prices, tax and dates are
                // overwritten. For example, old day 1 to day 30 with new day 1 to day 30 updates
                // the price only.
                if (sEffectiveDate == oMetaAdjustEntryData.EffectiveDate
                   && sUnEffectiveDate == oMetaAdjustEntryData.ExpiryDate)
                {
                    DynamicObject doPriceListMaterial = GetPriceListEntry(docPriceListMaterials, lPriceListEntryId);
                    if (doPriceListMaterial != null)
                    {
                        doPriceListMaterial["Price"] = doSalAdjustPriceMaterial["AfterPrice"];//原价
                        doPriceListMaterial["FTaxPrice"] = oMetaAdjustEntryData.AfterTaxPrice;//含税价
                        doPriceListMaterial["FTaxRate"] = oMetaAdjustEntryData.AfterTaxRate;//税率
                        doPriceListMaterial["DownPrice"] = doSalAdjustPriceMaterial["AfterDownPrice"];//销售价
                        doPriceListMaterial["EffectiveDate"] = doSalAdjustPriceMaterial["AfterEffDate"];//生效日期
                        doPriceListMaterial["ExpiryDate"] = doSalAdjustPriceMaterial["AfterUnEffDate"];//失效日期
                    }
                }
                #endregion

                #region==========如果新记录的生效日期小于等于旧的记录的生效日期，则抛出异常=====================
                else if (sEffectiveDate >= oMetaAdjustEntryData.EffectiveDate)
                {
                    // Reached when the existing entry starts on or after the new start but the
                    // periods differ. For example, old day 10 to 30 and new day 5 to 30 end up
                    // here, and the exception abandons the whole effective operation.
                    throw new
                        KDException("",
                                    "调价表更新价目表失败。原因如下：与对应价目表存在物料、物料属性、辅助属性、至相同情况下，新记录的生效日小于或等于原记录的生效日）");
                }
                #endregion

                #region==========如果新记录的生效日期在旧的记录的生效日期和失效日期中，则将旧的纪录的失效日期改为新记录的生效日期-1天，并新增新记录=====================

                else if (sEffectiveDate < oMetaAdjustEntryData.EffectiveDate
                        && sUnEffectiveDate > oMetaAdjustEntryData.EffectiveDate)
                {
                    // The new start falls strictly inside the old period. The old entry is cut to
                    // end the day before, then the new entry is added. For example, old day 1 to
                    // 30 and new from day 15 leave old as day 1 to 14. If the entry is not found,
                    // neither change happens.
                    DynamicObject doPriceListMaterial = GetPriceListEntry(docPriceListMaterials, lPriceListEntryId);
                    if (doPriceListMaterial != null)
                    {
                        doPriceListMaterial["ExpiryDate"] = oMetaAdjustEntryData.EffectiveDate.AddDays(-1);
                        InsertPriceEntry(oMetaAdjustEntryData, docPriceListMaterials, doPriceListMaterialDynamicObjectType, cxt);
                    }
                }
                #endregion

                #region==========如果旧记录的失效日期小于等于新记录的生效日期，则新增新记录=====================
                else if (sUnEffectiveDate <= oMetaAdjustEntryData.EffectiveDate)
                {
                    // The old period ends on or before the new start, so the new entry is added
                    // and the old one is left unchanged. For example, old ending day 30 and new
                    // starting day 30 both keep day 30.
                    InsertPriceEntry(oMetaAdjustEntryData, docPriceListMaterials, doPriceListMaterialDynamicObjectType, cxt);
                }
                #endregion
                #endregion
            }
        }

        /// <summary>
        /// 插入价目表数据
        /// </summary>
        /// <param name="salAdjustPriceMaterial"></param>
        /// <param name="docPriceListMaterials"></param>
        /// <param name="doType"></param>
        /// <param name="cxt"></param>
        private static void InsertPriceEntry(MetaAdjustEntryData salAdjustPriceMaterial, DynamicObjectCollection docPriceListMaterials, DynamicObjectType doType, Context cxt)
        {
            DynamicObject doNewPriceListMaterial = new DynamicObject(doType);
            // The sequence continues after the current last row. For example, three existing
            // entries give Seq 4.
            doNewPriceListMaterial["Seq"] = docPriceListMaterials.Count + 1; //行号
            doNewPriceListMaterial["PriceUnitId_Id"] = salAdjustPriceMaterial.UnitId;//单位
            doNewPriceListMaterial["PriceUnitId"] = salAdjustPriceMaterial.UnitIdObj;//单位
            // Base prices start at zero; only the adjusted prices come from the row.
            doNewPriceListMaterial["PriceBase"] = 0;//基价
            doNewPriceListMaterial["ToQty"] = salAdjustPriceMaterial.ToQty;//数量
            doNewPriceListMaterial["Price"] = salAdjustPriceMaterial.AfterPrice;//影响物料价格
            doNewPriceListMaterial["FTaxPrice"] = salAdjustPriceMaterial.AfterTaxPrice;
            doNewPriceListMaterial["FTaxRate"] = salAdjustPriceMaterial.AfterTaxRate;
            doNewPriceListMaterial["DownPrice"] = salAdjustPriceMaterial.DownPrice;//销售价
            doNewPriceListMaterial["EffectiveDate"] = salAdjustPriceMaterial.EffectiveDate;//生效日期
            doNewPriceListMaterial["ExpiryDate"] = salAdjustPriceMaterial.ExpiryDate;//截至日期
            // New entries start enabled (A), so a later row of the same run can find them through
            // the latest-expiring lookup.
            doNewPriceListMaterial["ForbidStatus"] = "A";//禁用状态
            doNewPriceListMaterial["ForbiderId_Id"] = 0;//禁用人
            doNewPriceListMaterial["ForbiderId"] = null;//禁用人
            doNewPriceListMaterial["ForbidDate"] = null;//禁用日期
            doNewPriceListMaterial["AuxPropId_Id"] = salAdjustPriceMaterial.AuxPropId;//辅助属性ID
            doNewPriceListMaterial["AuxPropId"] = salAdjustPriceMaterial.AuxPropIdObj;//辅助属性ID
            doNewPriceListMaterial["MaterialId_Id"] = salAdjustPriceMaterial.MaterialId;//物料名称ID
            doNewPriceListMaterial["MaterialId"] = salAdjustPriceMaterial.MaterialIdObj;//物料名称ID
            // Row audit status starts as A for every inserted entry.
            doNewPriceListMaterial["RowAuditStatus"] = "A";//审批状态
            doNewPriceListMaterial["Lot_Text"] = salAdjustPriceMaterial.LotText;//批号文本
            doNewPriceListMaterial["Lot_Id"] = salAdjustPriceMaterial.LotId;//批号Id
            doNewPriceListMaterial["Lot"] = salAdjustPriceMaterial.Lot;//批号


            // The first MaterialBase row of the material supplies its category and base unit, so
            // the material object must carry that collection with at least one row.
            DynamicObject dObjectMaterial
                = (salAdjustPriceMaterial.MaterialIdObj["MaterialBase"] as DynamicObjectCollection)[0];

            doNewPriceListMaterial["MaterialTypeId_Id"] = dObjectMaterial["CategoryID_Id"];//物料类型
            doNewPriceListMaterial["MaterialTypeId"] = dObjectMaterial["CategoryID"];//物料类型

            doNewPriceListMaterial["BaseUnitId_Id"] = dObjectMaterial["BaseUnitId_Id"];//基本单位
            doNewPriceListMaterial["BaseUnitId"] = dObjectMaterial["BaseUnitId"];//基本单位
            doNewPriceListMaterial["BasePriceBase"] = 0;//基本单位基价

            //转换成基本计量单位数量
            UnitConvert oUnitConvert = IxbeNo.BD.ServiceHelper.UnitConvertServiceHelper.GetUnitConvertRate(cxt,
                        new IxbeNo.Core.BD.ServiceArgs.GetUnitConvertRateArgs()
                        {
                            MasterId = Convert.ToInt64(salAdjustPriceMaterial.MaterialIdObj["msterId"]),
                            SourceUnitId = salAdjustPriceMaterial.UnitId,
                            DestUnitId = Convert.ToInt64(dObjectMaterial["BaseUnitId_Id"])
                        });
            // BaseToQty is the row quantity converted from the row's unit into the material's base
            // unit, using the rate looked up for the material's msterId.
            doNewPriceListMaterial["BaseToQty"] = oUnitConvert.ConvertQty(salAdjustPriceMaterial.ToQty, "");
            // Appending to the live collection is what makes the new entry part of the save and
            // visible to later rows.
            docPriceListMaterials.Add(doNewPriceListMaterial);
        }

        /// <summary>
        /// 根据相应条件更新价目表（方法一）
        /// </summary>
        /// <param name="doSalAdjustPriceMaterial"></param>
        /// <param name="docPriceListMaterials"></param>
        /// <param name="sPriceObject"></param>
        /// <param name="row"></param>
        /// <param name="isAffectPrice"></param>
        private void IsExistsMaterailsByCondition(DynamicObject doSalAdjustPriceMaterial, DynamicObjectCollection docPriceListMaterials, string sPriceObject, int row, bool isAffectPrice)
        {
            //更新有效期
            long lMaterialId = 0;        //价目表物料ID
            long lAdjustMaterialId = 0;       //调价单中的物料ID
            long lUnitId = 0;            //价目表单位ID
            long lAdjustUnitId = 0;           //调价单中的单位ID
            decimal dToQty = 0;            //价目表数量
            decimal dAdjustToQty = 0;           //调价单中的数量
            string sEffectiveDate = "";  //价目表物料生效时间
            string sAdjustEffectiveDate = ""; //调价单中的物料生效时间
            string sUnEffectiveDate = "";//价目表物料失效时间
            string sAdjustUnEffectiveDate = ""; //调价单中的物料失效时间
            long lMatAuxPty = 0;         //价目表辅助属性
            long lAdjustMatAuxPty = 0;        //调价单中的辅助属性

            // Compares every entry with the row on material, unit, quantity and both current
            // dates. The auxiliary property joins the match only when isAffectPrice is true.
            for (int i = 0; i < docPriceListMaterials.Count; i++)
            {
                DynamicObject doPriceListMaterial = docPriceListMaterials[i];
                #region==========根据物料、辅助属性、单位、数量、生效日期、失效日期 这几个字段判断价目表明细中有没有相对应的记录=====================
                #region ==========单位、数量转换==================
                lMaterialId = Convert.ToInt64(doPriceListMaterial["MaterialId_Id"]);
                lAdjustMaterialId = Convert.ToInt64(doSalAdjustPriceMaterial["MaterialId_Id"]);
                lUnitId = Convert.ToInt64(doPriceListMaterial["PriceUnitId_Id"]);
                lAdjustUnitId = Convert.ToInt64(doSalAdjustPriceMaterial["MatUnitId_Id"]);
                // Both quantities are rounded to whole numbers by Convert.ToInt64 before being
                // compared.
                dToQty = Convert.ToInt64(doPriceListMaterial["ToQty"]);
                dAdjustToQty = Convert.ToInt64(doSalAdjustPriceMaterial["ToQty"]);
                // The date texts are compared untrimmed here, unlike in
                // UpdatePriceListByMaterialsOrGroup.
                sEffectiveDate = Convert.ToString(doPriceListMaterial["EffectiveDate"]);
                sAdjustEffectiveDate = Convert.ToString(doSalAdjustPriceMaterial["BeforeEffDate"]);
                sUnEffectiveDate = Convert.ToString(doPriceListMaterial["ExpiryDate"]);
                sAdjustUnEffectiveDate = Convert.ToString(doSalAdjustPriceMaterial["BeforeUnEffDate"]);
                lMatAuxPty = Convert.ToInt64(doPriceListMaterial["AuxPropId_Id"]);
                lAdjustMatAuxPty = Convert.ToInt64(doSalAdjustPriceMaterial["AuxPropId_Id"]);
                #endregion==========单位、数量转换==================

                if (isAffectPrice)//判断物料/物料组是否影响物料价格
                {
                    if (lMaterialId == lAdjustMaterialId
                           && lUnitId == lAdjustUnitId
                           && dToQty == dAdjustToQty
                           && sEffectiveDate == sAdjustEffectiveDate
                           && sUnEffectiveDate == sAdjustUnEffectiveDate
                           && lMatAuxPty == lAdjustMatAuxPty)
                    {
                        // Only the expiry date changes on a match; the prices stay as they were.
                        doPriceListMaterial["ExpiryDate"] = doSalAdjustPriceMaterial["AfterUnEffDate"];
                    }
                }
                else
                {
                    if (lMaterialId == lAdjustMaterialId
                          && lUnitId == lAdjustUnitId
                          && dToQty == dAdjustToQty
                          && sEffectiveDate == sAdjustEffectiveDate
                          && sUnEffectiveDate == sAdjustUnEffectiveDate)
                    {
                        doPriceListMaterial["ExpiryDate"] = doSalAdjustPriceMaterial["AfterUnEffDate"];
                    }
                }
            }
            #endregion
        }



        /// <summary>
        /// 获取价目表物料条目
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="fsid"></param>
        /// <returns></returns>
        private DynamicObject GetPriceListEntry(DynamicObjectCollection entry, long fsid)
        {
            //分录找ID的函数
            foreach (DynamicObject item in entry)
            {
                // The first entry whose Id equals fsid is returned, or null when none does. On
                // null the callers change nothing.
                if (Convert.ToInt64(item["Id"]) == fsid)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Material ids of every row saved through this instance. Only Add touches it, so reusing
        /// one instance carries earlier documents' ids into later saves.
        /// </summary>
        private Dictionary<long, long> PATMaterialIds = new Dictionary<long, long>();
    }
}

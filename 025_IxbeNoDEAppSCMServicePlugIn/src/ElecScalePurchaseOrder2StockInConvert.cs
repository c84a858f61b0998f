/*
 * Adjusts purchase-order to purchase in-stock pushes with electronic scale data when the
 * FPurchaseOrderToInStock parameter is on. Three convert events run in order, and each reloads the
 * parameter and the scale rows. An in-stock entry matches a scale row when the row's FSrcEntryID
 * equals the entry's POOrderEntryId. OnAfterFieldMapping drops entries with no match, and
 * OnAfterCreateLink copies scale quantities and the scale bill number onto matched entries while
 * parking RealQty in ReturnJoinQty. AfterConvert recomputes footer totals, then derives the base
 * unit price and moves the parked quantity into MustQty.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CentralKitchen.ServiceHelper;
using IxbeNo.DE.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.App.SCM.ServicePlugIn
{
    /// <summary>
    /// 电子秤数据,下推采购入库单，携带数量转换
    /// </summary>
    [Description("电子秤数据采购订单下推采购入库单数量转换插件")]
    public class ElecScalePurchaseOrder2StockInConvert : AbstractConvertPlugIn
    { 
        /// <summary>
        /// 关联匹配前事件
        /// </summary>
        /// <param name="e"></param>
        public override void OnAfterFieldMapping(AfterFieldMappingEventArgs e)
        {
            base.OnAfterFieldMapping(e);
            try
            {
                // With the parameter off, the mapped entries are left untouched; the two later
                // events check the same parameter.
                if (!ElecScaleDataServiceHelper.GetElecScaleParameter(this.Context, "FPurchaseOrderToInStock"))
                {
                    return;
                }
                DynamicObjectCollection elecData = ElecScaleDataServiceHelper.GetElecScaleDataDetail(base.Context, "PUR_PurchaseOrder", "STK_InStock");
                // Once the parameter is on, scale rows are required, and a null or empty result
                // stops the push.
                if (elecData == null || elecData.Count == 0)
                {
                    throw new Kingdee.BOS.KDException("", "当前设置了【电子秤数据生成单据（采购订单下推采购入库单）】参数，采购订单不能手工下推生成采购入库单或者审核自动生成采购入库单，请检查!");
                }
                ExtendedDataEntity[] entrys = e.TargetExtendDataEntitySet.FindByEntityKey("FInStockEntry");
                // The entries come as an array fixed when fetched, so removing entries inside the
                // loop does not disturb the iteration.
                foreach (var entry in entrys)
                {
                    // Only the first scale row for a purchase-order entry is used; further rows
                    // with the same FSrcEntryID are ignored.
                    DynamicObject findRow = elecData.Where(p => Convert.ToInt64(p["FSrcEntryID"]) == Convert.ToInt64(entry.DataEntity["POOrderEntryId"])).FirstOrDefault();
                    if (findRow == null)
                    {
                        DynamicObject dy = entry.DataEntity.Parent as DynamicObject;
                        DynamicObjectCollection inStockDetail = dy["InStockEntry"] as DynamicObjectCollection;
                        // The entry is removed from both its bill's InStockEntry collection and
                        // the extended set, so the later events no longer see it.
                        inStockDetail.Remove(entry.DataEntity);
                        e.TargetExtendDataEntitySet.RemoveExtendedDataEntity("FInStockEntry", entry);
                    }
                }
            }
            catch(Exception ex)
            {
                throw new Kingdee.BOS.KDException("", $"电子秤数据采购订单下推采购入库单单据转换错误，原因：{ex.Message}!");
            }
        }
        /// <summary>
        /// 关联匹配后事件
        /// </summary>
        /// <param name="e"></param>
        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            base.OnAfterCreateLink(e);
            try
            {
                if (!ElecScaleDataServiceHelper.GetElecScaleParameter(this.Context, "FPurchaseOrderToInStock"))
                {
                    return;
                }
                DynamicObjectCollection elecData = ElecScaleDataServiceHelper.GetElecScaleDataDetail(base.Context, "PUR_PurchaseOrder", "STK_InStock");
                if (elecData == null || elecData.Count == 0)
                {
                    throw new Kingdee.BOS.KDException("", "当前设置了【电子秤数据生成单据（采购订单下推采购入库单）】参数，采购订单不能手工下推生成采购入库单或者审核自动生成采购入库单，请检查!");
                }
                ExtendedDataEntity[] entrys = e.TargetExtendedDataEntities.FindByEntityKey("FInStockEntry");
                foreach (var entry in entrys)
                {
                    DynamicObject findRow = elecData.Where(p => Convert.ToInt64(p["FSrcEntryID"]) == Convert.ToInt64(entry.DataEntity["POOrderEntryId"])).FirstOrDefault();
                    if (findRow != null)
                    {
                        // Scale FBaseQty becomes the remaining in-stock base quantity,
                        // FStockBaseQty the base unit quantity, and the scale bill number goes
                        // into MTONo.
                        entry.DataEntity["RemainInStockBaseQty"] = Convert.ToDecimal(findRow["FBaseQty"]);
                        entry.DataEntity["BaseUnitQty"] = Convert.ToDecimal(findRow["FStockBaseQty"]);
                        entry.DataEntity["MTONo"] = findRow["FBillNo"].ToString();
                        // ReturnJoinQty holds RealQty only until AfterConvert copies it into
                        // MustQty and resets it to 0.
                        entry.DataEntity["ReturnJoinQty"] = Convert.ToDecimal(entry.DataEntity["RealQty"]); //采购入库实收数量
                    }
                }
            }
            catch (Exception ex)
            {

                throw new Kingdee.BOS.KDException("", $"电子秤数据采购订单下推采购入库单单据转换错误，原因：{ex.Message}!");
            }
        }
        /// <summary>
        /// 转换后处理
        /// </summary>
        /// <param name="e"></param>
        public override void AfterConvert(AfterConvertEventArgs e)
        {
            base.AfterConvert(e);
            // Footer totals are recomputed before the parameter check, so every push through this
            // plug-in gets them, whether or not scale data is used.
            ExtendedDataEntity[] extendedDataEntitys = e.Result.FindByEntityKey("FBillHead");
            foreach(ExtendedDataEntity extended in extendedDataEntitys)
            {
                var detailRows = extended.DataEntity["InStockEntry"] as DynamicObjectCollection;
                var footRows = extended.DataEntity["InStockFin"] as DynamicObjectCollection;
                // Each total is the sum of one detail column written to the first InStockFin row;
                // for example, entry amounts of 10 and 25 give a BillAmount of 35.
                footRows[0]["BillAmount"] = detailRows.Sum(p => Convert.ToDecimal(p["Amount"]));
                footRows[0]["BillTaxAmount"] = detailRows.Sum(p => Convert.ToDecimal(p["TaxAmount"]));
                footRows[0]["BillAllAmount"] = detailRows.Sum(p => Convert.ToDecimal(p["AllAmount"]));

                footRows[0]["BillCostAmount"] = detailRows.Sum(p => Convert.ToDecimal(p["FCostAmount"]));

                footRows[0]["BillAmount_LC"] = detailRows.Sum(p => Convert.ToDecimal(p["Amount_LC"]));
                footRows[0]["BillTaxAmount_LC"] = detailRows.Sum(p => Convert.ToDecimal(p["TaxAmount_LC"]));
                footRows[0]["BillAllAmount_LC"] = detailRows.Sum(p => Convert.ToDecimal(p["AllAmount_LC"]));
                footRows[0]["BillCostAmount_LC"] = detailRows.Sum(p => Convert.ToDecimal(p["CostAmount_LC"]));
            }
            try
            {
                if (!ElecScaleDataServiceHelper.GetElecScaleParameter(this.Context, "FPurchaseOrderToInStock"))
                {
                    return;
                }
                DynamicObjectCollection elecData = ElecScaleDataServiceHelper.GetElecScaleDataDetail(base.Context, "PUR_PurchaseOrder", "STK_InStock");
                if (elecData == null || elecData.Count == 0)
                {
                    throw new Kingdee.BOS.KDException("", "当前设置了【电子秤数据生成单据（采购订单下推采购入库单）】参数，采购订单不能手工下推生成采购入库单或者审核自动生成采购入库单，请检查!");
                }
                foreach (ExtendedDataEntity extended in extendedDataEntitys)
                {
                    var detailRows = extended.DataEntity["InStockEntry"] as DynamicObjectCollection;
                    foreach (var entry in detailRows)
                    {
                        // Matching is repeated here, and only entries with a scale row are
                        // changed.
                        DynamicObject findRow = elecData.Where(p => Convert.ToInt64(p["FSrcEntryID"]) == Convert.ToInt64(entry["POOrderEntryId"])).FirstOrDefault();
                        if (findRow != null)
                        {
                            // Example: an FCostAmount of 120 over a BaseUnitQty of 8 gives a
                            // BaseUnitPrice of 15.
                            entry["BaseUnitPrice"] = Convert.ToDecimal(entry["FCostAmount"]) / Convert.ToDecimal(entry["BaseUnitQty"]);
                            entry["MustQty"] = Convert.ToDecimal(entry["ReturnJoinQty"]);//电子秤数据采购入库实收数返填到应收数，满足卖家确认模型需求
                            // Resetting after the copy leaves ReturnJoinQty at 0 on the resulting
                            // in-stock entry.
                            entry["ReturnJoinQty"] = 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // Any failure in this step is reported as a KDException carrying the original
                // message.
                throw new Kingdee.BOS.KDException("", $"电子秤数据采购订单下推采购入库单单据转换错误，原因：{ex.Message}!");
            }
        }
    }
}

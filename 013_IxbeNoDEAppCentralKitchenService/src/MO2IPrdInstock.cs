/*
 * Fills in and filters the entry rows of processing in-stock bills pushed down from processing
 * orders. OnAfterFieldMapping runs first: when the electronic-scale parameter is on, it keeps only
 * the entries that match a scale report row, setting their request bill number and warehouse, and
 * deletes the rest. AfterConvert then prices each surviving entry by calling GetRefAmount, which
 * nets the reference amounts of the picking, backflush and return records recorded against the
 * same order entry.
 */
namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    using Kingdee.BOS;
    using Kingdee.BOS.App.Data;
    using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
    using Kingdee.BOS.Core.SqlBuilder;
    using Kingdee.BOS.Orm;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Orm.Metadata.DataEntity;
    using Kingdee.BOS.ServiceHelper;
    using Kingdee.BOS.Util;
    using IxbeNo.DE.App.CRM.ServicePlugIn;
    using IxbeNo.DE.CentralKitchen.ServiceHelper;
    using IxbeNo.DE.Common;
    using IxbeNo.DE.ServiceHelper;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// 加工订单—加工入库单，单据转换插件
    /// </summary>
    [Description(" 加工订单—加工入库单，单据转换插件")]
    public class MO2IPrdInstock : AbstractDECommonConvert
    {
        /// <summary>
        ///     分录实体ID
        /// </summary>
        protected const string ENTRY = "Entity";
        /// <summary>
        /// 转换之后事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterConvert(AfterConvertEventArgs e)
        {
            // The base conversion runs before the entries are priced.
            base.AfterConvert(e);

            //参考成本新增参考成本之和除以加工数量
            var entityAll = e.Result.FindByEntityKey("FBillHead");
            // Each converted bill is handled on its own, and its entries are read through the
            // Entity collection.
            foreach (var item in entityAll)
            {
                decimal Amount = new decimal(0);
                long ID = 0;
                decimal qty = 0;

                DynamicObjectCollection dyn = item.DataEntity[ENTRY] as DynamicObjectCollection;
                int count = dyn.Count;
                for (int index = 0; index < count; index++)
                {
                    qty = new decimal(0);
                    // The order entry ID is the key that GetRefAmount uses to sum the material
                    // records linked to this entry.
                    ID = Convert.ToInt32(dyn[index]["MoEntryId"]);
                    qty = Convert.ToDecimal(dyn[index]["RealQty"]);
                    // Entries with zero real quantity are skipped, which avoids dividing by zero
                    // and leaves their reference fields as mapped.
                    if (qty != new decimal(0))
                    {
                        Amount = GetRefAmount(ID);
                        dyn[index]["REFERENCEAMOUNT"] = Math.Round(Amount, 2);
                        // The price divides the unrounded amount, so for an amount of 110 and a
                        // quantity of 4 the amount field stores 110.00 and the price is 27.5.
                        dyn[index]["REFERENCEPRICE"] = Amount / qty;
                    }
                }
            }
        }

        /// <summary>
        /// 字段映射后，按电子秤数据填写申请单号和仓库，删除没有对应电子秤数据的分录
        /// </summary>
        /// <param name="e">字段映射后事件</param>
        public override void OnAfterFieldMapping(AfterFieldMappingEventArgs e)
        {
            base.OnAfterFieldMapping(e);
            try
            {
                // When the scale parameter is off, entries are left exactly as mapped.
                if (!ElecScaleDataServiceHelper.GetElecScaleParameter(this.Context, "FMORptAduitToInSpectAndPrdIn"))
                {
                    return;
                }
                // 取生产加工单
                var RPTData = ElecScaleDataServiceHelper.GetElecScaleDataDetail(this.Context, "PRD_MO", "PRD_MORPT");
                // With the parameter on, a push with no scale report data is rejected rather than
                // producing an unfiltered bill.
                if (RPTData == null || RPTData.Count == 0)
                {
                    throw new KDException("", "当前设置了【电子秤数据生成单据（加工订单下推加工汇报单）】参数，加工订单不能下推生成加工入库单，请检查!");
                }

                // 生产加工单
                var toBillExtEntryRows = e.TargetExtendDataEntitySet.FindByEntityKey("FEntity");
                // A bill with no entries is also rejected.
                if (toBillExtEntryRows == null || toBillExtEntryRows.Length == 0)
                {
                    throw new KDException("", "未找到生成的加工入库单据,不能生成加工入库单!");
                }
                foreach (var toBillRows in toBillExtEntryRows)
                {
                    // A target entry is matched to a scale row whose source entry ID equals the
                    // entry's order entry ID, and only the first match is used.
                    var reqRow = RPTData.Where(p => Convert.ToInt64(p["FSrcEntryID"]) == Convert.ToInt64(toBillRows.DataEntity["MoEntryId"])).FirstOrDefault();
                    if (reqRow != null)
                    {
                        toBillRows.DataEntity["ReqBillNo"] = reqRow["FBillNo"].ToString();
                        var info = CommonServiceHelper.GetDynamicObjectValue(base.Context, "FMaterialId", toBillRows.DataEntity["MaterialId_Id"].ToString(), e.TargetBusinessInfo);
                        //物料分仓存储
                        long FStockId = CommonExpand.GetDynamicValue<long>((info["MaterialStock"] as DynamicObjectCollection)[0], "StockId_Id", 0L);
                        toBillRows.DataEntity["StockId_Id"] = FStockId;
                        var stockInfo = CommonServiceHelper.GetDynamicObjectValue(base.Context, "FStockId", FStockId.ToString(), e.TargetBusinessInfo);
                        // Both the ID field and the loaded warehouse object are set, so the
                        // reference field and its ID stay consistent.
                        toBillRows.DataEntity["StockId"] = stockInfo;
                    }
                    else
                    {
                        // An unmatched entry is removed from its bill's Entity collection and from
                        // the extended set, so later conversion steps no longer see it.
                        var DrParent = toBillRows.DataEntity.Parent as DynamicObject;
                        var entryBaseProp = DrParent[ENTRY] as DynamicObjectCollection;
                        #region 释放
                        entryBaseProp.Remove(toBillRows.DataEntity);
                        e.TargetExtendDataEntitySet.RemoveExtendedDataEntity("FEntity", toBillRows);
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the rejections thrown above, is rethrown with this
                // prefix and the inner message.
                throw new KDException("", string.Format("电子秤数据生产订单下推生产加工单单据转换报错，原因：{0}!", ex.Message));
            }
        }

        #region 方法-获取参考成本
        /// <summary>
        /// 获取参考成本
        /// </summary>
        /// <param name="lMOEntryID"></param>
        /// <returns></returns>
        private decimal GetRefAmount(long lMOEntryID)
        {
            // The result is picked amount plus backflushed amount minus returned amount, each
            // summed over the given order entry.
            decimal result = new decimal(0);
            decimal InRef = new decimal(0);
            decimal BackRef = new decimal(0);
            decimal ReturnRef = new decimal(0);
            string sql = string.Empty;

            #region 领料
            // Only positive reference amounts are counted in each of the three sums.
            sql = "SELECT SUM(FREFERENCEAMOUNT) FROM T_PRD_PICKMTRLDATA WHERE FMOENTRYID = @FMOENTRYID and FREFERENCEAMOUNT > 0";
            var TempDymObjs1 = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, new SqlParam("@FMOENTRYID", KDDbType.Int64, lMOEntryID));
            if (TempDymObjs1.Count > 0)
            {
                InRef = Convert.ToDecimal(TempDymObjs1[0][0]);
            }
            #endregion

            #region 倒冲
            sql = "SELECT SUM(FREFERENCEAMOUNT) FROM T_PRD_FEEDMTRLDATA WHERE FMOENTRYID = @FMOENTRYID and FREFERENCEAMOUNT > 0";
            var TempDymObjs3 = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, new SqlParam("@FMOENTRYID", KDDbType.Int64, lMOEntryID));
            if (TempDymObjs3.Count > 0)
            {
                BackRef = Convert.ToDecimal(TempDymObjs3[0][0]);
            }
            #endregion

            #region 退料
            sql = "SELECT SUM(FREFERENCEAMOUNT) FROM T_PRD_RETURNMTRLENTRY WHERE FMOENTRYID = @FMOENTRYID and FREFERENCEAMOUNT > 0";
            var TempDymObjs2 = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, new SqlParam("@FMOENTRYID", KDDbType.Int64, lMOEntryID));
            if (TempDymObjs2.Count > 0)
            {
                ReturnRef = Convert.ToDecimal(TempDymObjs2[0][0]);
            }
            #endregion

            // For example, picks of 100, backflush of 20 and returns of 10 give 110, and a source
            // that has no rows adds nothing while its variable stays at zero.
            result = InRef + BackRef - ReturnRef;
            return result;
        }
        #endregion
    }
}

/*
 * Runs the save operation of the goods-request summary bill. Before the transaction writes the
 * bills, it stamps each entry's delivery-control flag from its application org's system parameter.
 * After the write, it uses the saved bill Ids to run SQL against the stored entries. First, the
 * direct and unified flags are merged in from the material master of each entry's application org.
 * Second, the delivery caps are computed from the org's sales over-delivery limit. Third, the
 * bill's material summary rows are rebuilt: they are grouped per material, and arrival date when
 * grouping asks for it, set against available stock in the distribution org, and bulk inserted
 * after the old summary rows are deleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.BD.ServiceHelper;
using IxbeNo.Core.BD;
using IxbeNo.Core.BD.ServiceArgs;
using IxbeNo.DE.App.CentralDistribution.ServicePlugIn.Validators;
using IxbeNo.DE.Common;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.AskGoodsSum
{
    /// <summary>
    /// 要货申请汇总保存插件
    /// </summary>
    [Description("要货申请汇总服务器端插件——保存处理")]
    public class SaveInit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 添加字段
        /// </summary>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // These keys make sure the loaded bills carry the fields that the plugin reads or
            // writes, such as the application org and delivery control used by SetDeliveryControl.
            e.FieldKeys.Add("FExchangeTypeId");
            e.FieldKeys.Add("FCurrencyIdBase");
            e.FieldKeys.Add("FSettleCurrId");
            e.FieldKeys.Add("FExchangeRate1");
            e.FieldKeys.Add("FDeliveryControl");
            e.FieldKeys.Add("FApplicationOrgId");
            base.OnPreparePropertys(e);
        }
        /// <summary>
        /// 添加校验器
        /// </summary>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            base.OnAddValidators(e);
            // The pay-status validator is attached at bill-header level, so it runs once per bill.
            AbstractValidator validator = new OrderPayStatusValidator
            {
                EntityKey = "FBillHead",
            };
            e.Validators.Add(validator);
        }
        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);
            // 设置发货超发控制
            foreach (var bill in e.DataEntitys)
            {
                // Sets the flag on the entities before they are written, so it is stored with
                // the bill.
                SetDeliveryControl(bill);
            }
        }
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            // A bill without an Id gives 0, which is then matched against no stored rows by the
            // SQL below.
            List<long> fidList = e.DataEntitys.Select(p => p.GetDynamicValue("Id", 0L)).ToList();
            SetSumEntryMatProperty(Context, fidList);
            // Each run sets the cap from the approved quantity times (1 + FOUTSTOCKLMTH / 100), so
            // saving the same bill twice gives the same cap. Example: 100 with a limit of 10 gives
            // 110 on every save.
            SetDeliveryMaxQty(Context, fidList);

            // The summary is rebuilt last, from the entry rows as stored after the two merges.
            SetSummaryList(Context, fidList);
        }
        /// <summary>
        /// 设置汇总单分录数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fidList"></param>
        /// <returns></returns>
        private void SetSummaryList(Context ctx, List<long> fidList)
        {
            var sumRows = GetSumList(ctx, fidList);
            // With no rows, the method returns before the delete, so the old summary rows of these
            // bills stay as they were.
            if (sumRows.Count() == 0)
            {
                return;
            }
            DataTable meterialSumTable = this.CreateMaterialSumTable(ctx, "T_SCMH_ApplyGoolsSummaryEntry");
            int index = 0;
            var dbServiceProvider = ServiceFactory.GetService<IDBService>(ctx);
            // One id is reserved from the summary-entry sequence for each result row; index walks
            // the rows and the ids together, so the two counts must match.
            List<long> fentryIdList = dbServiceProvider.GetSequenceInt64(ctx, "T_SCMH_ApplyGoolsSummaryEntry", sumRows.Count()).ToList();
            foreach (DynamicObject sumRow in sumRows)
            {
                var row = meterialSumTable.NewRow();
                row["FENTRYID"] = fentryIdList[index];
                // SEQ restarts at 1 for each bill, in material order, as numbered by the
                // ROW_NUMBER in GetSumList.
                row["FSEQ"] = sumRow["SEQ"];
                row["FID"] = sumRow["FID"];
                row["FSUMMATERIALID"] = sumRow["FMaterialId"];
                row["FSUMBASEUNITID"] = sumRow["FBaseUnitId"];
                row["FSUMREQBASEQTY"] = sumRow["FApplyBaseQty"];
                row["FSUMAPPROVEBASEQTY"] = sumRow["FBaseUnitQty"];
                row["FLEAVESTOCKBASEQTY"] = sumRow["FLeaveStockBaseQty"];
                row["FSHORTBASEQTY"] = sumRow["FShortBaseQty"];
                row["FSUMAUXUNITID"] = sumRow["FAUXUnitId"];
                row["FSUMAUXQTY"] = sumRow["FAUXQTY"];
                row["FSUMAUXSTOCKQTY"] = sumRow["FLeaveSECQty"];
                row["FAUXLEAVEQTY"] = sumRow["FAUXShortQty"];
                // Unless the bill groups by 'TBSUMBYWD', this is the fixed date 1900-1-1, because
                // the query collapses all arrival dates into a single group.
                row["FSUMARRIVALDATE"] = sumRow["FArrivalDate"];
                row["FSUMUNITID"] = sumRow["FSTOREUNITID"];

                // 计算库存单位的数量
                if (sumRow["FSTOREUNITID"].ToString().Equals(sumRow["FBaseUnitId"].ToString()))
                {
                    row["FSUMREQQTY"] = sumRow["FApplyBaseQty"];
                    row["FSUMAPPROVEQTY"] = sumRow["FBaseUnitQty"];
                    row["FLEAVESTOCKQTY"] = sumRow["FLeaveStockBaseQty"];
                    row["FSHORTQTY"] = sumRow["FShortBaseQty"];
                }
                else
                {
                    // The rate is looked up per master material, from the base unit to the stock
                    // unit. Only the four base quantities are converted; the auxiliary-unit fields
                    // are copied unchanged above.
                    GetUnitConvertRateArgs arg = new GetUnitConvertRateArgs();
                    arg.MasterId = sumRow.GetDynamicValue("FMASTERID", 0L);
                    arg.SourceUnitId = sumRow.GetDynamicValue("FBaseUnitId", 0L);
                    arg.DestUnitId = sumRow.GetDynamicValue("FSTOREUNITID", 0L);
                    UnitConvert ratDataService = UnitConvertServiceHelper.GetUnitConvertRate(Context, arg);
                    row["FSUMREQQTY"] = ratDataService.ConvertQty(sumRow.GetDynamicValue("FApplyBaseQty", 0M), "");
                    row["FSUMAPPROVEQTY"] = ratDataService.ConvertQty(sumRow.GetDynamicValue("FBaseUnitQty", 0M), "");
                    row["FLEAVESTOCKQTY"] = ratDataService.ConvertQty(sumRow.GetDynamicValue("FLeaveStockBaseQty", 0M), "");
                    row["FSHORTQTY"] = ratDataService.ConvertQty(sumRow.GetDynamicValue("FShortBaseQty", 0M), "");
                }

                meterialSumTable.Rows.Add(row);
                index++;
            }

            // The old summary rows of these bills are deleted before the insert, so saving a bill
            // again replaces its summary rather than adding to it.
            this.DeleteSummaryEntry(ctx, fidList);
            this.SaveData(ctx, meterialSumTable);
        }
        /// <summary>
        /// 清空原来的数据
        /// </summary>
        /// <param name="ctx"></param>
        private void DeleteSummaryEntry(Context ctx, List<long> fidList)
        {
            // This removes every summary row of the saved bills, whichever rows the new query
            // returns.
            string sql = string.Format(@"delete T_SCMH_ApplyGoolsSummaryEntry WHERE fid IN ({0});",
                string.Join<long>(",", (IEnumerable<long>)fidList));
            DBUtils.Execute(ctx, sql);
        }
        /// <summary>
        /// 获取物料汇总
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fidList"></param>
        private DynamicObjectCollection GetSumList(Context ctx, List<long> fidList)
        {
            // One row is built per bill, material, master, stock unit, base unit, aux unit and
            // arrival-date group. TSTK is the available stock of the bill's distribution org (base
            // qty minus locked qty, summed), joined by master material. TASS sums the bill's own
            // entries per material across all dates and units. The short quantity is available
            // stock minus approved total, capped at zero. Example: 80 available and 100 approved
            // gives -20; 120 available gives 0. The aux short quantity uses secondary stock
            // against the aux quantity in the same way.
            string szSql = String.Format(
            @"SELECT TS.FID,ROW_NUMBER() OVER(partition by TS.FID order by TS.FID,TSA.FMaterialId) SEQ,TSA.FMaterialId,TBM.FMASTERID,TBMS.FSTOREUNITID,TSA.FBaseUnitId,TSA.FAUXUnitId,CASE WHEN TS.FGROUPBY = 'TBSUMBYWD' THEN TSA.FArrivalDate ELSE '1900-1-1' END AS FArrivalDate,
	            SUM(TSA.FApplyBaseQty) FApplyBaseQty,SUM(TSA.FBaseUnitQty) FBaseUnitQty,SUM(TSA.FAUXQTY) FAUXQTY,
	            ISNULL(TSTK.FLeaveStockQty,0) AS FLeaveStockBaseQty,ISNULL(TASS.FBaseUnitQty, 0) AS FSUMBaseUnitQty, ISNULL(TASS.FApplyBaseQty, 0) AS FSUMApplyBaseQty,
	            CASE WHEN ISNULL(TSTK.FLeaveStockQty,0) - ISNULL(TASS.FBaseUnitQty,0) >= 0 THEN 0 ELSE ISNULL(TSTK.FLeaveStockQty,0) - ISNULL(TASS.FBaseUnitQty,0) END AS FShortBaseQty,
	            ISNULL(TSTK.FLeaveSECQty,0) AS FLeaveSECQty,
	            CASE WHEN ISNULL(TSTK.FLeaveSECQty,0) - ISNULL(TASS.FAUXQTY,0) >= 0 THEN 0 ELSE ISNULL(TSTK.FLeaveSECQty,0) - ISNULL(TASS.FAUXQTY,0) END AS FAUXShortQty
            FROM T_SCMH_ApplyGoolsSum TS
            INNER JOIN T_SCMH_APPLYGOOLSSUMENTRY TSA ON TSA.FID = TS.FID
            INNER JOIN T_BD_MATERIAL TBM ON TSA.FMATERIALID = TBM.FMATERIALID
            INNER JOIN T_BD_MATERIALSTOCK TBMS ON TBMS.FMATERIALID = TBM.FMATERIALID
            LEFT JOIN (SELECT FSTOCKORGID, FMaterialId, SUM(FBASEQTY - FBASELOCKQTY) AS FLeaveStockQty,SUM(FSECQTY - FSECLOCKQTY) AS FLeaveSECQty  
              FROM T_STK_INVENTORY GROUP BY FSTOCKORGID,FMaterialId) TSTK ON TSTK.FSTOCKORGID = TS.FDISTRIBUTIONORGID AND TBM.FMASTERID = TSTK.FMaterialId
            LEFT JOIN (SELECT FID,FMATERIALID, SUM(ISNULL(FApplyBaseQty, 0)) AS FApplyBaseQty, SUM(ISNULL(FBaseUnitQty, 0)) AS FBaseUnitQty, SUM(ISNULL(FAUXQTY, 0)) AS FAUXQTY 
              FROM T_SCMH_APPLYGOOLSSUMENTRY GROUP BY FID,FMATERIALID)TASS ON TSA.FID = TASS.FID AND TSA.FMaterialId = TASS.FMaterialId
            WHERE TS.FID IN ({0})
            GROUP BY TS.FID,TSA.FMaterialId,TBM.FMASTERID,TBMS.FSTOREUNITID,TSA.FBaseUnitId,TSA.FAUXUnitId,TS.FGROUPBY,CASE WHEN TS.FGROUPBY = 'TBSUMBYWD' THEN TSA.FArrivalDate ELSE '1900-1-1' END,
	            TSTK.FLeaveStockQty,TSTK.FLeaveSECQty,TASS.FBaseUnitQty,TASS.FApplyBaseQty,TASS.FAUXQTY
            order by TS.FID,TSA.FMaterialId; "
            , String.Join(",", fidList));
            // Each returned row becomes one summary entry in SetSummaryList, which reads the
            // columns by the aliases given here.
            return DBUtils.ExecuteDynamicObject(ctx, szSql);
        }
        /// <summary>
        /// 批量插入数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dts"></param>
        private void SaveData(Context ctx, params DataTable[] dts)
        {
            foreach (DataTable item in dts)
            {
                // Each table is written through a bulk insert; the rows carry their own entry ids
                // from the sequence.
                DBUtils.BulkInserts(ctx, item);
            }
        }
        /// <summary>
        /// 设置汇总物料只读/可编辑
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fidList"></param>
        private void SetSumEntryMatProperty(Context ctx, List<long> fidList)
        {
            // For each saved entry, the material is found again in the entry's application org
            // through the shared master id. The direct and unified flags are copied from that
            // org's material base record. Entries whose material has no record in that org do not
            // match and keep their values.
            string szSql = String.Format(@"MERGE INTO T_SCMH_APPLYGOOLSSUMENTRY TSA
                USING(SELECT DISTINCT TSA.FAPPLICATIONORGID,TSA.FMATERIALID,TBMB.FISUNIFICATIONCD,TBMB.FISDIRECTCD 
                FROM T_SCMH_APPLYGOOLSSUMENTRY TSA
                INNER JOIN T_BD_Material TBM ON TBM.FMATERIALID = TSA.FMATERIALID
                INNER JOIN T_BD_Material TBM2 ON TBM2.FMASTERID = TBM.FMASTERID AND TBM2.FUSEORGID = TSA.FAPPLICATIONORGID
                INNER JOIN T_BD_MaterialBase TBMB ON TBMB.FMATERIALID = TBM2.FMATERIALID
                WHERE TSA.FID IN ({0})) ST
                ON (ST.FMATERIALID = TSA.FMATERIALID AND ST.FAPPLICATIONORGID = TSA.FAPPLICATIONORGID AND TSA.FID IN ({0}))
                WHEN MATCHED
                THEN UPDATE SET TSA.FISDIRECTCD = ST.FISDIRECTCD,
                TSA.FISUNIFICATIONCD = ST.FISUNIFICATIONCD; "
            , String.Join(",", fidList));
            DBUtils.Execute(ctx, szSql);
        }
        /// <summary>
        /// 设置发货上限
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fidList"></param>
        /// <returns></returns>
        private void SetDeliveryMaxQty(Context ctx, List<long> fidList)
        {
            // The over-delivery percentage comes from the sales data of the same master material
            // in the entry's application org. Entries without such a record do not match, and
            // their caps stay as they were.
            string szSql = String.Format(@"MERGE INTO T_SCMH_APPLYGOOLSSUMENTRY TSA
            USING(SELECT DISTINCT TSA.FAPPLICATIONORGID, TSA.FMATERIALID,TBMS.FOUTSTOCKLMTH
            FROM T_SCMH_ApplyGoolsSum TS
            INNER JOIN T_SCMH_APPLYGOOLSSUMENTRY TSA ON TSA.FID = TS.FID
            INNER JOIN T_BD_Material TBM ON TBM.FMATERIALID = TSA.FMATERIALID
            INNER JOIN T_BD_Material TBM2 ON TBM2.FMASTERID = TBM.FMASTERID AND TBM2.FUSEORGID = TSA.FAPPLICATIONORGID
            INNER JOIN T_BD_MATERIALSALE TBMS ON TBMS.FMATERIALID = TBM2.FMATERIALID
            WHERE TSA.FID IN ({0})) ST
            ON (ST.FMATERIALID = TSA.FMATERIALID AND ST.FAPPLICATIONORGID = TSA.FAPPLICATIONORGID AND TSA.FID IN ({0}))
            WHEN MATCHED
            THEN UPDATE SET TSA.FDeliveryMaxQty = TSA.FApproveQty * (1 + ST.FOUTSTOCKLMTH / 100),
            TSA.FBaseDeliveryMaxQty = TSA.FBaseUnitQty  * (1 + ST.FOUTSTOCKLMTH / 100);; "
            , String.Join(",", fidList));
            DBUtils.Execute(ctx, szSql);
        }
        /// <summary>
        /// 从参数设置读出 发货数量以订单为限
        /// </summary>
        /// <param name="bill"></param>
        private void SetDeliveryControl(DynamicObject bill)
        {
            DynamicObjectCollection entries = bill["FEntity"] as DynamicObjectCollection;
            // This caches one parameter lookup per distinct application org, so a bill with many
            // rows from one org reads the parameter once.
            Dictionary<long, bool> keyValuePairs = new Dictionary<long, bool>();
            long applicationOrgId = 0;
            foreach (var entry in entries)
            {
                applicationOrgId = entry.GetDynamicValue("FApplicationOrgId_id", 0L);
                if (!keyValuePairs.ContainsKey(applicationOrgId))
                {
                    // The over-delivery check parameter defaults to false when it is not set. A
                    // row without an org has key 0 and is looked up with org 0.
                    keyValuePairs.Add(applicationOrgId, CommonServiceHelper.GetSystemParamValue<bool>(Context, applicationOrgId, "DE_SCMS_SystemParameter", "FChkSendExcess", false));
                }
            }

            // The second pass writes the cached value into every entry, so all rows of one org get
            // the same flag.
            foreach (var entry in entries)
            {
                applicationOrgId = entry.GetDynamicValue("FApplicationOrgId_id", 0L);
                entry["DeliveryControl"] = keyValuePairs[applicationOrgId];
            }
        }
        /// <summary>
        /// 设置汇率
        /// </summary>
        /// <param name="bill"></param>
        private void SetExchangeRate(DynamicObject bill)
        {
            long baseCurrId = Convert.ToInt64(bill["FCurrencyIdBase_Id"]);
            long settleCurrId = Convert.ToInt64(bill["SettleCurrId_Id"]);
            if (baseCurrId == settleCurrId)
            {
                bill["FExchangeRate1"] = 1;
                return;
            }
            int exchangeTypeId = Convert.ToInt32(bill["ExchangeTypeId_Id"]);
            DateTime sDate = Convert.ToDateTime(bill["SDate"]);
            KeyValuePair<decimal, int> decimalInt = CommonServiceHelper.GetExchangeRateAndDecimal(this.Context, settleCurrId, baseCurrId, exchangeTypeId, sDate, sDate);
            bill["FExchangeRate1"] = Math.Round(decimalInt.Key, decimalInt.Value);
        }

        /// <summary>
        /// 创建物料汇总单分录临时表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="tableName">临时表名</param>
        /// <returns></returns>
        private DataTable CreateMaterialSumTable(Context ctx, string tableName)
        {
            // The table carries the name of the target table, and its 19 column names must match
            // the names set in SetSummaryList; a DataRow indexer throws on an unknown column name.
            DataTable sumTable = new DataTable(tableName);
            DataColumn seqColumn = new DataColumn("FSEQ", typeof(int));
            DataColumn entryIdColumn = new DataColumn("FENTRYID", typeof(long));
            DataColumn idColumn = new DataColumn("FID", typeof(long));
            DataColumn materialIdColumn = new DataColumn("FSUMMATERIALID", typeof(long));
            DataColumn baseUnitIdColumn = new DataColumn("FSUMBASEUNITID", typeof(long));
            DataColumn reqBaseQtyColumn = new DataColumn("FSUMREQBASEQTY", typeof(decimal));
            DataColumn approveBaseQtyColumn = new DataColumn("FSUMAPPROVEBASEQTY", typeof(decimal));
            DataColumn leaveStockBaseQtyColumn = new DataColumn("FLEAVESTOCKBASEQTY", typeof(decimal));
            DataColumn shortBaseQtyColumn = new DataColumn("FSHORTBASEQTY", typeof(decimal));

            DataColumn unitIdColumn = new DataColumn("FSUMUNITID", typeof(long));
            DataColumn reqQtyColumn = new DataColumn("FSUMREQQTY", typeof(decimal));
            DataColumn approveQtyColumn = new DataColumn("FSUMAPPROVEQTY", typeof(decimal));
            DataColumn leaveStockQtyColumn = new DataColumn("FLEAVESTOCKQTY", typeof(decimal));
            DataColumn shortQtyColumn = new DataColumn("FSHORTQTY", typeof(decimal));

            DataColumn auxUnitIdColumn = new DataColumn("FSUMAUXUNITID", typeof(long));
            DataColumn auxQtyColumn = new DataColumn("FSUMAUXQTY", typeof(decimal));
            DataColumn auxStockQtyColumn = new DataColumn("FSUMAUXSTOCKQTY", typeof(decimal));
            DataColumn auxLeaveQtyColumn = new DataColumn("FAUXLEAVEQTY", typeof(decimal));

            DataColumn arrivalDateColumn = new DataColumn("FSUMARRIVALDATE", typeof(DateTime));
            sumTable.Columns.Add(seqColumn);
            sumTable.Columns.Add(entryIdColumn);
            sumTable.Columns.Add(idColumn);
            sumTable.Columns.Add(materialIdColumn);
            sumTable.Columns.Add(baseUnitIdColumn);
            sumTable.Columns.Add(reqBaseQtyColumn);
            sumTable.Columns.Add(approveBaseQtyColumn);
            sumTable.Columns.Add(leaveStockBaseQtyColumn);
            sumTable.Columns.Add(shortBaseQtyColumn);
            sumTable.Columns.Add(unitIdColumn);
            sumTable.Columns.Add(reqQtyColumn);
            sumTable.Columns.Add(approveQtyColumn);
            sumTable.Columns.Add(leaveStockQtyColumn);
            sumTable.Columns.Add(shortQtyColumn);
            sumTable.Columns.Add(auxUnitIdColumn);
            sumTable.Columns.Add(auxQtyColumn);
            sumTable.Columns.Add(auxStockQtyColumn);
            sumTable.Columns.Add(auxLeaveQtyColumn);
            sumTable.Columns.Add(arrivalDateColumn);
            return sumTable;
        }
    }
}

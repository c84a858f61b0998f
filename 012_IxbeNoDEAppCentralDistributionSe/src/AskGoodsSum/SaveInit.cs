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
            foreach (var dynamicObject in e.DataEntitys)
            {
                // Sets the flag on the entities before they are written, so it is stored with
                // the bill.
                SetDeliveryControl(dynamicObject);
            }
        }
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            // Ids of every saved bill; all later steps work on these bills as one batch, and an id
            // missing from the entity defaults to 0.
            List<long> fidList = e.DataEntitys.Select(p => p.GetDynamicValue("Id", 0L)).ToList();
            // Runs before the summary is rebuilt, so the direct and unified flags copied from the
            // material of each application org are in place when the entries are read again.
            SetSumEntryMatProperty(Context, fidList);
            // Each run multiplies the stored cap again by (1 + FOUTSTOCKLMTH / 100), so saving the
            // same bill twice raises the cap twice. Example: a cap of 100 with a limit of 10
            // becomes 110, then 121.
            SetDeliveryMaxQty(Context, fidList);

            // Runs last, so the summary reads the entry quantities as they stand inside this
            // transaction.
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
            var list = GetSumList(ctx, fidList);
            // With no source lines, the old summary entries stay as they are, because the delete
            // is never reached.
            if (list.Count() == 0)
            {
                return;
            }
            DataTable meterialSumTable = this.CreateMaterialSumTable(ctx, "T_SCMH_ApplyGoolsSummaryEntry");
            int index = 0;
            var dbServiceProvider = ServiceFactory.GetService<IDBService>(ctx);
            // One entry id is reserved per summary row, so the index runs in step with the list.
            List<long> fentryIdList = dbServiceProvider.GetSequenceInt64(ctx, "T_SCMH_ApplyGoolsSummaryEntry", list.Count()).ToList();
            foreach (DynamicObject dynamicObject1 in list)
            {
                var row = meterialSumTable.NewRow();
                row["FENTRYID"] = fentryIdList[index];
                row["FSEQ"] = dynamicObject1["SEQ"];
                row["FID"] = dynamicObject1["FID"];
                row["FSUMMATERIALID"] = dynamicObject1["FMaterialId"];
                row["FSUMBASEUNITID"] = dynamicObject1["FBaseUnitId"];
                row["FSUMREQBASEQTY"] = dynamicObject1["FApplyBaseQty"];
                row["FSUMAPPROVEBASEQTY"] = dynamicObject1["FBaseUnitQty"];
                row["FLEAVESTOCKBASEQTY"] = dynamicObject1["FLeaveStockBaseQty"];
                row["FSHORTBASEQTY"] = dynamicObject1["FShortBaseQty"];
                row["FSUMAUXUNITID"] = dynamicObject1["FAUXUnitId"];
                row["FSUMAUXQTY"] = dynamicObject1["FAUXQTY"];
                row["FSUMAUXSTOCKQTY"] = dynamicObject1["FLeaveSECQty"];
                row["FAUXLEAVEQTY"] = dynamicObject1["FAUXShortQty"];
                row["FSUMARRIVALDATE"] = dynamicObject1["FArrivalDate"];
                row["FSUMUNITID"] = dynamicObject1["FSTOREUNITID"];

                // 计算库存单位的数量
                if (dynamicObject1["FSTOREUNITID"].ToString().Equals(dynamicObject1["FBaseUnitId"].ToString()))
                {
                    row["FSUMREQQTY"] = dynamicObject1["FApplyBaseQty"];
                    row["FSUMAPPROVEQTY"] = dynamicObject1["FBaseUnitQty"];
                    row["FLEAVESTOCKQTY"] = dynamicObject1["FLeaveStockBaseQty"];
                    row["FSHORTQTY"] = dynamicObject1["FShortBaseQty"];
                }
                else
                {
                    GetUnitConvertRateArgs arg = new GetUnitConvertRateArgs();
                    arg.MasterId = dynamicObject1.GetDynamicValue("FMASTERID", 0L);
                    arg.SourceUnitId = dynamicObject1.GetDynamicValue("FBaseUnitId", 0L);
                    arg.DestUnitId = dynamicObject1.GetDynamicValue("FSTOREUNITID", 0L);
                    // Rate is looked up per material master, from the base unit to the store unit.
                    UnitConvert ratDataService = UnitConvertServiceHelper.GetUnitConvertRate(Context, arg);
                    // Shortages stay zero or negative after conversion, as the query never returns
                    // a positive shortage.
                    row["FSUMREQQTY"] = ratDataService.ConvertQty(dynamicObject1.GetDynamicValue("FApplyBaseQty", 0M), "");
                    row["FSUMAPPROVEQTY"] = ratDataService.ConvertQty(dynamicObject1.GetDynamicValue("FBaseUnitQty", 0M), "");
                    row["FLEAVESTOCKQTY"] = ratDataService.ConvertQty(dynamicObject1.GetDynamicValue("FLeaveStockBaseQty", 0M), "");
                    row["FSHORTQTY"] = ratDataService.ConvertQty(dynamicObject1.GetDynamicValue("FShortBaseQty", 0M), "");
                }

                meterialSumTable.Rows.Add(row);
                index++;
            }

            // Old rows are deleted only after the new table is fully built, so a failure while
            // converting leaves the existing summary untouched.
            this.DeleteSummaryEntry(ctx, fidList);
            this.SaveData(ctx, meterialSumTable);
        }
        /// <summary>
        /// 清空原来的数据
        /// </summary>
        /// <param name="ctx"></param>
        private void DeleteSummaryEntry(Context ctx, List<long> fidList)
        {
            // The id list is joined straight into the SQL; an empty list would produce "IN ()",
            // which is invalid SQL.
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
            // Lines are grouped per bill, material, units and arrival date. The arrival date only
            // splits lines when FGROUPBY is 'TBSUMBYWD'; otherwise it is fixed at 1900-1-1. SEQ
            // restarts at 1 for each bill. Free stock is the base quantity minus the locked
            // quantity in the distribution org. Shortage is free stock minus the approved total,
            // floored at 0. Example: 30 free and 50 approved gives -20; 60 free gives 0.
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
            // Returns a collection even when no rows match; the caller checks Count for that case.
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
                // Bulk insert matches DataTable columns by name, so the column names here must
                // equal the table's columns.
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
            // Flags are taken from the material copy that belongs to each line's application org,
            // found through the shared FMASTERID. Lines with no such copy keep their current
            // values.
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
            // Integer division by 100 would truncate if FOUTSTOCKLMTH were an integer column, so a
            // change of column type would change the result.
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
            THEN UPDATE SET TSA.FDeliveryMaxQty = TSA.FDeliveryMaxQty * (1 + ST.FOUTSTOCKLMTH / 100),
            TSA.FBaseDeliveryMaxQty = TSA.FBaseDeliveryMaxQty  * (1 + ST.FOUTSTOCKLMTH / 100);; "
            , String.Join(",", fidList));
            DBUtils.Execute(ctx, szSql);
        }
        /// <summary>
        /// 从参数设置读出 发货数量以订单为限
        /// </summary>
        /// <param name="dynamicObject"></param>
        private void SetDeliveryControl(DynamicObject dynamicObject)
        {
            DynamicObjectCollection entries = dynamicObject["FEntity"] as DynamicObjectCollection;
            // Reads the parameter once per distinct application org, so many lines from the same
            // org cost a single lookup.
            Dictionary<long, bool> keyValuePairs = new Dictionary<long, bool>();
            long applicationOrgId = 0;
            foreach (var entry in entries)
            {
                applicationOrgId = entry.GetDynamicValue("FApplicationOrgId_id", 0L);
                if (!keyValuePairs.ContainsKey(applicationOrgId))
                {
                    keyValuePairs.Add(applicationOrgId, CommonServiceHelper.GetSystemParamValue<bool>(Context, applicationOrgId, "DE_SCMS_SystemParameter", "FChkSendExcess", false));
                }
            }

            foreach (var entry in entries)
            {
                applicationOrgId = entry.GetDynamicValue("FApplicationOrgId_id", 0L);
                // Every key was added in the first loop, so the lookup cannot miss.
                entry["DeliveryControl"] = keyValuePairs[applicationOrgId];
            }
        }
        /// <summary>
        /// 设置汇率
        /// </summary>
        /// <param name="dynamicObject"></param>
        private void SetExchangeRate(DynamicObject dynamicObject)
        {
            long baseCurrId = Convert.ToInt64(dynamicObject["FCurrencyIdBase_Id"]);
            long settleCurrId = Convert.ToInt64(dynamicObject["SettleCurrId_Id"]);
            // When the currencies match, the rate is fixed at 1 and no rate lookup is made.
            if (baseCurrId == settleCurrId)
            {
                dynamicObject["FExchangeRate1"] = 1;
                return;
            }
            int exchangeTypeId = Convert.ToInt32(dynamicObject["ExchangeTypeId_Id"]);
            DateTime sDate = Convert.ToDateTime(dynamicObject["SDate"]);
            // Looks up the settlement-to-base rate on SDate, used as both start and end of the
            // range, and rounds to the precision that comes back with it.
            KeyValuePair<decimal, int> decimalInt = CommonServiceHelper.GetExchangeRateAndDecimal(this.Context, settleCurrId, baseCurrId, exchangeTypeId, sDate, sDate);
            dynamicObject["FExchangeRate1"] = Math.Round(decimalInt.Key, decimalInt.Value);
        }

        /// <summary>
        /// 创建物料汇总单分录临时表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="tableName">临时表名</param>
        /// <returns></returns>
        private DataTable CreateMaterialSumTable(Context ctx, string tableName)
        {
            DataTable dataTable1 = new DataTable(tableName);
            DataColumn col1 = new DataColumn("FSEQ", typeof(int));
            DataColumn col2 = new DataColumn("FENTRYID", typeof(long));
            DataColumn col3 = new DataColumn("FID", typeof(long));
            DataColumn col4 = new DataColumn("FSUMMATERIALID", typeof(long));
            DataColumn col5 = new DataColumn("FSUMBASEUNITID", typeof(long));
            DataColumn col6 = new DataColumn("FSUMREQBASEQTY", typeof(decimal));
            DataColumn col7 = new DataColumn("FSUMAPPROVEBASEQTY", typeof(decimal));
            DataColumn col8 = new DataColumn("FLEAVESTOCKBASEQTY", typeof(decimal));
            DataColumn col9 = new DataColumn("FSHORTBASEQTY", typeof(decimal));

            DataColumn col10 = new DataColumn("FSUMUNITID", typeof(long));
            DataColumn col11 = new DataColumn("FSUMREQQTY", typeof(decimal));
            DataColumn col12 = new DataColumn("FSUMAPPROVEQTY", typeof(decimal));
            DataColumn col13 = new DataColumn("FLEAVESTOCKQTY", typeof(decimal));
            DataColumn col14 = new DataColumn("FSHORTQTY", typeof(decimal));

            DataColumn col15 = new DataColumn("FSUMAUXUNITID", typeof(long));
            DataColumn col16 = new DataColumn("FSUMAUXQTY", typeof(decimal));
            DataColumn col17 = new DataColumn("FSUMAUXSTOCKQTY", typeof(decimal));
            DataColumn col18 = new DataColumn("FAUXLEAVEQTY", typeof(decimal));

            DataColumn col19 = new DataColumn("FSUMARRIVALDATE", typeof(DateTime));
            dataTable1.Columns.Add(col1);
            dataTable1.Columns.Add(col2);
            dataTable1.Columns.Add(col3);
            dataTable1.Columns.Add(col4);
            dataTable1.Columns.Add(col5);
            dataTable1.Columns.Add(col6);
            dataTable1.Columns.Add(col7);
            dataTable1.Columns.Add(col8);
            dataTable1.Columns.Add(col9);
            dataTable1.Columns.Add(col10);
            dataTable1.Columns.Add(col11);
            dataTable1.Columns.Add(col12);
            dataTable1.Columns.Add(col13);
            dataTable1.Columns.Add(col14);
            dataTable1.Columns.Add(col15);
            dataTable1.Columns.Add(col16);
            dataTable1.Columns.Add(col17);
            dataTable1.Columns.Add(col18);
            dataTable1.Columns.Add(col19);
            return dataTable1;
        }
    }
}

/*
 * Implements IDistributionSumService with database queries over the goods-request summary tables.
 * These cover bill status, a link-table check, the entry count, an inventory-aware summary of
 * request lines, and a write-back of purchase order data into summary entries. Private helpers
 * load DE_SCMH_ApplyGoodsSum bills by id and renumber their entry rows. Every method runs with the
 * caller's context through DBUtils or the platform's view service.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.CentralDistribution.Contracts;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    public class DistributionSumService : IDistributionSumService
    {
        /// <summary>
        /// Converts each key to long, e.g. ["5","7"] become 5 and 7. It then loads those bills and
        /// renumbers each FEntity collection in memory; nothing is saved here.
        /// </summary>
        private DynamicObject[] ResortPurRequisitionEntryRow(Context ctx, string[] primaryKeyValues)
        {
            List<object> keys = new List<object>();
            (from s in primaryKeyValues
             select s).ToList().ForEach(x =>
             {
                 keys.Add(Convert.ToInt64(x));
             });
            DynamicObject[] purRequiRequisitions = GetPurRequisition(ctx, keys);
            foreach (var purRequiRequisition in purRequiRequisitions)
            {
                DynamicObjectCollection entryCollection = purRequiRequisition["FEntity"] as DynamicObjectCollection;
                this.ResortEntry(entryCollection);
            }
            return purRequiRequisitions;
        }

        /// <summary>
        /// Loads the form metadata only to get its dynamic object type, then reads all requested
        /// bills in one IViewService.Load call.
        /// </summary>
        private DynamicObject[] GetPurRequisition(Context ctx, List<object> objlist)
        {
            var bizObjFormData = (Kingdee.BOS.Core.Metadata.FormMetadata)Kingdee.BOS.Contracts.ServiceFactory.GetMetaDataService(ctx).Load(ctx, "DE_SCMH_ApplyGoodsSum", true);
            BusinessInfo bizObjBusinessInfo = bizObjFormData.BusinessInfo;
            DynamicObjectType billType = bizObjBusinessInfo.GetDynamicObjectType();

            var viewService = ServiceHelper.GetService<IViewService>();
            //循环加载业务对象集合
            return viewService.Load(ctx, objlist.ToArray(), billType);
        }

        /// <summary>
        /// Seq follows collection order starting at 1, e.g. three rows get 1, 2, 3 whatever their
        /// earlier values were.
        /// </summary>
        private void ResortEntry(DynamicObjectCollection entry)
        {
            int i = 1;
            foreach (DynamicObject o in entry)
            {
                o["Seq"] = i++;
            }
        }

        /// <summary>
        /// Returns the FDocumentStatus text of the bill, or "" when no row matches the id.
        /// </summary>
        public string GetBillStatus(Context ctx, long fid)
        {
            List<SqlParam> paor = new List<SqlParam>();
            paor.Add(new SqlParam("@Fid", System.Data.DbType.Int64, fid));
            string sql = "SELECT FDocumentStatus FROM T_SCMH_ApplyGoolsSum WHERE Fid=@Fid";
            using (IDataReader reader = DBUtils.ExecuteReader(ctx, sql, paor))
            {
                if (reader.Read())
                {
                    string status = reader["FDocumentStatus"].ToString();
                    reader.Close();
                    return status;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Converts every id to long before joining, so a non-numeric id throws before any query
        /// runs. The result is true only when the scalar equals 1, which happens when any row in
        /// linkTable has a matching fsbillid.
        /// </summary>
        public bool BillIsAssociated(Kingdee.BOS.Context ctx, string linkTable, string[] fid)
        {
            string strSQL = "select top 1 1 from {0} where fsbillid in ({1})";
            strSQL = string.Format(strSQL, linkTable, string.Join(",", fid.Select(x => Convert.ToInt64(x))));
            int count = DBUtils.ExecuteScalar<int>(ctx, strSQL, -1, null);
            return count == 1;
        }

        /// <summary>
        /// Counts the bill's summary entry rows, passing -1 as the ExecuteScalar default value.
        /// </summary>
        public int GetPURReqEntryEntryRowNum(Kingdee.BOS.Context ctx, long fid)
        {
            string strSql = "SELECT count(*) FROM  T_SCMH_ApplyGoolsSumEntry WHERE fid = @fid ";
            SqlParam fidSq = new SqlParam("@fid", DbType.Int64, fid);
            return DBUtils.ExecuteScalar<int>(ctx, strSql, -1, new SqlParam[] { fidSq });
        }
        /// <summary>
        /// Builds one SQL batch: load request lines into a temp table, group them into a second
        /// temp table, select the groups with stock and shortage figures, then drop both tables.
        /// The first result set is returned.
        /// </summary>
        public DataTable GetSummaryList(Context ctx, int DispatchOrgID, string sGroupBy, DynamicObjectCollection objCollectionEntity)
        {
            DataTable tbSumAgent = new DataTable();

            StringBuilder strSQL = new StringBuilder();
            strSQL.AppendLine(" CREATE TABLE #tmpSumTable ");
            strSQL.AppendLine(" ( ");
            strSQL.AppendLine(" 	FMaterialId_id int NOT NULL, ");
            strSQL.AppendLine(" 	FBaseUnitId_id int NOT NULL, ");
            strSQL.AppendLine(" 	FApplyBaseQty decimal(23,10) NOT NULL, ");
            strSQL.AppendLine(" 	FBaseUnitQty decimal(23,10) NOT NULL, ");
            strSQL.AppendLine(" 	FArrivalDate datetime ");
            strSQL.AppendLine(" ) ");
            foreach (DynamicObject o in objCollectionEntity)
            {
                // Ids go through Convert.ToInt32 and are widened to long. Rows with material 0 are
                // skipped below.
                long iMaterialId = Convert.ToInt32(o["MaterialId_id"]);
                long iBaseUnitId = Convert.ToInt32(o["BaseUnitId_id"]);
                decimal iApplyQty = Convert.ToDecimal(o["FApplyBaseQty"]); //要货辅助数量
                decimal iUnitQty = Convert.ToDecimal(o["FBaseUnitQty"]); //要货基本
                // Time of day is dropped, so lines for the same material and unit on the same day
                // fall into one group under date grouping.
                string iDate = Convert.ToDateTime(o["ArrivalDate"]).ToString("yyyy-MM-dd");

                if (iMaterialId != 0)
                {
                    strSQL.AppendLine(" INSERT INTO #tmpSumTable(FMaterialId_id, FBaseUnitId_id, FApplyBaseQty, FBaseUnitQty,  FArrivalDate) ");
                    strSQL.AppendLine($" VALUES ({iMaterialId}, {iBaseUnitId}, {iApplyQty}, {iUnitQty},  '{iDate}') ");
                }
            }

            strSQL.AppendLine(" SELECT FMaterialId_id, FBaseUnitId_id, SUM(FApplyBaseQty) AS FApplyBaseQty, SUM(FBaseUnitQty) AS FBaseUnitQty ");
            // "TBSUMBYWD" also groups by arrival date. Any other value puts all dates into one
            // group per material and unit, under a fixed constant date.
            if (sGroupBy == "TBSUMBYWD")
            {
                strSQL.AppendLine(" ,FArrivalDate");
            }
            else
            {
                strSQL.AppendLine(" ,'1900-1-1' AS FArrivalDate");
            }
            strSQL.AppendLine(" INTO #tmpAskTable FROM #tmpSumTable ");
            strSQL.AppendLine(" GROUP BY FMaterialId_id, FBaseUnitId_id");
            if (sGroupBy == "TBSUMBYWD")
            {
                strSQL.AppendLine(" ,FArrivalDate");
            }
            //汇总要货SQL
            strSQL.AppendLine(" SELECT TAS.FMaterialId_id, TAS.FBaseUnitId_id, TAS.FApplyBaseQty, TAS.FBaseUnitQty, TAS.FArrivalDate, ISNULL(TSTK.FLeaveStockQty,0) AS FLeaveStockQty, ");
            strSQL.AppendLine(" ISNULL(TASS.FBaseUnitQty, 0) AS FSUMBaseUnitQty, ISNULL(TASS.FApplyBaseQty, 0) AS FSUMApplyBaseQty, ");
            // Shortage is never positive: available stock minus the material's total requested
            // base quantity, or 0 if stock covers it. E.g. stock 30 and request 50 give -20; stock
            // 60 gives 0.
            strSQL.AppendLine(" CASE WHEN ISNULL(TSTK.FLeaveStockQty,0) - ISNULL(TASS.FBaseUnitQty,0) >= 0 THEN 0 ELSE ISNULL(TSTK.FLeaveStockQty,0) - ISNULL(TASS.FBaseUnitQty,0) END AS FShortQty");
            strSQL.AppendLine(" FROM #tmpAskTable TAS");
            strSQL.AppendLine(" LEFT JOIN T_BD_MATERIAL TBM ON TAS.FMATERIALID_ID = TBM.FMATERIALID");
            strSQL.AppendLine(" LEFT JOIN ");
            strSQL.AppendLine(" (");
            // Available stock per material is base quantity minus locked quantity, summed over all
            // inventory rows of the dispatch org.
            strSQL.AppendLine("     SELECT FMaterialId, SUM(FBASEQTY) - SUM(FBASELOCKQTY) AS FLeaveStockQty  ");
            strSQL.AppendLine($"     FROM T_STK_INVENTORY WHERE FSTOCKORGID = {DispatchOrgID} GROUP BY FMaterialId");
            // Joined through the material's master id, so stock booked under any material sharing
            // that master counts.
            strSQL.AppendLine(" ) TSTK ON TBM.FMASTERID = TSTK.FMaterialId");
            strSQL.AppendLine(" LEFT JOIN ");
            strSQL.AppendLine(" (");
            // Totals per material across all dates. With date grouping, each date row of a
            // material shows the same material-wide total.
            strSQL.AppendLine(" SELECT FMATERIALID_ID, SUM(ISNULL(FApplyBaseQty, 0)) AS FApplyBaseQty, SUM(ISNULL(FBaseUnitQty, 0)) AS FBaseUnitQty FROM #tmpAskTable GROUP BY FMATERIALID_ID");
            strSQL.AppendLine(" ) TASS ON TAS.FMaterialId_id = TASS.FMaterialId_id");
            strSQL.AppendLine(" DROP TABLE #tmpSumTable");
            strSQL.AppendLine(" DROP TABLE #tmpAskTable");
            // CREATE, INSERT and SELECT INTO return no result sets, so Tables[0] holds the final
            // summary select.
            tbSumAgent = DBUtils.ExecuteDataSet(ctx, strSQL.ToString()).Tables[0];
            return tbSumAgent;
        }

        /// <summary>
        /// Only PUR_PurchaseOrder does any work. It reads the order's purchase org, department and
        /// group along with its link rows, then builds one UPDATE per link row for the summary
        /// entry given by FSBILLID and FSID. The result is true only if rows changed. Any
        /// exception, including a non-numeric sBillID, gives false.
        /// </summary>
        public bool WriteBack(Context ctx, string sBillID, string sBillType)
        {
            DataTable tbWMissionInfo = new DataTable();

            StringBuilder strSQL = new StringBuilder();
            bool bSaveSucccess = false;
            try

            {
                if (sBillType == "PUR_PurchaseOrder")
                {
                    strSQL.AppendLine(" SELECT DISTINCT T1.FID, T1.FPURCHASEORGID, T1.FPURCHASEDEPTID, T1.FPURCHASERGROUPID, ");
                    strSQL.AppendLine(" T2.FSID, T2.FSBILLID ");
                    strSQL.AppendLine(" FROM t_PUR_POOrder T1 ");
                    strSQL.AppendLine(" INNER JOIN T_PUR_POORDERENTRY_LK T2 ON T1.FID = T2.FLINKID ");
                    strSQL.AppendLine("  WHERE T1.FID = " + Convert.ToInt64(sBillID) + " ");

                    tbWMissionInfo = DBUtils.ExecuteDataSet(ctx, strSQL.ToString()).Tables[0];

                    // The select text is cleared so the same builder now holds only the UPDATE
                    // statements, all sent in one Execute call.
                    strSQL.Clear();
                    foreach (DataRow dr in tbWMissionInfo.Rows)
                    {
                        strSQL.AppendLine(" UPDATE T_SCMH_ApplyGoolsSumEntry_R  ");
                        strSQL.AppendLine($" SET FPurchaseOrgId = {dr["FPURCHASEORGID"]},  ");
                        strSQL.AppendLine($" FPurchaseGroupId = {dr["FPURCHASERGROUPID"]},  ");
                        strSQL.AppendLine($" FPURCHASEDEPT = {dr["FPURCHASEDEPTID"]}");
                        strSQL.AppendLine($" WHERE FID = {dr["FSBILLID"]} AND FENTRYID = {dr["FSID"]} ");
                    }
                    if (DBUtils.Execute(ctx, strSQL.ToString()) > 0)
                    {
                        bSaveSucccess = true;
                    }
                    else
                    {
                        bSaveSucccess = false;
                    }

                }
                else
                {
                    // Other bill types need no write-back and report success.
                    bSaveSucccess = true;
                }

            }
            catch
            {

                bSaveSucccess = false;
            }
            return bSaveSucccess;
        }
    }
}

/*
 * Serves the "DE_SCMH_ApplyGoodsSum" summary form. Like DistributionService, it offers status,
 * link and row-count lookups against the summary tables. GetSummaryList sends one SQL batch that
 * loads the entry rows into a temp table, totals them per material and unit (optionally per
 * arrival date), and sets the totals against free inventory in the dispatch organization to give
 * shortage figures. WriteBack reads a purchase order's link rows and copies its purchase
 * organization, group and department onto the summary entry rows it was pushed from.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.CentralDistribution.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
namespace IxbeNo.DE.CentralDistribution.App.Core
{
    public class DistributionSumService : IDistributionSumService
    {
       /// <summary>
        /// 重新排需求申请单据体行号
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="primaryKeyValues"></param>
        /// <returns></returns>
        private DynamicObject[] ResortPurRequisitionEntryRow(Context ctx, string[] primaryKeyValues)
        {
            var s = new List<object>();

            foreach (var item in primaryKeyValues)
            {
                s.Add(Convert.ToInt64(item));
            }

            var pr = GetPurRequisition(ctx, s);
            foreach (var item in pr)
            {
                // The collection is renumbered in memory only; persisting the new Seq values is
                // left to whoever saves the returned objects.
                var entry = item["FEntity"] as DynamicObjectCollection;
                ResortEntry(entry);
            }

            return pr;
        }

        private DynamicObject[] GetPurRequisition(Context ctx, List<object> objlist)
        {
            var service = Kingdee.BOS.Contracts.ServiceFactory.GetMetaDataService(ctx);
            var meta = (FormMetadata)service.Load(ctx, "DE_SCMH_ApplyGoodsSum");
            Kingdee.BOS.Core.Metadata.BusinessInfo businessInfo = meta.BusinessInfo;
            Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType dyn = businessInfo.GetDynamicObjectType();
            Kingdee.BOS.Contracts.IViewService invService = Kingdee.BOS.App.ServiceHelper.GetService<Kingdee.BOS.Contracts.IViewService>();
            return invService.Load(ctx, objlist.ToArray(), dyn);
        }

        private void ResortEntry(DynamicObjectCollection entry)
        {
            int i = 1;
            foreach (var item in entry)
            {
                item["Seq"] = i++;
            }
        }

        public string GetBillStatus(Context ctx, long fid)
        {
            string str = "";

            List<SqlParam> parameters = new List<SqlParam>();

            parameters.Add(new SqlParam("@Fid", DbType.Int64, fid));

            string sql = "SELECT FDocumentStatus FROM T_SCMH_ApplyGoolsSum WHERE Fid=@Fid";

            using (IDataReader dr = DBUtils.ExecuteReader(ctx, sql, parameters))
            {
                // An unknown Fid yields an empty string.
                if (dr.Read()) 
                {
                    str = dr["FDocumentStatus"].ToString();
                    dr.Close();
                    return str;
                }
                return "";
            }
        }
        public bool BillIsAssociated(Context ctx, string linkTable, string[] fid)
        {
            // Returns true only when at least one link row references one of the keys; the -1
            // fallback for no row gives false.
            string sql = "select top 1 1 from {0} where fsbillid in ({1})";
            sql = string.Format(sql, linkTable, string.Join(",", fid.Select(x => Convert.ToInt64(x))));
            var found = DBUtils.ExecuteScalar<int>(ctx, sql, -1, null);
            return found == 1;
        }

        public int GetPURReqEntryEntryRowNum(Context ctx, long fid)
        {
            // count(*) always returns a row, so a summary with no entries gives 0.
            string sql = "SELECT count(*) FROM  T_SCMH_ApplyGoolsSumEntry WHERE fid = @fid ";

            SqlParam sqlParam = new SqlParam("@fid", DbType.Int64, fid);
            return DBUtils.ExecuteScalar<int>(ctx, sql, -1, new SqlParam[] { sqlParam });
        }

        public DataTable GetSummaryList(Context ctx, int DispatchOrgID, string sGroupBy, DynamicObjectCollection objCollectionEntity)
        {
            DataTable dt = new DataTable();
            long iMaterialId = 0;
            long iBaseUnitId = 0;
            long iAUXUnitId = 0;
            decimal ApplyBaseQty = 0;
            decimal BaseUnitQty = 0;
            decimal AUXQTY = 0;
            string sArrivalDate = "";

            StringBuilder strSQL = new StringBuilder();

            // The whole script is sent in one ExecuteDataSet call. Both temp tables therefore
            // exist for the length of that batch and are dropped at its end.
            strSQL.AppendLine(" CREATE TABLE #tmpSumTable ");
            strSQL.AppendLine(" ( ");
            strSQL.AppendLine(" 	FMaterialId_id int NOT NULL, ");
            strSQL.AppendLine(" 	FBaseUnitId_id int NOT NULL, ");
            strSQL.AppendLine(" 	FAUXUnitId_id int NOT NULL, ");
            strSQL.AppendLine(" 	FApplyBaseQty decimal(23,10) NOT NULL, ");
            strSQL.AppendLine(" 	FBaseUnitQty decimal(23,10) NOT NULL, ");
            strSQL.AppendLine(" 	FAUXQTY decimal(23,10) NOT NULL, ");
            strSQL.AppendLine(" 	FArrivalDate datetime ");
            strSQL.AppendLine(" ) ");



            foreach (DynamicObject Dyn in objCollectionEntity)
            {
                // Ids are read with Convert.ToInt32 to match the int columns of the temp table.
                iMaterialId = Convert.ToInt32(Dyn["MaterialId_id"]);
                iBaseUnitId = Convert.ToInt32(Dyn["BaseUnitId_id"]);
                iAUXUnitId = Convert.ToInt32(Dyn["FAuxUnitID_id"]);
                ApplyBaseQty = Convert.ToDecimal(Dyn["FApplyBaseQty"]);
                BaseUnitQty = Convert.ToDecimal(Dyn["FBaseUnitQty"]);
                AUXQTY = Convert.ToDecimal(Dyn["FAUXQTY"]);
                // Convert.ToDateTime on a null value gives DateTime.MinValue, which formats as
                // "0001-01-01".
                sArrivalDate = Convert.ToDateTime(Dyn["ArrivalDate"]).ToString("yyyy-MM-dd");

                // Rows with material id 0 are left out of the totals.
                if (iMaterialId != 0)
                {
                    // The column list names FArrivalDate before FAuxQty, and the VALUES order
                    // matches that list, not the table definition.
                    strSQL.AppendLine(" INSERT INTO #tmpSumTable(FMaterialId_id, FBaseUnitId_id, FAUXUnitId_id, FApplyBaseQty, FBaseUnitQty, " +
                        " FArrivalDate, FAuxQty) ");
                    strSQL.AppendLine(" VALUES (" + iMaterialId + ", " + iBaseUnitId + ", " + iAUXUnitId + ", " + ApplyBaseQty + ", " +
                        BaseUnitQty + ", " +
                        " '" + sArrivalDate + "', '" + AUXQTY + "') ");
                }
            }


            strSQL.AppendLine(" SELECT FMaterialId_id, FBaseUnitId_id, FAUXUnitId_id, SUM(FApplyBaseQty) AS FApplyBaseQty, SUM(FBaseUnitQty) AS FBaseUnitQty, ");
            strSQL.AppendLine(" SUM(FAUXQTY) AS FAUXQTY ");

            // "TBSUMBYWD" keeps arrival dates apart; any other value folds all dates into the
            // constant '1900-1-1'. For example, material 7 with quantity 3 due on one day and 4
            // due on the next gives two rows (3 and 4) under TBSUMBYWD and one row of 7 otherwise.
            if (sGroupBy == "TBSUMBYWD")
            {
                strSQL.AppendLine(" ,FArrivalDate");
            }
            else
            {
                strSQL.AppendLine(" ,'1900-1-1' AS FArrivalDate");
            }

            strSQL.AppendLine(" INTO #tmpAskTable FROM #tmpSumTable ");
            // The GROUP BY must list FArrivalDate exactly when the select list does, which is why
            // the same test is repeated here.
            strSQL.AppendLine(" GROUP BY FMaterialId_id, FBaseUnitId_id, FAUXUnitId_id");
            if (sGroupBy == "TBSUMBYWD")
            {
                strSQL.AppendLine(" ,FArrivalDate");
            }

            // The LEFT JOINs keep materials with no stock; ISNULL then treats their free stock as
            // 0.
            strSQL.AppendLine(" SELECT TAS.FMaterialId_id, TAS.FBaseUnitId_id, TAS.FAUXUnitId_id, TAS.FApplyBaseQty, TAS.FBaseUnitQty, TAS.FArrivalDate, ISNULL(TSTK.FLeaveStockQty,0) AS FLeaveStockQty, ");
            strSQL.AppendLine(" ISNULL(TASS.FBaseUnitQty, 0) AS FSUMBaseUnitQty, ISNULL(TASS.FApplyBaseQty, 0) AS FSUMApplyBaseQty, ");
            // The shortage is the free stock minus the material's total demand, floored at 0 from
            // above. With stock 10 and demand 14 it is -4; with stock 10 and demand 8 it is 0.
            strSQL.AppendLine(" CASE WHEN ISNULL(TSTK.FLeaveStockQty,0) - ISNULL(TASS.FBaseUnitQty,0) >= 0 THEN 0 ELSE ISNULL(TSTK.FLeaveStockQty,0) - ISNULL(TASS.FBaseUnitQty,0) END AS FShortQty,");
            strSQL.AppendLine(" TAS.FAUXQTY, ISNULL(TSTK.FLeaveSECQty,0) AS FLeaveSECQty, ");
            strSQL.AppendLine(" CASE WHEN ISNULL(TSTK.FLeaveSECQty,0) - ISNULL(TASS.FAUXQTY,0) >= 0 THEN 0 ELSE ISNULL(TSTK.FLeaveSECQty,0) - ISNULL(TASS.FAUXQTY,0) END AS FAUXShortQty");
            strSQL.AppendLine(" FROM #tmpAskTable TAS");
            strSQL.AppendLine(" LEFT JOIN T_BD_MATERIAL TBM ON TAS.FMATERIALID_ID = TBM.FMATERIALID");
            strSQL.AppendLine(" LEFT JOIN ");
            strSQL.AppendLine(" (");
            // Free stock is on-hand minus locked quantity, summed per material over the dispatch
            // organization's inventory rows.
            strSQL.AppendLine("     SELECT FMaterialId, SUM(FBASEQTY) - SUM(FBASELOCKQTY) AS FLeaveStockQty,  ");
            strSQL.AppendLine("     SUM(FSECQTY) - SUM(FSECLOCKQTY) AS FLeaveSECQty  ");
            strSQL.AppendLine("     FROM T_STK_INVENTORY WHERE FSTOCKORGID = " + DispatchOrgID + " GROUP BY FMaterialId");
            // Inventory is matched on the material's master id, found through T_BD_MATERIAL.
            strSQL.AppendLine(" ) TSTK ON TBM.FMASTERID = TSTK.FMaterialId");
            strSQL.AppendLine(" LEFT JOIN ");
            strSQL.AppendLine(" (");
            // This re-sums the grouped rows per material across units and dates. The shortage
            // therefore compares the stock with the whole demand for the material, not with a
            // single row's share.
            strSQL.AppendLine(" SELECT FMATERIALID_ID, SUM(ISNULL(FApplyBaseQty, 0)) AS FApplyBaseQty, SUM(ISNULL(FBaseUnitQty, 0)) AS FBaseUnitQty, SUM(ISNULL(FAUXQTY, 0)) AS FAUXQTY FROM #tmpAskTable GROUP BY FMATERIALID_ID");
            strSQL.AppendLine(" ) TASS ON TAS.FMaterialId_id = TASS.FMaterialId_id");
            strSQL.AppendLine(" DROP TABLE #tmpSumTable");
            strSQL.AppendLine(" DROP TABLE #tmpAskTable");

 

            DataSet ds = DBUtils.ExecuteDataSet(ctx, strSQL.ToString());
            // SELECT … INTO and the DDL statements return no result sets, so Tables[0] holds the
            // final SELECT.
            dt = ds.Tables[0];
            return dt;
        }

        public bool WriteBack(Context ctx, string sBillID, string sBillType)
        {
            DataTable resultTable = new DataTable();
            StringBuilder strSQL = new StringBuilder();

            try
            {
                // Only a purchase order causes an update; PRD_MO, SAL_OUTSTOCK and any other type
                // return true without touching data.
                if (sBillType == "PUR_PurchaseOrder")
                {
                    // Each link row names a source summary bill (FSBILLID) and a source entry
                    // (FSID); DISTINCT removes repeated pairs.
                    strSQL.AppendLine(" SELECT DISTINCT T1.FID, T1.FPURCHASEORGID, T1.FPURCHASEDEPTID, T1.FPURCHASERGROUPID, ");
                    strSQL.AppendLine(" T2.FSID, T2.FSBILLID ");
                    strSQL.AppendLine(" FROM t_PUR_POOrder T1 ");
                    strSQL.AppendLine(" INNER JOIN T_PUR_POORDERENTRY_LK T2 ON T1.FID = T2.FLINKID ");
                    strSQL.AppendLine("  WHERE T1.FID = " + Convert.ToInt64(sBillID) + " ");

                    resultTable = DBUtils.ExecuteDataSet(ctx, strSQL.ToString()).Tables[0];
                    // The builder is cleared so it can be reused to hold the UPDATE statements.
                    strSQL.Clear();
                    foreach (DataRow dr in resultTable.Rows)
                    {
                        // One UPDATE is appended per link row, and all of them run in a single
                        // Execute call.
                        strSQL.AppendLine(" UPDATE T_SCMH_ApplyGoolsSumEntry_R  ");
                        strSQL.AppendLine(" SET FPurchaseOrgId = " + dr["FPURCHASEORGID"] + ",  ");
                        strSQL.AppendLine(" FPurchaseGroupId = " + dr["FPURCHASERGROUPID"] + ",  ");
                        strSQL.AppendLine(" FPURCHASEDEPT = " + dr["FPURCHASEDEPTID"]);
                        strSQL.AppendLine(" WHERE FID = " + dr["FSBILLID"] + " AND FENTRYID = " + dr["FSID"] + " ");
                    }
                    // Success means at least one summary entry row was changed.
                    if (DBUtils.Execute(ctx, strSQL.ToString()) > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (sBillType == "PRD_MO")
                {
                    return true;
                }
                else if (sBillType == "SAL_OUTSTOCK")
                {
                    return true;
                }
                else
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}

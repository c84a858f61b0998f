/*
 * Works out which raw materials a spoiled dish uses and writes them as the material rows of a
 * food-damage bill. getMaterialByKey reads each food's default audited, enabled cost card. For
 * foods without such a card, it falls back to the food's own linked material in its base unit with
 * quantity 1. ProcessMaterialData runs the statement from CalculateMaterialDetailSql and copies
 * each aggregated row, with a newly reserved entry id, into a table shaped by
 * CreateMaterialSumTable. It then hands that table to SaveData for a bulk insert. No state is kept
 * between calls: every method works only from its arguments and the database.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using IxbeNo.DE.TALNOVEL.Contracts;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// 食品报损服务
    /// </summary>
    public class FoodDemageBillService : IFoodDemageBillService
    {
        #region 报损单调用
        /// <summary>
        /// 报损单调用 根据食品和附料获取该食品默认物料清单
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public DynamicObjectCollection getMaterialByKey(Context ctx, string keys)
        {
            long number;
            // Keeps only tokens that parse as a long, so the id list can go straight into the IN
            // clause; for example "12,abc,34" becomes "12,34". The number variable only receives
            // the parse output.
            keys = string.Join(",", (keys ?? string.Empty).Split(',').Where(x => long.TryParse(x, out number)));
            DynamicObjectCollection dyn = null;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(@"SELECT PFM.FFOODID,TDMB.FMATERIALID,TDMB.FUNITID,TDMB.FQTY,TDMB.FBASEUNITID,TDMB.FUNITWOOLQTY
                                        FROM POS_FoodMaterialDef PFM 
                                        INNER JOIN t_TALNOVEL_MaterialList TDMB ON TDMB.fid = PFM.fid AND TDMB.FMATERIALTYPE = 1
                                        INNER JOIN T_BD_MATERIAL TDM ON TDM.FMATERIALID = TDMB.FMATERIALID
                                        where  PFM.FFOODID IN ({0}) AND PFM.FDOCUMENTSTATUS = 'C' AND PFM.FFORBIDSTATUS = 'A' AND PFM.FIsDefault=1 ", keys);
            // First pass: reads the default cost-card material rows (material type 1) for every
            // requested food, one row per material line.
            dyn = DBUtils.ExecuteDynamicObject(ctx, sb.ToString());
            var sdffg = dyn.OrderBy(a => a["FFOODID"]);
            // Collects the ids that got no cost-card row so they can be looked up again through
            // the food-to-material link.
            string remainingIDS = string.Empty; // 记录剩余的id值准备根据物料取值
            if (dyn == null || dyn.Count == 0)
            {
                remainingIDS = keys;
            }
            else
            {
                // Records each food id found in the result. A value is stored only when it differs
                // from the previous row's id, in the slot of the current row index, so the slots
                // of repeated rows stay null. Example: rows for 12, 12, 34 give arr {"12", null,
                // "34"}.
                var arrkeys = keys.Split(',');
                var arr = new string[dyn.Count];
                int ffoodid = -1;
                int j = 0;
                foreach (var item in dyn)
                {
                    if (Convert.ToInt32(item["FFOODID"]) != ffoodid)
                    {
                        //获取值
                        arr[j] = item["FFOODID"].ToString();
                        ffoodid = Convert.ToInt32(item["FFOODID"]);
                    }
                    j++;
                }
                // Takes the set difference on the string forms of the ids. With keys "12,34,56"
                // and arr {"12", null, "34"}, ret is {"56"}, which becomes remainingIDS. When
                // every key was found, remainingIDS stays empty and the first result is returned
                // as is.
                var ret = arrkeys.Except(arr).ToArray();
                if (ret.Length > 0)
                {
                    remainingIDS = string.Join(",", ret);
                }
            }

            if (!string.IsNullOrEmpty(remainingIDS))
            {
                StringBuilder remainingSql = new StringBuilder();
                // Second pass, which replaces the first result. It repeats the cost-card query for
                // the full key list and appends a row for each remaining id flagged
                // FIFFROMMATERIAL='1'. That row holds the food's own material in the same use
                // organisation, with the base unit used as both unit and base unit and '1' for
                // both quantities.
                remainingSql.AppendFormat($@" SELECT PFM.FFOODID,TDMB.FMATERIALID,TDMB.FUNITID,TDMB.FQTY,TDMB.FBASEUNITID,TDMB.FUNITWOOLQTY
  FROM POS_FoodMaterialDef PFM 
  INNER JOIN t_TALNOVEL_MaterialList TDMB ON TDMB.fid = PFM.fid AND TDMB.FMATERIALTYPE = 1
  INNER JOIN T_BD_MATERIAL TDM ON TDM.FMATERIALID = TDMB.FMATERIALID
  where  PFM.FFOODID IN ({keys})
   AND PFM.FDOCUMENTSTATUS = 'C' AND PFM.FFORBIDSTATUS = 'A' AND PFM.FIsDefault=1    
UNION ALL                                                                            
                                        
 SELECT a.FOODID FFOODID,b.FMATERIALID FMATERIALID,c.FBASEUNITID FUNITID,'1' FQTY,c.FBASEUNITID FBASEUNITID,'1' FUNITWOOLQTY 
 FROM POS_FoodDEF a 
 INNER JOIN T_BD_MATERIAL b ON a.FMATERIALID=b.FMASTERID  
 INNER JOIN t_BD_MaterialBase c ON c.FMATERIALID=b.FMATERIALID
 WHERE a.FIFFROMMATERIAL='1'
 AND a.FUSEORGID=b.FUSEORGID
 AND a.FDOCUMENTSTATUS='C' AND a.FFORBIDSTATUS='A'
 AND b.FDOCUMENTSTATUS='C'
 AND a.FOODID IN ({remainingIDS})");
                dyn = DBUtils.ExecuteDynamicObject(ctx, remainingSql.ToString());
            }
            // Both passes return the same six columns (FFOODID, FMATERIALID, FUNITID, FQTY,
            // FBASEUNITID, FUNITWOOLQTY), so callers read either result the same way.
            return dyn;
        }

        /// <summary>
        /// Returns an empty table with ten typed columns: entry, bill, food, material, unit, base
        /// unit, combine id, feel id and both quantities. No rows are added here.
        /// </summary>
        private DataTable CreateMaterialDetailTable(Context ctx, string tableName)
        {
            DataTable dt = new DataTable(tableName);
            DataColumn dtc1 = new DataColumn("FEntryID", typeof(int));
            DataColumn dtc2 = new DataColumn("FID", typeof(int));
            DataColumn dtc3 = new DataColumn("FDETAILFOODNUMBER", typeof(int));
            DataColumn dtc4 = new DataColumn("FDETAILMATERIALNUMBER", typeof(int));
            DataColumn dtc5 = new DataColumn("FDETAILUNIT", typeof(int));
            DataColumn dtc6 = new DataColumn("FBASEDETAILUNIT", typeof(int));
            DataColumn dtc7 = new DataColumn("FDETAILCOMBINEID", typeof(Int64));
            DataColumn dtc8 = new DataColumn("FFEELDTID", typeof(int));
            DataColumn dtc9 = new DataColumn("FDETAILQTY", typeof(decimal));
            DataColumn dtc10 = new DataColumn("FBASEQTY", typeof(decimal));

            dt.Columns.Add(dtc1);
            dt.Columns.Add(dtc2);
            dt.Columns.Add(dtc3);
            dt.Columns.Add(dtc4);
            dt.Columns.Add(dtc5);
            dt.Columns.Add(dtc6);
            dt.Columns.Add(dtc7);
            dt.Columns.Add(dtc8);
            dt.Columns.Add(dtc9);
            dt.Columns.Add(dtc10);

            return dt;
        }

        /// <summary>
        /// Empty table whose shape matches T_TALNOVEL_FoodDemageMaterial; the bulk insert maps by these
        /// column names.
        /// </summary>
        private DataTable CreateMaterialSumTable(Context ctx, string tableName)
        {
            DataTable dt = new DataTable(tableName);
            DataColumn dtc1 = new DataColumn("FEntryID", typeof(int));
            DataColumn dtc2 = new DataColumn("FID", typeof(int));
            DataColumn dtc3 = new DataColumn("FFOODID", typeof(Int64));
            DataColumn dtc4 = new DataColumn("FCOMBINEID", typeof(Int64));
            DataColumn dtc5 = new DataColumn("FFEELID", typeof(Int64));
            DataColumn dtc6 = new DataColumn("FMATERIALID", typeof(int));
            DataColumn dtc7 = new DataColumn("FUNITWL", typeof(int));
            DataColumn dtc8 = new DataColumn("FBASEUNIT", typeof(int));
            DataColumn dtc9 = new DataColumn("FAMOUNT", typeof(decimal));
            DataColumn dtc10 = new DataColumn("FQTY", typeof(decimal));

            DataColumn dtc11 = new DataColumn("FCUSTFOODID", typeof(int));
            DataColumn dtc12 = new DataColumn("FRPCLOSESTATUS", typeof(char));

            DataColumn dtc13 = new DataColumn("FJOINQTY", typeof(decimal));
            DataColumn dtc14 = new DataColumn("FSUBQTY", typeof(decimal));
            DataColumn dtc15 = new DataColumn("FRELAMOUNT", typeof(decimal));
            DataColumn dtc16 = new DataColumn("FJOINBASEQTY", typeof(decimal));
            DataColumn dtc17 = new DataColumn("FSUBBASEQTY", typeof(decimal));
            DataColumn dtc18 = new DataColumn("FRELATEDQTY", typeof(decimal));

            dt.Columns.Add(dtc1);
            dt.Columns.Add(dtc2);
            dt.Columns.Add(dtc3);
            dt.Columns.Add(dtc4);
            dt.Columns.Add(dtc5);
            dt.Columns.Add(dtc6);
            dt.Columns.Add(dtc7);
            dt.Columns.Add(dtc8);
            dt.Columns.Add(dtc9);
            dt.Columns.Add(dtc10);
            dt.Columns.Add(dtc11);
            dt.Columns.Add(dtc12);

            dt.Columns.Add(dtc13);
            dt.Columns.Add(dtc14);
            dt.Columns.Add(dtc15);
            dt.Columns.Add(dtc16);
            dt.Columns.Add(dtc17);
            dt.Columns.Add(dtc18);

            return dt;
        }

        /// <summary>
        /// Expands the damage bills whose FIDs are given into aggregated material rows and
        /// bulk-inserts them into T_TALNOVEL_FoodDemageMaterial. Returns false without writing
        /// anything when the query yields no rows, and true after the insert otherwise.
        /// </summary>
        public bool ProcessMaterialData(Context ctx, List<long> lstFid)
        {
            DynamicObjectCollection dt = DBUtils.ExecuteDynamicObject(ctx, CalculateMaterialDetailSql(lstFid));

            if (dt.Count() == 0)
            {
                return false;
            }

            DataTable dtSum = CreateMaterialSumTable(ctx, "T_TALNOVEL_FoodDemageMaterial"); // 物料汇单
            int k = 0;
            IDBService dBServiceHelper = Kingdee.BOS.Contracts.ServiceFactory.GetService<IDBService>(ctx);
            // Reserves exactly one entry id per result row from the table's sequence. The counter
            // k walks this list in step with the rows, so the list length must match the row
            // count.
            List<int> fentryids = dBServiceHelper.GetSequenceInt32(ctx, "T_TALNOVEL_FoodDemageMaterial", dt.Count()).ToList();

            foreach (var item in dt)
            {
                DataRow dataRow = dtSum.NewRow();
                dataRow["FEntryID"] = fentryids[k];
                dataRow["FID"] = item["FID"];
                // Maps the detail query's aliases onto the stored columns: food, combine and feel
                // ids, material, the card unit with its quantity in FAMOUNT, and the base unit
                // with its quantity in FQTY.
                dataRow["FFOODID"] = item["FDETAILFOODNUMBER"];
                dataRow["FCOMBINEID"] = item["FDETAILCOMBINEID"];
                dataRow["FFEELID"] = item["FDETAILFEELID"]; //成本卡BomID
                dataRow["FMATERIALID"] = item["FDETAILMATERIALNUMBER"];
                dataRow["FUNITWL"] = item["FDETAILUNIT"];
                dataRow["FAMOUNT"] = item["FDETAILQTY"];

                dataRow["FBASEUNIT"] = item["FBASEDETAILUNIT"];
                dataRow["FQTY"] = item["FBASEQTY"];

                // Each new row starts with no custom-food link, close status "A", and every
                // joined, subtracted and related quantity at zero.
                dataRow["FCUSTFOODID"] = 0;
                dataRow["FRPCLOSESTATUS"] = "A";

                dataRow["FJOINQTY"] = 0;
                dataRow["FSUBQTY"] = 0;
                dataRow["FRELAMOUNT"] = 0;
                dataRow["FJOINBASEQTY"] = 0;
                dataRow["FSUBBASEQTY"] = 0;
                dataRow["FRELATEDQTY"] = 0;

                dtSum.Rows.Add(dataRow);
                k++;
            }
            // All rows go in through one bulk insert after the loop, so an exception while filling
            // rows leaves nothing written.
            SaveData(ctx, dtSum);
            return true;
        }

        /// <summary>
        /// 报损单反审核更新物料信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lstFid"></param>
        /// <returns></returns>
        private static string CalculateMaterialDetailSql(List<long> lstFid)
        {
            // Joins the bill ids into a comma list that is placed in every IN clause of the
            // statement, once per branch and in the spec subqueries.
            string fids = string.Join(",", lstFid);

            // Merges three branches with UNION ALL. Branch one multiplies each default cost-card
            // line with FUNITWOOLQTY above 0 by the entry quantity plus a spec adjustment: the
            // sum, over cost feels, of feel quantity × (FSPECCOSTRATIO − 1). Example: entry
            // quantity 2 with one feel of quantity 1 and ratio 1.5 gives 2.5, so a line of 0.2
            // yields 0.5. Branch two counts the own material of material-linked foods that lack a
            // default card, once per effective unit. Branch three adds each feel's cost card: feel
            // quantity × its unit and base quantities.
            string strSQL = $@"/*dialect*/ SELECT  FID ,
                    FDETAILFOODNUMBER ,
                    FDETAILCOMBINEID ,
                    FDETAILFEELID ,
                    FDETAILMATERIALNUMBER ,
                    FDETAILUNIT ,
                    ROUND(sum(FDETAILQTY),TBU.FPRECISION) FDETAILQTY ,
                    FBASEDETAILUNIT ,
                    ROUND(sum(FBASEQTY),TBU2.FPRECISION) FBASEQTY
                    from (
              --正常展开成本卡
                    SELECT  s.FID ,
                            s.FFOODID AS FDETAILFOODNUMBER ,
                            isnull(s.FFOODCOMBINEID,0) AS FDETAILCOMBINEID ,
                            0 AS FDETAILFEELID ,
                            ml.FMATERIALID AS FDETAILMATERIALNUMBER ,
                            ml.FUNITID AS FDETAILUNIT ,
                            ISNULL(ML.FQTY, 0) * (ISNULL(s.FQTY, 0) + ISNULL(T.FEELQTY, 0)) AS FDETAILQTY ,
                            ml.FBASEUNITID AS FBASEDETAILUNIT ,
                            ISNULL(ML.FUNITWOOLQTY, 0) * (ISNULL(s.FQTY, 0) + ISNULL(T.FEELQTY, 0)) AS FBASEQTY
                     FROM  T_TALNOVEL_FOODDAMAGEENTRY s
                    ---规格食品补值
                     LEFT JOIN (SELECT s1.FEntryID,s1.FFOODID,SUM(ISNULL(sub1.FFEELQTY, 0) * (PF1.FSPECCOSTRATIO - 1)) AS FEELQTY
                       FROM T_TALNOVEL_FOODDAMAGEENTRY s1 
                       INNER JOIN T_TALNOVEL_FoodDemageFeelsEntry sub1 ON s1.FEntryID = sub1.FEntryID
                       INNER JOIN POS_Feels PF1 ON PF1.FID = sub1.FFEELID AND PF1.FIsCost = 1 AND PF1.FSPECCOSTRATIO > 0 
                     WHERE s1.fid in ({fids})
                       GROUP BY s1.FEntryID,s1.FFOODID ) T ON T.FEntryID = s.FEntryID AND T.FFOODID = s.FFOODID
                            INNER JOIN POS_FoodMaterialDef M ON M.FFoodId = s.FFOODID
                                                                AND M.FDOCUMENTSTATUS = 'C'
                                                                AND M.FFORBIDSTATUS = 'A' and M.FISDEFAULT='1' 
                            INNER JOIN t_TALNOVEL_MaterialList ML ON ML.FID = M.FID
                                                                AND ML.FMATERIALTYPE = '1'
             where s.fid in ({fids}) AND ML.FUNITWOOLQTY>0 --基本单位毛料数量大于0
            --正常展开成本卡添加物料即食品属性逻辑
             UNION ALL
                    SELECT  s.FID ,
                            s.FFOODID AS FDETAILFOODNUMBER ,
                            isnull(s.FFOODCOMBINEID,0) AS FDETAILCOMBINEID ,
                            0 AS FDETAILFEELID ,
                            TBM.FMATERIALID AS FDETAILMATERIALNUMBER ,
                            TBMB.FBASEUNITID AS FDETAILUNIT ,
                            1 * (ISNULL(s.FQTY, 0) + ISNULL(T.FEELQTY, 0)) AS FDETAILQTY ,
                            TBMB.FBASEUNITID AS FBASEDETAILUNIT ,
                            1 * (ISNULL(s.FQTY, 0) + ISNULL(T.FEELQTY, 0)) AS FBASEQTY
                    FROM  T_TALNOVEL_FOODDAMAGEENTRY s
                    ---规格食品补值
                     LEFT JOIN (SELECT s1.FEntryID,s1.FFOODID,SUM(ISNULL(sub1.FFEELQTY, 0) * (PF1.FSPECCOSTRATIO - 1)) AS FEELQTY
                       FROM T_TALNOVEL_FOODDAMAGEENTRY s1 
                       INNER JOIN T_TALNOVEL_FoodDemageFeelsEntry sub1 ON s1.FEntryID = sub1.FEntryID
                       INNER JOIN POS_Feels PF1 ON PF1.FID = sub1.FFEELID AND PF1.FIsCost = 1 AND PF1.FSPECCOSTRATIO > 0 
                     WHERE s1.fid in ({fids})
                       GROUP BY s1.FEntryID,s1.FFOODID ) T ON T.FEntryID = s.FEntryID AND T.FFOODID = s.FFOODID
                           INNER JOIN POS_FoodDEF PF ON PF.FIFFROMMATERIAL = '1' AND PF.FOODID = s.FFOODID
                           AND NOT EXISTS(SELECT 1 FROM POS_FoodMaterialDef PFD WHERE PFD.FFoodId=PF.FOODID AND PFD.FISDEFAULT = 1 AND PFD.FDOCUMENTSTATUS = 'C' AND PFD.FFORBIDSTATUS = 'A' )
                           INNER JOIN T_BD_MATERIAL TBM ON PF.FMATERIALID=TBM.FMASTERID AND PF.FUSEORGID = TBM.FUSEORGID AND TBM.FDOCUMENTSTATUS='C' AND TBM.FFORBIDSTATUS='A' 
                           INNER JOIN t_BD_MaterialBase TBMB ON TBMB.FMATERIALID=TBM.FMATERIALID
                     where s.fid in ({fids}) 
            --口味要求成本卡
             UNION ALL
                  SELECT e.FID ,
                    e.FFOODID AS FDETAILFOODNUMBER ,
                    isnull(e.FFOODCOMBINEID,0) AS FDETAILCOMBINEID ,
                    M.FID AS FDETAILFEELID ,
                    m.FMATERIALID AS FDETAILMATERIALNUMBER ,
                    M.FUNITID AS FDETAILUNIT ,
                    ISNULL(sub.FFEELQTY * M.FUNITQTY, 0) AS FDETAILQTY ,
                    M.FBASEUNITID AS FBASEDETAILUNIT ,
                    ISNULL(sub.FFEELQTY * M.FQTY, 0) AS FBASEQTY
                 FROM  T_TALNOVEL_FOODDAMAGEENTRY e
                    INNER JOIN T_TALNOVEL_FoodDemageFeelsEntry sub ON e.FEntryID = sub.FEntryID
                    INNER JOIN T_TALNOVEL_FeelEntry M ON M.FID = sub.FFEELID
                    where e.fid in ({fids})
            ) kk 
            INNER JOIN T_BD_UNIT TBU ON TBU.FUNITID = kk.FDETAILUNIT 
			INNER JOIN T_BD_UNIT TBU2 ON TBU2.FUNITID = kk.FBASEDETAILUNIT 
                   GROUP BY FID ,
                            FDETAILFOODNUMBER ,
                            FDETAILCOMBINEID ,
                            FDETAILFEELID ,
                            FDETAILMATERIALNUMBER ,
                            FDETAILUNIT ,
                            FBASEDETAILUNIT,
                            TBU.FPRECISION,
                            TBU2.FPRECISION "; ;

            // The outer query sums per bill, food, combine, feel, material and unit pair, and
            // rounds to each unit's FPRECISION. A null combine id becomes 0 so such rows group
            // together. Rows whose unit or base unit has no T_BD_UNIT match are dropped by the
            // inner joins.
            return strSQL;
        }
        #endregion

        #region 数据存储
        /// <summary>
        /// Inserts each passed table in order, with a separate bulk call per table; with no tables
        /// nothing is written.
        /// </summary>
        private void SaveData(Context ctx, params DataTable[] dts)
        {
            foreach (DataTable dt in dts)
            {
                DBUtils.BulkInserts(ctx, dt);
            }

        }
        #endregion
    }

}

/*
 * Builds SQL text and runs it through DBUtils to feed the post pick-material bill logic with
 * source bill data, open and pushed quantities, net stock after locks, replace-group materials,
 * restored BOM rows and unit conversion rates. Most queries are written for the POS sales bill
 * tables and, for FoodDamageBill, rewritten by string replacement, so the spelling of each
 * fragment and the order of the replacements matter. CreateMaterialUsed joins seven private
 * builders into one script in a fixed order, because each later step reads temp tables made by an
 * earlier one: stage pending POS lines, insert pick heads and entries, insert return bills, flag
 * rows, drop temp tables.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CentralKitchen.Contracts;
using IxbeNo.DE.Common.BusinessEntity;
using IxbeNo.DE.Core;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.CentralKitchen.App.Core
{
    /// <summary>
    /// 岗位领料单服务实现类
    /// </summary>
    public class SPPickMtrlService : ISPPickMtrlService
    {
        /// <summary>
        /// 关联单据是否审核
        /// </summary>
        public bool BillIsAssociatedUnAudit(Context ctx, string[] fid)
        {
            // Looks for a miscellaneous stock bill whose entry names an SP_PickMtrl source bill
            // and whose document status is 'B' or 'C'; TOP 1 1 makes the scalar exactly 1 as soon
            // as one such row exists.
            string strSql = "SELECT TOP 1 1 FROM T_STK_MISCELLANEOUS TSM ";
            strSql += "INNER JOIN T_STK_MISCELLANEOUSENTRY_R TSME ON TSME.FID = TSM.FID  ";
            strSql += "WHERE TSME.FSRCBILLTYPEID = 'SP_PickMtrl' AND TSM.FDOCUMENTSTATUS IN ('B', 'C')  ";
            // The fid values are comma-joined into the IN list, so each element must be numeric id
            // text, and an empty array leaves the list empty. The subquery narrows the pick bills
            // to these ids and one fixed bill type id, then links them to the miscellaneous
            // entries by bill number rather than by id.
            strSql += string.Format("AND TSME.FSRCBILLNO IN (SELECT FBILLNO FROM T_SP_PICKMTRL WHERE FID in ({0}) AND FBILLTYPE = '3b8d043c962f4d1d8d669c37314f2311' )", string.Join(",", fid));

            // -1 is passed as the default for an empty result, so only a found row yields 1 and
            // true; any other value gives false.
            int result = DBUtils.ExecuteScalar<int>(ctx, strSql, -1);
            return result == 1;
        }

        /// <summary>
        /// 获取源单总数据
        /// </summary>
        public DynamicObjectCollection GetSrcDate(Context ctx, string inFID, SubBillType billType)
        {
            // inFID is inserted as a whole WHERE condition inside parentheses, not as an id list,
            // so the caller must supply a complete predicate over the bill table.
            string strSql = string.Format(" SELECT FBUSINESSDATE FROM T_TALNOVEL_POSSalesBill WHERE ({0})", inFID);

            // Food damage bills reuse the text by renaming the date column to FDATE and the table
            // to T_TALNOVEL_FOODDAMAGE; Replace works on the whole string, so the same names
            // inside inFID would be rewritten too.
            if (billType == SubBillType.FoodDamageBill)
            {
                strSql = strSql.Replace("FBUSINESSDATE", "FDATE").Replace("T_TALNOVEL_POSSalesBill", "T_TALNOVEL_FOODDAMAGE");
            }

            // One row per matching source bill comes back, holding only its date column.
            return DBUtils.ExecuteDynamicObject(ctx, strSql);
        }

        /// <summary>
        /// 获取内部订单
        /// </summary>
        public DataTable GetSrcBillNo(Context ctx, string FID, long orgid, long dptid, DateTime date, bool groupByDate, string billMark, SubBillType billType)
        {
            #region SQL
            // FID is again a raw predicate; org and department narrow the bills, and billMark is
            // quoted with single quotes doubled, so A'B becomes 'A''B', while a null mark is
            // treated as an empty string.
            string sqlnum = string.Format(@" SELECT fid FROM T_TALNOVEL_POSSalesBill
              WHERE ({0}) AND FORGID = {1}  AND FDeptId = {2} AND FBILLMARK = ('{3}')", FID, orgid, dptid, (billMark ?? string.Empty).Replace("'", "''"));
            // With groupByDate the DateTime is formatted by string.Format in the current culture
            // and embedded as a quoted literal, so only bills whose date equals that value remain.
            if (groupByDate)
            {
                sqlnum += string.Format(" AND FBUSINESSDATE = '{0}'", date);
            }

            // The rename runs after the date filter is appended so that the FBUSINESSDATE in that
            // filter also becomes FDATE for food damage bills.
            if (billType == SubBillType.FoodDamageBill)
            {
                sqlnum = sqlnum.Replace("FBUSINESSDATE", "FDATE").Replace("T_TALNOVEL_POSSalesBill", "T_TALNOVEL_FOODDAMAGE");
            }

            // Only the first table of the result set is returned; it holds the fid column of each
            // matching bill.
            DataTable dt = DBUtils.ExecuteDataSet(ctx, sqlnum.ToString()).Tables[0];
            #endregion
            return dt;
        }
        /// <summary>
        /// 获取盘点组织数据
        /// </summary>
        public DynamicObjectCollection GetSourceBillInfo(Context ctx, string fids, long orgid, SubBillType billType)
        {
            string sql = "";

            // CTE T holds bills having at least one material row with FJOINBASEQTY above zero; the
            // first branch returns them with havePushed 'Y', the UNION ALL branch returns every
            // other bill in the filter with 'N', so each bill appears once. fids must start with a
            // column name because it follows "TDP." in the CTE and stands alone in the second
            // branch: "FID IN (10,11)" becomes TDP.FID IN (10,11) and FID IN (10,11).
            sql = string.Format(@"/*dialect*/ WITH T AS
               (SELECT DISTINCT TDP.FID 
                FROM T_TALNOVEL_POSSalesBill TDP
                INNER JOIN T_TALNOVEL_POSSalesBillMaterial TDPM ON TDPM.FID = TDP.FID AND FJOINBASEQTY > 0
                where TDP.{0} AND FORGID = {1})
               SELECT DISTINCT FDEPTID,TDP.Fid,FBUSINESSDATE DATE,'Y' havePushed,FBILLMARK
                FROM T_TALNOVEL_POSSalesBill TDP 
                INNER JOIN T ON T.FID = TDP.FID
               UNION ALL SELECT DISTINCT FDEPTID,TDP.Fid,FBUSINESSDATE DATE,'N' havePushed,FBILLMARK
                FROM T_TALNOVEL_POSSalesBill TDP
                WHERE {0} AND FORGID = {1} AND NOT EXISTS(SELECT 1 FROM T WHERE Fid = TDP.Fid) ;",
               fids, orgid);

            // For food damage bills the date column is renamed, the text ",FBILLMARK" is cut from
            // both select lists, and the material table is replaced before the head table because
            // the head name is a prefix of the material name; reversing them would turn
            // T_TALNOVEL_POSSalesBillMaterial into T_TALNOVEL_FOODDAMAGEMaterial.
            if (billType == SubBillType.FoodDamageBill)
            {
                sql = sql.Replace("FBUSINESSDATE", "FDATE")
                                  .Replace(",FBILLMARK", "")
                    .Replace("T_TALNOVEL_POSSalesBillMaterial", "T_TALNOVEL_FoodDemageMaterial")
                    .Replace("T_TALNOVEL_POSSalesBill", "T_TALNOVEL_FOODDAMAGE");
            }

            // Columns come back as FDEPTID, Fid, DATE, havePushed and, for sales bills only,
            // FBILLMARK.
            return DBUtils.ExecuteDynamicObject(ctx, sql);
        }
        /// <summary>
        /// 获取已生成单据的基本单位物料数量
        /// </summary>
        public DynamicObjectCollection GetPushedMaterialQty(Context ctx, string fids, SubBillType billType)
        {
            StringBuilder sql = new StringBuilder();

            // Sums, per material and its master id, the base quantity already carried forward from
            // the bills listed in fids; only rows with FJOINBASEQTY above zero count, so a
            // material with nothing pushed has no row. fids is a comma list placed inside IN
            // (...).
            sql.AppendFormat(@" SELECT TDPM.FMATERIALID,TBM.FMASTERID,SUM(TDPM.FJOINBASEQTY)  AS JOINBASEQTY
                                FROM T_TALNOVEL_POSSalesBill TDPB
                                INNER JOIN T_TALNOVEL_POSSalesBillMaterial TDPM ON TDPB.FID = TDPM.FID  
                                INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TDPM.FMATERIALID
                                WHERE TDPB.FID in ({0}) AND FJOINBASEQTY > 0 
                                GROUP BY TDPM.FMATERIALID,TBM.FMASTERID", fids);

            if (billType == SubBillType.FoodDamageBill)
            {
                // StringBuilder.Replace edits the builder in place and returns it, so the
                // assignment keeps the same builder; the material table is replaced first to avoid
                // the prefix clash with the head table name.
                sql = sql.Replace("T_TALNOVEL_POSSalesBillMaterial", "T_TALNOVEL_FoodDemageMaterial")
                                  .Replace("T_TALNOVEL_POSSalesBill", "T_TALNOVEL_FOODDAMAGE");
            }

            return DBUtils.ExecuteDynamicObject(ctx, sql.ToString());
        }
        /// <summary>
        /// 获取已转单的物料信息
        /// </summary>
        public DataSet GetDidSrcBill(Context ctx, string FID, SubBillType billType)
        {
            #region SQL
            // Two statements in one batch give two tables: Tables[0] lists bills with any pushed
            // material, Tables[1] sums pushed base quantity per material over the bills in FID.
            // Both keep only FJOINBASEQTY > 0, so materials with only zero pushed rows are absent
            // from Tables[1].
            string sqlnum = string.Format(@"SELECT DISTINCT TDPB.FID 
                                FROM T_TALNOVEL_POSSalesBill TDPB
                                INNER JOIN T_TALNOVEL_POSSalesBillMaterial TDPM ON TDPB.FID = TDPM.FID AND FJOINBASEQTY > 0
                                WHERE TDPB.FID in ({0});
                                SELECT TDPM.FMATERIALID, SUM(TDPM.FJOINBASEQTY)  AS SUBQTY
                                FROM T_TALNOVEL_POSSalesBill TDPB
                                INNER JOIN T_TALNOVEL_POSSalesBillMaterial TDPM ON TDPB.FID = TDPM.FID 
                                WHERE FJOINBASEQTY > 0 AND TDPB.FID in ({0})
                                GROUP BY TDPM.FMATERIALID", FID);

            // Same two-step rename, material table first, so both statements switch to the food
            // damage tables.
            if (billType == SubBillType.FoodDamageBill)
            {
                sqlnum = sqlnum
                    .Replace("T_TALNOVEL_POSSalesBillMaterial", "T_TALNOVEL_FoodDemageMaterial")
                    .Replace("T_TALNOVEL_POSSalesBill", "T_TALNOVEL_FOODDAMAGE");
            }

            // The whole DataSet is returned, so callers depend on the table order following the
            // statement order.
            DataSet dts = DBUtils.ExecuteDataSet(ctx, sqlnum.ToString());
            #endregion
            return dts;
        }
        /// <summary>
        /// 获取盘点组织仓库中可出库总数
        /// </summary>
        public DynamicObjectCollection GetAllSubstationInfo(Context ctx, string ids, List<long> lstStorage, SubBillType billType)
        {
            #region SQL
            // CTE T sums the still-open quantity, FQTY minus FJOINBASEQTY with null counted as 0,
            // per department stock, material, master, org and forbid status, for rows with mark
            // 'A' whose FQTY exceeds FJOINBASEQTY; ids must begin with a column name because it
            // follows "TDPM.". Available stock is on-hand minus locked base quantity for stocks in
            // lstStorage, status id 10000 and stock org equal to owner: 50 on hand with 8 locked
            // gives 42.
            string sqlnum = string.Format(@"/*dialect*/ WITH T AS
                (SELECT TBD.FDEPTSTOCKID,TDPM.FMATERIALID,TBM.FMASTERID,TDPB.FORGID,TBM.FFORBIDSTATUS, 
                SUM(TDPM.FQTY - ISNULL(TDPM.FJOINBASEQTY,0)) AS FBaseQTY
                FROM T_TALNOVEL_POSSalesBill TDPB
                INNER JOIN T_TALNOVEL_POSSalesBillMaterial TDPM ON TDPB.FID = TDPM.FID AND TDPM.FQTY > TDPM.FJOINBASEQTY
                INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TDPM.FMATERIALID
                INNER JOIN T_BD_DEPARTMENT TBD ON TBD.FDEPTID = TDPB.FDEPTID 
                Where TDPM.{0} AND FBillMark = 'A'
                GROUP BY TBD.FDEPTSTOCKID,TDPM.FMATERIALID,TBM.FMASTERID,TDPB.FORGID,TBM.FFORBIDSTATUS)
            SELECT T.FDEPTSTOCKID as STOCKID,T.FMATERIALID MATERIALID,T.FFORBIDSTATUS FORBIDSTATUS,T.FBaseQTY BASEQTY,ISNULL(TSI.FBASEQTY,0) AS STKBASEQTY
                FROM T
                LEFT JOIN (
                    SELECT t.FSTOCKORGID,t.FStockId,t.FMATERIALID,SUM(t.FBASEQTY) FBASEQTY 
                      FROM (
                       SELECT FSTOCKORGID,FStockId,FMATERIALID,SUM(FBASEQTY) AS FBASEQTY 
                        FROM T_STK_INVENTORY WHERE FStockId IN ({1}) AND FBASEQTY <> 0 AND FSTOCKSTATUSID = 10000 AND FSTOCKORGID = FOWNERID
                        GROUP BY FSTOCKORGID,FStockId,FMATERIALID 
                       UNION ALL SELECT FSTOCKORGID,FStockId,FMATERIALID,-SUM(FBaseLockQty) FBASEQTY 
                        FROM V_PLN_LOCKSTOCK WHERE FStockId IN ({1}) AND FSTOCKSTATUSID = 10000 AND FSTOCKORGID = FOWNERID                             
                        GROUP BY FSTOCKORGID,FStockId,FMATERIALID) t 
                    GROUP BY t.FSTOCKORGID,t.FStockId,t.FMATERIALID 
                 ) TSI ON TSI.FSTOCKORGID = T.FORGID AND TSI.FStockId = T.FDEPTSTOCKID AND TSI.FMATERIALID = T.FMASTERID 
            WHERE (T.FBaseQTY) > ISNULL(TSI.FBASEQTY,0) OR T.FFORBIDSTATUS = 'B';",
               ids, string.Join(",", lstStorage));

            // For food damage bills the exact text AND FBillMark = 'A' is deleted, so all their
            // open rows count; editing that fragment in the query would leave the filter in place.
            // Tables are then renamed, material table first.
            if (billType == SubBillType.FoodDamageBill)
            {
                sqlnum = sqlnum.Replace("AND FBillMark = 'A'", "")
                    .Replace("T_TALNOVEL_POSSalesBillMaterial", "T_TALNOVEL_FoodDemageMaterial")
                    .Replace("T_TALNOVEL_POSSalesBill", "T_TALNOVEL_FOODDAMAGE");
            }

            #endregion
            // Rows come back when the open quantity exceeds available stock, with missing stock as
            // 0, or when the material's forbid status is 'B': open 60 against 42 is returned, open
            // 30 against 42 only if forbidden.
            return DBUtils.ExecuteDynamicObject(ctx, sqlnum);
        }

        /// <summary>
        /// 获取盘点组织下替换组中的物料
        /// </summary>
        public DynamicObjectCollection GetOrgSubInfo(Context ctx, string ids, long orgId, List<long> lstMaterialId, SubBillType billType)
        {
            #region SQL
            // CTE T lists material rows of default food material definitions used by orgId with
            // status 'C' and forbid status 'A', joined to materials with status 'C'. A row is
            // returned when its definition and replace group hold a type 1 material used by the
            // same food in the bills matched by ids and present in lstMaterialId, and the group
            // holds at least one other material, so single-member groups never appear.
            string sqlnum = string.Format(@"/*dialect*/ WITH T AS (SELECT TDM.FID,TDM.FREPLACEGROUP,PFM.FFOODID,TDM.FMATERIALID,TDM.FMATERIALTYPE,TDM.FREPLACEPRIORITY,TDM.FUNITWOOLQTY,TBM.FFORBIDSTATUS
                FROM POS_FoodMaterialDef PFM
                INNER JOIN T_TALNOVEL_MaterialList TDM ON TDM.FID = PFM.FID 
                INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TDM.FMATERIALID AND TBM.FDOCUMENTSTATUS = 'C'
                WHERE PFM.FDOCUMENTSTATUS = 'C' AND PFM.FFORBIDSTATUS = 'A' AND PFM.FUSEORGID = {0} AND PFM.FISDEFAULT = 1)
               SELECT FID,FREPLACEGROUP REPLACEGROUP,FFOODID FOODID,FMATERIALID MATERIALID,FMATERIALTYPE MATERIALTYPE,FREPLACEPRIORITY REPLACEPRIORITY,FUNITWOOLQTY BASEQTY,FFORBIDSTATUS FORBIDSTATUS
                FROM T BT 
                WHERE EXISTS(SELECT 1 FROM T 
		                INNER JOIN T_TALNOVEL_POSSalesBillMaterial TDPM ON TDPM.FFOODID = T.FFoodId AND TDPM.FMATERIALID = T.FMATERIALID 
		                AND TDPM.{1} AND T.FMATERIALID IN ({2}) 
		                WHERE T.FMATERIALTYPE = 1 AND T.FID = BT.FID AND T.FREPLACEGROUP = BT.FREPLACEGROUP)
                AND EXISTS(SELECT 1 FROM T WHERE FID = BT.FID AND FREPLACEGROUP = BT.FREPLACEGROUP AND FMATERIALID <> BT.FMATERIALID ); ", orgId, ids, string.Join(",", lstMaterialId));

            if (billType == SubBillType.FoodDamageBill)
            {
                // Only the material table is renamed, because this query never names the bill head
                // table.
                sqlnum = sqlnum.Replace("T_TALNOVEL_POSSalesBillMaterial", "T_TALNOVEL_FoodDemageMaterial");
            }
            #endregion
            // Columns are the definition id, replace group, food, material, material type,
            // priority, per-unit quantity as BASEQTY and forbid status.
            return DBUtils.ExecuteDynamicObject(ctx, sqlnum);
        }
        /// <summary>
        /// 获取盘点组织下餐厅还原BOM中的物料信息
        /// </summary>
        public DynamicObjectCollection GetOrgReturnSubInfo(Context ctx, string ids, long orgId, List<long> lstStorage, DateTime date, SubBillType billType)
        {
            #region SQL
            // Sums parent and substitute base quantities from customization sub rows in the stocks
            // of lstStorage, matched by food and parent material to bill lines of mark 'B' whose
            // material has status 'C'. Headers must have status 'C', cancel status 'A', direction
            // GENERAL, stock org orgId and FDate equal to date, formatted in the current culture.
            // The NOT EXISTS drops a header when a newer one with data rows exists for the same
            // org, direction and workshop, so only the latest per workshop counts.
            string sqlnum = string.Format(@"/*dialect*/ SELECT TSMS.FFOODID FOODID,TSMS.FFOODCOMBINEID FOODCOMBINEID,FSUBSTOCKID as STOCKID,FPARENTMATERIALID PARENTMATERIALID,FSUBMATERIALID SUBMATERIALID,
            SUM(FPARENTBASEQTY) baseQty,SUM(FSUBACTUALBASEQTY) subBaseQty 
            FROM T_SP_MatCust TSM
            INNER JOIN T_SP_MatCustSub TSMS ON TSMS.FID = TSM.FID AND TSMS.FSUBSTOCKID In ({0})
            INNER JOIN (select TDP.FID,FFOODID,TBM.FMATERIALID 
                from T_TALNOVEL_POSSalesBill TDP 
                INNER JOIN T_TALNOVEL_POSSalesBillMaterial TDPM ON TDP.FID = TDPM.FID  
                INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TDPM.FMATERIALID AND TBM.FDOCUMENTSTATUS = 'C'
	            Where TDPM.{1} AND FBillMark = 'B') ST ON TSMS.FFOODID = ST.FFOODID AND TSMS.FPARENTMATERIALID = ST.FMATERIALID
            WHERE TSM.FDOCUMENTSTATUS = 'C' AND TSM.FCANCELSTATUS = 'A' AND TSM.FSTOCKDIRECT = 'GENERAL' 
            AND TSM.FSTOCKORGID = {2} AND TSM.FDate = '{3}'
            AND NOT EXISTS(SELECT 1 FROM T_SP_MatCust T 
                        INNER JOIN T_SP_MatCustData TD ON TD.FID = T.FID 
			            WHERE FDOCUMENTSTATUS = 'C' AND FCANCELSTATUS = 'A' AND FSTOCKDIRECT = TSM.FSTOCKDIRECT 
			            AND T.FSTOCKORGID = TSM.FSTOCKORGID AND T.FWORKSHOPID = TSM.FWORKSHOPID AND FCREATEDATE > TSM.FCREATEDATE)
            GROUP BY TSMS.FFOODID,TSMS.FFOODCOMBINEID,FSUBSTOCKID,FPARENTMATERIALID,FSUBMATERIALID; ",
               string.Join(",", lstStorage), ids, orgId, date);
            // Both bill tables are renamed for food damage bills, material table first, inside the
            // ST subquery.
            if (billType == SubBillType.FoodDamageBill)
            {
                sqlnum = sqlnum.Replace("T_TALNOVEL_POSSalesBillMaterial", "T_TALNOVEL_FoodDemageMaterial")
                    .Replace("T_TALNOVEL_POSSalesBill", "T_TALNOVEL_FOODDAMAGE");
            }
            // One row per food, combine, stock, parent and substitute material, with summed parent
            // quantity as baseQty and summed actual substitute quantity as subBaseQty.
            DynamicObjectCollection dts = DBUtils.ExecuteDynamicObject(ctx, sqlnum);

            #endregion
            return dts;
        }
        /// <summary>
        /// 获取盘点组织下订单中的食品信息
        /// </summary>
        public DynamicObjectCollection GetPosFoodCardInfo(Context ctx, string fids, SubBillType billType)
        {
            #region SQL
            // Groups the open quantity, FQTY minus FJOINBASEQTY, by food, material and combine id
            // over the bills in fids; only lines with quantity still open join, and a line whose
            // FJOINBASEQTY is null fails that join test and is left out.
            string sqlnum = string.Format(@"SELECT FFOODID AS FFOODID,FMATERIALID FMATERIALID,FCOMBINEID,SUM(TDPM.FQTY - TDPM.FJOINBASEQTY) AS FBASEQTY
                                FROM T_TALNOVEL_POSSalesBill TDPB
                                INNER JOIN T_TALNOVEL_POSSalesBillMaterial TDPM ON TDPB.FID = TDPM.FID and TDPM.FQTY > TDPM.FJOINBASEQTY
                                WHERE TDPB.FID in ({0}) 
                                group by FFOODID,FMATERIALID,FCOMBINEID", fids);

            // Renamed for food damage bills with the material table first, matching every other
            // rewrite in this class.
            if (billType == SubBillType.FoodDamageBill)
            {
                sqlnum = sqlnum.Replace("T_TALNOVEL_POSSalesBillMaterial", "T_TALNOVEL_FoodDemageMaterial")
                    .Replace("T_TALNOVEL_POSSalesBill", "T_TALNOVEL_FOODDAMAGE");
            }
            DynamicObjectCollection dts = DBUtils.ExecuteDynamicObject(ctx, sqlnum.ToString());
            #endregion
            return dts;
        }
        /// <summary>
        /// 获取物料转换系数
        /// </summary>
        public decimal GetConvertTimes(Context ctx, long materialid)
        {
            #region SQL
            // Reads the material's BOM unit from the production sub-table and its base unit from
            // the base sub-table, then hands both to the four-argument overload for the factor
            // from BOM unit to base unit.
            string sqlnum = string.Format(@" SELECT b.FBOMUNITID,A.FBASEUNITID 
                             FROM t_BD_MaterialBase a 
                             INNER JOIN t_BD_MaterialProduce b ON a.FMATERIALID = b.FMATERIALID
                          WHERE a.FMATERIALID = {0} ", materialid);
            // Only Rows[0] is read, so the material needs a row in both sub-tables; an empty
            // result makes Rows[0] throw.
            DataTable dts = DBUtils.ExecuteDataSet(ctx, sqlnum.ToString()).Tables[0];
            return GetConvertTimes(ctx, Convert.ToInt64(dts.Rows[0]["FBOMUNITID"]), Convert.ToInt64(dts.Rows[0]["FBASEUNITID"]), materialid);
            #endregion
        }
        /// <summary>
        /// 获取物料转换系数
        /// </summary>
        public decimal GetConvertTimes(Context ctx, long unit, long baseunit, long MaterialId)
        {
            #region SQL
            // All three start at 0; fstandardrate and fsrcrate are only set on the fallback path
            // when no direct rate row exists.
            decimal ConvertTimes = 0;
            decimal fstandardrate = 0;
            decimal fsrcrate = 0;

            string masterIdSql = string.Format(" SELECT FMASTERID FROM T_BD_MATERIAL WHERE FMATERIALID = {0} ", MaterialId);
            // Rate rows may be material specific and are matched by master id; 0 comes back when
            // the material row is missing, which then matches only general rates with FMATERIALID
            // 0.
            long ufid = DBUtils.ExecuteScalar<long>(ctx, masterIdSql, 0);
            //直接取匹配
            string sqlnum = string.Format(@" select ROUND(FConvertDenominator/FConvertNumerator,10) from T_BD_UNITCONVERTRATE 
                                 where FCurrentUnitid =  {0} and FDestUnitId = {1}
                AND (FMATERIALID = 0 OR FMATERIALID = {2}) ", unit, baseunit, ufid);

            // A direct rate row from unit to baseunit yields denominator over numerator rounded to
            // 10 places, for example numerator 4 and denominator 1000 give 250.
            DynamicObjectCollection dts = DBUtils.ExecuteDynamicObject(ctx, sqlnum);
            // When several rows match, such as a general and a material-specific rate, only the
            // first is used and the query has no ORDER BY to fix which one that is.
            if (dts.Count > 0)
            {
                DynamicObject dy = dts[0];
                ConvertTimes = Convert.ToDecimal(dy[0].ToString());
            }
            else
            {
                //通过基本单位匹配
                string unitBaseUnitSql = string.Format(@" SELECT FUNITID FROM T_BD_UNIT WHERE FUNITGROUPID IN (SELECT FUNITGROUPID FROM T_BD_UNIT WHERE FUNITID = {0}) AND FISBASEUNIT = 1  ", unit);
                string baseUnitBaseUnitSql = string.Format(@" SELECT FUNITID FROM T_BD_UNIT WHERE FUNITGROUPID IN (SELECT FUNITGROUPID FROM T_BD_UNIT WHERE FUNITID = {0}) AND FISBASEUNIT = 1  ", baseunit);

                // Without a direct rate, each unit is mapped to the base unit of its own unit
                // group; 0 is the default when no group base unit is found.
                long FCURRENTUNITID = DBUtils.ExecuteScalar<long>(ctx, unitBaseUnitSql, 0);
                long FSRCUNITID = DBUtils.ExecuteScalar<long>(ctx, baseUnitBaseUnitSql, 0);
                string baseRateSql = string.Format(@" select ROUND(FConvertDenominator/FConvertNumerator,10) from T_BD_UNITCONVERTRATE 
                where FCurrentUnitid =  {0} and FDestUnitId = {1}
                AND (FMATERIALID = 0 OR FMATERIALID = {2}) 
                 UNION select ROUND(FConvertNumerator/FConvertDenominator,10) from T_BD_UNITCONVERTRATE                        
                        where FCurrentUnitid =  {1} and FDestUnitId =  {0}             
                 AND (FMATERIALID = 0 OR FMATERIALID = {2}) ", FCURRENTUNITID, FSRCUNITID, ufid);

                // The rate between the two group base units is read in either direction: a forward
                // row gives denominator/numerator and a reverse row gives numerator/denominator,
                // so both express FCURRENTUNITID to FSRCUNITID. UNION removes equal duplicates and
                // ExecuteScalar takes the first value, 0 when none.
                ConvertTimes = DBUtils.ExecuteScalar<decimal>(ctx, baseRateSql, 0);

                string standardRateSql = string.Format(@" select ROUND(FConvertDenominator/FConvertNumerator,10) from T_BD_UNITCONVERTRATE 
                                 where FCurrentUnitid =  {0} and FDestUnitId = {1}
                AND (FMATERIALID = 0 OR FMATERIALID = {2}) ", unit, FCURRENTUNITID, ufid);
                // fstandardrate converts unit into its own group base unit.
                fstandardrate = DBUtils.ExecuteScalar<decimal>(ctx, standardRateSql, 0);


                string srcRateSql = string.Format(@" select ROUND(FConvertDenominator/FConvertNumerator,10) from T_BD_UNITCONVERTRATE 
                                 where FCurrentUnitid =  {0} and FDestUnitId = {1}
                AND (FMATERIALID = 0 OR FMATERIALID = {2}) ", baseunit, FSRCUNITID, ufid);
                // fsrcrate converts baseunit into its own group base unit, which the chain divides
                // out.
                fsrcrate = DBUtils.ExecuteScalar<decimal>(ctx, srcRateSql, 0);
                // The chain runs unit to its base unit, across to the other group's base unit,
                // then back by dividing out baseunit's rate: standard 1000, cross 0.5, src 10
                // gives 0.5 * 1000 / 10 = 50. A missing src rate leaves 0 and decimal division
                // throws DivideByZeroException; a missing cross or standard rate gives 0.
                ConvertTimes = ConvertTimes * fstandardrate / fsrcrate;
            }
            #endregion
            return ConvertTimes;
        }
        /// <summary>
        /// 物料是否启用批次或序列号
        /// </summary>
        public int IsOpenLotOrDate(Context ctx, long MaterialId)
        {
            #region SQL
            // Packs the two flags into one code: 0 when both FISBATCHMANAGE and FISKFPERIOD are 0,
            // 1 for batch only, 2 for FISKFPERIOD only, and 3 for every other combination,
            // including both set or null values.
            string sqlnum = string.Format(@"SELECT CASE WHEN FISBATCHMANAGE = 0 AND FISKFPERIOD = 0 THEN 0 
                    WHEN FISBATCHMANAGE = 1 AND FISKFPERIOD = 0 THEN 1 
                    WHEN FISBATCHMANAGE = 0 AND FISKFPERIOD = 1 THEN 2 
                    ELSE 3 END  
                    FROM t_BD_MaterialStock WHERE FMATERIALID = {0} ", MaterialId);
            // 0 is also the default when the material has no stock row, which makes that case look
            // the same as neither flag set.
            int fislot = DBUtils.ExecuteScalar<int>(ctx, sqlnum, 0);
            #endregion
            return fislot;
        }

        /// <summary>
        /// 获取物料 系统默认的批次或序列号
        /// </summary>
        public DataTable GetDefaultLotOrDate(Context ctx, long materialId, int isOpenLotOrDate)
        {
            #region SQL
            // Base filter and order for code 1 and for any code the switch does not handle,
            // including 0: positive lot, highest lot first.
            string sqlStr = string.Format(@"Where TBM.FMATERIALID = {0} AND Flot > 0 ORDER BY Flot DESC", materialId);

            switch (isOpenLotOrDate)
            {
                // Code 2 first turns the lot filter into FEXPIRYDATE IS NOT NULL, then renames the
                // remaining Flot in ORDER BY; swapping the two Replace calls would rewrite the
                // filter into FEXPIRYDATE > 0.
                case 2:
                    sqlStr = sqlStr.Replace("Flot > 0", "FEXPIRYDATE IS NOT NULL").Replace("Flot", "FEXPIRYDATE");
                    break;
                // Code 3 keeps the lot filter, adds the expiry check and sorts by expiry then lot,
                // both descending, so the latest expiry wins first.
                case 3:
                    sqlStr = sqlStr.Replace("Flot > 0", "Flot > 0 AND FEXPIRYDATE IS NOT NULL").Replace("Flot DESC", "FEXPIRYDATE DESC,Flot DESC");
                    break;
            }

            // TOP 1 returns at most one row; inventory is linked to the material through its
            // master id and no org or stock condition is added, so rows from any stock qualify. An
            // empty table means no row fits.
            string sql = string.Format(@"SELECT TOP 1 FLOT,FPRODUCEDATE,FEXPIRYDATE FROM T_STK_INVENTORY TSI
            INNER JOIN T_BD_MATERIAL TBM ON TBM.FMASTERID = TSI.FMATERIALID {0} ", sqlStr);

            DataTable dt = DBUtils.ExecuteDataSet(ctx, sql).Tables[0];

            #endregion
            return dt;
        }

        /// <summary>
        /// 获取库存物料信息 包含批次序列号，先进先出
        /// </summary>
        public DataTable GetStkQty(Context ctx, long FSTOCKORGID, long FSTOCKID, long FMATERIALID)
        {
            #region SQL
            // For one org, stock and material, adds on-hand and negated locked quantity per lot,
            // produce date and expiry date, so a lot with 20 on hand and 5 locked yields 15. Order
            // is expiry date then lot for first-expiring-first consumption, and with no HAVING,
            // groups netting to zero or below are still returned.
            string sql = string.Format(@"/*dialect*/ SELECT FLOT,FPRODUCEDATE,FEXPIRYDATE,SUM(FBASEQTY) FBASEQTY FROM (
                    SELECT FLOT,FPRODUCEDATE,FEXPIRYDATE, SUM(FBASEQTY) AS FBASEQTY FROM T_STK_INVENTORY TSI
                INNER JOIN T_BD_MATERIAL TBM ON TBM.FMASTERID = TSI.FMATERIALID
                    WHERE FSTOCKORGID = {0} AND FStockId = {1}  AND TBM.FMATERIALID = {2}
                    GROUP BY FLOT,FPRODUCEDATE,FEXPIRYDATE  
                UNION ALL SELECT FLOT,FPRODUCEDATE,FEXPIRYDATE,-SUM(FBaseLockQty) FBASEQTY FROM V_PLN_LOCKSTOCK VPL
                INNER JOIN T_BD_MATERIAL TBM ON TBM.FMASTERID = VPL.FMATERIALID
	                WHERE FSTOCKORGID = {0} AND FStockId = {1} AND TBM.FMATERIALID = {2} 
	                 GROUP BY FLOT,FPRODUCEDATE,FEXPIRYDATE ) t
                GROUP BY FLOT,FPRODUCEDATE,FEXPIRYDATE  
                ORDER BY FEXPIRYDATE,FLOT ", FSTOCKORGID, FSTOCKID, FMATERIALID);
            // Only the first table is returned; FMATERIALID is the org material id, translated to
            // the inventory's master id through T_BD_MATERIAL.
            DataTable dt = DBUtils.ExecuteDataSet(ctx, sql.ToString()).Tables[0];
            #endregion
            return dt;
        }

        /// <summary>
        /// Returns balances for the given materials in every stock of orgId that the org itself
        /// owns, split by stock, lot, produce date, expiry date and auxiliary property, with locked
        /// quantity subtracted. Inventory rows count only when positive and with status id 10000,
        /// and HAVING drops groups that net to zero or less, so 10 on hand with 10 locked
        /// disappears.
        /// </summary>
        public DynamicObjectCollection GetOrgStockQty(Context ctx, long orgId, List<long> materialIdList)
        {
            #region SQL
            // materialIdList holds org material ids matched to inventory master ids through
            // T_BD_MATERIAL; an empty list leaves both IN lists empty. Output comes earliest
            // expiry first, then lot and auxiliary property.
            string sql = string.Format(@"/*dialect*/ SELECT FStockId,FMATERIALID,FLOT,FPRODUCEDATE,FEXPIRYDATE,FAUXPROPID,SUM(FBASEQTY) FBASEQTY 
                FROM (
                SELECT FStockId,TBM.FMATERIALID,FLOT,FPRODUCEDATE,FEXPIRYDATE,FAUXPROPID, SUM(FBASEQTY) AS FBASEQTY 
                    FROM T_STK_INVENTORY TSI
                    INNER JOIN T_BD_MATERIAL TBM ON TBM.FMASTERID = TSI.FMATERIALID
                    WHERE FSTOCKORGID = {0} AND FOWNERID = {0} AND TBM.FMATERIALID IN ({1}) AND TSI.FSTOCKSTATUSID = 10000 AND FBASEQTY > 0
                    GROUP BY FStockId,TBM.FMATERIALID,FLOT,FPRODUCEDATE,FEXPIRYDATE,FAUXPROPID    
                UNION ALL SELECT FStockId,TBM.FMATERIALID,FLOT,FPRODUCEDATE,FEXPIRYDATE,FAUXPROPID,-SUM(FBaseLockQty) FBASEQTY 
                    FROM V_PLN_LOCKSTOCK VPL
                    INNER JOIN T_BD_MATERIAL TBM ON TBM.FMASTERID = VPL.FMATERIALID
                    WHERE FSTOCKORGID = {0} AND FOWNERID = {0} AND TBM.FMATERIALID IN ({1}) AND VPL.FSTOCKSTATUSID = 10000 
                     GROUP BY FStockId,TBM.FMATERIALID,FLOT,FPRODUCEDATE,FEXPIRYDATE,FAUXPROPID  
                   ) t
                GROUP BY FStockId,FMATERIALID,FLOT,FPRODUCEDATE,FEXPIRYDATE,FAUXPROPID  
                HAVING SUM(FBASEQTY) > 0
                ORDER BY FEXPIRYDATE,FLOT,FAUXPROPID  ", orgId, string.Join(",", materialIdList));
            DynamicObjectCollection dts = DBUtils.ExecuteDynamicObject(ctx, sql);
            #endregion
            return dts;
        }

        /// <summary>
        /// Uses the same netting as GetOrgStockQty but totals only per stock and material, then
        /// joins back to T_BD_MATERIAL to return each material's forbid status with its total.
        /// </summary>
        public DynamicObjectCollection GetOrgMatStk(Context ctx, long orgId, List<long> materialIdList)
        {
            #region SQL
            // HAVING keeps only stocks where on-hand minus locked quantity stays positive, for
            // example 7 on hand with 2 locked returns 5.
            string sql = string.Format(@"/*dialect*/ SELECT t.FStockId,t.FMATERIALID,TBM.FFORBIDSTATUS,SUM(t.FBASEQTY) FBASEQTY 
                FROM (
                SELECT FStockId,TBM.FMATERIALID,SUM(FBASEQTY) AS FBASEQTY 
                    FROM T_STK_INVENTORY TSI
                    INNER JOIN T_BD_MATERIAL TBM ON TBM.FMASTERID = TSI.FMATERIALID
                    WHERE FSTOCKORGID = {0} AND FOWNERID = {0} AND TBM.FMATERIALID IN ({1}) AND TSI.FSTOCKSTATUSID = 10000 AND FBASEQTY > 0
                    GROUP BY FStockId,TBM.FMATERIALID
                UNION ALL SELECT FStockId,TBM.FMATERIALID,-SUM(FBaseLockQty) FBASEQTY 
                    FROM V_PLN_LOCKSTOCK VPL
                    INNER JOIN T_BD_MATERIAL TBM ON TBM.FMASTERID = VPL.FMATERIALID
                    WHERE FSTOCKORGID = {0} AND FOWNERID = {0} AND TBM.FMATERIALID IN ({1}) AND VPL.FSTOCKSTATUSID = 10000 
                     GROUP BY FStockId,TBM.FMATERIALID
                   ) t
                INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = t.FMATERIALID
                GROUP BY t.FStockId,t.FMATERIALID
                HAVING SUM(t.FBASEQTY) > 0
                ORDER BY FEXPIRYDATE,FLOT,FAUXPROPID  ", orgId, string.Join(",", materialIdList));
            DynamicObjectCollection dts = DBUtils.ExecuteDynamicObject(ctx, sql);
            #endregion
            return dts;
        }

        /// <summary>
        /// For one stock, chooses per material one inventory row carrying at least one of lot,
        /// expiry date or auxiliary property, preferring positive quantity, then a lot, then an
        /// expiry date, then an auxiliary property, then the latest update time. The stock id comes
        /// back as a literal FSTOCKID column.
        /// </summary>
        public DynamicObjectCollection GetLastMatInvInfo(Context ctx, long orgId, long stockId, List<long> materialIdList)
        {
            #region SQL
            // ROW_NUMBER restarts for each material and num = 1 keeps the top row: a row with
            // quantity 0, lot and expiry loses to a row with quantity 5 and only a lot, because
            // HaveQty sorts first. Rows with none of the three markers are filtered out before
            // ranking.
            string sql = string.Format(@"/*dialect*/ SELECT {1} FSTOCKID,FMATERIALID,FPRODUCEDATE,FEXPIRYDATE,FLOT,FAUXPROPID 
                FROM (
                    SELECT FMATERIALID,FPRODUCEDATE,FEXPIRYDATE,FLOT,FAUXPROPID,ROW_NUMBER()OVER(PARTITION BY FMATERIALID ORDER BY HaveQty DESC,HaveFlot DESC,HaveDate DESC,HaveAUXPROP DESC,FUPDATETIME DESC) num  
                    FROM (
                        SELECT TBM.FMATERIALID,FPRODUCEDATE,FEXPIRYDATE,FLOT,FAUXPROPID,FUPDATETIME,
                        CASE WHEN FLOT <> 0 THEN 1 ELSE 0 END AS HaveFlot,
                        CASE WHEN FEXPIRYDATE IS NOT NULL THEN 1 ELSE 0 END AS HaveDate,
                        CASE WHEN FAUXPROPID <> 0 THEN 1 ELSE 0 END AS HaveAUXPROP,
                        CASE WHEN FBASEQTY > 0 THEN 1 ELSE 0 END AS HaveQty
                        FROM T_STK_INVENTORY TSI
                        INNER JOIN T_BD_MATERIAL TBM ON TBM.FMASTERID = TSI.FMATERIALID AND TBM.FMATERIALID IN ({2})
                        WHERE FSTOCKSTATUSID = 10000 AND FSTOCKORGID = {0} AND FSTOCKID = {1}
                        ) ST WHERE HaveFlot + HaveDate + HaveAUXPROP > 0
                    ) SST
                WHERE num = 1  ", orgId, stockId, string.Join(",", materialIdList));
            DynamicObjectCollection dts = DBUtils.ExecuteDynamicObject(ctx, sql);
            #endregion
            return dts;
        }

        /// <summary>
        /// 获取需要重新生成领料单的POS销售单和领料单
        /// </summary>
        public DataTable IsExistReuploadData(Context ctx)
        {
            StringBuilder sb = new StringBuilder();
            DataTable dt = new DataTable();

            // The current organization id is narrowed to int, so Convert.ToInt32 throws
            // OverflowException for an id above int.MaxValue.
            int currentOrgID = Convert.ToInt32(ctx.CurrentOrganizationInfo.ID);

            // Returns pick bill id and number for history rows whose POS order line or one of its
            // taste rows still has ISCREATESPPICKMTRL 0 in the current shop. The WHERE on PBF
            // columns makes POS_BILLFOOD effectively inner-joined, and without DISTINCT a bill
            // repeats once per matching line.
            sb.AppendLine("SELECT TSP.FID, TSP.FBILLNO FROM ");
            sb.AppendLine("T_SP_PICKMTRLDATAHIS TSPDH");
            sb.AppendLine("LEFT JOIN T_SP_PICKMTRL TSP ON TSPDH.FID = TSP.FID");
            sb.AppendLine("LEFT JOIN POS_BILLFOOD PBF ON TSPDH.FSRCBILLNO = PBF.ORDERID AND TSPDH.FORGID = PBF.FSHOPID");
            sb.AppendLine("LEFT JOIN POS_BILLFOODFEEL PBFF ON PBF.ORDERID = PBFF.ORDERID AND PBF.FSHOPID = PBFF.FSHOPID");
            sb.AppendLine("WHERE (PBF.ISCREATESPPICKMTRL = 0 OR PBFF.ISCREATESPPICKMTRL = 0)");
            sb.AppendFormat(" AND PBF.FSHOPID = {0}", currentOrgID);

            // The first result table replaces the empty DataTable created above; a history row
            // whose pick bill no longer exists returns null FID and FBILLNO.
            dt = DBUtils.ExecuteDataSet(ctx, sb.ToString()).Tables[0];

            return dt;
        }

        /// <summary>
        /// 删除用料reportsales功能模块制造的领料单和退料单，恢复用标记为0
        /// </summary>
        public bool AfterDeleteMaterialUsed(Context ctx, string Fids)
        {
            bool result = true;

            StringBuilder sb = new StringBuilder();

            // One batch updates POS_BILLFOOD.ISCREATESPPICKMTRL for orders and shops linked
            // through T_SP_PICKMTRLDATAHIS rows whose FID is in Fids, then deletes those history
            // rows. The update must run first, because it finds the orders through the very
            // history rows the delete removes.
            sb.AppendLine("UPDATE POS_BILLFOOD AS T1 SET (ISCREATESPPICKMTRL) = 0");
            sb.AppendLine("(");
            sb.AppendLine("     SELECT 0");
            sb.AppendLine("     FROM T_SP_PICKMTRLDATAHIS T2");
            sb.AppendFormat("     WHERE T1.ORDERID = T2.FSRCBILLNO AND T1.FSHOPID = T2.FORGID AND T2.FID IN ({0})", Fids);
            sb.AppendLine(")");

            // Fids is a comma list of pick bill ids inserted into both statements; AppendLine
            // after the update's closing parenthesis puts the DELETE on its own line.
            sb.AppendFormat("DELETE FROM T_SP_PICKMTRLDATAHIS WHERE FID IN ({0})", Fids);

            // Any exception from the batch is caught and turned into false, so callers must check
            // the return value rather than expect an exception.
            try
            {
                DBUtils.Execute(ctx, sb.ToString());
                result = true;
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// 生成用料记录
        /// </summary>
        public bool CreateMaterialUsed(Context ctx)
        {
            bool result = true;

            StringBuilder sb = new StringBuilder();

            // The builders append to one StringBuilder in a fixed order: staging data, pick heads,
            // adjusted counts, pick entries, return heads, return entries, then flags and drops.
            // Each step reads temp tables made by the ones before it, so reordering or skipping
            // one breaks the script.
            int currentOrgID = Convert.ToInt32(ctx.CurrentOrganizationInfo.ID);

            //============================ImportData============================
            GetImportData(sb, currentOrgID);
            //============================ImportBillHead============================
            ImportBillHead(sb);
            //============================CaculateActualFoodCount============================
            CaculateActualFoodCount(sb);
            //============================ImportBillEntry============================
            ImportBillEntry(sb);
            //============================ImportReturnBillHead============================
            ImportReturnBillHead(sb);
            //============================ImportReturnBillEntry============================
            ImportReturnBillEntry(sb);
            //============================FinishingTouches============================
            FinishingTouches(sb);

            try
            {
                // The whole script runs in one Execute call, so the temp tables created early stay
                // visible to the later statements in the same batch.
                DBUtils.Execute(ctx, sb.ToString());
                result = true;
            }
            catch (Exception ex)
            {
                result = false;
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// 获取需要替换的物料
        /// </summary>
        public DynamicObjectCollection GetNeedReplaceInfo(Context ctx, long orgid, string ids, string delegateStr, SubBillType billType)
        {
            // delegateStr becomes the body of CTE RLT and must supply prdOrgId and stockId, which
            // the query joins and reads. T maps each open bill line of mark 'A' in RLT orgs to the
            // same master material in orgid, using RLT's stockId when non-zero and otherwise the
            // material's default stock, and sums open quantity per stock and material; ids must
            // begin with a column name.
            string sql = string.Format(@"/*dialect*/WITH RLT AS({0})
                ,T AS(
                 SELECT STOCKID,FMATERIALID,FMASTERID,FFORBIDSTATUS,SUM(BaseQTY) BaseQTY FROM
	                (SELECT CASE WHEN RLT.stockId <> 0 THEN RLT.stockId ELSE TBMS.FSTOCKID END STOCKID,TBM2.FMATERIALID,TBM2.FMASTERID,TBM2.FFORBIDSTATUS, 
	                    TDPM.FQTY - ISNULL(TDPM.FJOINBASEQTY,0) AS BaseQTY
		                FROM T_TALNOVEL_POSSalesBill TDP
		                INNER JOIN T_TALNOVEL_POSSalesBillMaterial TDPM ON TDP.FID = TDPM.FID AND TDPM.FQTY > TDPM.FJOINBASEQTY
		                INNER JOIN RLT ON RLT.prdOrgId = TDP.FORGID
		                INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TDPM.FMATERIALID 
		                INNER JOIN T_BD_MATERIAL TBM2 ON TBM2.FMASTERID = TBM.FMASTERID AND TBM2.FUSEORGID = {1} 
		                INNER JOIN t_BD_MaterialStock TBMS ON TBMS.FMATERIALID = TBM2.FMATERIALID  
		                Where TDPM.{2} AND FBillMark = 'A' 
                    ) ST GROUP BY STOCKID,FMATERIALID,FMASTERID,FFORBIDSTATUS)
                SELECT T.STOCKID,T.FMATERIALID MATERIALID,T.FMASTERID MASTERID,T.FFORBIDSTATUS FORBIDSTATUS,T.BaseQTY BASEQTY,ISNULL(TSI.FBASEQTY,0) AS STKBASEQTY
                    FROM T
                    LEFT JOIN (SELECT FSTOCKORGID,FStockId,FMATERIALID,SUM(FBASEQTY) FBASEQTY 
                          FROM (
                          SELECT FSTOCKORGID,FStockId,FMATERIALID,SUM(FBASEQTY) AS FBASEQTY 
                            FROM T_STK_INVENTORY 
                            WHERE FBASEQTY <> 0 AND FSTOCKSTATUSID = 10000 AND FSTOCKORGID = {1} AND FOWNERID = {1}
                            GROUP BY FSTOCKORGID,FStockId,FMATERIALID 
                          UNION ALL SELECT FSTOCKORGID,FStockId,FMATERIALID,-SUM(FBaseLockQty) FBASEQTY 
                            FROM V_PLN_LOCKSTOCK 
                            WHERE FSTOCKSTATUSID = 10000 AND FSTOCKORGID = {1} AND FOWNERID = {1}                            
                            GROUP BY FSTOCKORGID,FStockId,FMATERIALID
                                ) t GROUP BY FSTOCKORGID,FStockId,FMATERIALID 
                        ) TSI ON TSI.FStockId = T.STOCKID AND TSI.FMATERIALID = T.FMASTERID
                WHERE (T.BaseQTY ) > ISNULL(TSI.FBASEQTY,0) OR T.FFORBIDSTATUS = 'B'; ", delegateStr, orgid, ids);

            // For food damage bills the mark filter text is removed and both bill tables renamed,
            // material table first.
            if (billType == SubBillType.FoodDamageBill)
            {
                sql = sql.Replace("AND FBillMark = 'A'", "")
                    .Replace("T_TALNOVEL_POSSalesBillMaterial", "T_TALNOVEL_FoodDemageMaterial")
                    .Replace("T_TALNOVEL_POSSalesBill", "T_TALNOVEL_FOODDAMAGE");
            }

            // Rows come back when open quantity exceeds net available stock that orgid holds and
            // owns in that stock, or when the org material has forbid status 'B': a need of 12
            // against 12 in stock is not returned, a need of 13 is.
            return DBUtils.ExecuteDynamicObject(ctx, sql);
        }
        /// <summary>
        /// 获取替换中的物料
        /// </summary>
        public DynamicObjectCollection GetReplaceInfo(Context ctx, long orgId, string ids, string delegateStr, List<long> masterIdList, SubBillType billType)
        {
            // T selects definition id and replace group from default food material definitions of
            // RLT orgs when an open mark-'A' bill line in that org uses the same food and material
            // with a master id in masterIdList, and the group also holds a type 2 material with
            // status 'C'. The outer query lists all members of those groups and maps material and
            // food to orgId's copies through their master ids.
            string sqlnum = string.Format(@"/*dialect*/WITH RLT AS({0})
                        ,T AS (SELECT PFM.FID,TDM.FREPLACEGROUP
                            FROM POS_FoodMaterialDef PFM
                            INNER JOIN T_TALNOVEL_MaterialList TDM ON TDM.FID = PFM.FID
                            INNER JOIN RLT ON RLT.prdOrgId = PFM.FUSEORGID
                            WHERE PFM.FDOCUMENTSTATUS = 'C' AND PFM.FFORBIDSTATUS = 'A' AND PFM.FISDEFAULT = 1 
                            AND EXISTS (SELECT 1 
	                            FROM T_TALNOVEL_POSSalesBill TDP 
	                            INNER JOIN T_TALNOVEL_POSSalesBillMaterial TDPM ON TDPM.FID = TDP.FID and TDPM.FQTY > TDPM.FJOINBASEQTY
	                            INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TDPM.FMATERIALID AND TBM.FMASTERID IN ({2})   
	                            WHERE TDP.FORGID = PFM.FUSEORGID AND TDPM.FFOODID = PFM.FFoodId AND TDPM.FMATERIALID = TDM.FMATERIALID 
	                            AND TDPM.{1} AND FBillMark = 'A')
                            AND EXISTS (SELECT 1 
                                FROM T_TALNOVEL_MaterialList TM
                                INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TM.FMATERIALID AND TBM.FDOCUMENTSTATUS = 'C'                        
                                WHERE TM.FMATERIALTYPE = 2 AND TM.FID = TDM.FID AND TM.FREPLACEGROUP = TDM.FREPLACEGROUP))
                       SELECT PFM.FUSEORGID USEORGID,PFM.FID,PFM.FFOODID FOODID,TPF2.FOODID AS StockFoodId,TDM.FMATERIALID MATERIALID,TBM2.FMATERIALID AS StockMaterialId,TBM.FMASTERID MasterId,
                        TDM.FREPLACEGROUP REPLACEGROUP,TDM.FMATERIALTYPE MATERIALTYPE,TDM.FREPLACEPRIORITY REPLACEPRIORITY,TDM.FUNITWOOLQTY BASEQTY,TBM2.FFORBIDSTATUS FORBIDSTATUS
                        FROM POS_FoodMaterialDef PFM
                        INNER JOIN T_TALNOVEL_MaterialList TDM ON TDM.FID = PFM.FID
                        INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TDM.FMATERIALID AND TBM.FUSEORGID = PFM.FUSEORGID
                        INNER JOIN T_BD_MATERIAL TBM2 ON TBM2.FMASTERID = TBM.FMASTERID AND TBM2.FDOCUMENTSTATUS = 'C' AND TBM2.FUSEORGID = {3}
                        INNER JOIN POS_FoodDEF TPF ON TPF.FOODID = PFM.FFOODID AND TPF.FUSEORGID = PFM.FUSEORGID
                        INNER JOIN POS_FoodDEF TPF2 ON TPF2.FMASTERID = TPF.FMASTERID AND TPF2.FUSEORGID = {3}
                        INNER JOIN T ON T.FID = PFM.FID AND T.FREPLACEGROUP = TDM.FREPLACEGROUP
                        WHERE NOT EXISTS(SELECT 1 FROM T_BD_MATERIAL WHERE FDOCUMENTSTATUS <> 'C' AND FMATERIALID = TDM.FMATERIALID AND TDM.FMATERIALTYPE = 2)
                        ORDER BY PFM.FUSEORGID,TPF.FMASTERID,TDM.FREPLACEGROUP,TDM.FMATERIALTYPE,TDM.FREPLACEPRIORITY,TDM.FSEQ; ",
                        delegateStr, ids, string.Join(",", masterIdList), orgId);

            // The final NOT EXISTS drops type 2 rows whose material record is not in status 'C';
            // for food damage bills the mark filter is removed and tables renamed, material table
            // first.
            if (billType == SubBillType.FoodDamageBill)
            {
                sqlnum = sqlnum.Replace("AND FBillMark = 'A'", "")
                    .Replace("T_TALNOVEL_POSSalesBillMaterial", "T_TALNOVEL_FoodDemageMaterial")
                    .Replace("T_TALNOVEL_POSSalesBill", "T_TALNOVEL_FOODDAMAGE");
            }

            // Rows are sorted by source org, food master, group, material type, priority and
            // sequence, so within a group type 1 rows precede type 2 and lower priority numbers
            // come first.
            return DBUtils.ExecuteDynamicObject(ctx, sqlnum);
        }
        /// <summary>
        /// 获取替换中的物料库存数量  包含批次序列号，先进先出
        /// </summary>
        public DynamicObjectCollection GetReplaceMatStkQty(Context ctx, long orgId, List<long> masterIdList)
        {
            // masterIdList holds master ids matched directly to inventory FMATERIALID; results are
            // translated to orgId's material through T_BD_MATERIAL filtered by use org. Netting of
            // locked quantity, the positive filter and the expiry-first order follow
            // GetOrgStockQty.
            string sqlnum = string.Format(@"/*dialect*/ SELECT FStockId,TBM.FMATERIALID,TBM.FMASTERID,FLOT,FPRODUCEDATE,FEXPIRYDATE,FAUXPROPID,SUM(FBASEQTY) FBASEQTY 
                FROM (
                SELECT FStockId,FMATERIALID,FLOT,FPRODUCEDATE,FEXPIRYDATE,FAUXPROPID, SUM(FBASEQTY) AS FBASEQTY 
                    FROM T_STK_INVENTORY 
                    WHERE FSTOCKORGID = {0} AND FOWNERID={0} AND FMATERIALID IN ({1}) AND FSTOCKSTATUSID = 10000 AND FBASEQTY > 0
                    GROUP BY FStockId,FMATERIALID,FLOT,FPRODUCEDATE,FEXPIRYDATE,FAUXPROPID    
                UNION ALL SELECT FStockId,FMATERIALID,FLOT,FPRODUCEDATE,FEXPIRYDATE,FAUXPROPID,-SUM(FBaseLockQty) FBASEQTY 
                    FROM V_PLN_LOCKSTOCK 
                    WHERE FSTOCKORGID = {0} AND FOWNERID={0} AND FMATERIALID IN ({1}) AND FSTOCKSTATUSID = 10000 
                    GROUP BY FStockId,FMATERIALID,FLOT,FPRODUCEDATE,FEXPIRYDATE,FAUXPROPID  
                   ) ST
                INNER JOIN T_BD_MATERIAL TBM ON TBM.FMASTERID = ST.FMATERIALID AND TBM.FUSEORGID = {0}
                GROUP BY FStockId,TBM.FMATERIALID,TBM.FMASTERID,FLOT,FPRODUCEDATE,FEXPIRYDATE,FAUXPROPID  
                HAVING SUM(FBASEQTY) > 0
                ORDER BY FEXPIRYDATE,FLOT,FAUXPROPID ", orgId, string.Join(",", masterIdList));
            return DBUtils.ExecuteDynamicObject(ctx, sqlnum);
        }
        /// <summary>
        /// 获取餐厅还原中替换了的物料
        /// </summary>
        public DynamicObjectCollection GetReturnReplaceInfo(Context ctx, long orgId, string ids, DateTime date, string delegateStr, SubBillType billType)
        {
            // ST maps each bill line of mark 'B' in RLT orgs to orgId's copies of its food and
            // material, with RLT's stock or the material default. Customization sub rows join ST
            // on food, parent material and stock, and quantities are summed per food, sold food,
            // master, combine, stock, parent and substitute material. Unlike GetOrgReturnSubInfo,
            // the newer-header check also compares FPRDORGID and stocks come from ST, not a list.
            var bom = string.Format(@"/*dialect*/ WITH RLT AS({0})
                    ,ST AS(SELECT CASE WHEN RLT.stockId <> 0 THEN RLT.stockId ELSE TBMS.FSTOCKID END STOCKID,TPF.FOODID SalFoodId,TPF2.FOODID,TBM2.FMATERIALID,TBM2.FMASTERID
                        from T_TALNOVEL_POSSalesBill TDP 
                        INNER JOIN T_TALNOVEL_POSSalesBillMaterial TDPM ON TDP.FID = TDPM.FID  
                        INNER JOIN RLT ON RLT.prdOrgId = TDP.FORGID
                        INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TDPM.FMATERIALID 
	                    INNER JOIN T_BD_MATERIAL TBM2 ON TBM2.FMASTERID = TBM.FMASTERID AND TBM2.FUSEORGID = {1} AND TBM2.FDOCUMENTSTATUS = 'C'
	                    INNER JOIN t_BD_MaterialStock TBMS ON TBMS.FMATERIALID = TBM2.FMATERIALID 
	                    INNER JOIN POS_FoodDEF TPF ON TPF.FOODID = TDPM.FFOODID
	                    INNER JOIN POS_FoodDEF TPF2 ON TPF2.FMASTERID = TPF.FMASTERID AND TPF2.FUSEORGID = {1}
                        Where TDPM.{2} AND TDP.FBillMark = 'B')
                   SELECT TSMS.FFOODID FOODID,ST.SalFoodId,ST.FMASTERID MASTERID,TSMS.FFOODCOMBINEID FOODCOMBINEID,FSUBSTOCKID as STOCKID,FPARENTMATERIALID PARENTMATERIALID,FSUBMATERIALID SUBMATERIALID,
                    SUM(FPARENTBASEQTY) baseQty,SUM(FSUBACTUALBASEQTY) subBaseQty 
                    FROM T_SP_MatCust TSM
                    INNER JOIN T_SP_MatCustSub TSMS ON TSMS.FID = TSM.FID 
                    INNER JOIN ST ON TSMS.FFOODID = ST.FOODID AND TSMS.FPARENTMATERIALID = ST.FMATERIALID AND ST.STOCKID = TSMS.FSUBSTOCKID
                    WHERE TSM.FDOCUMENTSTATUS = 'C' AND TSM.FCANCELSTATUS = 'A' AND TSM.FSTOCKDIRECT = 'GENERAL' 
                    AND TSM.FSTOCKORGID = {1} AND TSM.FDate = '{3}'
                    AND NOT EXISTS(SELECT 1 FROM T_SP_MatCust T 
                                INNER JOIN T_SP_MatCustData TD ON TD.FID = T.FID 
                                WHERE FDOCUMENTSTATUS = 'C' AND FCANCELSTATUS = 'A' AND FSTOCKDIRECT = TSM.FSTOCKDIRECT 
                                AND T.FSTOCKORGID = TSM.FSTOCKORGID AND T.FPRDORGID = TSM.FPRDORGID AND T.FWORKSHOPID = TSM.FWORKSHOPID AND FCREATEDATE > TSM.FCREATEDATE)
                    GROUP BY TSMS.FFOODID,ST.SalFoodId,ST.FMASTERID,TSMS.FFOODCOMBINEID,FSUBSTOCKID,FPARENTMATERIALID,FSUBMATERIALID; ", delegateStr, orgId, ids, date);

            // Both bill tables are renamed for food damage bills, material table first; ST is the
            // only place they occur.
            if (billType == SubBillType.FoodDamageBill)
            {
                bom = bom.Replace("T_TALNOVEL_POSSalesBillMaterial", "T_TALNOVEL_FoodDemageMaterial")
                    .Replace("T_TALNOVEL_POSSalesBill", "T_TALNOVEL_FOODDAMAGE");
            }
            return DBUtils.ExecuteDynamicObject(ctx, bom);
        }
        /// <summary>
        /// 获取销售单中的物料信息
        /// </summary>
        public DynamicObjectCollection GetFoodMatInfo(Context ctx, long orgId, string fids, SubBillType billType)
        {
            #region SQL
            // For each line with open quantity, the combine id is translated to orgId's food
            // through the food master id; the LEFT JOINs with ISNULL make StockComBineId 0 when
            // the line has no combine food or orgId has no copy. Quantities are summed per food,
            // material, master and combine.
            string sqlnum = string.Format(@"SELECT TDPM.FFOODID AS FFOODID,TBM.FMATERIALID,TBM.FMASTERID,TDPM.FCOMBINEID,ISNULL(TPF2.FOODID,0) AS StockComBineId,SUM(TDPM.FQTY - TDPM.FJOINBASEQTY) AS FBASEQTY
                    FROM T_TALNOVEL_POSSalesBill TDPB
                    INNER JOIN T_TALNOVEL_POSSalesBillMaterial TDPM ON TDPB.FID = TDPM.FID and TDPM.FQTY > TDPM.FJOINBASEQTY
                    INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TDPM.FMATERIALID
                    LEFT JOIN POS_FoodDEF TPF ON TPF.FOODID = TDPM.FCOMBINEID 
                    LEFT JOIN POS_FoodDEF TPF2 ON TPF2.FMASTERID = TPF.FMASTERID AND TPF2.FUSEORGID = {0}
                    WHERE TDPB.FID in ({1})
                    group by TDPM.FFOODID,TBM.FMATERIALID,TBM.FMASTERID,TDPM.FCOMBINEID,TPF2.FOODID", orgId, fids);

            if (billType == SubBillType.FoodDamageBill)
            {
                sqlnum = sqlnum.Replace("T_TALNOVEL_POSSalesBillMaterial", "T_TALNOVEL_FoodDemageMaterial")
                    .Replace("T_TALNOVEL_POSSalesBill", "T_TALNOVEL_FOODDAMAGE");
            }

            DynamicObjectCollection dts = DBUtils.ExecuteDynamicObject(ctx, sqlnum.ToString());
            #endregion
            return dts;
        }
        #region 通过多条件批量获取物料库存数量 包含批次序列号，先进先出
        /// <summary>
        /// 通过多条件批量获取物料库存数量 包含批次序列号，先进先出
        /// </summary>
        public DynamicObjectCollection GetLastMatInvInfo(Context ctx, long orgId, Dictionary<long, List<long>> stk_MatListDic)
        {
            List<string> sqlList = new List<string>();
            // Builds one condition per stock: {7: [1,2], 9: [3]} becomes (TSI.FSTOCKID = 7 AND
            // TBM.FMATERIALID in (1,2)) OR (TSI.FSTOCKID = 9 AND TBM.FMATERIALID in (3)); an empty
            // dictionary leaves the parentheses in the WHERE empty.
            foreach (var dic in stk_MatListDic)
            {
                sqlList.Add(string.Format("(TSI.FSTOCKID = {0} AND TBM.FMATERIALID in ({1}))",
                        dic.Key, string.Join(",", dic.Value)));
            }
            // Ranking is partitioned by stock and material rather than material alone, and the
            // material copy is taken from the inventory's own stock org; the same preference order
            // as the single-stock overload picks one row per pair, sorted by stock then material.
            string sql = string.Format(@"/*dialect*/ SELECT FSTOCKID,FMATERIALID,FPRODUCEDATE,FEXPIRYDATE,FLOT,FAUXPROPID 
                        FROM (
                            SELECT FSTOCKID,FMATERIALID,FPRODUCEDATE,FEXPIRYDATE,FLOT,FAUXPROPID,ROW_NUMBER()OVER(PARTITION BY FSTOCKID,FMATERIALID ORDER BY HaveQty DESC,HaveFlot DESC,HaveDate DESC,HaveAUXPROP DESC,FUPDATETIME DESC) num  
                            FROM (
                                SELECT TSI.FSTOCKID,TBM.FMATERIALID,FPRODUCEDATE,FEXPIRYDATE,FLOT,FAUXPROPID,FUPDATETIME,
                                CASE WHEN FLOT <> 0 THEN 1 ELSE 0 END AS HaveFlot,
                                CASE WHEN FEXPIRYDATE IS NOT NULL THEN 1 ELSE 0 END AS HaveDate,
                                CASE WHEN FAUXPROPID <> 0 THEN 1 ELSE 0 END AS HaveAUXPROP,
                                CASE WHEN FBASEQTY > 0 THEN 1 ELSE 0 END AS HaveQty
                                FROM T_STK_INVENTORY TSI
                                INNER JOIN T_BD_MATERIAL TBM ON TBM.FMASTERID = TSI.FMATERIALID AND TBM.FUSEORGID = TSI.FSTOCKORGID
                                WHERE FSTOCKSTATUSID = 10000 AND FSTOCKORGID = {0} AND ({1})
                                ) ST WHERE HaveFlot + HaveDate + HaveAUXPROP > 0
                            ) SST
                        WHERE num = 1 
                        ORDER BY FSTOCKID,FMATERIALID ", orgId, string.Join(" OR ", sqlList));
            return DBUtils.ExecuteDynamicObject(ctx, sql);
        }
        #endregion
        #region 私有方法

        /// <summary>
        /// Starts the CreateMaterialUsed script by snapshotting pending POS lines of the current
        /// shop and their history rows that have not yet produced return bills; every later step
        /// and the final flag updates read only these snapshots.
        /// </summary>
        private void GetImportData(StringBuilder sb, int currentOrgID)
        {
            sb.AppendLine(" --先将需要的数据放入到临时表中，防止时候更新标记时将刚上传到服务器没有生成领料单的数据一起更新掉");
            // DISTINCT over the bill day and A.* keeps one row per order line even when several of
            // its taste rows satisfy the flag test, because no taste column is selected.
            sb.AppendLine(" SELECT DISTINCT PB.SHOPDAY, A.*");
            sb.AppendLine(" INTO #T_POS_BILLFOOD");
            sb.AppendLine(" FROM POS_BILL PB");
            sb.AppendLine(" LEFT JOIN POS_BILLFOOD A ON A.BILLID = PB.BILLID ");
            sb.AppendLine(" LEFT JOIN POS_BILLFOODFEEL B ON A.ORDERID = B.ORDERID AND A.FSHOPID = B.FSHOPID");
            // A line qualifies when its own flag or any taste row's flag is 0; the test on A
            // columns discards bills without order lines.
            sb.AppendLine(" WHERE (A.ISCREATESPPICKMTRL = 0 OR B.ISCREATESPPICKMTRL = 0) ");
            // AppendFormat adds no line break, which is why the next fragment starts with a space;
            // without it the org id would run into SELECT.
            sb.AppendFormat(" AND A.FSHOPID = {0}", currentOrgID);

            // History rows for the snapshotted orders and shop with FISCREATERETURNMTRL 0 are
            // copied; the return builders turn them into return bills and FinishingTouches marks
            // them.
            sb.AppendLine(" SELECT TSPDH.FID, ");
            sb.AppendLine(" TSPDH.FENTRYID, TSPDH.FSEQ, TSPDH.FMATERIALID, TSPDH.FUNITID, TSPDH.FAPPQTY, TSPDH.FACTUALQTY, TSPDH.FBASEUNITID, ");
            sb.AppendLine(" TSPDH.FBASEAPPQTY, TSPDH.FBASEACTUALQTY, TSPDH.FSTOCKUNITID, TSPDH.FSTOCKACTUALQTY, TSPDH.FSECUNITID, TSPDH.FSECACTUALQTY, ");
            sb.AppendLine(" TSPDH.FSTOCKID, TSPDH.FDEPTID, TSPDH.FPRODUCTNO, TSPDH.FOWNERTYPEID, TSPDH.FOWNERID, TSPDH.FPARENTOWNERTYPEID, TSPDH.FPARENTOWNERID,");
            sb.AppendLine(" TSPDH.FSRCBILLNO, TSPDH.FKEEPERTYPEID, TSPDH.FKEEPERID, FORGID ");
            sb.AppendLine(" INTO #T_SP_PICKMTRLDATAHIS");
            sb.AppendLine(" FROM T_SP_PICKMTRLDATAHIS TSPDH");
            sb.AppendLine(" INNER JOIN #T_POS_BILLFOOD PBF ON TSPDH.FSRCBILLNO = PBF.ORDERID AND TSPDH.FORGID = PBF.FSHOPID");
            sb.AppendLine(" WHERE TSPDH.FISCREATERETURNMTRL = 0");
        }

        /// <summary>
        /// Creates one pick bill head per distinct date, shop and workshop among the snapshotted
        /// lines, inserts them into T_SP_PICKMTRL, then adds and truncates one row per head in
        /// Z_SP_PICKMTRL.
        /// </summary>
        private void ImportBillHead(StringBuilder sb)
        {
            sb.AppendLine("--将单据头数据事先放入临时表中，后面插入单据体数据时用来关联FID");
            // New FIDs follow the current maximum FID, or 100000 when the table is empty, plus a
            // row number: maximum 100250 and three heads give 100251 to 100253. Row numbers order
            // only by org and department, so heads differing only by date get an arbitrary order.
            sb.AppendLine("SELECT (SELECT CASE WHEN ISNULL(MAX(FID),0) = 0 THEN 100000 ELSE MAX(FID) END AS FID FROM T_SP_PICKMTRL) + ROW_NUMBER() OVER(ORDER BY FSENDORGID, FDEPTID ASC) AS FID,");
            sb.AppendLine("FBILLTYPE, FDATE, FDOCUMENTSTATUS, FSENDORGID, FPRODORGID, FDEPTID, FOWNERTYPEID, FOWNERID, FCURRID");
            sb.AppendLine("INTO #T_SP_PICKMTRL");
            sb.AppendLine("FROM(");
            // DISTINCT folds all lines sharing date, shop and department into one head; a food
            // with no kind or kind department gets department 0.
            sb.AppendLine("SELECT DISTINCT");
            sb.AppendLine("'78b3be25148c4db0ae8f81dda875d3c8' AS FBILLTYPE,					    --单据类型");
            sb.AppendLine("SHOPDAY AS FDATE,										    --日期");
            sb.AppendLine("'Z' AS FDOCUMENTSTATUS,									    --单据状态");
            sb.AppendLine("PBF.FSHOPID AS FSENDORGID,								--发料组织");
            sb.AppendLine("PBF.FSHOPID AS FPRODORGID,								--生产组织");
            sb.AppendLine("ISNULL(PFK.DEPTID,0) AS FDEPTID,									--生产车间");
            sb.AppendLine("'BD_OwnerOrg' AS FOWNERTYPEID,							--货主类型");
            sb.AppendLine("PBF.FSHOPID AS FOWNERID,									--货主");
            sb.AppendLine("1 AS FCURRID												--币别");
            sb.AppendLine("FROM #T_POS_BILLFOOD PBF");
            sb.AppendLine("--食品");
            sb.AppendLine("LEFT JOIN POS_FoodDEF PFD ON PBF.FOODID = PFD.FOODID");
            sb.AppendLine("--食品类别");
            sb.AppendLine("LEFT JOIN Pos_FoodKind PFK ON PFK.FID = PFD.KindNo");

            sb.AppendLine(") A");

            sb.AppendLine("--插入表头数据");
            sb.AppendLine("INSERT INTO T_SP_PICKMTRL");
            sb.AppendLine("(");
            sb.AppendLine("FID, FFORMID, FBILLTYPE, FDATE, FDOCUMENTSTATUS, FSTOCKORGID, FPRDORGID, FWORKSHOPID, FOWNERTYPEID, FOWNERID, FCURRID, ");
            sb.AppendLine("FCREATORID, FCANCELSTATUS, FAPPROVERID, FMODIFIERID, FCANCELER, FBILLNO, FDEPTSTOCKLOCID");
            sb.AppendLine(")");
            // Bill number is left empty, creator id is 1, cancel status is 'A' and approver,
            // modifier and canceler are 0.
            sb.AppendLine("SELECT FID, 'SP_PickMtrl' AS FFORMID, FBILLTYPE, FDATE, FDOCUMENTSTATUS, FSENDORGID, FPRODORGID, FDEPTID, FOWNERTYPEID, FOWNERID, FCURRID, ");
            sb.AppendLine("1, 'A', 0, 0, 0, '', 0");
            sb.AppendLine("FROM #T_SP_PICKMTRL ;");
            sb.AppendLine("");
            // Z_SP_PICKMTRL is created on first use with identity seed 100001 and a primary key,
            // each guarded by a KSQL catalog lookup so reruns skip creation.
            sb.AppendLine("IF NOT EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = 'Z_SP_PICKMTRL') ");
            sb.AppendLine("CREATE TABLE Z_SP_PICKMTRL(");
            sb.AppendLine("           	Id int IDENTITY(100001,1) NOT NULL,");
            sb.AppendLine("             Column1 int NOT NULL");
            sb.AppendLine(");");
            sb.AppendLine("IF NOT EXISTS (SELECT 1 FROM KSQL_CONSTRAINTS WHERE KSQL_CONS_NAME = 'PZ_SP_PICKMTRL') ALTER TABLE Z_SP_PICKMTRL  ADD CONSTRAINT PZ_SP_PICKMTRL PRIMARY KEY CLUSTERED  (Id); ");
            sb.AppendLine("");
            sb.AppendLine("INSERT INTO Z_SP_PICKMTRL( Column1 )");
            sb.AppendLine("SELECT 0 FROM #T_SP_PICKMTRL ;");
            sb.AppendLine("TRUNCATE TABLE Z_SP_PICKMTRL ;");
        }

        /// <summary>
        /// Copies each snapshotted line with its taste id, kind department, cancel cause out flag
        /// and counts into #TMPSALFOOD, then adjusts counts so ImportBillEntry can take QTY +
        /// CANCELQTY + FREEQTY as the produced quantity.
        /// </summary>
        private void CaculateActualFoodCount(StringBuilder sb)
        {
            sb.AppendLine("SELECT ");
            sb.AppendLine("PBF.ORDERID,");
            sb.AppendLine("PBF.FSHOPID,								--销售门店");
            sb.AppendLine("PFK.DEPTID,									--生产车间");
            sb.AppendLine("PBF.SHOPDAY,");
            sb.AppendLine("PBF.FOODID,							");
            sb.AppendLine("PBF.FOODNAME, PBF.ISUSERDEFINE, PBFF.FEELID, PBF.PRISE, ");
            sb.AppendLine("PBF.QTY, ");
            sb.AppendLine("PBF.AMT, PBF.TOTALAMT, PBF.DiscAmt, ");
            sb.AppendLine("PBF.CANCELQTY,");
            sb.AppendLine("PBF.FREEQTY,");
            sb.AppendLine("PBF.ISCANCELED, PC.ISOUT, PBF.ORDERTIME, PBF.FREECANCID,");
            sb.AppendLine("0 AS FCHECKMARK");
            sb.AppendLine("INTO #TMPSALFOOD");
            sb.AppendLine("FROM #T_POS_BILLFOOD PBF");
            // The taste join yields one row per taste for a line with several tastes, each
            // carrying the full line quantities.
            sb.AppendLine("LEFT JOIN POS_BILLFOODFEEL PBFF ON PBF.ORDERID = PBFF.ORDERID AND PBF.FSHOPID = PBFF.FSHOPID");
            sb.AppendLine("--食品");
            sb.AppendLine("LEFT JOIN POS_FoodDEF PFD ON PBF.FOODID = PFD.FOODID");
            sb.AppendLine("--食品类别");
            sb.AppendLine("LEFT JOIN Pos_FoodKind PFK ON PFK.FID = PFD.KindNo");
            sb.AppendLine("--取消原因表");
            sb.AppendLine("LEFT JOIN POS_Cause PC ON PBF.CauseID = PC.FID");

            sb.AppendLine("--更新出品取消的数量翻倍，求和后就会显示出取消数量");
            // Cancelled counts double only when the cause has ISOUT 1, so CANCELQTY 3 becomes 6; a
            // missing cause leaves ISOUT null and the count unchanged. Free counts double whenever
            // positive.
            sb.AppendLine("UPDATE #TMPSALFOOD SET CANCELQTY = CANCELQTY * 2 WHERE ISOUT = 1 AND CANCELQTY > 0");
            sb.AppendLine("UPDATE #TMPSALFOOD SET FREEQTY = FREEQTY * 2 WHERE FREEQTY > 0");
            // FCHECKMARK picks the custom cost card for user-defined foods: the order id when
            // FREECANCID is 0, otherwise FREECANCID; other rows keep 0.
            sb.AppendLine("UPDATE #TMPSALFOOD SET FCHECKMARK = ORDERID WHERE ISUSERDEFINE = 1 AND FREECANCID = 0");
            sb.AppendLine("UPDATE #TMPSALFOOD SET FCHECKMARK = FREECANCID WHERE ISUSERDEFINE = 1 AND FREECANCID <> 0");
        }

        /// <summary>
        /// Explodes each food row into materials from three cost sources, sums the results per head
        /// key, inserts the sums into T_SP_PICKMTRLDATA under the matching head, and keeps the
        /// per-order rows for the history table.
        /// </summary>
        private void ImportBillEntry(StringBuilder sb)
        {
            sb.AppendLine("SELECT ");
            sb.AppendLine("--0 AS FID,");
            // Entry ids follow the current maximum FENTRYID of T_SP_PICKMTRLDATA, or 100000 when
            // empty, plus a row number, and FSEQ counts across the whole set rather than per head;
            // FinishingTouches copies these per-order ids into history.
            sb.AppendLine("(SELECT CASE WHEN ISNULL(MAX(FENTRYID),0) = 0 THEN 100000 ELSE MAX(FENTRYID) END AS FID FROM T_SP_PICKMTRLDATA) + ROW_NUMBER() OVER(ORDER BY FORGID, FDEPTID, FMATERIALID ASC) AS FENTRYID, ");
            sb.AppendLine("ROW_NUMBER() OVER(ORDER BY FORGID, FDEPTID, FMATERIALID ASC) AS FSEQ,");
            sb.AppendLine("ORDERID AS FORDERID, FORGID, FDEPTID, ");
            sb.AppendLine("FDATE, ");
            sb.AppendLine("FMATERIALID, FUNITID, ");
            // Per-unit cost card quantities are multiplied by the produced quantity: 0.2 per
            // portion with QTY 5, CANCELQTY 0 and adjusted FREEQTY 2 gives 0.2 * 7 = 1.4.
            sb.AppendLine("FMATERIALIDREQQTY * FProdQty AS FAPPQTY,");
            sb.AppendLine("FMATERIALIDSENDQTY * FProdQty AS FACTUALQTY,");
            sb.AppendLine("FBASEUNITID, ");
            sb.AppendLine("FBASEAPPQTY * FProdQty AS FBASEAPPQTY,");
            sb.AppendLine("FBASEACTUALQTY * FProdQty AS FBASEACTUALQTY,");
            sb.AppendLine("FSTOCKUNITID, ");
            sb.AppendLine("FSTOCKACTUALQTY * FProdQty AS FSTOCKACTUALQTY,");
            sb.AppendLine("FSECUNITID, ");
            sb.AppendLine("FSECACTUALQTY * FProdQty AS FSECACTUALQTY,");
            sb.AppendLine("FSTOCKID, FPRODUCTNO, FOWNERTYPEID, FOWNERID, FPARENTOWNERTYPEID, FPARENTOWNERID,");
            sb.AppendLine("ORDERID AS FSRCBILLNO, ");
            sb.AppendLine("FKEEPERTYPEID, FKEEPERID");
            sb.AppendLine("INTO #T_SP_PICKMTRLDATA");
            sb.AppendLine("FROM");
            sb.AppendLine("(");
            sb.AppendLine("SELECT TS.ORDERID, TS.FSHOPID AS FORGID,");
            sb.AppendLine("TS.DEPTID AS FDEPTID,																		    --车间");
            sb.AppendLine("TS.SHOPDAY AS FDATE,                                         --营业日期");
            sb.AppendLine("TS.FOODID AS FFOODID, TS.FOODNAME AS FFOODNAME, ");
            sb.AppendLine("TS.ISUSERDEFINE AS FISUSERDEFINE, TS.FEELID AS FFEELID, ");
            // FProdQty relies on the cancel and free counts already doubled in
            // CaculateActualFoodCount.
            sb.AppendLine("TS.QTY + TS.CANCELQTY + TS.FREEQTY AS FProdQty,");
            sb.AppendLine("TSE.FMATERIALID,										--物料");
            sb.AppendLine("TMB.FBASEUNITID AS FUNITID,											--单位");
            sb.AppendLine("TSE.FQTY AS FMATERIALIDREQQTY,										--实发数量，没乘销售数量");
            sb.AppendLine("TSE.FQTY AS FMATERIALIDSENDQTY,										--申请数量，没乘销售数量");
            sb.AppendLine("TDPT.FDEPTSTOCKID AS FSTOCKID,													--仓库");
            sb.AppendLine("'001' AS FPRODUCTNO,												--生产编号");
            sb.AppendLine("'BD_OwnerOrg' AS FOWNERTYPEID,										--货主类型");
            sb.AppendLine("TS.FSHOPID AS FOWNERID,												--货主");
            sb.AppendLine("'BD_OwnerOrg' AS FPARENTOWNERTYPEID,											--产品货主类型");
            sb.AppendLine("TS.FSHOPID AS FPARENTOWNERID,													--产品货主");
            sb.AppendLine("ORDERID AS FSRCBILLNO,																--源单编号");
            sb.AppendLine("ORDERTIME AS FPRODUCEDATE,											--生产日期");
            sb.AppendLine("TMS.FSTOREUNITID AS FSTOCKUNITID,									--主库存单位");
            // The conversion row is matched by current unit only, with no target unit or material
            // condition, so each matching rate row produces its own row; a missing rate gives 0
            // through ISNULL.
            sb.AppendLine("ISNULL(TSE.FQTY*TUCS.FCONVERTDENOMINATOR/TUCS.FCONVERTNUMERATOR,0) AS FSTOCKACTUALQTY,			--主库存单位数量，没乘销售数量");
            sb.AppendLine("TMS.FAUXUNITID AS FSECUNITID,										--辅库存单位");
            sb.AppendLine("ISNULL(TSE.FQTY*TUCA.FCONVERTDENOMINATOR/TUCA.FCONVERTNUMERATOR,0) AS FSECACTUALQTY,			--辅库存单位数量，没乘销售数量");
            sb.AppendLine("TSE.FQTY AS FBASEAPPQTY,											--基本单位申请数量，没乘销售数量");
            sb.AppendLine("TMB.FBASEUNITID,														--基本单位");
            sb.AppendLine("TSE.FQTY AS FBASEACTUALQTY,													--基本单位数量，没乘销售数量");
            sb.AppendLine("'BD_KeeperOrg' AS FKEEPERTYPEID,											--保管者类型");
            sb.AppendLine("TS.FSHOPID AS FKEEPERID,													--保管者");
            sb.AppendLine("FCHECKMARK");
            sb.AppendLine("FROM #TMPSALFOOD TS");
            sb.AppendLine("--食品成本卡");
            // Standard foods take their materials from the food cost card t_TALNOVEL_MaterialBOM,
            // only for non user-defined lines.
            sb.AppendLine("INNER JOIN t_TALNOVEL_MaterialBOM TSE ON TS.FOODID = TSE.FOODID ");
            sb.AppendLine("--物料基本表");
            sb.AppendLine("INNER JOIN t_BD_MaterialBase TMB ON TSE.FMATERIALID = TMB.FMATERIALID");
            sb.AppendLine("--物料库存表");
            sb.AppendLine("LEFT JOIN t_BD_MaterialStock TMS ON TSE.FMATERIALID = TMS.FMATERIALID");
            sb.AppendLine("--库存单位");
            sb.AppendLine("LEFT JOIN T_BD_UNITCONVERTRATE TUCS ON TMS.FSTOREUNITID = TUCS.FCURRENTUNITID");
            sb.AppendLine("--辅助单位");
            sb.AppendLine("LEFT JOIN T_BD_UNITCONVERTRATE TUCA ON TMS.FAUXUNITID = TUCA.FCURRENTUNITID");
            sb.AppendLine("--部门");
            sb.AppendLine("LEFT JOIN T_BD_DEPARTMENT TDPT ON TS.DEPTID = TDPT.FDEPTID");
            sb.AppendLine("WHERE TS.ISUSERDEFINE = 0");
            sb.AppendLine("");
            sb.AppendLine("UNION ALL	--口味");
            sb.AppendLine("");
            sb.AppendLine("SELECT TS.ORDERID, TS.FSHOPID AS FORGID,");
            sb.AppendLine("TS.DEPTID AS FDEPTID, ");
            sb.AppendLine("TS.SHOPDAY AS FDATE,                                         --营业日期");
            sb.AppendLine("TS.FOODID AS FFOODID, TS.FOODNAME AS FFOODNAME, ");
            sb.AppendLine("TS.ISUSERDEFINE AS FISUSERDEFINE, TS.FEELID AS FFEELID, ");
            sb.AppendLine("TS.QTY + TS.CANCELQTY + TS.FREEQTY AS FProdQty,");
            sb.AppendLine("TSE.FMATERIALID,										--物料");
            // The second and third branches name this column FBASEUNITID, but UNION ALL takes
            // column names from the first branch, so it still appears as FUNITID.
            sb.AppendLine("TMB.FBASEUNITID,											--单位");
            sb.AppendLine("TSE.FQTY AS FMATERIALIDREQQTY,										--实发数量，没乘销售数量");
            sb.AppendLine("TSE.FQTY AS FMATERIALIDSENDQTY,										--申请数量，没乘销售数量");
            sb.AppendLine("TDPT.FDEPTSTOCKID AS FSTOCKID,													--仓库");
            sb.AppendLine("'001' AS FPRODUCTNO,												--生产编号");
            sb.AppendLine("'BD_OwnerOrg' AS FOWNERTYPEID,										--货主类型");
            sb.AppendLine("TS.FSHOPID AS FOWNERID,												--货主");
            sb.AppendLine("'BD_OwnerOrg' AS FPARENTOWNERTYPEID,											--产品货主类型");
            sb.AppendLine("TS.FSHOPID AS FPARENTOWNERID,													--产品货主");
            sb.AppendLine("ORDERID AS FSRCBILLNO,																--源单编号");
            sb.AppendLine("ORDERTIME AS FPRODUCEDATE,											--生产日期");
            sb.AppendLine("TMS.FSTOREUNITID AS FSTOCKUNITID,									--主库存单位");
            sb.AppendLine("ISNULL(TSE.FQTY*TUCS.FCONVERTDENOMINATOR/TUCS.FCONVERTNUMERATOR,0) AS FSTOCKACTUALQTY,			--主库存单位数量，没乘销售数量");
            sb.AppendLine("TMS.FAUXUNITID AS FSECUNITID,										--辅库存单位");
            sb.AppendLine("ISNULL(TSE.FQTY*TUCA.FCONVERTDENOMINATOR/TUCA.FCONVERTNUMERATOR,0) AS FSECACTUALQTY,			--辅库存单位数量，没乘销售数量");
            sb.AppendLine("TSE.FQTY AS FBASEAPPQTY,											--基本单位申请数量，没乘销售数量");
            sb.AppendLine("TMB.FBASEUNITID,														--基本单位");
            sb.AppendLine("TSE.FQTY AS FBASEACTUALQTY,													--基本单位申请数量，没乘销售数量");
            sb.AppendLine("'BD_KeeperOrg' AS FKEEPERTYPEID,											--保管者类型");
            sb.AppendLine("TS.FSHOPID AS FKEEPERID,													--保管者");
            sb.AppendLine("FCHECKMARK");
            sb.AppendLine("FROM #TMPSALFOOD TS");
            sb.AppendLine("--食品口味成本卡");
            // Taste materials come from the taste entry of the line's FEELID; a line without a
            // taste has a null FEELID and adds nothing here.
            sb.AppendLine("INNER JOIN T_TALNOVEL_FeelEntry TSE ON TS.FEELID = TSE.FID ");
            sb.AppendLine("--物料基本表");
            sb.AppendLine("INNER JOIN t_BD_MaterialBase TMB ON TSE.FMATERIALID = TMB.FMATERIALID");
            sb.AppendLine("--物料库存表");
            sb.AppendLine("LEFT JOIN t_BD_MaterialStock TMS ON TSE.FMATERIALID = TMS.FMATERIALID");
            sb.AppendLine("--库存单位");
            sb.AppendLine("LEFT JOIN T_BD_UNITCONVERTRATE TUCS ON TMS.FSTOREUNITID = TUCS.FCURRENTUNITID");
            sb.AppendLine("--辅助单位");
            sb.AppendLine("LEFT JOIN T_BD_UNITCONVERTRATE TUCA ON TMS.FAUXUNITID = TUCA.FCURRENTUNITID");
            sb.AppendLine("--部门");
            sb.AppendLine("LEFT JOIN T_BD_DEPARTMENT TDPT ON TS.DEPTID = TDPT.FDEPTID");
            sb.AppendLine("WHERE TS.ISUSERDEFINE = 0");
            sb.AppendLine("");
            sb.AppendLine("UNION ALL	--自定义菜");
            sb.AppendLine("");
            sb.AppendLine("SELECT TS.ORDERID, TS.FSHOPID AS FORGID,");
            sb.AppendLine("TS.DEPTID AS FDEPTID, ");
            sb.AppendLine("TS.SHOPDAY AS FDATE,                                         --营业日期");
            sb.AppendLine("TS.FOODID AS FFOODID, TS.FOODNAME AS FFOODNAME, ");
            sb.AppendLine("TS.ISUSERDEFINE AS FISUSERDEFINE, TS.FEELID AS FFEELID, ");
            sb.AppendLine("TS.QTY + TS.CANCELQTY + TS.FREEQTY AS FProdQty,");
            sb.AppendLine("TDCE.FMATERIALID,										--物料");
            sb.AppendLine("TMB.FBASEUNITID,											--单位");
            sb.AppendLine("TDCE.FQTY AS FMATERIALIDREQQTY,										--实发数量，没乘销售数量");
            sb.AppendLine("TDCE.FQTY AS FMATERIALIDSENDQTY,										--申请数量，没乘销售数量");
            sb.AppendLine("TDPT.FDEPTSTOCKID AS FSTOCKID,													--仓库");
            sb.AppendLine("'001' AS FPRODUCTNO,												--生产编号");
            sb.AppendLine("'BD_OwnerOrg' AS FOWNERTYPEID,										--货主类型");
            sb.AppendLine("TS.FSHOPID AS FOWNERID,												--货主");
            sb.AppendLine("'BD_OwnerOrg' AS FPARENTOWNERTYPEID,											--产品货主类型");
            sb.AppendLine("TS.FSHOPID AS FPARENTOWNERID,													--产品货主");
            sb.AppendLine("ORDERID AS FSRCBILLNO,																--源单编号");
            sb.AppendLine("ORDERTIME AS FPRODUCEDATE,											--生产日期");
            sb.AppendLine("TMS.FSTOREUNITID AS FSTOCKUNITID,									--主库存单位");
            sb.AppendLine("ISNULL(TDCE.FQTY*TUCS.FCONVERTDENOMINATOR/TUCS.FCONVERTNUMERATOR,0) AS FSTOCKACTUALQTY,			--主库存单位数量，没乘销售数量");
            sb.AppendLine("TMS.FAUXUNITID AS FSECUNITID,										--辅库存单位");
            sb.AppendLine("ISNULL(TDCE.FQTY*TUCA.FCONVERTDENOMINATOR/TUCA.FCONVERTNUMERATOR,0) AS FSECACTUALQTY,			--辅库存单位数量，没乘销售数量");
            sb.AppendLine("TDCE.FQTY AS FBASEAPPQTY,											--基本单位申请数量，没乘销售数量");
            sb.AppendLine("TMB.FBASEUNITID,														--基本单位");
            sb.AppendLine("TDCE.FQTY AS FBASEACTUALQTY,													--基本单位申请数量，没乘销售数量");
            sb.AppendLine("'BD_KeeperOrg' AS FKEEPERTYPEID,											--保管者类型");
            sb.AppendLine("TS.FSHOPID AS FKEEPERID,													--保管者");
            sb.AppendLine("FCHECKMARK");
            sb.AppendLine("FROM #TMPSALFOOD TS");
            sb.AppendLine("--自定义菜");
            // User-defined foods find their custom cost card by FCHECKMARK and shop; the later
            // inner join on material base drops lines without a card entry.
            sb.AppendLine("LEFT JOIN T_DEFIN_CustomCostCard TDC ON TS.FCHECKMARK = TDC.FORDERID AND TS.FSHOPID = TDC.FSALEORGID");
            sb.AppendLine("LEFT JOIN T_DEFIN_CustomCostCardEntry TDCE ON TDCE.FID = TDC.FID");
            sb.AppendLine("--物料基本表");
            sb.AppendLine("INNER JOIN t_BD_MaterialBase TMB ON TDCE.FMATERIALID = TMB.FMATERIALID");
            sb.AppendLine("--物料库存表");
            sb.AppendLine("LEFT JOIN t_BD_MaterialStock TMS ON TDCE.FMATERIALID = TMS.FMATERIALID");
            sb.AppendLine("--库存单位");
            sb.AppendLine("LEFT JOIN T_BD_UNITCONVERTRATE TUCS ON TMS.FSTOREUNITID = TUCS.FCURRENTUNITID");
            sb.AppendLine("--辅助单位");
            sb.AppendLine("LEFT JOIN T_BD_UNITCONVERTRATE TUCA ON TMS.FAUXUNITID = TUCA.FCURRENTUNITID");
            sb.AppendLine("--部门");
            sb.AppendLine("LEFT JOIN T_BD_DEPARTMENT TDPT ON TS.DEPTID = TDPT.FDEPTID");
            sb.AppendLine("WHERE TS.ISUSERDEFINE = 1");
            sb.AppendLine(") A");

            sb.AppendLine("SELECT ");
            sb.AppendLine("--0 AS FID,");
            // #T_SP_PICKMTRLDATASUM totals the exploded rows per org, department, date, material,
            // units, stock and owner fields, so order ids drop out; its ids are computed from the
            // same maximum because nothing has been inserted yet.
            sb.AppendLine("(SELECT CASE WHEN ISNULL(MAX(FENTRYID),0) = 0 THEN 100000 ELSE MAX(FENTRYID) END AS FID FROM T_SP_PICKMTRLDATA) + ROW_NUMBER() OVER(ORDER BY FORGID, FDEPTID, FMATERIALID ASC) AS FENTRYID, ");
            sb.AppendLine("ROW_NUMBER() OVER(ORDER BY FORGID, FDEPTID, FMATERIALID ASC) AS FSEQ,");
            sb.AppendLine("FORGID, FDEPTID, FDATE,");
            sb.AppendLine("FMATERIALID, FUNITID, ");
            sb.AppendLine("SUM(FAPPQTY) AS FAPPQTY,");
            sb.AppendLine("SUM(FACTUALQTY) AS FACTUALQTY,");
            sb.AppendLine("FBASEUNITID, ");
            sb.AppendLine("SUM(FBASEAPPQTY) AS FBASEAPPQTY,");
            sb.AppendLine("SUM(FBASEACTUALQTY) AS FBASEACTUALQTY,");
            sb.AppendLine("FSTOCKUNITID, ");
            sb.AppendLine("SUM(FSTOCKACTUALQTY) AS FSTOCKACTUALQTY,");
            sb.AppendLine("FSECUNITID, ");
            sb.AppendLine("SUM(FSECACTUALQTY) AS FSECACTUALQTY,");
            sb.AppendLine("FSTOCKID, FPRODUCTNO, FOWNERTYPEID, FOWNERID, FPARENTOWNERTYPEID, FPARENTOWNERID,");
            // The source bill number is blank because each sum spans several orders.
            sb.AppendLine("'' AS FSRCBILLNO, ");
            sb.AppendLine("FKEEPERTYPEID, FKEEPERID");
            sb.AppendLine("INTO #T_SP_PICKMTRLDATASUM");
            sb.AppendLine("FROM #T_SP_PICKMTRLDATA");
            sb.AppendLine("GROUP BY FORGID, FDEPTID, FMATERIALID, FUNITID, FSTOCKID, FPRODUCTNO, FOWNERTYPEID, FOWNERID, ");
            sb.AppendLine("FPARENTOWNERTYPEID, FPARENTOWNERID, FSTOCKUNITID, ");
            sb.AppendLine("FSECUNITID, FBASEUNITID, FKEEPERTYPEID, FKEEPERID, FORGID, FDEPTID, FDATE");
            sb.AppendLine("");
            sb.AppendLine("----删除标准用量等于0的物料");
            sb.AppendLine("--DELETE FROM T_DEHS_BillFoodCostCard WHERE FSTANDARDUSEQTY = 0");
            sb.AppendLine("");
            sb.AppendLine("INSERT INTO T_SP_PICKMTRLDATA");
            sb.AppendLine("(");
            sb.AppendLine("FID, FENTRYID, FSEQ, FMATERIALID, FUNITID, FAPPQTY, FACTUALQTY, FBASEUNITID, FBASEAPPQTY, FBASEACTUALQTY,");
            sb.AppendLine("FSTOCKUNITID, FSTOCKACTUALQTY, FSECUNITID, FSECACTUALQTY, FSTOCKID, FWORKSHOPID, FPRODUCTNO, ");
            sb.AppendLine("FOWNERTYPEID, FOWNERID, FPARENTOWNERTYPEID, FPARENTOWNERID, FSRCBILLNO, FKEEPERTYPEID, FKEEPERID, ");
            sb.AppendLine("FSTOCKLOCID, FSTOCKSTATUSID, FSTOCKFLAG, FBOMID, FMTONO, FLOT, FLOT_TEXT, FAUXPROPID, FSRCBILLTYPE,");
            sb.AppendLine("FSRCINTERID, FSRCENTRYID, FSRCENTRYSEQ, FDEPTSTOCKLOCIDE ");
            sb.AppendLine(")");
            sb.AppendLine("SELECT TSP.FID, ");
            sb.AppendLine("TSPE.FENTRYID, TSPE.FSEQ, TSPE.FMATERIALID, TSPE.FUNITID, TSPE.FAPPQTY, TSPE.FACTUALQTY, TSPE.FBASEUNITID, ");
            sb.AppendLine("TSPE.FBASEAPPQTY, TSPE.FBASEACTUALQTY, TSPE.FSTOCKUNITID, TSPE.FSTOCKACTUALQTY, TSPE.FSECUNITID, TSPE.FSECACTUALQTY, ");
            sb.AppendLine("TSPE.FSTOCKID, TSPE.FDEPTID, TSPE.FPRODUCTNO, TSPE.FOWNERTYPEID, TSPE.FOWNERID, TSPE.FPARENTOWNERTYPEID, TSPE.FPARENTOWNERID,");
            sb.AppendLine("TSPE.FSRCBILLNO, TSPE.FKEEPERTYPEID, TSPE.FKEEPERID, ");
            // Fixed values set stock location 0, status id 10000 and zeros or empty strings for
            // the remaining stock and source fields.
            sb.AppendLine("0, 10000, 0, 0, '', 0, '', 0, '', 0, 0, 0, 0 ");
            sb.AppendLine("FROM #T_SP_PICKMTRL TSP");
            // Each sum row goes to the head with the same production org, department and date, the
            // key the heads were made distinct on, so it matches at most one head.
            sb.AppendLine("INNER JOIN #T_SP_PICKMTRLDATASUM TSPE ON TSP.FPRODORGID = TSPE.FORGID AND TSP.FDEPTID = TSPE.FDEPTID AND TSP.FDATE = TSPE.FDATE;");
            sb.AppendLine("IF NOT EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = 'Z_SP_PICKMTRLDATA') ");
            sb.AppendLine("CREATE TABLE Z_SP_PICKMTRLDATA(");
            sb.AppendLine("           	Id int IDENTITY(100001,1) NOT NULL,");
            sb.AppendLine("             Column1 int NOT NULL");
            sb.AppendLine(") ;");
            sb.AppendLine("IF NOT EXISTS (SELECT 1 FROM KSQL_CONSTRAINTS WHERE KSQL_CONS_NAME = 'PZ_SP_PICKMTRLDATA') ALTER TABLE Z_SP_PICKMTRLDATA  ADD CONSTRAINT PZ_SP_PICKMTRLDATA PRIMARY KEY CLUSTERED  (Id); ");
            sb.AppendLine("");
            sb.AppendLine("INSERT INTO Z_SP_PICKMTRLDATA( Column1 )");
            // The dummy rows use the same join as the real insert, giving one row per inserted
            // entry before the table is truncated.
            sb.AppendLine("SELECT 0 FROM #T_SP_PICKMTRL TSP");
            sb.AppendLine("INNER JOIN #T_SP_PICKMTRLDATASUM TSPE ON TSP.FPRODORGID = TSPE.FORGID AND TSP.FDEPTID = TSPE.FDEPTID AND TSP.FDATE = TSPE.FDATE;");
            sb.AppendLine("TRUNCATE TABLE Z_SP_PICKMTRLDATA ;");
        }

        /// <summary>
        /// Creates one return bill head for each pick bill that owns at least one snapshotted
        /// history row, copying date, orgs, workshop, owner and currency from that pick bill and
        /// keeping its FID as PICKFID.
        /// </summary>
        private void ImportReturnBillHead(StringBuilder sb)
        {
            sb.AppendLine("--将单据头数据事先放入临时表中，后面插入单据体数据时用来关联FID");
            // Ids follow the current maximum FID of T_SP_RETURNMTRL, or 100000 when empty, plus a
            // row number ordered by stock org and owner type.
            sb.AppendLine("SELECT (SELECT CASE WHEN ISNULL(MAX(FID),0) = 0 THEN 100000 ELSE MAX(FID) END AS FID FROM T_SP_RETURNMTRL) + ROW_NUMBER() OVER(ORDER BY FSTOCKORGID, FOWNERTYPEID ASC) AS FID,");
            sb.AppendLine("'SP_ReturnMtrl' AS FFORMID, '133045efa796421dbf1acb8bc00cdad7' AS FBILLTYPE, FDATE, ");
            sb.AppendLine("'Z' AS FDOCUMENTSTATUS, A.FSTOCKORGID, A.FPRDORGID, A.FWORKSHOPID, A.FOWNERTYPEID, A.FOWNERID, A.FCURRID, A.FID AS PICKFID ");
            sb.AppendLine("INTO #T_SP_RETURNMTRL");
            sb.AppendLine("FROM T_SP_PICKMTRL A");
            sb.AppendLine("INNER JOIN ");
            sb.AppendLine("(");
            sb.AppendLine("SELECT DISTINCT FID FROM #T_SP_PICKMTRLDATAHIS");
            sb.AppendLine(") B ON A.FID = B.FID ;");
            sb.AppendLine("");
            sb.AppendLine("--插入表头数据");
            sb.AppendLine("INSERT INTO T_SP_RETURNMTRL");
            sb.AppendLine("(");
            sb.AppendLine("FID, FFORMID, FBILLTYPE, FDATE, FDOCUMENTSTATUS, FSTOCKORGID, FPRDORGID, FWORKSHOPID, FOWNERTYPEID, FOWNERID, FCURRID, ");
            sb.AppendLine("FCREATORID, FCANCELSTATUS, FAPPROVERID, FMODIFIERID, FCANCELER, FBILLNO");
            sb.AppendLine(")");
            sb.AppendLine("SELECT FID, FFORMID, FBILLTYPE, FDATE, ");
            sb.AppendLine("FDOCUMENTSTATUS, FSTOCKORGID, FPRDORGID, FWORKSHOPID, FOWNERTYPEID, FOWNERID, FCURRID, ");
            // Creator id 1, cancel status 'A', zero approver, modifier and canceler, and an empty
            // bill number, as for pick heads.
            sb.AppendLine("1, 'A', 0, 0, 0, '' ");
            sb.AppendLine("FROM #T_SP_RETURNMTRL;");
            sb.AppendLine("");
            sb.AppendLine("IF NOT EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = 'Z_SP_RETURNMTRL') ");
            sb.AppendLine("CREATE TABLE Z_SP_RETURNMTRL(");
            sb.AppendLine("           	Id int IDENTITY(100001,1) NOT NULL,");
            sb.AppendLine("             Column1 int NOT NULL");
            sb.AppendLine(");");
            sb.AppendLine("IF NOT EXISTS (SELECT 1 FROM KSQL_CONSTRAINTS WHERE KSQL_CONS_NAME = 'PZ_SP_RETURNMTRL') ALTER TABLE Z_SP_RETURNMTRL  ADD CONSTRAINT PZ_SP_RETURNMTRL PRIMARY KEY CLUSTERED  (Id); ");
            sb.AppendLine("");
            sb.AppendLine("INSERT INTO Z_SP_RETURNMTRL( Column1 )");
            sb.AppendLine("SELECT 0 FROM #T_SP_RETURNMTRL ;");
            sb.AppendLine("TRUNCATE TABLE Z_SP_RETURNMTRL ;");
        }

        /// <summary>
        /// Copies every snapshotted history row into T_SP_RETURNMTRLENTRY under the return head
        /// made for its pick bill, carrying the original applied and actual quantities unchanged.
        /// </summary>
        private void ImportReturnBillEntry(StringBuilder sb)
        {
            sb.AppendLine("INSERT INTO T_SP_RETURNMTRLENTRY");
            sb.AppendLine("(");
            sb.AppendLine("FID, FENTRYID, FSEQ, FMATERIALID, FUNITID, FAPPQTY, FQTY, FBASEUNITID, FBASEAPPQTY, FBASEQTY,");
            sb.AppendLine("FSTOCKUNITID, FSTOCKQTY, FSECUNITID, FSECSTOCKQTY, FSTOCKID, FPRODUCTNO, ");
            sb.AppendLine("FOWNERTYPEID, FOWNERID, FPARENTOWNERTYPEID, FPARENTOWNERID, FSRCBILLNO, FKEEPERTYPEID, FKEEPERID, ");
            sb.AppendLine("FSTOCKLOCID, FSTOCKSTATUSID, FSTOCKFLAG, FBOMID, FMTONO, FLOT, FLOT_TEXT, FAUXPROPID, FSRCBILLTYPE,");
            sb.AppendLine("FSRCINTERID, FSRCENTRYID, FSRCENTRYSEQ");
            sb.AppendLine(")");
            sb.AppendLine("SELECT TRM.FID, ");
            // FORGID, FDEPTID and FMATERIALID come from the history rows; entry ids follow the
            // current maximum of T_SP_RETURNMTRLENTRY and FSEQ runs across all inserted rows.
            sb.AppendLine("((SELECT CASE  WHEN ISNULL(MAX(FENTRYID), 0) = 0 THEN 100000 ELSE MAX(FENTRYID) END fid FROM T_SP_RETURNMTRLENTRY) + ROW_NUMBER() OVER( ORDER BY FORGID ASC, FDEPTID ASC, FMATERIALID ASC)) fentryid, ");
            sb.AppendLine("ROW_NUMBER() OVER( ORDER BY FORGID ASC, FDEPTID ASC, FMATERIALID ASC) fseq, ");
            sb.AppendLine("TSPDH.FMATERIALID, TSPDH.FUNITID, TSPDH.FAPPQTY, TSPDH.FACTUALQTY, TSPDH.FBASEUNITID, ");
            sb.AppendLine("TSPDH.FBASEAPPQTY, TSPDH.FBASEACTUALQTY, TSPDH.FSTOCKUNITID, TSPDH.FSTOCKACTUALQTY, TSPDH.FSECUNITID, TSPDH.FSECACTUALQTY, ");
            sb.AppendLine("TSPDH.FSTOCKID, TSPDH.FPRODUCTNO, TSPDH.FOWNERTYPEID, TSPDH.FOWNERID, TSPDH.FPARENTOWNERTYPEID, TSPDH.FPARENTOWNERID,");
            sb.AppendLine("TSPDH.FSRCBILLNO, TSPDH.FKEEPERTYPEID, TSPDH.FKEEPERID, ");
            sb.AppendLine("0, 10000, 0, 0, '', 0, '', 0, '', 0, 0, 0 ");
            sb.AppendLine("FROM #T_SP_RETURNMTRL TRM");
            // PICKFID links each history row to exactly the return head created for its pick bill.
            sb.AppendLine("INNER JOIN #T_SP_PICKMTRLDATAHIS TSPDH ON TRM.PICKFID = TSPDH.FID ;");
            sb.AppendLine("");
            sb.AppendLine("IF NOT EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = 'Z_SP_RETURNMTRLENTRY') ");
            sb.AppendLine("CREATE TABLE Z_SP_RETURNMTRLENTRY(");
            sb.AppendLine("           	Id int IDENTITY(100001,1) NOT NULL,");
            sb.AppendLine("             Column1 int NOT NULL");
            sb.AppendLine(");");
            sb.AppendLine("IF NOT EXISTS (SELECT 1 FROM KSQL_CONSTRAINTS WHERE KSQL_CONS_NAME = 'PZ_SP_RETURNMTRLENTRY') ALTER TABLE Z_SP_RETURNMTRLENTRY  ADD CONSTRAINT PZ_SP_RETURNMTRLENTRY PRIMARY KEY CLUSTERED  (Id); ");
            sb.AppendLine("");
            sb.AppendLine("INSERT INTO Z_SP_RETURNMTRLENTRY( Column1 )");
            sb.AppendLine("SELECT 0 FROM #T_SP_RETURNMTRL TRM ");
            sb.AppendLine("INNER JOIN #T_SP_PICKMTRLDATAHIS TSPDH ON TRM.FPRDORGID = TSPDH.FORGID AND TRM.FWORKSHOPID = TSPDH.FDEPTID ;");
            sb.AppendLine("TRUNCATE TABLE Z_SP_RETURNMTRLENTRY ;");
        }

        /// <summary>
        /// Closes the script: flags snapshotted POS lines and taste rows, flags snapshotted history
        /// as returned, stores the new per-order rows as history, and drops every temp table the
        /// builders created.
        /// </summary>
        private void FinishingTouches(StringBuilder sb)
        {
            // The flag is set through a correlated subquery on the snapshot table, so the rows
            // matched are decided by #T_POS_BILLFOOD, not by a fresh read of POS_BILLFOOD.
            sb.AppendLine("UPDATE POS_BILLFOOD AS T1 SET (ISCREATESPPICKMTRL) = ");
            sb.AppendLine("(");
            sb.AppendLine("SELECT 1");
            sb.AppendLine("FROM #T_POS_BILLFOOD T2");
            sb.AppendLine("WHERE T1.ORDERID = T2.ORDERID AND T1.FSHOPID = T2.FSHOPID");
            sb.AppendLine(")");

            sb.AppendLine("UPDATE POS_BILLFOODFEEL AS T1 SET (ISCREATESPPICKMTRL) = ");
            sb.AppendLine("(");
            sb.AppendLine("SELECT 1");
            sb.AppendLine("FROM #T_POS_BILLFOOD T2");
            sb.AppendLine("WHERE T1.ORDERID = T2.ORDERID AND T1.FSHOPID = T2.FSHOPID");
            sb.AppendLine(")");

            // History is matched by order number and org, so every history row of a snapshotted
            // order is marked, including rows from several earlier pick bills of that order.
            sb.AppendLine("UPDATE T_SP_PICKMTRLDATAHIS AS T1 SET (FISCREATERETURNMTRL) = ");
            sb.AppendLine("(");
            sb.AppendLine("SELECT 1");
            sb.AppendLine("FROM #T_SP_PICKMTRLDATAHIS T2");
            sb.AppendLine("WHERE T1.FSRCBILLNO = T2.FSRCBILLNO AND T1.FORGID = T2.FORGID");
            sb.AppendLine(")");

            // New history rows get FISCREATERETURNMTRL 0, so a later run that finds their order
            // flagged 0 again turns them into return bills.
            sb.AppendLine("INSERT INTO T_SP_PICKMTRLDATAHIS");
            sb.AppendLine("(");
            sb.AppendLine("FID, FENTRYID, FSEQ, FMATERIALID, FUNITID, FAPPQTY, FACTUALQTY, FBASEUNITID, FBASEAPPQTY, FBASEACTUALQTY,");
            sb.AppendLine("FSTOCKUNITID, FSTOCKACTUALQTY, FSECUNITID, FSECACTUALQTY, FSTOCKID, FWORKSHOPID, FPRODUCTNO, ");
            sb.AppendLine("FOWNERTYPEID, FOWNERID, FPARENTOWNERTYPEID, FPARENTOWNERID, FSRCBILLNO, FKEEPERTYPEID, FKEEPERID, ");
            sb.AppendLine("FSTOCKLOCID, FSTOCKSTATUSID, FSTOCKFLAG, FBOMID, FMTONO, FLOT, FLOT_TEXT, FAUXPROPID, FSRCBILLTYPE,");
            sb.AppendLine("FSRCINTERID, FSRCENTRYID, FSRCENTRYSEQ, FDEPTSTOCKLOCIDE,");
            sb.AppendLine("FORGID, FISCREATERETURNMTRL, FDEPTID ");
            sb.AppendLine(")");
            // History keeps the per-order FSRCBILLNO and entry ids from #T_SP_PICKMTRLDATA, with
            // FORGID and FDEPTID taken from the head.
            sb.AppendLine("SELECT TSP.FID, ");
            sb.AppendLine("TSPE.FENTRYID, TSPE.FSEQ, TSPE.FMATERIALID, TSPE.FUNITID, TSPE.FAPPQTY, TSPE.FACTUALQTY, TSPE.FBASEUNITID, ");
            sb.AppendLine("TSPE.FBASEAPPQTY, TSPE.FBASEACTUALQTY, TSPE.FSTOCKUNITID, TSPE.FSTOCKACTUALQTY, TSPE.FSECUNITID, TSPE.FSECACTUALQTY, ");
            sb.AppendLine("TSPE.FSTOCKID, TSPE.FDEPTID, TSPE.FPRODUCTNO, TSPE.FOWNERTYPEID, TSPE.FOWNERID, TSPE.FPARENTOWNERTYPEID, TSPE.FPARENTOWNERID,");
            sb.AppendLine("TSPE.FSRCBILLNO, TSPE.FKEEPERTYPEID, TSPE.FKEEPERID, ");
            sb.AppendLine("0, 10000, 0, 0, '', 0, '', 0, '', 0, 0, 0, 0, ");
            sb.AppendLine("TSP.FPRODORGID, 0, TSP.FDEPTID  ");
            sb.AppendLine("FROM #T_SP_PICKMTRL TSP");
            sb.AppendLine("INNER JOIN #T_SP_PICKMTRLDATA TSPE ON TSP.FPRODORGID = TSPE.FORGID AND TSP.FDEPTID = TSPE.FDEPTID");

            // All seven temp tables made by the builders are dropped here at the end of the batch.
            sb.AppendLine("DROP TABLE #TMPSALFOOD");
            sb.AppendLine("DROP TABLE #T_POS_BILLFOOD");
            sb.AppendLine("DROP TABLE #T_SP_PICKMTRL");
            sb.AppendLine("DROP TABLE #T_SP_PICKMTRLDATA");
            sb.AppendLine("DROP TABLE #T_SP_PICKMTRLDATASUM");
            sb.AppendLine("DROP TABLE #T_SP_PICKMTRLDATAHIS");
            sb.AppendLine("DROP TABLE #T_SP_RETURNMTRL");
        }
        #endregion
    }
}

/*
 * Works out per-period food cost for POS sales and looks up cost or sale prices for transfer
 * document lines, in both cases by building SQL text and running it through DBUtils. The food cost
 * path first creates four work tables in one batch. Later steps share one run GUID stamped on
 * their rows. Sales lines are summed into T_DEHS_BillFoodCost and then spread into per-material
 * rows of T_DEHS_BillFoodCostCard from recipe, flavour and custom cost cards. These are compared
 * with department usage adjusted by stock-count gains and losses in T_DEHS_BillFoodDeptIO, and all
 * three are priced from inventory accounting outbound averages. Each step reads only rows with the
 * run GUID that an earlier step wrote, so results depend on running them in that order. The public
 * price methods load entry keys into a session temp table, and two static helpers turn input
 * values into numeric literals or id lists for the SQL.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Data;
using IxbeNo.DE.FIN.HS.Contracts;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.JSON;

namespace IxbeNo.DE.FIN.HS.App.Core
{
    /// <summary>
    /// The four work-table names are instance fields. The create, fill, clear and drop steps
    /// therefore refer to the same tables only when they run on one instance.
    /// </summary>
    public class FoodCostHSService: IFoodCostHSService
    {
        /// <summary>
        /// Checks the parameter object before anything else. A null parameter, a missing
        /// lstAcctPolicyId entry, an entry of another type or an empty list each ends the call with
        /// null.
        /// </summary>
        public JSONObject WizardCalFoodCost(Context ctx, JSONObject FoodCostPara)
        {
            JSONObject retObj = null;
            // A fresh GUID per call is the value the calculation steps stamp into HSGUID, so rows
            // from one run can be told apart from earlier runs.
            string hsGUID = Guid.NewGuid().ToString();
            SaveService ss = new SaveService();
            StringBuilder sb = new StringBuilder();
            DataSet ds = new DataSet();
            
            List<string> lstAcctPolicyId = null;
            if (FoodCostPara == null) { return null; }
            // The as cast gives null when the stored value is not a List<string>, and the next
            // check treats that the same as a missing entry.
            lstAcctPolicyId = FoodCostPara.Get("lstAcctPolicyId") as List<string>;
            if (lstAcctPolicyId == null) { return null; }
            if (lstAcctPolicyId.Count == 0) { return null; }

            return retObj;
        }

        /// <summary>
        /// Work table for POS sale lines. CalBillFoodCost inserts into it, reshapes the rows with
        /// updates and groups them, then empties it before the next org entry.
        /// </summary>
        private string tmpSALFOODName = "";
        /// <summary>
        /// Work table for per-department material usage. CalBillFoodDeptIO fills it, joins it
        /// against cost card totals and empties it at the end of each org entry.
        /// </summary>
        private string tmpBillFoodDeptIOName = "";
        /// <summary>
        /// Work table for average outbound accounting prices per org, department and material,
        /// filled and emptied inside each UpdateFoodCost loop pass.
        /// </summary>
        private string tmpCOSTPRICEName = "";
        /// <summary>
        /// Work table for per-food sums of standard and actual material cost, used by
        /// UpdateFoodCost to copy food-level costs onto T_DEHS_BillFoodCost.
        /// </summary>
        private string tmpFOODCOSTName = "";

        /// <summary>
        /// Collects the four CREATE TABLE statements and sends them in one ExecuteBatch call. The
        /// work tables then exist before any calculation step inserts into them, and DropTempTable
        /// removes the same four by the same names.
        /// </summary>
        private void CreateTempTable(Context ctx)
        {
            List<SqlObject> listSql = new List<SqlObject>();
            
            CreateTempFood(ctx, listSql, tmpSALFOODName);
            CreateTempBillFoodDeptIO(ctx, listSql, tmpBillFoodDeptIOName);
            CreateTempCOSTPRICE(ctx, listSql, tmpCOSTPRICEName);
            CreateTempFOODCOST(ctx, listSql, tmpFOODCOSTName);
            DBUtils.ExecuteBatch(ctx, listSql);
        }

        /// <summary>
        /// Session temp tables shared by the three allot receipt price queries. #TMPWHERE holds the
        /// requested keys, #TMPRESULT1 holds one row per matched receipt entry with a row number
        /// per source line, and #TMPRESULT2 holds per-source sums of the non-first rows.
        /// InsertInto2 drops all three at its end, so every call can create them again on the same
        /// connection.
        /// </summary>
        private string CreateTable = @"/*dialect*/
                                        CREATE TABLE #TMPWHERE
                                        (
                                            FSEQ INT,
                                            BILLIDKEY  INT,
                                            BILLENTRYID  INT,
                                            FMATERIALID INT,
                                            FLOT INT
                                        )
                                        CREATE TABLE #TMPRESULT1
                                        (
                                            FSOURCEENTRYID INT,
                                            FID INT,
                                            FENTRYID  INT,
                                            FMATERIALID  INT,
                                            FLOT INT,
                                            FSEQ INT,
                                            FQTY DECIMAL(23, 10),
                                            FCOSTPRICE DECIMAL(23, 10),
                                            FCOSTAMOUNT DECIMAL(23, 10),
                                            FROWNUMBER INT
                                        )

                                        CREATE TABLE #TMPRESULT2
                                        (
                                            FSOURCEENTRYID INT,
                                            FMATERIALID  INT,
                                            FCOSTAMOUNT DECIMAL(23, 10)
                                        )";

        /// <summary>
        /// Opening half of the INSERT … SELECT into #TMPRESULT1. The caller appends the FCOSTPRICE
        /// and FCOSTAMOUNT expressions right after it, and InsertInto2 supplies the row number,
        /// joins and GROUP BY, so the three parts only form valid SQL when joined in that order.
        /// </summary>
        private string InsertInto1 = @" INSERT INTO #TMPRESULT1(FSOURCEENTRYID,FID,FENTRYID,FMATERIALID,FLOT,FSEQ,FQTY,FCOSTPRICE,FCOSTAMOUNT,FROWNUMBER)
                                            SELECT TSOE.FENTRYID FSOURCEENTRYID
                                            ,TSA.FID FID 
                                            ,TSAE.FENTRYID FENTRYID
                                            ,TSAE.FMATERIALID FMATERIALID
                                            ,TSAE.FLOT FLOT
                                            ,#TMPWHERE.FSEQ FSEQ
                                            ,TSAE.FBASEUNITQTY FQTY ";

        /// <summary>
        /// Links each receipt entry through its _LK row to the sales outbound entry it came from.
        /// Rows are numbered per source entry and material, highest receipt entry id first. Row 1
        /// keeps the source amount less returns, other rows get price times quantity, and then row
        /// 1 loses their sum, so the rows add up to the net amount. For example, source 100,
        /// returns 10 and another row of 3 × 8 = 24 leave row 1 at 66.
        /// </summary>
        private string InsertInto2 = @" ,ROW_NUMBER() OVER(PARTITION BY TSOE.FENTRYID,TSAE.FMATERIALID ORDER BY TSAE.FENTRYID DESC) FROWNUMBER
                                        FROM T_SCMS_ALLOTRECEIPT TSA
                                        LEFT JOIN T_SCMS_ALLOTRECEIPTENTRY TSAE ON TSA.FID = TSAE.FID
                                        LEFT JOIN T_SCMS_ALLOTRECEIPTENTRY_LK TSALK ON TSAE.FENTRYID = TSALK.FENTRYID 
                                        LEFT JOIN T_SAL_OUTSTOCKENTRY TSOE ON TSOE.FENTRYID = TSALK.FSID AND TSOE.FID = TSALK.FSBILLID
                                        LEFT JOIN T_SAL_OUTSTOCKENTRY_F TSOEF ON TSOEF.FENTRYID = TSOE.FENTRYID
                                        INNER JOIN #TMPWHERE ON #TMPWHERE.BILLIDKEY = TSA.FID AND #TMPWHERE.BILLENTRYID = TSAE.FENTRYID AND #TMPWHERE.FMATERIALID = TSAE.FMATERIALID AND #TMPWHERE.FLOT = TSAE.FLOT
                                        GROUP BY TSA.FID,TSAE.FENTRYID,TSAE.FMATERIALID,TSAE.FLOT, #TMPWHERE.FSEQ,TSOE.FENTRYID,TSAE.FBASEUNITQTY  
                                        
                                        --更新是1的FROWNUMBER的总成本= 配送总成本-配送退货总成本
                                        UPDATE A SET A.FCOSTAMOUNT = A.FCOSTAMOUNT - ISNULL(C.FCOSTAMOUNT,0)
                                        FROM #TMPRESULT1 A
                                        INNER JOIN (SELECT B.FSID, SUM(ISNULL(F.FCOSTAMOUNT,0)) AS FCOSTAMOUNT FROM T_SAL_RETURNSTOCKENTRY_LK B
                                        INNER JOIN T_SAL_RETURNSTOCKENTRY_F F ON B.FENTRYID = F.FENTRYID GROUP BY B.FSID) C ON A.FSOURCEENTRYID = C.FSID
                                        WHERE A.FROWNUMBER = 1

                                        --更新不是1的FROWNUMBER
                                        UPDATE #TMPRESULT1 SET FCOSTAMOUNT = FCOSTPRICE * FQTY
                                        WHERE FROWNUMBER > 1

                                        --把FROWNUMBER不是1的group by 求和存进临时表
                                        INSERT INTO #TMPRESULT2 (FSOURCEENTRYID,FMATERIALID,FCOSTAMOUNT)
                                        SELECT FSOURCEENTRYID,FMATERIALID,ISNULL(SUM(FCOSTAMOUNT),0) AS FCOSTAMOUNT FROM #TMPRESULT1
                                        WHERE FROWNUMBER > 1
                                        GROUP BY  FSOURCEENTRYID,FMATERIALID

                                        --更新是1的FROWNUMBER
                                        UPDATE A SET A.FCOSTAMOUNT = A.FCOSTAMOUNT - ISNULL(B.FCOSTAMOUNT,0)
                                        FROM #TMPRESULT1 A
                                        INNER JOIN #TMPRESULT2 B ON A.FSOURCEENTRYID = B.FSOURCEENTRYID AND A.FMATERIALID = B.FMATERIALID 
                                        WHERE A.FROWNUMBER = 1

                                        --取数更新
                                        SELECT * FROM #TMPRESULT1 ORDER BY FSEQ

                                        DROP TABLE #TMPWHERE
                                        DROP TABLE #TMPRESULT1
                                        DROP TABLE #TMPRESULT2";


        /// <summary>
        /// Drops the four work tables in a single statement batch. It undoes CreateTempTable and
        /// builds its SQL from the same name fields, so it belongs after the last step that reads
        /// them.
        /// </summary>
        private void DropTempTable(Context ctx)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("DROP TABLE {0};", tmpSALFOODName));
            sb.AppendLine(string.Format("DROP TABLE {0};", tmpBillFoodDeptIOName));
            sb.AppendLine(string.Format("DROP TABLE {0};", tmpCOSTPRICEName));
            sb.AppendLine(string.Format("DROP TABLE {0};", tmpFOODCOSTName));
            DBUtils.Execute(ctx, sb.ToString());
        }

        /// <summary>
        /// Probes for blocking data in the requested period for shops under the finance org. One
        /// UNION ALL branch looks for user-defined, non-kit POS food lines not yet flagged as
        /// imported to a custom cost card. The other looks for custom cost cards in status B. Any
        /// row found returns false, no rows returns true, and an exception while running the query
        /// also returns false.
        /// </summary>
        public bool CheckCustFoodCostCard(Context ctx, JSONObject FoodCostPara)
        {
            long acctSystemID = 0;
            long finOrgId = 0;
            long acctPolicyId = 0;
            int curYear = 0;
            int curPeriod = 0;
            bool isDefaultAcctPolicy = false;
            long defaultAcctPolicyId = 0;
            long isDefaultAcctSystem = 0;
            DataTable dt = new DataTable();

            string deptIDList = "";
            StringBuilder sb = new StringBuilder();
            DataSet ds = new DataSet();

            acctSystemID = FoodCostPara.GetLong("acctSystemID");
            isDefaultAcctSystem = FoodCostPara.GetLong("isDefaultAcctSystem");
            deptIDList = FoodCostPara.GetString("deptIDList").ToString();

            List<JSONObject> lstPara = FoodCostPara.Get("lstPara") as List<JSONObject>;
            // The try block returns in both branches, so the result comes from the first lstPara
            // entry. An empty list falls through to the final true.
            foreach (JSONObject jsonPara in lstPara)
            {
                finOrgId = jsonPara.GetLong("finOrgId");
                acctPolicyId = jsonPara.GetLong("acctPolicyId");
                curYear = jsonPara.GetInt("curYear");
                curPeriod = jsonPara.GetInt("curPeriod");
                isDefaultAcctPolicy = jsonPara.GetBool("isDefaultAcctPolicy");
                defaultAcctPolicyId = jsonPara.GetLong("defaultAcctPolicyId");

                sb.AppendLine(" ");

				sb.AppendLine("SELECT TOP 1 1 ");
                sb.AppendLine("FROM POS_BILLFOOD  PBF");
                // The shop is matched to its own account calendar through FUSEORGID. The period
                // join then keeps lines from period start up to, but not including, the day after
                // period end, so orders late on the end date still count.
                sb.AppendLine("INNER JOIN T_BD_ACCOUNTCALENDAR TAC ON TAC.FUSEORGID = PBF.FSHOPID AND TAC.FDOCUMENTSTATUS = 'C' AND TAC.FFORBIDSTATUS = 'A'");
                sb.AppendFormat("INNER JOIN T_BD_ACCOUNTPERIOD TACE ON TACE.FID = TAC.FID AND TACE.FYEAR = '{0}' AND FPERIOD = '{1}'", curYear, curPeriod);
                sb.AppendLine("AND PBF.ORDERTIME >= TACE.FPERIODSTARTDATE AND PBF.ORDERTIME < DATEADD(DD, 1, TACE.FPERIODENDDATE)");
                // Shops are the sub-orgs listed in the accounting system details whose main org is
                // finOrgId, so every shop of that finance org is checked, not just finOrgId
                // itself.
                sb.AppendFormat("WHERE PBF.FSHOPID IN (SELECT FSUBORGID FROM T_ORG_ACCTSYSDETAIL WHERE FENTRYID IN (SELECT FENTRYID FROM T_ORG_ACCTSYSENTRY WHERE FMAINORGID = {0})) ", finOrgId);
                sb.AppendLine("AND ISUSERDEFINE = 1 AND ISIMPORTCUSTCOSTCARD = 0 AND PBF.KITFLAG <> 'X'");
                sb.AppendLine("UNION ALL");
                sb.AppendLine("SELECT TOP 1 1 ");
                sb.AppendLine("FROM T_DEFIN_CustomCostCard PCC");
                sb.AppendLine("INNER JOIN T_BD_ACCOUNTCALENDAR TAC ON TAC.FUSEORGID = PCC.FSALEORGID AND TAC.FDOCUMENTSTATUS = 'C' AND TAC.FFORBIDSTATUS = 'A'");
                sb.AppendFormat("INNER JOIN T_BD_ACCOUNTPERIOD TACE ON TACE.FID = TAC.FID AND TACE.FYEAR = '{0}' AND FPERIOD = '{1}'", curYear, curPeriod);
                sb.AppendLine("AND PCC.FDATE >= TACE.FPERIODSTARTDATE AND PCC.FDATE < DATEADD(DD, 1, TACE.FPERIODENDDATE)");
                sb.AppendFormat("WHERE PCC.FSALEORGID IN (SELECT FSUBORGID FROM T_ORG_ACCTSYSDETAIL WHERE FENTRYID IN (SELECT FENTRYID FROM T_ORG_ACCTSYSENTRY WHERE FMAINORGID = {0})) ", finOrgId);
                // A custom cost card dated inside the period whose FCARDSTATUS is B is enough on
                // its own to make the check return false.
                sb.AppendLine(" AND FCARDSTATUS = 'B'");

                try
                {
                    // Each branch returns at most one row, so the combined table has zero to two
                    // rows, and only whether it is empty matters.
                    dt = DBUtils.ExecuteDataSet(ctx, sb.ToString()).Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                catch
                {
                    // A failed query gives the same false answer as finding rows, so callers
                    // cannot tell an error from blocking data.
                    return false;
                }
                finally
                {
                    // Runs after the return value is already fixed; the table is not used past
                    // this point.
                    dt.Dispose();
                }
            }

            return true;
        }

        /// <summary>
        /// Snapshots the current recipe list and the flavour entries into the _H tables, stamped
        /// with year, period and the current time. CalBillFoodCostCard reads these when isHistory
        /// is set. Only the first lstPara entry's year and period are used. The period's old
        /// snapshot rows are deleted first, so a rerun replaces them instead of duplicating them.
        /// </summary>
        private void SaveCostCardHistory(Context ctx, JSONObject FoodCostPara, string hsGUID)
        {
            long acctSystemID = 0;
            long finOrgId = 0;
            long acctPolicyId = 0;
            int curYear = 0;
            int curPeriod = 0;
            bool isDefaultAcctPolicy = false;
            long defaultAcctPolicyId = 0;
            long isDefaultAcctSystem = 0;


            string deptIDList = "";
            string foodIDList = "";
            StringBuilder sb = new StringBuilder();
            DataSet ds = new DataSet();

            acctSystemID = FoodCostPara.GetLong("acctSystemID");
            isDefaultAcctSystem = FoodCostPara.GetLong("isDefaultAcctSystem");
            deptIDList = FoodCostPara.GetString("deptIDList").ToString();
            // Only the food list is normalized here. For example, "'12', 15" becomes "12,15",
            // while an empty value stays empty and means no food filter on the copy.
            foodIDList = ToSqlIdList(FoodCostPara.GetString("foodIDList").ToString());

            List<JSONObject> lstPara = FoodCostPara.Get("lstPara") as List<JSONObject>;
            JSONObject jsonPara = lstPara[0];
            finOrgId = jsonPara.GetLong("finOrgId");
            acctPolicyId = jsonPara.GetLong("acctPolicyId");
            curYear = jsonPara.GetInt("curYear");
            curPeriod = jsonPara.GetInt("curPeriod");
            isDefaultAcctPolicy = jsonPara.GetBool("isDefaultAcctPolicy");
            defaultAcctPolicyId = jsonPara.GetLong("defaultAcctPolicyId");

            // The delete clears every food for the period, while the copy below may be limited to
            // foodIDList. A filtered run therefore leaves only those foods in that period's recipe
            // snapshot.
            sb.AppendLine(string.Format(" DELETE FROM t_TALNOVEL_MaterialBOM_H WHERE FYEAR = {0} AND FPERIOD = {1}", curYear, curPeriod));
            sb.AppendLine(" INSERT INTO t_TALNOVEL_MaterialBOM_H(FENTRYID,FOODID,FYEAR,FPERIOD,FMATERIALID,FQTY,FDEPTID,CREATEDATETIME)");
            sb.AppendLine(string.Format(" SELECT FENTRYID,FOODID,{0} AS FYEAR,{1} AS FPERIOD,", curYear, curPeriod));
            sb.AppendLine(" FMATERIALID,FQTY,FDEPTID,GETDATE() AS CREATEDATETIME");
            sb.AppendLine(" FROM t_TALNOVEL_MaterialList");
            if (foodIDList != "")
            {
                sb.AppendFormat(" WHERE FOODID IN ({0})", foodIDList);
            }

            // The flavour snapshot is replaced whole, without the food filter, because flavour
            // entries are copied from T_TALNOVEL_FEELENTRY in full.
            sb.AppendLine(string.Format(" DELETE FROM T_TALNOVEL_FEELENTRY_H WHERE FYEAR = {0} AND FPERIOD = {1}", curYear, curPeriod));
            sb.AppendLine(" INSERT INTO T_TALNOVEL_FEELENTRY_H(FID,FENTRYID,FYEAR,FPERIOD,FMATERIALID,FDEPARTMENTID,FQTY,CREATEDATETIME)");
            sb.AppendLine(string.Format(" SELECT FID,FENTRYID,{0} AS FYEAR,{1} AS FPERIOD,", curYear, curPeriod));
            sb.AppendLine(" FMATERIALID,FDEPARTMENTID,FQTY,GETDATE() AS CREATEDATETIME");
            sb.AppendLine(" FROM T_TALNOVEL_FEELENTRY");
            // All four statements go to the database in a single Execute, delete and insert for
            // both snapshot tables.
            DBUtils.Execute(ctx, sb.ToString());
        }

        /// <summary>
        /// Turns POS sale lines into one T_DEHS_BillFoodCost row per shop, period, department,
        /// food, flavour and check mark, stamped with hsGUID. For each lstPara entry it fills the
        /// sale work table, adjusts quantities and group keys there, and deletes the scope's
        /// earlier results. It then inserts the grouped sums and clears the work table. Later steps
        /// pick up these rows by hsGUID.
        /// </summary>
        private void CalBillFoodCost(Context ctx, JSONObject FoodCostPara, string hsGUID)
        {
            long acctSystemID = 0;
            long finOrgId = 0;
            long acctPolicyId = 0;
            int curYear = 0;
            int curPeriod = 0;
            bool isDefaultAcctPolicy = false;
            long defaultAcctPolicyId = 0;
            long isDefaultAcctSystem = 0;
            List<string> lstAcctPolicyId = new List<string>();

            string deptIDList = "";
            string foodIDList = "";
            StringBuilder sb = new StringBuilder();
            DataSet ds = new DataSet();


            acctSystemID = FoodCostPara.GetLong("acctSystemID");
            isDefaultAcctSystem = FoodCostPara.GetLong("isDefaultAcctSystem");
            // Both lists pass through ToSqlIdList. An empty string turns off that filter, and a
            // non-empty list with no valid ids becomes "0".
            deptIDList = ToSqlIdList(FoodCostPara.GetString("deptIDList").ToString());
            foodIDList = ToSqlIdList(FoodCostPara.GetString("foodIDList").ToString());

            List<JSONObject> lstPara = FoodCostPara.Get("lstPara") as List<JSONObject>;
            foreach (JSONObject jsonPara in lstPara)
            {
                finOrgId = jsonPara.GetLong("finOrgId");
                acctPolicyId = jsonPara.GetLong("acctPolicyId");
                curYear = jsonPara.GetInt("curYear");
                curPeriod = jsonPara.GetInt("curPeriod");
                isDefaultAcctPolicy = jsonPara.GetBool("isDefaultAcctPolicy");
                defaultAcctPolicyId = jsonPara.GetLong("defaultAcctPolicyId");

                // 插入订单明细
                // 不取取消的订单，出品翻倍
                // 计算订单中所有食品的销售数量、取消数量、赠送数量、折前总价、打折金额
                sb.AppendLine(string.Format(" INSERT INTO {0} ", tmpSALFOODName));
                sb.AppendLine(" (");
                sb.AppendLine(" ORDERID,FSHOPID,FACCYEAR,FPERIOD,FBEGINDATE,FENDDATE,DEPTID,FOODID,");
                sb.AppendLine(" FOODNAME,ISUSERDEFINE,FEELID,PRISE,QTY,AMT,TOTALAMT,DiscAmt,FSchemeDeductedAmt,CANCELQTY,");
                sb.AppendLine(" FREEQTY,ISCANCELED,ISOUT,ORDERTIME,FREECANCID,FCHECKMARK");
                sb.AppendLine(" )");
                // Year and period are written as quoted literals into the VARCHAR(4) and
                // VARCHAR(2) columns of the sale work table.
                sb.AppendFormat(" SELECT PBF.ORDERID, PBF.FSHOPID, '{0}' AS FACCYEAR, '{1}' AS FPERIOD, ", curYear, curPeriod);
                sb.AppendLine(" TACE.FPERIODSTARTDATE AS FBEGINDATE, TACE.FPERIODENDDATE AS FENDDATE,");
                sb.AppendLine(" PFK.DEPTID, PBF.FOODID, PBF.FOODNAME, PBF.ISUSERDEFINE, ISNULL(PBFF.FEELID,0), PBF.PRISE, ");
                sb.AppendLine(" PBF.QTY, ");
                // A zero amount on the POS line is replaced by quantity times sales price. For
                // example, AMT 0, QTY 2 and FSALESPRICE 18 give 36; TOTALAMT follows the same
                // rule.
                sb.AppendLine(" CASE WHEN PBF.AMT = 0 THEN PBF.QTY * PBF.FSALESPRICE ELSE PBF.AMT END AS AMT, ");
                sb.AppendLine(" CASE WHEN PBF.TOTALAMT = 0 THEN PBF.QTY * PBF.FSALESPRICE ELSE PBF.TOTALAMT END AS TOTALAMT, ");
                sb.AppendLine(" PBF.DiscAmt, PBF.FSchemeDeductedAmt,");
                sb.AppendLine(" PBF.CANCELQTY,");
                sb.AppendLine(" PBF.FREEQTY,");
                sb.AppendLine(" PBF.ISCANCELED, PC.ISOUT, PBF.ORDERTIME, PBF.FREECANCID,");
                sb.AppendLine(" 0 AS FCHECKMARK");
                sb.AppendLine(" FROM POS_BILL PB ");
                // Although food lines are LEFT JOINed, the later INNER JOINs compare against
                // PBF.FSHOPID, so bills without food lines drop out. Kit rows flagged X are
                // excluded here.
                sb.AppendLine(" LEFT JOIN POS_BILLFOOD PBF ON PBF.BILLID = PB.BILLID AND PBF.FSHOPID = PB.FSHOPID AND PBF.KITFLAG <> 'X'");
                sb.AppendLine(" LEFT JOIN POS_BILLFOODFEEL PBFF ON PBF.ORDERID = PBFF.ORDERID AND PBF.FSHOPID = PBFF.FSHOPID");
                sb.AppendLine(" --会计日历");
                // Only accounting systems whose hs profile key IsEndInitial is 1 take part. The
                // profile row is tied to the finance org through TACORG.FMAINORGID in the next
                // join.
                sb.AppendLine(" INNER JOIN T_BAS_SYSTEMPROFILE TBSP ON FCATEGORY ='hs' and FKEY ='IsEndInitial' and FVALUE = '1' --AND TBSP.FORGID = PBF.FSHOPID ");
                sb.AppendLine(" INNER JOIN T_ORG_ACCTSYSENTRY TACORG ON TACORG.FACCTSYSTEMID = TBSP.FACCTSYSTEMID  AND TBSP.FORGID = TACORG.FMAINORGID");
                sb.AppendLine(" INNER JOIN T_ORG_ACCTSYSDETAIL TACORGE ON TACORG.FENTRYID = TACORGE.FENTRYID AND TACORGE.FSUBORGID = PBF.FSHOPID ");
                // The accounting period is taken from the calendar of the org's default accounting
                // policy, and the bill's SHOPDAY must fall between period start and the day after
                // period end.
                sb.AppendLine(" INNER JOIN T_FA_ACCTPOLICY TFAP ON TACORG.FDEFACCTPOLICY = TFAP.FACCTPOLICYID");
                sb.AppendLine(" INNER JOIN T_BD_ACCOUNTCALENDAR TAC ON TFAP.FACCTCALENDARID = TAC.FID AND TAC.FDOCUMENTSTATUS = 'C' AND TAC.FFORBIDSTATUS = 'A'");
                sb.AppendFormat(" INNER JOIN T_BD_ACCOUNTPERIOD TACE ON TACE.FID = TAC.FID AND TACE.FYEAR = '{0}' AND FPERIOD = '{1}' ", curYear, curPeriod);
                sb.AppendLine(" AND PB.SHOPDAY >= TACE.FPERIODSTARTDATE AND PB.SHOPDAY < DATEADD(DD, 1, TACE.FPERIODENDDATE)");
                sb.AppendLine(" --食品");
                sb.AppendLine(" LEFT JOIN POS_FoodDEF PFD ON PBF.FOODID = PFD.FOODID");
                sb.AppendLine(" --食品类别");
                sb.AppendLine(" LEFT JOIN Pos_FoodKind PFK ON PFK.FID = PFD.KindNo");
                sb.AppendLine(" --取消原因表");
                sb.AppendLine(" LEFT JOIN POS_Cause PC ON PBF.CauseID = PC.FID");
                // finOrgId is a single number placed in the IN list, so only shops whose
                // accounting system main org is that finance org are read.
                sb.AppendFormat(" WHERE TACORG.FMAINORGID IN ({0})", finOrgId);
                if (deptIDList != "")
                {
                    sb.AppendFormat(" AND PFK.DEPTID IN ({0})", deptIDList);
                }
                if (foodIDList != "")
                {
                    sb.AppendFormat(" AND PBF.FOODID IN ({0})", foodIDList);
                }

                sb.AppendLine(" --更新出品取消的数量翻倍，求和后就会显示出取消数量");
                // Served cancellations are doubled, and free quantities are doubled whether served
                // or not. For example, CANCELQTY 1 on a line with ISOUT 1 becomes 2 before the
                // grouping sums it.
                sb.AppendLine(string.Format(" UPDATE {0} SET CANCELQTY = CANCELQTY * 2 WHERE ISOUT = 1 AND CANCELQTY > 0", tmpSALFOODName));
                sb.AppendLine(string.Format(" UPDATE {0} SET FREEQTY = FREEQTY * 2 WHERE FREEQTY > 0", tmpSALFOODName));
                // User-defined dishes get a group key: the order id, or FREECANCID when that is
                // non-zero. Other foods keep 0, so their lines merge in the GROUP BY below. Each
                // custom dish stays its own row, later matched to T_DEFIN_CustomCostCard.FORDERID.
                sb.AppendLine(string.Format(" UPDATE {0} SET FCHECKMARK = ORDERID WHERE ISUSERDEFINE = 1 AND FREECANCID = 0", tmpSALFOODName));
                sb.AppendLine(string.Format(" UPDATE {0} SET FCHECKMARK = FREECANCID WHERE ISUSERDEFINE = 1 AND FREECANCID <> 0", tmpSALFOODName));
                // A flavour id with no T_TALNOVEL_FeelEntry record is reset to 0. This keeps the sale
                // in the same group as unflavoured sales instead of a group whose flavour will
                // never join.
                sb.AppendLine(string.Format(" UPDATE {0} SET FEELID = 0 where FEELID not in (select fid from T_TALNOVEL_FeelEntry where isnull(FID,0)<>0 ) ", tmpSALFOODName));

                // Earlier results for the same org's shops, year, period and optional department
                // and food lists are removed first, so a rerun replaces the scope instead of
                // adding to it.
                sb.AppendLine(" DELETE FROM T_DEHS_BillFoodCost");
                sb.AppendFormat(" WHERE FORGID IN (SELECT FSUBORGID FROM T_ORG_ACCTSYSDETAIL WHERE FENTRYID IN (SELECT FENTRYID FROM T_ORG_ACCTSYSENTRY WHERE FMAINORGID = {0})) ", finOrgId);
                sb.AppendFormat(" AND FACCOUNTYEAR = {0} AND FACCOUNTPERIOD = {1}", curYear, curPeriod);
                if (deptIDList != "")
                {
                    sb.AppendFormat(" AND FDEPTID IN ({0})", deptIDList);
                }
                if (foodIDList != "")
                {
                    sb.AppendFormat(" AND FFOODID IN ({0})", foodIDList);
                }

                sb.AppendLine(" INSERT INTO T_DEHS_BillFoodCost");
                sb.AppendLine(" (");
                sb.AppendLine(" FID, FORGID, FACCOUNTYEAR, FACCOUNTPERIOD, FBEGINDATE, FENDDATE, FDEPTID, FFOODID, FFOODNAME, FISUSERDEFINE, FFEELID, ");
                sb.AppendLine(" FSALEPRICE, FSALEQTY, FSALEAMOUNT, FSchemeDeductedAmt, FCANCELQTY, FCANCELAMOUNT, FDISCOUNTAMOUNT, FFREEQTY, FFREEAMOUNT, FCHECKMARK, HSGUID");
                sb.AppendLine(" )");
                // New ids continue from the table's current maximum, or from 100000 when it is
                // empty or its maximum is 0. For example, a maximum of 100250 and three groups
                // give 100251 to 100253.
                sb.AppendLine(" SELECT (SELECT CASE WHEN ISNULL(MAX(FID),0) = 0 THEN 100000 ELSE MAX(FID) END AS FID FROM T_DEHS_BillFoodCost) + ROW_NUMBER() OVER(ORDER BY FSHOPID, FACCYEAR, FPERIOD, DEPTID, FOODID ASC) AS FID,");
                sb.AppendLine(" FSHOPID, FACCYEAR, FPERIOD, FBEGINDATE, FENDDATE,DEPTID, FOODID, FOODNAME, ISUSERDEFINE, FEELID, ");
                // The sale price is the group's average: total amount divided by quantity, or 0
                // when quantity sums to 0. For example, quantities 2 and 3 with totals 20 and 36
                // give 56 / 5 = 11.2.
                sb.AppendLine(" CASE WHEN SUM(ISNULL(QTY,0)) = 0 THEN 0 ELSE SUM(ISNULL(TOTALAMT,0)) / SUM(ISNULL(QTY,0)) END AS PRISE, ");
                sb.AppendLine(" SUM(ISNULL(QTY,0)) AS SUMQTY, ");
                sb.AppendLine(" SUM(ISNULL(TOTALAMT,0)) AS SUMTOTALAMT,");
                sb.AppendLine(" SUM(ISNULL(FSchemeDeductedAmt,0)) AS SUMSchemeDeductedAmt,");
                sb.AppendLine(" SUM(ISNULL(CANCELQTY,0)) AS SUMCANCELQTY,");
                // Cancel and free amounts are valued at that same average price. With price 11.2
                // and a summed cancel quantity of 2, the cancel amount is 22.4.
                sb.AppendLine(" CASE WHEN SUM(ISNULL(QTY,0)) = 0 THEN 0 ELSE SUM(ISNULL(TOTALAMT,0)) / SUM(ISNULL(QTY,0)) * SUM(ISNULL(CANCELQTY,0)) END AS SUMCANCELAMT,");
                sb.AppendLine(" SUM(ISNULL(DISCAMT,0)) AS SUMDISCAMT,");
                sb.AppendLine(" SUM(ISNULL(FREEQTY,0)) AS SUMFREEQTY,");
                sb.AppendLine(" CASE WHEN SUM(ISNULL(QTY,0)) = 0 THEN 0 ELSE SUM(ISNULL(TOTALAMT,0)) / SUM(ISNULL(QTY,0)) * SUM(ISNULL(FREEQTY,0)) END AS SUMFREEAMT,");
                // Every inserted row carries this run's GUID. CalBillFoodCostCard and the later
                // steps select their input by it.
                sb.AppendFormat(" FCHECKMARK, '{0}'", hsGUID);
                sb.AppendLine(string.Format(" FROM {0}", tmpSALFOODName));
                sb.AppendLine(" GROUP BY FSHOPID, FACCYEAR, FPERIOD, FBEGINDATE, FENDDATE,");
                sb.AppendLine(" DEPTID, FOODID, FOODNAME, ISUSERDEFINE, FEELID, FCHECKMARK");

                //删除 没有销售数量的食品
                sb.AppendLine(" DELETE FROM T_DEHS_BillFoodCost WHERE (FSALEQTY + FCANCELQTY + FFREEQTY) = 0;");

                // Emptying the sale work table keeps rows of one lstPara entry from being grouped
                // again for the next entry.
                sb.AppendLine(string.Format(" DELETE FROM {0};", tmpSALFOODName));
                DBUtils.Execute(ctx, sb.ToString());
            }
        }

        /// <summary>
        /// Expands each T_DEHS_BillFoodCost row of this run into one row per material in
        /// T_DEHS_BillFoodCostCard. Materials come from three sources: the recipe list for standard
        /// foods, flavour entries, and the custom cost card for user-defined dishes. The per-unit
        /// quantity is summed into FSTANDARDUSEQTY and the production quantity goes into FQTY. Cost
        /// columns start at zero for UpdateFoodCost to fill. Rows with zero standard use are then
        /// removed.
        /// </summary>
        private void CalBillFoodCostCard(Context ctx, JSONObject FoodCostPara, string hsGUID)
        {
            long acctSystemID = 0;
            long finOrgId = 0;
            long acctPolicyId = 0;
            int curYear = 0;
            int curPeriod = 0;
            bool isDefaultAcctPolicy = false;
            long defaultAcctPolicyId = 0;
            long isDefaultAcctSystem = 0;
            bool isHistory = false;

            string deptIDList = "";
            string foodIDList = "";
            StringBuilder sb = new StringBuilder();
            DataSet ds = new DataSet();

            acctSystemID = FoodCostPara.GetLong("acctSystemID");
            isDefaultAcctSystem = FoodCostPara.GetLong("isDefaultAcctSystem");
            deptIDList = ToSqlIdList(FoodCostPara.GetString("deptIDList").ToString());
            foodIDList = ToSqlIdList(FoodCostPara.GetString("foodIDList").ToString());

            List<JSONObject> lstPara = FoodCostPara.Get("lstPara") as List<JSONObject>;
            foreach (JSONObject jsonPara in lstPara)
            {
                finOrgId = jsonPara.GetLong("finOrgId");
                acctPolicyId = jsonPara.GetLong("acctPolicyId");
                curYear = jsonPara.GetInt("curYear");
                curPeriod = jsonPara.GetInt("curPeriod");
                isDefaultAcctPolicy = jsonPara.GetBool("isDefaultAcctPolicy");
                defaultAcctPolicyId = jsonPara.GetLong("defaultAcctPolicyId");
                // isHistory is read per entry and switches both the recipe and the flavour joins
                // to the period snapshot that SaveCostCardHistory wrote.
                isHistory = jsonPara.GetBool("isHistory");

                // Clearing the builder per entry means each Execute sends only the statements for
                // the current finance org and period.
                sb.Clear();
                sb.AppendLine(" DELETE FROM T_DEHS_BillFoodCostCard");
                sb.AppendFormat(" WHERE FORGID IN (SELECT FSUBORGID FROM T_ORG_ACCTSYSDETAIL WHERE FENTRYID IN (SELECT FENTRYID FROM T_ORG_ACCTSYSENTRY WHERE FMAINORGID = {0})) ", finOrgId);
                sb.AppendFormat(" AND FACCOUNTYEAR = {0} AND FACCOUNTPERIOD = {1}", curYear, curPeriod);
                if (deptIDList != "")
                {
                    sb.AppendFormat(" AND FDEPTID IN ({0})", deptIDList);
                }
                if (foodIDList != "")
                {
                    sb.AppendFormat(" AND FFOODID IN ({0})", foodIDList);
                }

                sb.AppendLine(" ");
                sb.AppendLine(" INSERT INTO T_DEHS_BillFoodCostCard");
                sb.AppendLine(" (");
                sb.AppendLine(" 	FID,FORGID,FACCOUNTYEAR,FACCOUNTPERIOD,FBEGINDATE,FENDDATE,FDEPTID,FFOODID,FFOODNAME,FISUSERDEFINE,");
                sb.AppendLine(" 	FFEELID,FQTY,FMATERIALID,FBASEUNITID,FMATERIALIDDETP,FSTANDARDUSEQTY,FSTANDARDCOST,FACTUALCOST,");
                sb.AppendLine(" 	FSTANDARDCOSTPRICE,FACTUALCOSTPRICE,FCHECKMARK,HSGUID");
                sb.AppendLine(" )");
                // Same id scheme as T_DEHS_BillFoodCost: the table's current maximum, or 100000,
                // plus a row number over the sorted groups.
                sb.AppendLine(" SELECT (SELECT CASE WHEN ISNULL(MAX(FID),0) = 0 THEN 100000 ELSE MAX(FID) END AS FID FROM T_DEHS_BillFoodCostCard) + ROW_NUMBER() OVER(ORDER BY FORGID, FACCOUNTYEAR, FACCOUNTPERIOD, FDEPTID, FFOODID ASC) AS FID,");
                sb.AppendLine(" FORGID, FACCOUNTYEAR, FACCOUNTPERIOD, FBEGINDATE, FENDDATE, ");
                sb.AppendLine(" FDEPTID, FFOODID, FFOODNAME, FISUSERDEFINE, FFEELID, ");
                // Production quantity, taken as sale plus cancel plus free quantity from the food
                // row, is stored in FQTY. For example, 10 + 1 + 1 gives 12.
                sb.AppendLine(" FProdQty,");
                sb.AppendLine(" FMATERIALID,");
                sb.AppendLine(" FBASEUNITID,");
                sb.AppendLine(" FMATERIALIDDETP,");
                // Summed per-unit quantity becomes FSTANDARDUSEQTY. A material listed twice for
                // one food with 0.1 and 0.05 gives 0.15 per food unit.
                sb.AppendLine(" SUM(FMATERIALIDQTY) AS FMATERIALIDQTY,");
                // The four cost columns are written as zero here and only get values in
                // UpdateFoodCost.
                sb.AppendLine(" SUM(0) AS FSTANDARDCOST,");
                sb.AppendLine(" SUM(0) AS FACTUALCOST,");
                sb.AppendLine(" SUM(0) AS FSTANDARDCOSTPRICE,");
                sb.AppendLine(" SUM(0) AS FACTUALCOSTPRICE,");
                sb.AppendFormat(" FCHECKMARK, '{0}'", hsGUID);
                sb.AppendLine(" FROM");
                sb.AppendLine(" (");
                // In the UNION ALL the first branch's column names apply to the whole derived
                // table. The flavour's FDEPARTMENTID and the custom card's FDEPT therefore arrive
                // as FMATERIALIDDETP too.
                sb.AppendLine(" 	SELECT TS.FORGID, TS.FACCOUNTYEAR, TS.FACCOUNTPERIOD, TS.FBEGINDATE, TS.FENDDATE, ");
                sb.AppendLine(" 	TS.FDEPTID, TS.FFOODID, TS.FFOODNAME, TS.FISUSERDEFINE, TS.FFEELID, ");
                sb.AppendLine(" 	TS.FSALEQTY + TS.FCANCELQTY + TS.FFREEQTY AS FProdQty,");
                sb.AppendLine(" 	TSE.FMATERIALID, TMB.FBASEUNITID, TSE.FQTY AS FMATERIALIDQTY, TSE.FDEPTID AS FMATERIALIDDETP,");
                sb.AppendLine(" 	0 AS FSTANDARDCOST,");
                sb.AppendLine(" 	0 AS FACTUALCOST,");
                sb.AppendLine(" 	0 AS FSTANDARDCOSTPRICE,");
                sb.AppendLine(" 	0 AS FACTUALCOSTPRICE,");
                sb.AppendLine(" 	FCHECKMARK");
                sb.AppendLine(" 	FROM T_DEHS_BillFoodCost TS");
                // The snapshot join adds the year and period condition. Without isHistory the live
                // recipe list is read as it is now.
                if (isHistory)
                {
                    sb.AppendLine(" 	--食品成本卡	取到物料，部门 ");
                    sb.AppendLine(string.Format(" 	INNER JOIN t_TALNOVEL_MaterialBOM_H TSE ON TS.FFOODID = TSE.FOODID AND FYEAR = {0} AND FPERIOD = {1}", curYear, curPeriod));
                }
                else
                {
                    sb.AppendLine(" 	--食品成本卡	取到物料，部门 ");
                    sb.AppendLine(" 	INNER JOIN t_TALNOVEL_MaterialList TSE ON TS.FFOODID = TSE.FOODID ");
                }
                sb.AppendLine(" 	--物料基本表");
                sb.AppendLine(" 	INNER JOIN t_BD_MaterialBase TMB ON TSE.FMATERIALID = TMB.FMATERIALID");
                // Only standard foods from this run's hsGUID and the requested org and period feed
                // this branch, so rows left by earlier runs are not expanded again.
                sb.AppendFormat(" 	WHERE TS.FISUSERDEFINE = 0 AND TS.HSGUID = '{0}' AND TS.FORGID IN (SELECT FSUBORGID FROM T_ORG_ACCTSYSDETAIL WHERE FENTRYID IN (SELECT FENTRYID FROM T_ORG_ACCTSYSENTRY WHERE FMAINORGID = {1})) AND TS.FACCOUNTYEAR = {2} AND TS.FACCOUNTPERIOD = {3}", hsGUID, finOrgId, curYear, curPeriod);
                // Flavour materials join on the food row's FFEELID and add to the same food group
                // as the recipe materials.
                sb.AppendLine(" 	UNION ALL	--口味");
                sb.AppendLine(" 	SELECT TS.FORGID, TS.FACCOUNTYEAR, TS.FACCOUNTPERIOD, TS.FBEGINDATE, TS.FENDDATE, ");
                sb.AppendLine(" 	TS.FDEPTID, TS.FFOODID, TS.FFOODNAME, TS.FISUSERDEFINE, TS.FFEELID, ");
                sb.AppendLine(" 	TS.FSALEQTY + TS.FCANCELQTY + TS.FFREEQTY AS FProdQty,");
                sb.AppendLine(" 	TSE.FMATERIALID, TMB.FBASEUNITID, TSE.FQTY AS FMATERIALIDQTY, TSE.FDEPARTMENTID,");
                sb.AppendLine(" 	0 AS FSTANDARDCOST,");
                sb.AppendLine(" 	0 AS FACTUALCOST,");
                sb.AppendLine(" 	0 AS FSTANDARDCOSTPRICE,");
                sb.AppendLine(" 	0 AS FACTUALCOSTPRICE,");
                sb.AppendLine(" 	FCHECKMARK");
                sb.AppendLine(" 	FROM T_DEHS_BillFoodCost TS");
                if (isHistory)
                {
                    sb.AppendLine(" 	--食品口味成本卡");
                    sb.AppendLine(string.Format(" 	INNER JOIN T_TALNOVEL_FeelEntry_H TSE ON TS.FFEELID = TSE.FID AND FYEAR = {0} AND FPERIOD = {1}", curYear, curPeriod));
                }
                else
                {
                    sb.AppendLine(" 	--食品口味成本卡");
                    sb.AppendLine(" 	INNER JOIN T_TALNOVEL_FeelEntry TSE ON TS.FFEELID = TSE.FID ");
                }
                sb.AppendLine(" 	--物料基本表");
                sb.AppendLine(" 	INNER JOIN t_BD_MaterialBase TMB ON TSE.FMATERIALID = TMB.FMATERIALID");
                sb.AppendFormat(" 	WHERE TS.FISUSERDEFINE = 0 AND TS.HSGUID = '{0}' AND TS.FORGID IN (SELECT FSUBORGID FROM T_ORG_ACCTSYSDETAIL WHERE FENTRYID IN (SELECT FENTRYID FROM T_ORG_ACCTSYSENTRY WHERE FMAINORGID = {1})) AND TS.FACCOUNTYEAR = {2} AND TS.FACCOUNTPERIOD = {3}", hsGUID, finOrgId, curYear, curPeriod);
                sb.AppendLine(" 	UNION ALL	--自定义菜");
                sb.AppendLine(" 	SELECT TS.FORGID, TS.FACCOUNTYEAR, TS.FACCOUNTPERIOD, TS.FBEGINDATE, TS.FENDDATE, ");
                sb.AppendLine(" 	TS.FDEPTID, TS.FFOODID, TS.FFOODNAME, TS.FISUSERDEFINE, TS.FFEELID, ");
                sb.AppendLine(" 	TS.FSALEQTY + TS.FCANCELQTY + TS.FFREEQTY AS FProdQty,");
                sb.AppendLine(" 	TDCE.FMATERIALID, TMB.FBASEUNITID, TDCE.FQTY AS FMATERIALIDQTY, TDCE.FDEPT,");
                sb.AppendLine(" 	0 AS FSTANDARDCOST,");
                sb.AppendLine(" 	0 AS FACTUALCOST,");
                sb.AppendLine(" 	0 AS FSTANDARDCOSTPRICE,");
                sb.AppendLine(" 	0 AS FACTUALCOSTPRICE,");
                sb.AppendLine(" 	FCHECKMARK");
                sb.AppendLine(" 	FROM T_DEHS_BillFoodCost TS");
                sb.AppendLine(" 	--自定义菜");
                // Custom dishes match their card by FCHECKMARK against the card's order id within
                // the same org. The INNER JOIN on TDCE.FMATERIALID below then drops dishes with no
                // card entries.
                sb.AppendLine(" 	LEFT JOIN T_DEFIN_CustomCostCard TDC ON TS.FCHECKMARK = TDC.FORDERID AND TS.FORGID = TDC.FSALEORGID");
                sb.AppendLine(" 	LEFT JOIN T_DEFIN_CustomCostCardEntry TDCE ON TDCE.FID = TDC.FID");
                sb.AppendLine(" 	--物料基本表");
                sb.AppendLine(" 	INNER JOIN t_BD_MaterialBase TMB ON TDCE.FMATERIALID = TMB.FMATERIALID");
                sb.AppendFormat(" 	WHERE TS.FISUSERDEFINE = 1 AND TS.HSGUID = '{0}' AND TS.FORGID IN (SELECT FSUBORGID FROM T_ORG_ACCTSYSDETAIL WHERE FENTRYID IN (SELECT FENTRYID FROM T_ORG_ACCTSYSENTRY WHERE FMAINORGID = {1})) AND TS.FACCOUNTYEAR = {2} AND TS.FACCOUNTPERIOD = {3}", hsGUID, finOrgId, curYear, curPeriod);
                sb.AppendLine(" ) A");
                // FProdQty is part of the grouping, so each food row's production quantity passes
                // through unchanged, while a material that appears in several branches has its
                // quantities summed.
                sb.AppendLine(" GROUP BY FORGID, FACCOUNTYEAR, FACCOUNTPERIOD, FBEGINDATE, FENDDATE, ");
                sb.AppendLine(" FDEPTID, FFOODID, FFOODNAME, FISUSERDEFINE, FFEELID, FProdQty, FMATERIALID,");
                sb.AppendLine(" FBASEUNITID, FMATERIALIDDETP, FCHECKMARK");

                sb.AppendLine(" --删除标准用量等于0的物料");
                // Materials whose summed standard use is zero are removed for this run only,
                // through the hsGUID condition.
                sb.AppendFormat(" DELETE FROM T_DEHS_BillFoodCostCard WHERE FSTANDARDUSEQTY = 0 AND HSGUID = '{0}'", hsGUID);
                DBUtils.Execute(ctx, sb.ToString());
            }
        }

        /// <summary>
        /// Builds T_DEHS_BillFoodDeptIO per org, department and material. Standard total use comes
        /// from the cost card rows of this run. Actual use is that standard total minus stock-count
        /// gains plus stock-count losses, for stock linked to departments. The ratio actual /
        /// standard is stored as FACSTRATE, which UpdateFoodCost uses to turn standard cost into
        /// actual cost.
        /// </summary>
        private void CalBillFoodDeptIO(Context ctx, JSONObject FoodCostPara, string hsGUID)
        {
            long acctSystemID = 0;
            long finOrgId = 0;
            long acctPolicyId = 0;
            int curYear = 0;
            int curPeriod = 0;
            bool isDefaultAcctPolicy = false;
            long defaultAcctPolicyId = 0;
            long isDefaultAcctSystem = 0;

            string deptIDList = "";
            string foodIDList = "";
            StringBuilder sb = new StringBuilder();
            DataSet ds = new DataSet();

            acctSystemID = FoodCostPara.GetLong("acctSystemID");
            isDefaultAcctSystem = FoodCostPara.GetLong("isDefaultAcctSystem");
            deptIDList = ToSqlIdList(FoodCostPara.GetString("deptIDList").ToString());
            foodIDList = FoodCostPara.GetString("foodIDList").ToString();

            List<JSONObject> lstPara = FoodCostPara.Get("lstPara") as List<JSONObject>;
            foreach (JSONObject jsonPara in lstPara)
            {
                finOrgId = jsonPara.GetLong("finOrgId");
                acctPolicyId = jsonPara.GetLong("acctPolicyId");
                curYear = jsonPara.GetInt("curYear");
                curPeriod = jsonPara.GetInt("curPeriod");
                isDefaultAcctPolicy = jsonPara.GetBool("isDefaultAcctPolicy");
                defaultAcctPolicyId = jsonPara.GetLong("defaultAcctPolicyId");

                sb.Clear();
                // The work table receives the summed actual usage first. The result insert below
                // joins it against the standard totals.
                sb.AppendLine(string.Format(" INSERT INTO {0}", tmpBillFoodDeptIOName));
                sb.AppendLine(" (");
                sb.AppendLine(" FORGID, FACCOUNTYEAR, FACCOUNTPERIOD, FBEGINDATE, FENDDATE, FDEPTID,");
                sb.AppendLine(" FMATERIALID, FBASEUNITID, FTOTALUSEQTY, FPRICE, FTOTALCOSTAMOUNT");
                sb.AppendLine(" )");
                sb.AppendLine(" --计算实际成本时用到");
                sb.AppendLine(" --标准用量-盘盈+盘亏=部门总用量");
                sb.AppendLine(" SELECT FORGID, FACCOUNTYEAR, FACCOUNTPERIOD, FBEGINDATE, FENDDATE, ");
                sb.AppendLine(" FDEPTID, FMATERIALID, FBASEUNITID, ");
                sb.AppendLine(" SUM(FTOTALUSEQTY) AS FTOTALUSEQTY,");
                sb.AppendLine(" 0 AS FPRICE, 0 AS FTOTALCOSTAMOUNT");
                sb.AppendLine(" FROM");
                sb.AppendLine(" (");
                sb.AppendLine(" 	SELECT FORGID, FACCOUNTYEAR, FACCOUNTPERIOD, FBEGINDATE, FENDDATE, ");
                sb.AppendLine(" 	FDEPTID, FMATERIALID, FBASEUNITID, ");
                // Each cost card row contributes production quantity times per-unit use. For
                // example, 12 × 0.15 = 1.8.
                sb.AppendLine(" 	FQTY * FSTANDARDUSEQTY AS FTOTALUSEQTY,");
                sb.AppendLine(" 	0 AS FPRICE, 0 AS FTOTALCOSTAMOUNT");
                sb.AppendLine(" 	FROM T_DEHS_BillFoodCostCard");
                sb.AppendFormat("   WHERE HSGUID = '{0}' AND FORGID IN (SELECT FSUBORGID FROM T_ORG_ACCTSYSDETAIL WHERE FENTRYID IN (SELECT FENTRYID FROM T_ORG_ACCTSYSENTRY WHERE FMAINORGID = {1})) AND FACCOUNTYEAR = {2} AND FACCOUNTPERIOD = {3}", hsGUID, finOrgId, curYear, curPeriod);
                sb.AppendLine(" 	UNION ALL");
                sb.AppendLine(" 	--盘盈入库单");
                // Gain quantities enter negated, so they lower the department's actual use. A gain
                // of 0.3 contributes −0.3.
                sb.AppendFormat(" 	SELECT TS.FSTOCKORGID, '{0}' AS FACCYEAR, '{1}' AS FPERIOD, ", curYear, curPeriod);
                sb.AppendLine(" 	TACE.FPERIODSTARTDATE AS FBEGINDATE, TACE.FPERIODENDDATE AS FENDDATE,");
                sb.AppendLine(" 	TDPT.FDEPTID, TSE.FMATERIALID FMATERIALID, TMB.FBASEUNITID,");
                sb.AppendLine(" 	(0-TSE.FBASEGAINQTY) AS FBASEUNITQTY,");
                sb.AppendLine(" 	0 AS FPRICE, 0 AS FTOTALCOSTAMOUNT");
                sb.AppendLine(" 	FROM T_STK_STKCOUNTGAIN TS ");
                sb.AppendLine(" 	INNER JOIN T_STK_STKCOUNTGAINENTRY TSE ON TSE.FID = TS.FID ");
                sb.AppendLine(" 	INNER JOIN T_BD_MATERIAL TM ON TSE.FMATERIALID = TM.FMATERIALID ");
                // Only stock with FSTOCKPROPERTY '5' is counted, and the department is the one
                // whose FDeptStockID is that stock.
                sb.AppendLine(" 	INNER JOIN T_BD_STOCK TBS ON (TSE.FSTOCKID = TBS.FSTOCKID AND FSTOCKPROPERTY = '5') ");
                sb.AppendLine(" 	INNER JOIN T_BD_DEPARTMENT TDPT ON TDPT.FDeptStockID = TSE.FSTOCKID");
                sb.AppendLine("     --会计日历");
                // The cross join with the distinct accounting systems whose hs IsEndInitial is 1
                // lets the following joins find the stock org's system, default policy and
                // calendar period.
                sb.AppendLine("     INNER JOIN (SELECT DISTINCT FACCTSYSTEMID FROM T_BAS_SYSTEMPROFILE WHERE FCATEGORY ='hs' and FKEY ='IsEndInitial' and FVALUE = '1') TBSP ON 1=1 --AND TBSP.FORGID = TS.FSTOCKORGID ");
                sb.AppendLine("     INNER JOIN T_ORG_ACCTSYSENTRY TACORG ON TACORG.FACCTSYSTEMID = TBSP.FACCTSYSTEMID");
                sb.AppendLine("     INNER JOIN T_ORG_ACCTSYSDETAIL TACORGE ON TACORG.FENTRYID = TACORGE.FENTRYID AND TACORGE.FSUBORGID = TS.FSTOCKORGID ");
                sb.AppendLine("     INNER JOIN T_FA_ACCTPOLICY TFAP ON TACORG.FDEFACCTPOLICY = TFAP.FACCTPOLICYID");
                sb.AppendLine("     INNER JOIN T_BD_ACCOUNTCALENDAR TAC ON TFAP.FACCTCALENDARID = TAC.FID AND TAC.FDOCUMENTSTATUS = 'C' AND TAC.FFORBIDSTATUS = 'A'");
                sb.AppendFormat("   INNER JOIN T_BD_ACCOUNTPERIOD TACE ON TACE.FID = TAC.FID AND TACE.FYEAR = '{0}' AND FPERIOD = '{1}' ", curYear, curPeriod);
                sb.AppendLine("     AND TS.FDATE >= TACE.FPERIODSTARTDATE AND TS.FDATE < DATEADD(DD, 1, TACE.FPERIODENDDATE)");
                sb.AppendLine(" 	--物料基本表");
                sb.AppendLine(" 	INNER JOIN t_BD_MaterialBase TMB ON TSE.FMATERIALID = TMB.FMATERIALID");
                sb.AppendLine(" 	WHERE TS.FDATE >= TACE.FPERIODSTARTDATE AND TS.FDATE <= DATEADD(DD, 1, TACE.FPERIODENDDATE) ");
                sb.AppendFormat(" 	AND TACORG.FMAINORGID IN ({0}) ", finOrgId);
                // Only documents in status C and materials with forbid status A are included.
                sb.AppendLine(" 	AND TS.FDOCUMENTSTATUS IN ('C') AND TM.FFORBIDSTATUS = 'A' ");
                sb.AppendLine(" 	UNION ALL");
                sb.AppendLine(" 	--盘亏损毁单");
                sb.AppendFormat(" 	SELECT TS.FSTOCKORGID, '{0}' AS FACCYEAR, '{1}' AS FPERIOD, ", curYear, curPeriod);
                sb.AppendLine(" 	TACE.FPERIODSTARTDATE AS FBEGINDATE, TACE.FPERIODENDDATE AS FENDDATE,");
                sb.AppendLine(" 	TDPT.FDEPTID, TSE.FMATERIALID FMATERIALID, TMB.FBASEUNITID,");
                // Loss quantities enter as they are and so raise actual use.
                sb.AppendLine(" 	TSE.FBASELOSSQTY AS FBASEUNITQTY,");
                sb.AppendLine(" 	0 AS FPRICE, 0 AS FTOTALCOSTAMOUNT");
                sb.AppendLine(" 	FROM T_STK_STKCOUNTLOSS TS ");
                sb.AppendLine(" 	INNER JOIN T_STK_STKCOUNTLOSSENTRY TSE ON TSE.FID = TS.FID ");
                sb.AppendLine(" 	INNER JOIN T_BD_MATERIAL TM ON TSE.FMATERIALID = TM.FMATERIALID ");
                sb.AppendLine(" 	INNER JOIN T_BD_STOCK TBS ON (TSE.FSTOCKID = TBS.FSTOCKID AND FSTOCKPROPERTY = '5') ");
                sb.AppendLine(" 	INNER JOIN T_BD_DEPARTMENT TDPT ON TDPT.FDeptStockID = TSE.FSTOCKID");
                sb.AppendLine("     --会计日历");
                sb.AppendLine("     INNER JOIN (SELECT DISTINCT FACCTSYSTEMID FROM T_BAS_SYSTEMPROFILE WHERE FCATEGORY ='hs' and FKEY ='IsEndInitial' and FVALUE = '1') TBSP ON 1=1 --AND TBSP.FORGID = TS.FSTOCKORGID ");
                sb.AppendLine("     INNER JOIN T_ORG_ACCTSYSENTRY TACORG ON TACORG.FACCTSYSTEMID = TBSP.FACCTSYSTEMID");
                sb.AppendLine("     INNER JOIN T_ORG_ACCTSYSDETAIL TACORGE ON TACORG.FENTRYID = TACORGE.FENTRYID AND TACORGE.FSUBORGID = TS.FSTOCKORGID ");
                sb.AppendLine("     INNER JOIN T_FA_ACCTPOLICY TFAP ON TACORG.FDEFACCTPOLICY = TFAP.FACCTPOLICYID");
                sb.AppendLine("     INNER JOIN T_BD_ACCOUNTCALENDAR TAC ON TFAP.FACCTCALENDARID = TAC.FID AND TAC.FDOCUMENTSTATUS = 'C' AND TAC.FFORBIDSTATUS = 'A'");
                sb.AppendFormat("   INNER JOIN T_BD_ACCOUNTPERIOD TACE ON TACE.FID = TAC.FID AND TACE.FYEAR = '{0}' AND FPERIOD = '{1}' ", curYear, curPeriod);
                sb.AppendLine("     AND TS.FDATE >= TACE.FPERIODSTARTDATE AND TS.FDATE < DATEADD(DD, 1, TACE.FPERIODENDDATE)");
                sb.AppendLine(" 	--物料基本表");
                sb.AppendLine(" 	INNER JOIN t_BD_MaterialBase TMB ON TSE.FMATERIALID = TMB.FMATERIALID");
                sb.AppendLine(" 	WHERE TS.FDATE >= TACE.FPERIODSTARTDATE AND TS.FDATE <= DATEADD(DD, 1, TACE.FPERIODENDDATE) ");
                sb.AppendFormat(" 	AND TACORG.FMAINORGID IN ({0}) ", finOrgId);
                sb.AppendLine(" 	AND TS.FDOCUMENTSTATUS IN ('C') AND TM.FFORBIDSTATUS = 'A' ");
                sb.AppendLine(" ) A");
                // The grouping sums the three sources per department and material. For example,
                // standard 1.8, gain 0.3 and loss 0.1 give 1.6.
                sb.AppendLine(" GROUP BY FORGID, FACCOUNTYEAR, FACCOUNTPERIOD, FBEGINDATE, FENDDATE, ");
                sb.AppendLine(" FDEPTID, FMATERIALID, FBASEUNITID");

                // Earlier results for the org's shops, year, period and optional departments are
                // removed. No food filter applies here because this table has no food column.
                sb.AppendLine(" DELETE FROM T_DEHS_BillFoodDeptIO");
                sb.AppendFormat(" WHERE FORGID IN (SELECT FSUBORGID FROM T_ORG_ACCTSYSDETAIL WHERE FENTRYID IN (SELECT FENTRYID FROM T_ORG_ACCTSYSENTRY WHERE FMAINORGID = {0})) ", finOrgId);
                sb.AppendFormat(" AND FACCOUNTYEAR = {0} AND FACCOUNTPERIOD = {1}", curYear, curPeriod);
                if (deptIDList != "")
                {
                    sb.AppendFormat(" AND FDEPTID IN ({0})", deptIDList);
                }
                sb.AppendLine(" INSERT INTO T_DEHS_BillFoodDeptIO");
                sb.AppendLine(" (");
                sb.AppendLine(" 	FID,FORGID,FACCOUNTYEAR,FACCOUNTPERIOD,FBEGINDATE,FENDDATE,FDEPTID,FMATERIALID,FBASEUNITID,");
                sb.AppendLine(" 	FSTANDARDTOTALUSEQTY,FACTUALTOTALUSEQTY,FACSTRATE,FPRICE,FTOTALCOSTAMOUNT,HSGUID");
                sb.AppendLine(" )");
                // Ids continue from the table's maximum, or from 100000 when empty, plus a row
                // number in org, year, period, department and material order.
                sb.AppendLine(" SELECT (SELECT CASE WHEN ISNULL(MAX(FID),0) = 0 THEN 100000 ELSE MAX(FID) END AS FID FROM T_DEHS_BillFoodDeptIO) + ROW_NUMBER() OVER(ORDER BY TAC.FORGID, TAC.FACCOUNTYEAR, TAC.FACCOUNTPERIOD, TAC.FDEPTID, TAC.FMATERIALID ASC) AS FID,");
                sb.AppendLine(" TAC.FORGID, TAC.FACCOUNTYEAR, TAC.FACCOUNTPERIOD, TAC.FBEGINDATE, TAC.FENDDATE, ");
                sb.AppendLine(" TAC.FDEPTID, TAC.FMATERIALID, TAC.FBASEUNITID, ");
                // The standard total comes only from the cost card subquery, while the actual
                // total comes from the work table that already includes gains and losses.
                sb.AppendLine(" TST.FTOTALUSEQTY AS FSTOTALUSEQTY, TAC.FTOTALUSEQTY AS FACTOTALUSEQTY,");
                // FACSTRATE is actual over standard, for example 1.6 / 1.8 ≈ 0.8889. Because of
                // the LEFT JOIN, a material that only appears in gain or loss documents has no
                // standard total and gets a NULL rate.
                sb.AppendLine(" TAC.FTOTALUSEQTY / TST.FTOTALUSEQTY AS FACSTRATE,");
                sb.AppendLine(" 0 AS FPRICE, 0 AS FTOTALCOSTAMOUNT,");
                sb.AppendFormat(" '{0}' AS HSGUID", hsGUID);
                sb.AppendLine(string.Format(" FROM {0} TAC", tmpBillFoodDeptIOName));
                sb.AppendLine(" LEFT JOIN");
                sb.AppendLine(" (");
                sb.AppendLine(" SELECT FORGID, FACCOUNTYEAR, FACCOUNTPERIOD, FBEGINDATE, FENDDATE, ");
                sb.AppendLine(" FDEPTID, FMATERIALID, FBASEUNITID, ");
                sb.AppendLine(" SUM(FQTY * FSTANDARDUSEQTY) AS FTOTALUSEQTY,");
                sb.AppendLine(" 0 AS FPRICE, 0 AS FTOTALCOSTAMOUNT");
                sb.AppendLine(" FROM T_DEHS_BillFoodCostCard");
                sb.AppendFormat(" WHERE FORGID IN (SELECT FSUBORGID FROM T_ORG_ACCTSYSDETAIL WHERE FENTRYID IN (SELECT FENTRYID FROM T_ORG_ACCTSYSENTRY WHERE FMAINORGID = {0})) ", finOrgId);
                sb.AppendFormat(" AND FACCOUNTYEAR = {0} AND FACCOUNTPERIOD = {1} AND HSGUID = '{2}'", curYear, curPeriod, hsGUID);
                sb.AppendLine(" GROUP BY FORGID, FACCOUNTYEAR, FACCOUNTPERIOD, FBEGINDATE, FENDDATE, ");
                sb.AppendLine(" FDEPTID, FMATERIALID, FBASEUNITID");
                // The join uses org, department and material only; the subquery is already limited
                // to this period and run.
                sb.AppendLine(" ) TST ON TAC.FORGID = TST.FORGID AND TAC.FDEPTID = TST.FDEPTID AND TAC.FMATERIALID = TST.FMATERIALID");
                // The work table is emptied so the next lstPara entry's usage starts from nothing.
                sb.AppendLine(string.Format(" DELETE FROM {0}", tmpBillFoodDeptIOName));

                DBUtils.Execute(ctx, sb.ToString());
            }
        }

        /// <summary>
        /// Prices the three result tables of this run. It averages outbound accounting amount per
        /// unit per department stock and material. It then sets the department usage cost, then the
        /// standard and actual cost of each cost card row, and finally sums the cost card rows into
        /// per-unit and total food cost on T_DEHS_BillFoodCost. The updates rely on that order
        /// because each reads columns the one before it wrote.
        /// </summary>
        private void UpdateFoodCost(Context ctx, JSONObject FoodCostPara, string hsGUID)
        {
            long acctSystemID = 0;
            long finOrgId = 0;
            long acctPolicyId = 0;
            int curYear = 0;
            int curPeriod = 0;
            bool isDefaultAcctPolicy = false;
            long defaultAcctPolicyId = 0;
            long isDefaultAcctSystem = 0;
            bool isHistory = true;

            string deptIDList = "";
            string foodIDList = "";
            StringBuilder sb = new StringBuilder();
            DataSet ds = new DataSet();

            acctSystemID = FoodCostPara.GetLong("acctSystemID");
            isDefaultAcctSystem = FoodCostPara.GetLong("isDefaultAcctSystem");
            deptIDList = FoodCostPara.GetString("deptIDList").ToString();
            foodIDList = FoodCostPara.GetString("foodIDList").ToString();

            List<JSONObject> lstPara = FoodCostPara.Get("lstPara") as List<JSONObject>;
            foreach (JSONObject jsonPara in lstPara)
            {
                finOrgId = jsonPara.GetLong("finOrgId");
                acctPolicyId = jsonPara.GetLong("acctPolicyId");
                curYear = jsonPara.GetInt("curYear");
                curPeriod = jsonPara.GetInt("curPeriod");
                isDefaultAcctPolicy = jsonPara.GetBool("isDefaultAcctPolicy");
                defaultAcctPolicyId = jsonPara.GetLong("defaultAcctPolicyId");
                // The isHistory value from each entry replaces the default of true and chooses
                // between the _H accounting tables and the live ones.
                isHistory = jsonPara.GetBool("isHistory");

                // Average prices are gathered per accounting system, finance org, policy, year,
                // period, stock org, material, stock and department into the price work table.
                sb.AppendLine(string.Format(" INSERT INTO {0}", tmpCOSTPRICEName));
                sb.AppendLine(" (");
                sb.AppendLine(" FACCTSYSTEMID,FFINORGID,FACCTPOLICYID,FYear, FPeriod,");
                sb.AppendLine(" FSTOCKORGID, FMATERIALID, FStockId, FDEPTID,FAVGAcctgPrice");
                sb.AppendLine(" )");
                sb.AppendLine(" --取核算成本，计算物料出库单价");
                sb.AppendLine(" --按库存组织，部门仓，物料");
                sb.AppendLine(" SELECT THCD.FACCTSYSTEMID,TDPT.FUSEORGID AS FFINORGID,THCD.FACCTPOLICYID,THOA.FYear, THOA.FPeriod,");
                sb.AppendLine(" THISD.FSTOCKORGID, THISD.FMATERIALID, THISD.FStockId, TDPT.FDEPTID,");
                // The average price is summed accounting amount over summed quantity, for example
                // 300 / 60 = 5. When quantity sums to 0 the price is 0 instead of a division
                // error.
                sb.AppendLine(" CASE WHEN SUM(ISNULL(THOI.FQty,0)) = 0 THEN 0 ELSE SUM(ISNULL(THOI.FAcctgAmount,0)) / SUM(ISNULL(THOI.FQty,0)) END FAVGAcctgPrice");
                sb.AppendLine(" FROM T_HS_CALDIMENSIONS THCD");
                sb.AppendLine(" --出库核算表");
                sb.AppendLine(" INNER JOIN T_HS_OUTACCTG THOA ON THCD.FDIMENSIONID = THOA.FDIMENSIONID");
                sb.AppendLine(" --存货核算过程表");
                sb.AppendLine(string.Format(" INNER JOIN {0} THAP ON THOA.FID = THAP.FID", isHistory ? "T_HS_AcctgProcess_H" : "T_HS_AcctgProcess"));
                sb.AppendLine(" --出入库序列表");
                // Only sequence rows with FInOutIndex 0 and the fixed FBILLTYPEID value are
                // averaged.
                sb.AppendLine(string.Format(" INNER JOIN {0} THOI ON THAP.FENTRYID = THOI.FProcessEntryId AND THOI.FInOutIndex = 0 AND THOI.FBILLTYPEID = '78b3be25148c4db0ae8f81dda875d3c8'", isHistory ? "T_HS_OutInStockSeq_H" : "T_HS_OutInStockSeq"));
                sb.AppendLine(" --库存属性维度");
                sb.AppendLine(" INNER JOIN T_HS_InivStockDimension THISD ON THOI.FDimeEntryId = THISD.FENTRYID");
                sb.AppendLine(" --部门");
                // The department is found through its stock, and its use org becomes FFINORGID.
                // The updates below match prices by that org and department, not by the accounting
                // dimension's own finance org.
                sb.AppendLine(" INNER JOIN T_BD_DEPARTMENT TDPT ON TDPT.FDeptStockID = THISD.FSTOCKID");
                sb.AppendFormat(" WHERE THCD.FFINORGID IN (SELECT FSUBORGID FROM T_ORG_ACCTSYSDETAIL WHERE FENTRYID IN (SELECT FENTRYID FROM T_ORG_ACCTSYSENTRY WHERE FMAINORGID = {0})) ", finOrgId);
                // The accounting system comes from the top-level parameter, and the policy from
                // the current lstPara entry.
                sb.AppendFormat(" AND FACCTSYSTEMID = {0} AND FACCTPOLICYID = {1}", acctSystemID, acctPolicyId);
                sb.AppendLine(" GROUP BY THCD.FACCTSYSTEMID,THCD.FFINORGID,TDPT.FUSEORGID,THCD.FACCTPOLICYID,THOA.FYear, THOA.FPeriod,");
                sb.AppendLine(" THISD.FSTOCKORGID, THISD.FMATERIALID, THISD.FStockId, TDPT.FDEPTID");

                // Department usage is priced at the average price, with total cost equal to actual
                // use times price. For example, 1.6 × 5 = 8.
                sb.AppendLine(" UPDATE T_DEHS_BillFoodDeptIO AS T1 SET (FPRICE, FTOTALCOSTAMOUNT) = ");
                sb.AppendLine(" (");
                sb.AppendLine(" SELECT T2.FAVGAcctgPrice, (T1.FACTUALTOTALUSEQTY * T2.FAVGAcctgPrice) AS FTOTALCOSTAMOUNT");
                sb.AppendLine(string.Format(" FROM {0} T2", tmpCOSTPRICEName));
                sb.AppendLine(" WHERE T1.FORGID = T2.FFINORGID AND T1.FACCOUNTYEAR = T2.FYEAR AND T1.FACCOUNTPERIOD = T2.FPERIOD ");
                sb.AppendLine(" AND T1.FDEPTID = T2.FDEPTID AND T1.FMATERIALID = T2.FMATERIALID");
                sb.AppendFormat(" AND T1.HSGUID = '{0}'", hsGUID);
                sb.AppendLine(" )");

                // Standard price for a cost card row is matched on the material's own department
                // in FMATERIALIDDETP. Standard cost is per-unit use times price, for example 0.15
                // × 5 = 0.75 per food unit.
                sb.AppendLine(" UPDATE T_DEHS_BillFoodCostCard AS T1 SET (FSTANDARDCOSTPRICE, FSTANDARDCOST) = ");
                sb.AppendLine(" (");
                sb.AppendLine(" SELECT T2.FAVGAcctgPrice, T1.FSTANDARDUSEQTY * T2.FAVGAcctgPrice");
                sb.AppendLine(string.Format(" FROM {0} T2", tmpCOSTPRICEName));
                sb.AppendLine(" WHERE T1.FORGID = T2.FFINORGID AND T1.FACCOUNTYEAR = T2.FYEAR AND T1.FACCOUNTPERIOD = T2.FPERIOD ");
                sb.AppendLine(" AND T1.FMATERIALIDDETP = T2.FDEPTID AND T1.FMATERIALID = T2.FMATERIALID");
                sb.AppendFormat(" AND T1.HSGUID = '{0}'", hsGUID);
                sb.AppendLine(" )");

                // Actual price is standard price times the department rate found by the food's
                // department in FDEPTID. This must follow the standard update because it reads
                // FSTANDARDCOSTPRICE. For example, 5 × 0.8889 ≈ 4.44.
                sb.AppendLine(" UPDATE T_DEHS_BillFoodCostCard AS T1 SET (FACTUALCOSTPRICE, FACTUALCOST) = ");
                sb.AppendLine(" (");
                sb.AppendLine(" SELECT T1.FSTANDARDCOSTPRICE * T2.FACSTRATE, T1.FSTANDARDUSEQTY * T1.FSTANDARDCOSTPRICE * T2.FACSTRATE");
                sb.AppendLine(" FROM T_DEHS_BillFoodDeptIO T2");
                sb.AppendLine(" WHERE T1.FORGID = T2.FORGID AND T1.FACCOUNTYEAR = T2.FACCOUNTYEAR AND T1.FACCOUNTPERIOD = T2.FACCOUNTPERIOD ");
                sb.AppendLine(" AND T1.FDEPTID = T2.FDEPTID AND T1.FMATERIALID = T2.FMATERIALID AND T1.HSGUID = T2.HSGUID ");
                sb.AppendFormat(" AND T1.HSGUID = '{0}'", hsGUID);
                sb.AppendLine(" )");

                // Standard and actual costs of all materials are summed per food, flavour and
                // check mark. This gives the cost of one unit of each food group row.
                sb.AppendLine(string.Format(" INSERT INTO {0}", tmpFOODCOSTName));
                sb.AppendLine(" (");
                sb.AppendLine(" FORGID, FACCOUNTYEAR, FACCOUNTPERIOD, FDEPTID, FFOODID, FFEELID, ");
                sb.AppendLine(" FCHECKMARK, HSGUID, FSUMSTANDARDCOST, FSUMACTUALCOST");
                sb.AppendLine(" )");
                sb.AppendLine(" SELECT FORGID, FACCOUNTYEAR, FACCOUNTPERIOD, FDEPTID, FFOODID, FFEELID, FCHECKMARK, HSGUID,");
                sb.AppendLine(" SUM(FSTANDARDCOST) AS FSUMSTANDARDCOST, SUM(FACTUALCOST) AS FSUMACTUALCOST");
                sb.AppendLine(" FROM T_DEHS_BillFoodCostCard");
                sb.AppendFormat(" WHERE HSGUID = '{0}'", hsGUID);
                sb.AppendLine(" GROUP BY FORGID, FACCOUNTYEAR, FACCOUNTPERIOD, FDEPTID, FFOODID, FFEELID, FCHECKMARK, HSGUID");

                // Food-level unit costs are the summed material costs, and amounts are that sum
                // times sale plus cancel plus free quantity. For example, unit standard cost 2.0
                // and quantity 12 give 24.
                sb.AppendLine(" UPDATE T_DEHS_BillFoodCost AS T1 SET (FSTANDARDCOSTPRICE, FACTUALCOSTPRICE, FSTANDARDCOSTAMOUNT, FACTUALCOSTAMOUNT) = ");
                sb.AppendLine(" (");
                sb.AppendLine(" SELECT T2.FSUMSTANDARDCOST, T2.FSUMACTUALCOST, ");
                sb.AppendLine(" (T1.FSALEQTY + T1.FCANCELQTY + T1.FFREEQTY) * T2.FSUMSTANDARDCOST,");
                sb.AppendLine(" (T1.FSALEQTY + T1.FCANCELQTY + T1.FFREEQTY) * T2.FSUMACTUALCOST ");
                sb.AppendLine(string.Format(" FROM {0} T2", tmpFOODCOSTName));
                sb.AppendLine(" WHERE T1.FORGID = T2.FORGID AND T1.FACCOUNTYEAR = T2.FACCOUNTYEAR AND T1.FACCOUNTPERIOD = T2.FACCOUNTPERIOD ");
                sb.AppendLine(" AND T1.FDEPTID = T2.FDEPTID AND T1.FFOODID = T2.FFOODID AND T1.HSGUID = T2.HSGUID ");
                sb.AppendLine(" AND T1.FFEELID = T2.FFEELID AND T1.FCHECKMARK = T2.FCHECKMARK");
                sb.AppendFormat(" AND T1.HSGUID = '{0}'", hsGUID);
                sb.AppendLine(" )");

                // Both price work tables are emptied so the next lstPara entry inserts its own
                // prices without mixing in this entry's rows.
                sb.AppendLine(string.Format(" DELETE FROM {0}", tmpCOSTPRICEName));
                sb.AppendLine(string.Format(" DELETE FROM {0}", tmpFOODCOSTName));
                DBUtils.Execute(ctx, sb.ToString());

            }
        }

        /// <summary>
        /// Returns, per requested receipt entry and ordered by its Seq, cost price and amount from
        /// the linked sales outbound line. When IsUseADDTION is set, the addition rate and price
        /// are applied. When the resulting cost is zero, the sale price or amount is used instead.
        /// The net amount is then split across receipt rows as InsertInto2 does.
        /// </summary>
        public DataTable GetAllotreceiptPrice(Context ctx, DynamicObjectCollection objEntry,bool IsUseADDTION)
        {
            StringBuilder sb = new StringBuilder();

            
            // The temp tables have to exist before the key inserts below, and InsertInto2 drops
            // them again at its end.
            sb.AppendLine(CreateTable);

            foreach (var item in objEntry)
            {
                // One key row goes in per entry. Values that do not parse become NULL through
                // ToSqlNumber, and a NULL key never satisfies the equality joins, so that entry
                // returns no row.
                sb.AppendLine(" INSERT INTO #TMPWHERE");
                sb.AppendLine(string.Format(" SELECT {0}, {1}, {2}, {3}, {4}", ToSqlNumber(item["Seq"]), ToSqlNumber(item["BILLIDKEY"]), ToSqlNumber(item["BILLENTRYID"]), ToSqlNumber(item["MATERIALID"]), ToSqlNumber(item["LotNo"])));
            }

            sb.AppendLine(InsertInto1);


            // Price with addition is cost price × (1 + rate / 100) + addition price. For example,
            // 10 × 1.2 + 1 = 13. Amount uses the addition price times real quantity, for example
            // 50 × 1.2 + 1 × 5 = 65. A zero result uses FPRICE or FAMOUNT instead.
            if (IsUseADDTION)
            {
                sb.AppendLine(@" ,MAX(
                                    CASE WHEN (ISNULL(TSOEF.FCOSTPRICE, 0) * (1+ISNULL(TSOEF.FADDTIONRATE,0)/100) + ISNULL(TSOEF.FADDTIONPRICE,0)) = 0 
                                    THEN ISNULL(TSOEF.FPRICE,0) 
                                    ELSE (ISNULL(TSOEF.FCOSTPRICE, 0) * (1+ISNULL(TSOEF.FADDTIONRATE,0)/100) + ISNULL(TSOEF.FADDTIONPRICE,0)) 
                                    END
                                    ) AS FCOSTPRICE 
                                ,MAX(
                                    CASE WHEN (ISNULL(TSOEF.FCOSTAMOUNT, 0) * (1+ISNULL(TSOEF.FADDTIONRATE,0)/100) + ISNULL(TSOEF.FADDTIONPRICE,0)*TSOE.FRealQty) = 0 
                                    THEN ISNULL(TSOEF.FAMOUNT,0) 
                                    ELSE (ISNULL(TSOEF.FCOSTAMOUNT, 0) * (1+ISNULL(TSOEF.FADDTIONRATE,0)/100) + ISNULL(TSOEF.FADDTIONPRICE,0)*TSOE.FRealQty)
                                    END
                                    ) AS FCOSTAMOUNT ");
            }
            else
            {
                // Without addition, plain cost price and amount are used, with FPRICE and FAMOUNT
                // taking over when they are zero.
                sb.AppendLine(@" ,MAX(
                                    CASE WHEN (ISNULL(TSOEF.FCOSTPRICE, 0)) = 0 
                                    THEN ISNULL(TSOEF.FPRICE,0) 
                                    ELSE (ISNULL(TSOEF.FCOSTPRICE, 0)) 
                                    END
                                    ) AS FCOSTPRICE 
                                ,MAX(
                                    CASE WHEN (ISNULL(TSOEF.FCOSTAMOUNT, 0)) = 0 
                                    THEN ISNULL(TSOEF.FAMOUNT,0) 
                                    ELSE (ISNULL(TSOEF.FCOSTAMOUNT, 0))
                                    END
                                    ) AS FCOSTAMOUNT ");
            }

            sb.AppendLine(InsertInto2);

            // The only SELECT that returns rows is the final one in InsertInto2, so Tables[0]
            // holds #TMPRESULT1 sorted by FSEQ.
            DataTable dt = DBUtils.ExecuteDataSet(ctx, sb.ToString()).Tables[0];

            return dt;
        }

        /// <summary>
        /// Same flow as GetAllotreceiptPrice, but with no fallback to the sale price: a zero cost
        /// price or amount stays zero before the split across receipt rows.
        /// </summary>
        public DataTable GetCostPriceAndAmount(Context ctx, DynamicObjectCollection objEntry, bool IsUseADDTION)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(CreateTable);

            foreach (var item in objEntry)
            {
                sb.AppendLine(" INSERT INTO #TMPWHERE");
                sb.AppendLine(string.Format(" SELECT {0}, {1}, {2}, {3}, {4}", ToSqlNumber(item["Seq"]), ToSqlNumber(item["BILLIDKEY"]), ToSqlNumber(item["BILLENTRYID"]), ToSqlNumber(item["MATERIALID"]), ToSqlNumber(item["LotNo"])));
            }
            
            sb.AppendLine(InsertInto1);
 
            if (IsUseADDTION)
            {
                // The addition formula matches GetAllotreceiptPrice. MAX only collapses the joined
                // rows of one group into one value.
                sb.AppendLine(@" ,MAX((ISNULL(TSOEF.FCOSTPRICE, 0) * (1+ISNULL(TSOEF.FADDTIONRATE,0)/100) + ISNULL(TSOEF.FADDTIONPRICE,0))) AS FCOSTPRICE
                                 ,MAX((ISNULL(TSOEF.FCOSTAMOUNT, 0) * (1+ISNULL(TSOEF.FADDTIONRATE,0)/100) + ISNULL(TSOEF.FADDTIONPRICE,0)*TSOE.FRealQty) ) AS FCOSTAMOUNT");
            }
            else
            {
                sb.AppendLine(@" ,MAX(ISNULL(TSOEF.FCOSTPRICE, 0)) AS FCOSTPRICE
                                 ,MAX(ISNULL(TSOEF.FCOSTAMOUNT, 0)) AS FCOSTAMOUNT");
            }
            
            sb.AppendLine(InsertInto2);

            DataTable dt = DBUtils.ExecuteDataSet(ctx, sb.ToString()).Tables[0];

            return dt;
        }

        /// <summary>
        /// Same flow, but returns the outbound line's sale price and amount instead of its cost.
        /// The split across receipt rows still applies, with non-first rows revalued at this price
        /// times quantity.
        /// </summary>
        public DataTable GetPriceAndAmount(Context ctx, DynamicObjectCollection objEntry, bool IsUseADDTION)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(CreateTable);

            foreach (var item in objEntry)
            {
                sb.AppendLine(" INSERT INTO #TMPWHERE");
                sb.AppendLine(string.Format(" SELECT {0}, {1}, {2}, {3}, {4}", ToSqlNumber(item["Seq"]), ToSqlNumber(item["BILLIDKEY"]), ToSqlNumber(item["BILLENTRYID"]), ToSqlNumber(item["MATERIALID"]), ToSqlNumber(item["LotNo"])));
            }

            sb.AppendLine(InsertInto1);
            sb.AppendLine(" ,MAX(ISNULL(TSOEF.FPRICE, 0)) AS FCOSTPRICE");

            sb.AppendLine(" ,MAX(ISNULL(TSOEF.FAMOUNT, 0)) AS FCOSTAMOUNT");

            sb.AppendLine(InsertInto2);

            DataTable dt = DBUtils.ExecuteDataSet(ctx, sb.ToString()).Tables[0];

            return dt;
        }

        /// <summary>
        /// Returns, for each requested T_SCMS_DRB entry, the cost price and amount of the sales
        /// return entries that link back to it. Unlike the other price methods it does no splitting
        /// across rows and uses only #TMPWHERE.
        /// </summary>
        public DataTable GetSCMSPrice(Context ctx, DynamicObjectCollection objEntry, bool IsUseADDTION)
        {
            StringBuilder sb = new StringBuilder();

            // Only the key table is created here, since the result comes straight from the grouped
            // SELECT below.
            sb.AppendLine(@"CREATE TABLE #TMPWHERE
                            (
                                FSEQ INT,
                                BILLIDKEY  INT,
                                BILLENTRYID  INT,
                                FMATERIALID INT,
                                FLOT INT
                            ) ");

            foreach (var item in objEntry)
            {
                sb.AppendLine(" INSERT INTO #TMPWHERE");
                sb.AppendLine(string.Format(" SELECT {0}, {1}, {2}, {3}, {4}", ToSqlNumber(item["Seq"]), ToSqlNumber(item["BILLIDKEY"]), ToSqlNumber(item["BILLENTRYID"]), ToSqlNumber(item["MATERIALID"]), ToSqlNumber(item["LotNo"])));
            }

            sb.AppendLine(@"SELECT TSD.FID FID 
                                ,TSDE.FENTRYID FENTRYID
                                ,TSDE.FMATERIALID FMATERIALID
                                ,TSDE.FLOT FLOT
                                ,#TMPWHERE.FSEQ FSEQ");

            sb.AppendLine(@" ,MAX(ISNULL(TSREF.FCOSTPRICE, 0)) AS FCOSTPRICE 
                             ,MAX(ISNULL(TSREF.FCOSTAMOUNT, 0)) AS FCOSTAMOUNT ");

            // Return entries are found through the _LK rows whose source ids point to the DRB
            // entry. Entries with no linked return still appear, because of the LEFT JOINs, and
            // get 0 through ISNULL.
            sb.AppendLine(@"FROM T_SCMS_DRB TSD
                            LEFT JOIN T_SCMS_DRBETY TSDE ON TSD.FID = TSDE.FID
                            LEFT JOIN T_SAL_RETURNSTOCKENTRY_LK TSRELK ON TSDE.FENTRYID = TSRELK.FSID AND TSDE.FID = TSRELK.FSBILLID
                            LEFT JOIN T_SAL_RETURNSTOCKENTRY TSRE ON TSRE.FENTRYID = TSRELK.FENTRYID
                            LEFT JOIN T_SAL_RETURNSTOCKENTRY_F TSREF ON TSREF.FENTRYID = TSRE.FENTRYID
                            INNER JOIN #TMPWHERE ON #TMPWHERE.BILLIDKEY = TSD.FID AND #TMPWHERE.BILLENTRYID = TSDE.FENTRYID AND #TMPWHERE.FMATERIALID = TSDE.FMATERIALID AND #TMPWHERE.FLOT = TSDE.FLOT
                            GROUP BY TSD.FID,TSDE.FENTRYID,TSDE.FMATERIALID,TSDE.FLOT, #TMPWHERE.FSEQ ");

            DataTable dt = DBUtils.ExecuteDataSet(ctx, sb.ToString()).Tables[0];

            return dt;
        }

        /// <summary>
        /// Turns a value into an invariant-culture decimal literal, or NULL when the value is null
        /// or not a number. For example, "12.50" stays 12.50, "1,234" becomes 1234, and "abc"
        /// becomes NULL. Only digits, sign, point and grouping characters are accepted by
        /// NumberStyles.Number.
        /// </summary>
        private static string ToSqlNumber(object value)
        {
            decimal number;
            if (value != null && decimal.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out number))
            {
                return number.ToString(CultureInfo.InvariantCulture);
            }
            return "NULL";
        }

        /// <summary>
        /// Turns a comma list into plain long ids. Spaces and single quotes are trimmed from each
        /// part and parts that do not parse are dropped. For example, "'101', 102 ,abc" gives
        /// "101,102". A null or empty list comes back unchanged. A list with no valid id becomes
        /// "0", so callers still add a filter, on id 0, rather than dropping it.
        /// </summary>
        private static string ToSqlIdList(string idList)
        {
            if (string.IsNullOrEmpty(idList))
            {
                return idList;
            }
            List<string> ids = new List<string>();
            foreach (string part in idList.Split(','))
            {
                long id;
                if (long.TryParse(part.Trim().Trim('\''), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                {
                    ids.Add(id.ToString(CultureInfo.InvariantCulture));
                }
            }
            return ids.Count > 0 ? string.Join(",", ids) : "0";
        }

        /// <summary>
        /// Adds the CREATE statement for the sale work table to the batch list without running it;
        /// CreateTempTable runs the whole list. The columns match what CalBillFoodCost inserts, and
        /// FCHECKMARK starts at 0 until the user-defined updates set it.
        /// </summary>
        private void CreateTempFood(Context ctx, List<SqlObject> listSql, string tableName)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format(" CREATE TABLE {0} ", tableName));
            sb.AppendLine(" ( ");
            sb.AppendLine(" ORDERID INT NULL DEFAULT(0),                --POS订单ID");
            sb.AppendLine(" FSHOPID INT NULL DEFAULT(0),                --门店ID ");
            sb.AppendLine(" FACCYEAR VARCHAR(4) NULL DEFAULT(''),       --会计年度 ");
            sb.AppendLine(" FPERIOD VARCHAR(2) NULL DEFAULT(''),        --会计期间 ");
            sb.AppendLine(" FBEGINDATE DATETIME,                        --会计期间开始时间 ");
            sb.AppendLine(" FENDDATE DATETIME,                          --会计期间结束时间 ");
            sb.AppendLine(" DEPTID INT NULL DEFAULT(0),                 --部门 ");
            sb.AppendLine(" FOODID INT NULL DEFAULT(0),                 --食品ID ");
            sb.AppendLine(" FOODNAME NVARCHAR(100) NULL DEFAULT(''),    --食品名称 ");
            sb.AppendLine(" ISUSERDEFINE INT NULL DEFAULT(0),           --是否自定义 ");
            sb.AppendLine(" FEELID INT NULL DEFAULT(0),                 --口味 ");
            sb.AppendLine(" PRISE DECIMAL(23,10) NULL DEFAULT(0),       --单价 ");
            sb.AppendLine(" QTY DECIMAL(23,10) NULL DEFAULT(0),         --数量 ");
            sb.AppendLine(" AMT DECIMAL(23,10) NULL DEFAULT(0),         --金额 ");
            sb.AppendLine(" TOTALAMT DECIMAL(23,10) NULL DEFAULT(0),    --总金额 ");
            sb.AppendLine(" FSchemeDeductedAmt DECIMAL(23,10) NULL DEFAULT(0),    --分项折扣金额 ");
            sb.AppendLine(" DiscAmt DECIMAL(23,10) NULL DEFAULT(0),     --折扣金额 ");
            sb.AppendLine(" CANCELQTY DECIMAL(23,10) NULL DEFAULT(0),   --取消数量 ");
            sb.AppendLine(" FREEQTY DECIMAL(23,10) NULL DEFAULT(0),     --赠送数量 ");
            sb.AppendLine(" ISCANCELED INT NULL DEFAULT(0),             --是否取消 ");
            sb.AppendLine(" ISOUT INT NULL DEFAULT(0),                  --是否已出品 ");
            sb.AppendLine(" ORDERTIME DATETIME,                         --订单时间 ");
            sb.AppendLine(" FREECANCID INT NULL DEFAULT(0),             --赠送或取消 ");
            sb.AppendLine(" FCHECKMARK INT NULL DEFAULT(0)");
            sb.AppendLine(" ) ");
            listSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));
        }
        /// <summary>
        /// Adds the CREATE statement for the department usage work table. FPRICE and
        /// FTOTALCOSTAMOUNT are inserted as zero, and the price work table supplies real prices in
        /// UpdateFoodCost.
        /// </summary>
        private void CreateTempBillFoodDeptIO(Context ctx, List<SqlObject> listSql, string tableName)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format(" CREATE TABLE {0} ", tableName));
            sb.AppendLine(" ( ");
            sb.AppendLine(" FORGID INT NULL DEFAULT(0), ");
            sb.AppendLine(" FACCOUNTYEAR VARCHAR(4) NULL DEFAULT(''), ");
            sb.AppendLine(" FACCOUNTPERIOD VARCHAR(2) NULL DEFAULT(''), ");
            sb.AppendLine(" FBEGINDATE DATETIME, ");
            sb.AppendLine(" FENDDATE DATETIME, ");
            sb.AppendLine(" FDEPTID INT NULL DEFAULT(0), ");
            sb.AppendLine(" FMATERIALID INT NULL DEFAULT(0), ");
            sb.AppendLine(" FBASEUNITID INT NULL DEFAULT(0), ");
            sb.AppendLine(" FTOTALUSEQTY DECIMAL(23,10) NULL DEFAULT(0),");
            sb.AppendLine(" FPRICE DECIMAL(23,10) NULL DEFAULT(0),");
            sb.AppendLine(" FTOTALCOSTAMOUNT DECIMAL(23,10) NULL DEFAULT(0)");
            sb.AppendLine(" ) ");
            listSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));
        }
        /// <summary>
        /// Adds the CREATE statement for the average price work table. FYear and FPeriod are text
        /// columns that UpdateFoodCost compares with the result tables' year and period.
        /// </summary>
        private void CreateTempCOSTPRICE(Context ctx, List<SqlObject> listSql, string tableName)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format(" CREATE TABLE {0} ", tableName));
            sb.AppendLine(" ( ");
            sb.AppendLine(" FACCTSYSTEMID INT NULL DEFAULT(0), ");
            sb.AppendLine(" FFINORGID INT NULL DEFAULT(0), ");
            sb.AppendLine(" FACCTPOLICYID INT NULL DEFAULT(0), ");
            sb.AppendLine(" FYear VARCHAR(4) NULL DEFAULT(''), ");
            sb.AppendLine(" FPeriod VARCHAR(2) NULL DEFAULT(''), ");
            sb.AppendLine(" FSTOCKORGID INT NULL DEFAULT(0), ");
            sb.AppendLine(" FMATERIALID INT NULL DEFAULT(0), ");
            sb.AppendLine(" FStockId INT NULL DEFAULT(0), ");
            sb.AppendLine(" FDEPTID INT NULL DEFAULT(0), ");
            sb.AppendLine(" FAVGAcctgPrice DECIMAL(23,10) NULL DEFAULT(0)");
            sb.AppendLine(" ) ");
            listSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));
        }

        /// <summary>
        /// Adds the CREATE statement for the per-food cost sum table. HSGUID is VARCHAR(36), which
        /// fits the 36 characters of Guid.ToString() in its default format.
        /// </summary>
        private void CreateTempFOODCOST(Context ctx, List<SqlObject> listSql, string tableName)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format(" CREATE TABLE {0} ", tableName));
            sb.AppendLine(" ( ");
            sb.AppendLine(" FORGID INT NULL DEFAULT(0), ");
            sb.AppendLine(" FACCOUNTYEAR VARCHAR(4) NULL DEFAULT(''), ");
            sb.AppendLine(" FACCOUNTPERIOD VARCHAR(2) NULL DEFAULT(''), ");
            sb.AppendLine(" FDEPTID INT NULL DEFAULT(0), ");
            sb.AppendLine(" FFOODID INT NULL DEFAULT(0), ");
            sb.AppendLine(" FFEELID INT NULL DEFAULT(0), ");
            sb.AppendLine(" FCHECKMARK INT NULL DEFAULT(0), ");
            sb.AppendLine(" HSGUID VARCHAR(36) NULL DEFAULT(''), ");
            sb.AppendLine(" FSUMSTANDARDCOST DECIMAL(23,10) NULL DEFAULT(0),");
            sb.AppendLine(" FSUMACTUALCOST DECIMAL(23,10) NULL DEFAULT(0)");
            sb.AppendLine(" ) ");
            listSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));
        }
    }
}

/*
 * Builds one SQL batch that works out each store's cost per shop day and inserts it into the
 * report temp table with the flag 'C'. The batch first collects food lines from state-49 bills
 * that have a cashier, tagged with the accounting year and period of their shop day, into #TMPAAA.
 * It then keeps only the lines that have a stored cost row and puts them in #TMPOLDCOST. Lines
 * with a stored price of 0 are costed from their materials, the other lines use the stored price,
 * and both temp tables are dropped at the end. The batch and its parameters are added to the
 * caller's list as one SqlObject and are not run here.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Log;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Resource;
namespace IxbeNo.DE.App.Mobile.Core.BossRptDetail
{
    /// <summary>
    /// 手机端BOSS报表成本明细数据
    /// </summary>
    public class MobileCostRptDetail : AbstractBossGetData
    {
        public override void GetBillData(Context ctx, Dictionary<string, string> filter, List<SqlObject> listSqlObj)
        {
            base.GetBillData(ctx, filter, listSqlObj);

            IxbeNo.SCM.App.ServiceHelper.GetService<IDBService>();

            //界面条件处理
            GetRptDataSql(ctx, filter, listSqlObj);
        }

        /// <summary>
        /// 根据过滤条件,构建SQL并填充到temp表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="listSqlObj"></param>
        protected void GetRptDataSql(Context ctx, Dictionary<string, string> filter, List<SqlObject> listSqlObj)
        {
            //POS销售&小票支付
            StringBuilder sql = new StringBuilder();
            // Filled by BuildFilter and sent together with the batch, so every @ name used in the
            // SQL must be added to this list.
            List<SqlParam> paramList = new List<SqlParam>();
            sql.AppendLine(" SELECT PBF.ORDERID, PBF.FSHOPID, TORGL.FNAME AS FORGNAME, PB.SHOPDAY, ");
            sql.AppendLine(" TACE.FYEAR, TACE.FPERIOD, TDPT.FDEPTSTOCKID, BS.BILLSTATEID, BS.BILLAMT,");
            sql.AppendLine(" PBF.FOODID, PBF.FOODNAME, PBF.ISUSERDEFINE,");
            sql.AppendLine(" ISNULL(PBFF.FEELID,0) AS FEELID, ISNULL(PFL.FNAME,'') AS FFEELNAME,");
            sql.AppendLine(" PBF.QTY, PBF.CANCELQTY, PBF.FREEQTY, PBF.ISCANCELED, PC.ISOUT, PBF.ORDERTIME, PBF.FREECANCID");
            sql.AppendLine(" INTO #TMPAAA");
            sql.AppendLine(" FROM POS_BILL PB");
            // Because this is an inner join, only bills whose state row has BILLSTATE 49 and whose
            // CASHEMPID is set are kept.
            sql.AppendLine(" INNER JOIN POS_BILLSTATE BS ON PB.BILLSTATEID = BS.BILLSTATEID AND PB.FSHOPID = BS.FSHOPID  AND BS.BILLSTATE= 49 AND PB.CASHEMPID IS NOT NULL");
            // Kit lines marked 'X' and zero-quantity lines are excluded. A bill with no remaining
            // food line gets null food columns, and the inner join on PBF.FSHOPID further down
            // then removes it.
            sql.AppendLine(" LEFT JOIN POS_BILLFOOD PBF ON PBF.BILLID = PB.BILLID AND PBF.KITFLAG <> 'X' AND PBF.FSHOPID = PB.FSHOPID AND PBF.QTY <> 0");
            // A food line with several feel rows produces one row per feel, each carrying the
            // line's full QTY. A line of QTY 2 with two feels gives two rows of QTY 2.
            sql.AppendLine(" LEFT JOIN POS_BILLFOODFEEL PBFF ON PBF.ORDERID = PBFF.ORDERID AND PBF.FSHOPID = PBFF.FSHOPID");
            //账期
            sql.AppendLine(" --会计日历");
            // Joined on 1=1, so every line pairs with each distinct accounting system found. If
            // none is found, the inner join leaves no rows at all.
            sql.AppendLine(" INNER JOIN (SELECT DISTINCT FACCTSYSTEMID FROM T_BAS_SYSTEMPROFILE WHERE FCATEGORY ='hs' and FKEY ='IsEndInitial' and FVALUE = '1') TBSP ON 1=1 --AND TBSP.FORGID = PBF.FSHOPID");
            sql.AppendLine(" INNER JOIN T_ORG_ACCTSYSENTRY TACORG ON TACORG.FACCTSYSTEMID = TBSP.FACCTSYSTEMID");
            // Keeps a line only when its shop is a sub-organization of that accounting system's
            // entry.
            sql.AppendLine(" INNER JOIN T_ORG_ACCTSYSDETAIL TACORGE ON TACORG.FENTRYID = TACORGE.FENTRYID AND TACORGE.FSUBORGID = PBF.FSHOPID");
            sql.AppendLine(" INNER JOIN T_FA_ACCTPOLICY TFAP ON TACORG.FDEFACCTPOLICY = TFAP.FACCTPOLICYID");
            sql.AppendLine(" INNER JOIN T_BD_ACCOUNTCALENDAR TAC ON TFAP.FACCTCALENDARID = TAC.FID AND TAC.FDOCUMENTSTATUS = 'C' AND TAC.FFORBIDSTATUS = 'A'");
            // Compares against one day after FPERIODENDDATE with a strict less-than, so a SHOPDAY
            // at any time on the period's last day still falls in the period.
            sql.AppendLine(" INNER JOIN T_BD_ACCOUNTPERIOD TACE ON TACE.FID = TAC.FID AND PB.SHOPDAY >= TACE.FPERIODSTARTDATE AND PB.SHOPDAY < DATEADD(DD, 1, TACE.FPERIODENDDATE)");
            sql.AppendLine(" --组织");
            // Organization names come from FLOCALEID 2052 here, while the turnover query uses the
            // user's locale.
            sql.AppendLine(" LEFT JOIN T_ORG_Organizations_L TORGL ON PB.FSHOPID = TORGL.FORGID AND TORGL.FLOCALEID = 2052");
            sql.AppendLine(" --食品");
            sql.AppendLine(" LEFT JOIN POS_FoodDEF PFD ON PBF.FOODID = PFD.FOODID");
            sql.AppendLine(" --口味");
            sql.AppendLine(" LEFT JOIN POS_Feels_L PFL ON PBFF.FEELID = PFL.FID AND PFL.FLOCALEID = 2052");
            sql.AppendLine(" --食品类别");
            sql.AppendLine(" LEFT JOIN Pos_FoodKind PFK ON PFD.KINDNO = PFK.FID");
            sql.AppendLine(" --取消原因表");
            sql.AppendLine(" LEFT JOIN POS_Cause PC ON PBF.CauseID = PC.FID");
            sql.AppendLine(" --部门");
            sql.AppendLine(" LEFT JOIN T_BD_DEPARTMENT TDPT ON TDPT.FDEPTID=PFK.DEPTID");

            // WHERE 1=1 lets each filter clause, which starts with AND, be appended as it is. An
            // empty filter still leaves valid SQL.
            sql.AppendLine(" WHERE 1=1 --PBS.BILLSTATE = 49 AND PB.CASHEMPID IS NOT NULL ");
            //过滤条件
            sql.AppendLine(string.Format(" {0}",BuildFilter(filter, paramList)));


            //查询出旧的成本价以及基本数据
            sql.AppendLine(" SELECT TA.*, TBFC.FACTUALCOSTPRICE");
            // Matches the stored cost on shop, accounting year, period, food and feel, with a null
            // feel treated as 0 on both sides.
            sql.AppendLine(" INTO #TMPOLDCOST");
            sql.AppendLine(" FROM #TMPAAA TA");
            sql.AppendLine(" LEFT JOIN T_DEHS_BillFoodCost TBFC ON TA.FSHOPID = TBFC.FORGID AND TA.FYEAR = TBFC.FACCOUNTYEAR AND TA.FPERIOD = TBFC.FACCOUNTPERIOD");
            sql.AppendLine(" AND TA.FOODID = TBFC.FFOODID AND ISNULL(TA.FEELID,0) = ISNULL(TBFC.FFEELID,0)");
            // Keeps only lines that found a stored cost row, so lines without one add nothing to
            // either cost branch.
            sql.AppendLine(" WHERE TBFC.FORGID IS NOT NULL");
            sql.AppendLine(" ORDER BY TA.FSHOPID");

            // The SELECT that follows returns FSHOPDAY and AMT in the FBUSINESSDATE and FAMT
            // positions.
            sql.AppendLine(GetInsertStr());
            sql.AppendLine(" SELECT T.FORGID, T.FORGNAME, T.FSHOPDAY, SUM(FAMT) AS AMT, T.FTURNOVERORCOST");
            sql.AppendLine(" FROM");
            sql.AppendLine(" (");
            sql.AppendLine(" 	SELECT T1.FORGID, T1.FORGNAME, T1.FSHOPDAY,");
            // A missing quantity or reference price counts as 0, so that material adds nothing to
            // the sum.
            sql.AppendLine(" 	SUM(ISNULL(T1.FMATERIALQTY, 0) * ISNULL(T2.FREFCOSTPRICE, 0)) AS FAMT,");
            sql.AppendLine(" 	'C' AS FTURNOVERORCOST");
            sql.AppendLine(" 	FROM");
            sql.AppendLine(" 	(");
            sql.AppendLine(" 		SELECT TFOOD.FSHOPID AS FORGID, TFOOD.FORGNAME, TFOOD.FOODID AS FFOODID, TFOOD.FOODNAME AS FFOODNAME,");
            sql.AppendLine(" 		TFOOD.FDEPTSTOCKID,	TFOOD.FEELID AS FFEELID, TM.FMASTERID AS FMATERIALID, TFOOD.SHOPDAY AS FSHOPDAY,");
            // Turns food quantity into material quantity through the BOM. For example, 3 portions
            // with a BOM quantity of 0.2 give 0.6 of that material.
            sql.AppendLine(" 		TFOOD.FQTY * TBOM.FQTY AS FMATERIALQTY");
            sql.AppendLine(" 		FROM");
            sql.AppendLine(" 		(");
            sql.AppendLine(" 		SELECT FSHOPID, FORGNAME, FOODID, FOODNAME, FEELID, FDEPTSTOCKID, SHOPDAY, SUM(QTY) AS FQTY");
            sql.AppendLine(" 		FROM #TMPOLDCOST");
            // Only lines whose stored actual cost price is 0 are costed from materials in this
            // branch.
            sql.AppendLine(" 		WHERE FACTUALCOSTPRICE = 0");
            sql.AppendLine(" 		GROUP BY FSHOPID, FORGNAME, FOODID, FOODNAME, FEELID, FDEPTSTOCKID, SHOPDAY");
            sql.AppendLine(" 		) TFOOD");
            // The food definition must belong to the same use organization as the shop.
            sql.AppendLine(" 		LEFT JOIN POS_FoodDEF PF ON TFOOD.FOODID = PF.FOODID AND TFOOD.FSHOPID = PF.FUSEORGID");
            sql.AppendLine(" 		LEFT JOIN t_TALNOVEL_MaterialBOM TBOM ON PF.FOODID = TBOM.FOODID");
            sql.AppendLine(" 		LEFT JOIN T_BD_MATERIAL TM ON TBOM.FMATERIALID = TM.FMATERIALID");
            sql.AppendLine(" 		UNION ALL");
            sql.AppendLine(" 		SELECT TFOOD.FSHOPID AS FORGID, TFOOD.FORGNAME, TFOOD.FOODID AS FFOODID, TFOOD.FOODNAME AS FFOODNAME,");
            sql.AppendLine(" 		TFOOD.FDEPTSTOCKID,	TFOOD.FEELID AS FFEELID, TM.FMASTERID AS FMATERIALID, TFOOD.SHOPDAY AS FSHOPDAY,");
            // The second branch adds materials from the feel's entries, scaled by the same food
            // quantity.
            sql.AppendLine(" 		TFOOD.FQTY * PFFE.FQTY AS FMATERIALQTY");
            sql.AppendLine(" 		FROM");
            sql.AppendLine(" 		(");
            sql.AppendLine(" 		SELECT FSHOPID, FORGNAME, FOODID, FOODNAME, FEELID, FDEPTSTOCKID, SHOPDAY, SUM(QTY) AS FQTY");
            sql.AppendLine(" 		FROM #TMPOLDCOST");
            // Lines without a feel are left out, so only food with a feel adds feel materials.
            sql.AppendLine(" 		WHERE FACTUALCOSTPRICE = 0 AND FEELID <> 0");
            sql.AppendLine(" 		GROUP BY FSHOPID, FORGNAME, FOODID, FOODNAME, FEELID, FDEPTSTOCKID, SHOPDAY");
            sql.AppendLine(" 		) TFOOD");
            sql.AppendLine(" 		LEFT JOIN POS_Feels PFF ON ISNULL(TFOOD.FEELID,0) = ISNULL(PFF.FID,0) AND TFOOD.FSHOPID = PFF.FUSEORGID");
            sql.AppendLine(" 		LEFT JOIN T_TALNOVEL_FeelEntry PFFE ON PFF.FID = PFFE.FID");
            sql.AppendLine(" 		LEFT JOIN T_BD_MATERIAL TM ON PFFE.FMATERIALID = TM.FMATERIALID");
            sql.AppendLine(" 	) T1");
            sql.AppendLine(" 	LEFT JOIN");
            sql.AppendLine(" 	(");
            // This is a quantity-weighted average price per org, material and stock. For example,
            // 10@2 and 30@4 gives (20+120)/40 = 3.5. The FBASEQTY <> 0 filter drops zero rows, and
            // NULLIF yields no price when the kept quantities sum to zero.
            sql.AppendLine(" 		SELECT FSTOCKORGID, FMATERIALID, FSTOCKID, SUM(FDEPrice * FBASEQTY) / NULLIF(SUM(FBASEQTY), 0) AS FREFCOSTPRICE");
            sql.AppendLine(" 		FROM T_STK_INVENTORY");
            sql.AppendLine(" 		WHERE FBASEQTY <> 0");
            sql.AppendLine(" 		GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID");
            // The stock is matched to the department stock of the food's kind. When no inventory
            // row matches, the price is null and counts as 0 above.
            sql.AppendLine(" 	) T2 ON T1.FORGID = T2.FSTOCKORGID AND T1.FMATERIALID = T2.FMATERIALID AND T1.FDEPTSTOCKID = T2.FSTOCKID");
            sql.AppendLine(" 	GROUP BY T1.FORGID, T1.FORGNAME, T1.FSHOPDAY");
            sql.AppendLine(" 	UNION ALL");
            sql.AppendLine(" 	SELECT FSHOPID AS FORGID, FORGNAME, SHOPDAY AS FSHOPDAY,");
            // Rows with a stored price of 0 add 0 here, so each line's cost comes from only one of
            // the two branches. For example, QTY 4 at 1.5 gives 6 here, while a line priced 0 is
            // costed through its materials.
            sql.AppendLine(" 	SUM(ISNULL(QTY,0) * ISNULL(FACTUALCOSTPRICE,0)) AS FAMT,");
            sql.AppendLine(" 	'C' AS FTURNOVERORCOST");
            sql.AppendLine(" 	FROM #TMPOLDCOST");
            sql.AppendLine(" 	GROUP BY FSHOPID, FORGNAME, SHOPDAY");
            sql.AppendLine(" ) T");
            // Adds the material-based and stored-price amounts into one cost row per organization,
            // name and shop day.
            sql.AppendLine(" GROUP BY T.FORGID, T.FORGNAME, T.FSHOPDAY, T.FTURNOVERORCOST");
            // SELECT INTO fails if the table already exists, so dropping both tables here lets the
            // batch run again in the same session.
            sql.AppendLine(" DROP TABLE #TMPAAA");
            sql.AppendLine(" DROP TABLE #TMPOLDCOST");

            listSqlObj.Add(new SqlObject(sql.ToString(), paramList));
        }

        /// <summary>
        /// 1、获取查询条件
        /// </summary>
        /// <param name="dyFilter"></param>
        /// <param name="paramList"></param>
        /// <returns></returns>
        private String BuildFilter(Dictionary<string, string> dyFilter, List<SqlParam> paramList)
        {
            // The dictionary must hold FOrgID, FBDate and FEDate with non-null values: the indexer
            // throws on a missing key and Length throws on null. A null dictionary adds no
            // condition.
            StringBuilder sbInfo = new StringBuilder();

            if (dyFilter != null)
            {
                if (dyFilter["FOrgID"].Length > 0)
                {
                    // The FOrgID value is matched as a substring of the organization name, not
                    // compared as an id.
                    sbInfo.AppendLine(" AND TORGL.FNAME LIKE '%' + @FOrgName + '%'");
                    paramList.Add(new SqlParam("@FOrgName", KDDbType.String, dyFilter["FOrgID"].ToString()));
                }
                if (dyFilter["FBDate"].Length > 0)
                {
                    // Together with FEDate this forms a half-open range: the begin date is
                    // included and the end date is excluded.
                    sbInfo.AppendLine(" AND PB.SHOPDAY >= @FBDate");
                    paramList.Add(new SqlParam("@FBDate", KDDbType.String, dyFilter["FBDate"].ToString()));
                }
                if (dyFilter["FEDate"].Length > 0)
                {
                    sbInfo.AppendLine(" AND PB.SHOPDAY < @FEDate");
                    paramList.Add(new SqlParam("@FEDate", KDDbType.String, dyFilter["FEDate"].ToString()));
                }
            }

            return sbInfo.ToString();
        }
    }
}

/*
 * Builds and runs SQL Server queries for a food-material request service. One method lists every
 * calendar day in a range and marks whether audited end-of-day POS sales bills exist for it. The
 * other forecasts quantity and amount per organization, department, food and request date: it
 * averages sales over a list of sales days, then scales them against custom per-ten-thousand usage
 * settings. When a reference organization is given, both methods read that organization's sales
 * bills instead of the selected organizations' own. The helpers ReturnKSQLStr and
 * ReturnKSQLBillShopDay build the lists that are spliced into IN clauses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CentralDistribution.Contracts;

namespace IxbeNo.DE.CentralDistribution.App.Core
{
    /// <summary>
    /// 申请食品原料管理服务
    /// </summary>
    public partial class UnitsApplyGoodsService : IUnitsApplyGoodsService
    {
        /// <summary>
        /// 按日获取营业情况
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="StartTime">经营日开始日期</param>
        /// <param name="EndTime">经营日结束日期</param>
        /// <param name="ReferOrgObj">参照组织</param>
        /// <param name="Organization">组织</param>
        /// <param name="DepartMent">核算部门</param>
        /// <returns>每日营业情况</returns>
        public DataTable GetBillShopDay(Context ctx, DateTime StartTime, DateTime EndTime, DynamicObject ReferOrgObj, DynamicObjectCollection Organization, DynamicObjectCollection DepartMent)
        { 
            DataTable database = new DataTable();
            string ReferOrg = string.Empty;
            // With no reference organization the selected organizations filter the bills.
            // Otherwise the single reference Id is wrapped in parentheses so it can be used the
            // same way after IN.
            if (ReferOrgObj == null)
            {
                ReferOrg = ReturnKSQLStr(Organization, "Organization_Id");
            }
            else
            {
                ReferOrg = "(" + ReferOrgObj["Id"] + ")";
            }
            System.Text.StringBuilder sf = new System.Text.StringBuilder();
            // Only the SQL Server dialect is built; on any other database type the empty table
            // created above is returned.
            if (ctx.DatabaseType == Kingdee.BOS.DatabaseType.MS_SQL_Server)
            {
                sf.AppendLine("/*dialect*/  ");
                // The recursive CTE starts at StartTime and adds one day while the date is before
                // EndTime, so it yields each day up to and including EndTime. If StartTime is
                // after EndTime, it yields the start date alone.
                sf.AppendLine(" WITH tmp AS ");
                sf.AppendLine(" ( ");
                sf.AppendLine("     SELECT CONVERT(DATE, '" + StartTime.ToShortDateString() + "') FDATE ");
                sf.AppendLine("     UNION All");
                sf.AppendLine("     SELECT DateAdd(day,1,FDATE) FROM tmp WHERE FDATE < '" + EndTime.ToShortDateString() + "' ");
                sf.AppendLine(" ) ");
                // SHOPMONTH is the year followed by 年 and the month number followed by 月. CONVERT
                // to varchar leaves no leading zero on the month.
                sf.AppendLine(" select (CONVERT (varchar,DATEPART(YEAR,FDATE)) +'年' +CONVERT (varchar,DATEPART(MONTH,FDATE))+'月') as SHOPMONTH , ");
                // DATENAME returns weekday names in the server's language; English names map to
                // Chinese labels and any other value passes through unchanged.
                sf.AppendLine(" case DATENAME(dw,FDATE) when 'Sunday' then '星期天' when 'Monday' then '星期一' when 'Tuesday' then  '星期二'  when 'Wednesday' then '星期三' ");
                sf.AppendLine(" when 'Thursday' then '星期四' when 'Friday' then '星期五' when 'Saturday' then '星期六' ELSE DATENAME(dw,FDATE) END AS SHOPWEEKEN,");
                sf.AppendLine(" Convert(varchar(100),FDATE,23) as FDATE, B.SHOPDATE, ");
                // FIsOpen is 有 when the left join found a qualifying sales date for that day and 无
                // when it did not.
                sf.AppendLine(" (CASE WHEN B.SHOPDATE IS NULL THEN '无' ");
                sf.AppendLine(" else '有' end ) as FIsOpen");
                sf.AppendLine(" from tmp C  ");
                sf.AppendLine(" left join (  ");
                // DISTINCT keeps one row per business date, so a day with several qualifying bills
                // still joins only once and no calendar day is repeated.
                sf.AppendLine("         SELECT distinct PB.FBUSINESSDATE as SHOPDATE FROM T_TALNOVEL_POSSalesBill PB  ");
                sf.AppendLine(" 	    WHERE PB.FDOCUMENTSTATUS = 'C' AND PB.FBUSINESSDATE BETWEEN '" + StartTime.ToShortDateString() + "' AND '" + EndTime.ToShortDateString() + "' ");
                // An empty organization list adds no organization filter, so bills from every
                // organization count.
                if (ReferOrg != "")
                {
                    sf.AppendLine("  AND PB.FORGID IN " + ReferOrg);
                }
                sf.AppendLine("  AND  FISENDDAY = 1   )B on B.SHOPDATE = C.FDATE ");
                // MAXRECURSION 0 lifts SQL Server's default limit of 100 recursion levels, which a
                // range longer than about a hundred days would otherwise exceed.
                sf.AppendLine(" OPTION(MAXRECURSION 0)  ");
                database = DBUtils.ExecuteDataSet(ctx, sf.ToString()).Tables[0];
            }

            return database;
        }
        /// <summary>
        /// 获取报货中的食材组
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="BillShopDay"></param>
        /// <param name="ReferOrgObj"></param>
        /// <param name="Organization"></param>
        /// <param name="DepartMent"></param>
        /// <param name="applyDate"></param>
        /// <param name="applyDays"></param>
        /// <param name="foodFilter"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetBillFoodGroupBy(Context ctx, List<string> BillShopDay, DynamicObject ReferOrgObj, DynamicObjectCollection Organization, DynamicObjectCollection DepartMent, DateTime applyDate, int applyDays, List<string> foodFilter)
        {
            // With no sales days there is nothing to average, so null is returned rather than an
            // empty collection; callers must check for it.
            if (BillShopDay.Count == 0)
            {
                return null;
            }
            bool isReferOrg = (ReferOrgObj == null ? false : true);
            string BillShopDays = ReturnKSQLBillShopDay(BillShopDay);
            string organization = ReturnKSQLStr(Organization, "Organization_Id");
            string departMent = ReturnKSQLStr(DepartMent, "DepartMent_Id");
            // Used as the divisor in TSB, so the totals become per-day averages: with 3 sales days
            // and a summed quantity of 30, QTY is 10.
            int BillShopDayCount = BillShopDay.Count;
            string foodFilters = string.Empty;
            if (foodFilter.Count > 0)
            {
                // The filter fragments are joined with AND and their field names are renamed to
                // the PFD and PFD_L aliases, which both sales subqueries below join.
                foodFilters = " AND " + string.Join(" AND ", foodFilter).Replace("FFoodNumber", "PFD.FNumber").Replace("FFoodName", "PFD_L.FName");
            }
            System.Text.StringBuilder database = new StringBuilder();
            database.AppendFormat("/*dialect*/WITH T AS (");
            database.Append("SELECT @ApplyDate applyDate ");
            // T holds applyDays rows starting at @ApplyDate: with applyDays 3 they are @ApplyDate,
            // +1 and +2 days. Any value of 1 or less leaves only @ApplyDate.
            for(var i = 1; i < applyDays; i++)
            {
                database.AppendFormat("UNION SELECT DATEADD(dd, {0}, @ApplyDate) ",i);
            }
            #region sql
            // TCWB keeps one custom usage row per organization, food and request date, preferring
            // the largest store (null treated as 0). An entry is used when none of its sub-entries
            // has a nonzero store, or when the sub-entry's store equals the using organization.
            // TCWA sums usage times price per organization and date.
            database.AppendFormat(@"),
            TCWB AS(
            SELECT applyDate,FUSEORGID,FFOODID,FWYUSAGE,FPRICE,KINDNO
            FROM (SELECT T.applyDate,t0.FUSEORGID,t1.FFOODID,t1.FWYUSAGE,PFD.FPRICE,PFD.KINDNO,ROW_NUMBER()over(partition by t0.FUSEORGID,t1.FFOODID,T.applyDate order by ISNULL(t2.FSTORE,0) DESC) num
                FROM T_SCMS_CustWYUsage t0
                INNER JOIN T_SCMS_CustWYUsageEntry t1 ON t0.FID = t1.FID 
                LEFT JOIN T_SCMS_CustWYUsageSubEntry t2 ON t1.FENTRYID = t2.FENTRYID
                INNER JOIN T ON T.applyDate >= t1.FEFFECTIVEDATE AND T.applyDate <= t1.FEXPIRYDATE
                INNER JOIN POS_FoodDEF PFD ON PFD.FOODID = t1.FFOODID AND PFD.FDOCUMENTSTATUS = 'C' AND PFD.FFORBIDSTATUS = 'A' AND PFD.FISNEEDESTIMATE='0'
                WHERE t0.FUSEORGID in {0} AND t0.FDOCUMENTSTATUS = 'C' AND t0.FFORBIDSTATUS = 'A' 
                AND (NOT EXISTS(SELECT 1 FROM T_SCMS_CustWYUsageSubEntry t3 
                WHERE t3.FEntryID = t1.FEntryID AND (t3.FSTORE IS NOT NULL AND t3.FSTORE <> 0))
                OR t2.FSTORE = t0.FUSEORGID)) ST where num = 1),
            --自定义万元销量预估占用万元用量金额
            TCWA AS(
             SELECT FUSEORGID,applyDate,SUM(FWYUSAGE * FPRICE) totalWyDayAmount
                FROM TCWB 
                GROUP BY FUSEORGID,applyDate),      
            --历史食品销售数量，金额
            TSB AS ( 
             SELECT FORGID,FDEPTID,FOODID,
             SUM(B.QTY)/@BillShopDayCount AS QTY,
             SUM(B.AMOUNT)/@BillShopDayCount AS AMT 
             From (", organization);
            #endregion

            // Without a reference organization, each selected organization's own bills are read,
            // and bills whose FBILLMARK is not 'A' count negatively.
            if (!isReferOrg)
            {
                #region sql
                database.AppendLine(string.Format(@"SELECT TDP.FORGID,TDP.FDEPTID,TDPE.FFOODID AS FOODID,
                 CASE WHEN TDP.FBILLMARK = 'A' THEN TDPE.FQTY ELSE -TDPE.FQTY END QTY,
	             CASE WHEN TDP.FBILLMARK = 'A' THEN TDPE.FAMOUNT ELSE -TDPE.FAMOUNT END AMOUNT 
                 FROM T_TALNOVEL_POSSalesBill TDP 
                 INNER JOIN T_TALNOVEL_POSSalesBillEntry TDPE ON TDPE.FID = TDP.FID 
                 INNER JOIN POS_FOODDEF PFD ON PFD.FOODID = TDPE.FFOODID  AND PFD.FISNEEDESTIMATE='0'
                 INNER JOIN POS_FOODDEF_L PFD_L ON PFD_L.FOODID = TDPE.FFOODID  
                 WHERE TDP.FISENDDAY = 1 AND TDP.FDOCUMENTSTATUS = 'C' {0}
                 AND TDP.FBUSINESSDATE in {1}
                 --AND PFD.FDOCUMENTSTATUS='C' AND PFD.FFORBIDSTATUS='A' 
                 AND TDP.FORGID IN {2} ",foodFilters, BillShopDays, organization));
                // The department filter is appended only when the department list is not empty.
                if (departMent != "")
                {
                    database.AppendLine(" AND FDEPTID IN " + departMent);
                }
                #endregion
            }
            else
            {
                #region sql
                // With a reference organization, its bills are mapped through FMASTERID onto the
                // matching food definitions of each selected organization. The department comes
                // from that food's kind, so one store's sales are projected onto every selected
                // organization.
                database.AppendLine(string.Format(@"SELECT PFD.FUSEORGID AS FORGID,PFK.DEPTID AS FDEPTID,PFD.FOODID,
                 CASE WHEN TDP.FBILLMARK = 'A' THEN TDPE.FQTY ELSE -TDPE.FQTY END QTY,
	             CASE WHEN TDP.FBILLMARK = 'A' THEN TDPE.FAMOUNT ELSE -TDPE.FAMOUNT END AMOUNT 
                 FROM T_TALNOVEL_POSSalesBill TDP 
                 INNER JOIN T_TALNOVEL_POSSalesBillEntry TDPE ON TDPE.FID = TDP.FID 
                 INNER JOIN POS_FOODDEF PFDF ON PFDF.FOODID = TDPE.FFOODID 
                 INNER JOIN POS_FOODDEF PFD ON PFD.FMASTERID = PFDF.FMASTERID AND PFD.FUSEORGID in {2} AND PFD.FISNEEDESTIMATE='0'
                 INNER JOIN POS_FOODDEF_L PFD_L ON PFD_L.FOODID = PFD.FOODID 
                 INNER JOIN Pos_FoodKind PFK ON PFK.FID = PFD.KINDNO
                 WHERE TDP.FISENDDAY = 1 AND TDP.FDOCUMENTSTATUS = 'C' {0}
                 AND TDP.FBUSINESSDATE in {1} 
                 --AND PFD.FDOCUMENTSTATUS='C' AND PFD.FFORBIDSTATUS='A' AND PFDF.FDOCUMENTSTATUS='C' AND PFDF.FFORBIDSTATUS='A' 
                 AND TDP.FORGID = {3} ",foodFilters, BillShopDays, organization, Convert.ToInt32(ReferOrgObj["Id"])));
                #endregion
            }
            #region sql
            // HAVING drops foods whose net quantity is zero or negative. TSBV repeats each
            // remaining food for every request date, except foods with custom usage on that date.
            // The first output part rescales them: for reference 20000, custom 1000 per
            // ten-thousand (2000) and valid 15000, the factor is 18000/15000 = 1.2, so QTY 10
            // becomes 12. Custom rows give FWYUSAGE × reference / 10000; rows with sysOrCust 2
            // show history for custom foods, for comparison.
            database.AppendLine(string.Format(@") B  
             GROUP BY FORGID,FDEPTID,FOODID 
             HAVING SUM(B.QTY) > 0), 
            --食品万元销量及门预估营业额数据，剔除掉存在自定义万元销量的食品，和未审核或已禁用食品
            TSBV AS(
            SELECT FORGID,FDEPTID,TSB.FOODID,QTY,AMT,applyDate
              FROM TSB
              INNER JOIN T ON 1 = 1
              INNER JOIN POS_FOODDEF PFD ON PFD.FOODID = TSB.FOODID AND PFD.FDOCUMENTSTATUS='C' AND PFD.FFORBIDSTATUS='A'
              WHERE NOT EXISTS(SELECT 1 FROM TCWB WHERE applyDate = T.applyDate AND FFOODID = TSB.FOODID)),
            --参考历史数据预估金额
            TSBA AS(
            SELECT FORGID,ISNULL(SUM(AMT),0) totalReferAmount
                FROM TSB
                GROUP BY FORGID
            ),            
            --剔除掉无效食品后，预估金额
            TSBVA AS(
            SELECT FORGID,applyDate,SUM(AMT) validEstimateAmount 
                FROM TSBV
                GROUP BY FORGID,applyDate)
            --食品万元销量剔除掉存在自定义万元销量和非有效食品后，预估数量和金额
            SELECT 0 sysOrCust,TSBV.FORGID,TSBV.FDEPTID,TSBV.applyDate,TSBV.FOODID,
                SUM(((totalReferAmount - ISNULL(totalWyDayAmount,0)* totalReferAmount / 10000)/validEstimateAmount) * QTY) QTY,
                SUM(((totalReferAmount - ISNULL(totalWyDayAmount,0)* totalReferAmount / 10000)/validEstimateAmount) * AMT) AMT
                FROM TSBV
                LEFT JOIN TCWA ON TCWA.FUSEORGID = TSBV.FORGID AND TCWA.applyDate = TSBV.applyDate
                LEFT JOIN TSBA ON TSBA.FORGID = TSBV.FORGID
                LEFT JOIN TSBVA ON TSBVA.FORGID = TSBV.FORGID AND TSBVA.applyDate = TSBV.applyDate
                INNER JOIN POS_FOODDEF PFD ON PFD.FOODID = TSBV.FOODID AND PFD.FDocumentStatus = 'C' AND PFD.FForbidStatus = 'A' 
                INNER JOIN POS_FOODDEF_L PFD_L ON PFD_L.FOODID = PFD.FOODID 
                GROUP BY TSBV.FORGID,TSBV.FDEPTID,TSBV.applyDate,TSBV.FOODID
             --自定义万元销量预估数量和金额
             UNION ALL SELECT 1 sysOrCust,TCWB.FUSEORGID,PFK.DEPTID,TCWB.applyDate,TCWB.FFOODID,TCWB.FWYUSAGE * totalReferAmount / 10000,TCWB.FWYUSAGE * totalReferAmount * TCWB.FPRICE / 10000
                FROM TCWB
                LEFT JOIN TSBA ON TSBA.FORGID = TCWB.FUSEORGID
                LEFT JOIN Pos_FoodKind PFK ON PFK.FID = TCWB.KindNo
             --食品万元销量中存在自定义万元销的食品，预估数量和金额，供对比
              UNION ALL SELECT 2,TSB.FORGID,0,applyDate,FOODID,SUM(QTY),SUM(AMT)
                FROM TSB 
                INNER JOIN T ON 1 = 1 
                WHERE EXISTS(SELECT 1 FROM TCWB WHERE FFOODID = TSB.FOODID)
                GROUP BY TSB.FORGID,FOODID,applyDate
                ORDER BY FORGID,FDEPTID,FOODID ;"));
            #endregion
            // Both values are bound as parameters: @BillShopDayCount feeds the averaging and
            // @ApplyDate seeds the request-date CTE.
            List<SqlParam> sqlParam = new List<SqlParam>();
            sqlParam.Add(new SqlParam("@BillShopDayCount", Kingdee.BOS.KDDbType.Int32, BillShopDayCount));
            sqlParam.Add(new SqlParam("@ApplyDate", Kingdee.BOS.KDDbType.DateTime, applyDate));
            try
            {
                return DBUtils.ExecuteDynamicObject(ctx, database.ToString(), null, null, CommandType.Text, sqlParam.ToArray());
            }
            catch (Exception ex)
            {
                // Callers receive a new exception whose message is a Chinese prefix followed by
                // the database error text.
                throw new Exception(string.Format("获取历史食品销量出错，请确认！\r\n {0}", ex.Message));
            }
        }
    }
}

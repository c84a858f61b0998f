/*
 * Reads and writes estimate-ordering data through Kingdee BOS DBUtils, using SQL that it builds as
 * text and runs against estimate, inventory, turnover, food and event tables. It fills current
 * stock into the entries of an estimate bill, and works out how many order days follow a date from
 * the org's order schedule. Most read methods take an applyDate and applyDays and cover the
 * inclusive window from applyDate to applyDate plus applyDays minus one. Several of them pick the
 * latest approved turnover bill dated on or before applyDate. UpdateEstAmtByBigData sets the
 * FFoundBigData flag that ExistNotFoundBigDataEstAmt counts, and estimate batches are looked up or
 * deleted by ESTIMATEBATCHID.
 */
namespace IxbeNo.DE.CentralDistribution.App.Core
{
    using Kingdee.BOS;
    using Kingdee.BOS.App.Data;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Util;
    using IxbeNo.DE.CentralDistribution.Contracts;
    using IxbeNo.DE.Common;
    using IxbeNo.DE.Common.BusinessEntity.SCMS;
    using IxbeNo.DE.Contracts;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;

    public partial class UnitsApplyGoodsService : IUnitsApplyGoodsService
    {
        /// <summary>
		/// 设置即时库存量
		/// </summary>
		/// <param name="ctx"></param>
		private void SetInvSotckBaseQty(Context ctx, long FrequireOrgId, long FrequireDptId, string FID, string sDeptCheckBox)
        {
            string strSql = "";
            //是否按部门统计
            if (StringUtils.EqualsIgnoreCase(sDeptCheckBox, "true"))
            {
                // Department mode also joins the department whose stock is the inventory row's
                // stock in the same org, and filters on FDEPTID equal to the given department. The
                // MERGE sums positive base quantities per material where the org is both stock org
                // and owner. It writes FInvStockQty only on entries of bill FID whose material
                // matches. Entries with no matching stock keep their old value, because there is
                // no WHEN NOT MATCHED branch.
                strSql = string.Format(
                    @" MERGE INTO  T_DE_EstimateGoodsEntry TDEE
                USING (SELECT TBM.FMATERIALID,SUM(FBASEQTY) AS FBASEQTY  from T_STK_INVENTORY TSI 
                 LEFT JOIN T_BD_DEPARTMENT TBD ON TBD.FUSEORGID = FSTOCKORGID AND  TSI.FSTOCKID = TBD.FDEPTSTOCKID 
                 INNER JOIN T_BD_MATERIAL TBM ON TBM.FUSEORGID = FSTOCKORGID AND TBM.FMASTERID = TSI.FMATERIALID AND TBM.FFORBIDSTATUS = 'A' AND TBM.FDOCUMENTSTATUS = 'C'
                 WHERE FBASEQTY > 0 AND FSTOCKORGID = {0} AND FOWNERID = {0} AND FSTOCKSTATUSID = 10000 AND FDEPTID = {1} 
                 GROUP BY TBM.FMATERIALID) T
                 ON (TDEE.FMATERIALID = T.FMATERIALID AND fid = @FID) 
                 WHEN MATCHED THEN
                 UPDATE SET FInvStockQty = T.FBASEQTY; ",
                    FrequireOrgId,
                    FrequireDptId);
            }
            else

            {
                // Without department mode the same sum covers all of the org's stock in that stock
                // status, so entries get org-wide quantities.
                strSql = string.Format(
                @" MERGE INTO  T_DE_EstimateGoodsEntry TDEE
                USING (SELECT TBM.FMATERIALID,SUM(FBASEQTY) AS FBASEQTY  from T_STK_INVENTORY TSI 
                INNER JOIN T_BD_MATERIAL TBM ON TBM.FUSEORGID = FSTOCKORGID AND TBM.FMASTERID = TSI.FMATERIALID AND TBM.FFORBIDSTATUS = 'A' AND TBM.FDOCUMENTSTATUS = 'C'
                 WHERE FBASEQTY > 0 AND FSTOCKORGID = {0} AND FOWNERID = {0} AND FSTOCKSTATUSID = 10000  
                 GROUP BY TBM.FMATERIALID) T
                 ON (TDEE.FMATERIALID = T.FMATERIALID AND fid = @FID) 
                 WHEN MATCHED THEN
                 UPDATE SET FInvStockQty = T.FBASEQTY; ",
                    FrequireOrgId
                );
            }

            // Only FID is bound as a parameter; the org and department ids are longs formatted
            // straight into the SQL text.
            List<SqlParam> para = new List<SqlParam>()
            {
                new SqlParam("@FID",KDDbType.String,FID)
            };
            DBUtils.Execute(ctx, strSql, para);

        }

        //获取当前日期后的有效下单天数
        public int GetWyEstimateApplyDay(Context ctx, long orgId, System.DateTime applyDate)
        {
            //默认1天
            int applyDays = 1;
            // Fetches at most the first two scheduled order dates on or after applyDate for the
            // org, in ascending order.
            string getOrderDateSql = $@"SELECT TOP 2 FDATE
            FROM T_CD_OrderScheduling
            WHERE FORGID = {orgId} AND FDATE >= '{applyDate}'
            --AND FDISTRIBUTEORGID = (SELECT FDISTRIBUTEORGID FROM T_CD_OrderScheduling WHERE FORGID = {orgId} AND FDATE = '{applyDate}')
            ORDER BY FDATE";
            DynamicObjectCollection orderDateCollection = DBUtils.ExecuteDynamicObject(ctx, getOrderDateSql);

            // With fewer than two scheduled dates the default of 1 day is returned unchanged.
            if (orderDateCollection.Count == 2)
            {
                //区间为下两个下单日期
                System.DateTime beforeDate = orderDateCollection.First().GetDynamicValue<System.DateTime>("FDATE");
                System.DateTime afterDate = orderDateCollection.Last().GetDynamicValue<System.DateTime>("FDATE");
                // If applyDate is before the first scheduled date, the result is the gap to that
                // date. For example, applyDate on the 3rd with scheduled dates on the 5th and 8th
                // gives 2. afterDate is moved to the 5th so that the month-end check below uses
                // it.
                if (applyDate < beforeDate)
                {
                    applyDays = beforeDate.Subtract(applyDate).Days;
                    afterDate = beforeDate;
                }
                else
                {
                    // Here applyDate equals the first scheduled date, so the span runs to the next
                    // one: the 5th and the 8th give 3. TimeSpan.Days drops any partial day.
                    applyDays = afterDate.Subtract(beforeDate).Days;
                }
                //参数是否顺延
                ICommonService commonService = IxbeNo.DE.Contracts.ServiceFactory.GetLocalService<ICommonService>();
                // Reads the FIsPostPone system parameter for the org and compares its text to
                // "true" without regard to case.
                string registerParam = commonService.GetSystemProfile(ctx, orgId, "DE_CD_SystemParameter", "FIsPostPone", false).ToString();
                if (StringUtils.EqualsIgnoreCase(registerParam, "true"))
                {
                    // startDate is the first day of afterDate's month and endDate its last day.
                    // For afterDate on 29 April, endDate is 30 April.
                    System.DateTime startDate = afterDate.AddDays(1 - afterDate.Day);
                    System.DateTime endDate = startDate.AddMonths(1).AddDays(-1);
                    // One day is added only when afterDate falls on the day before the month's
                    // last day, as in the 29 April example.
                    if (afterDate.AddDays(1) == endDate)
                    {
                        applyDays++;
                    }
                }



            }

            return applyDays;
        }

        //获取预估万元销量数据
        public DynamicObjectCollection GetWyEstimateAmount(Context ctx, long orgId, System.DateTime applyDate, int applyDays)
        {
            // Returns reference days, estimate date and amount for each entry in the window of the
            // latest approved, uncancelled data-source-1 turnover bill. Dates only appear if a
            // food dosage row exists for the same org, date and data source. The NOT EXISTS drops
            // any bill when another bill of the org, of any status, is dated after it but not
            // after applyDate.
            string getWyEstimateAmountSql = $@"/*dialect*/
            SELECT TDE.FREFERDAYS,TDEE.FESTIMATEDATE,TDEE.FESTIMATEAMOUNT
            FROM T_DE_EstimateTurnover TDE
            INNER JOIN T_DE_EstimateTurnoverEntry TDEE ON TDEE.FID = TDE.FID 
            INNER JOIN T_DE_FoodWyDosage TDF ON TDF.FCALCULATEDATE = TDEE.FESTIMATEDATE AND TDF.FORGID = TDE.FORGID AND TDF.FDATASOURCE = 1
            WHERE TDE.FORGID = @OrgId AND TDE.FDATASOURCE = 1 AND TDE.FBillStatus = 'C' AND TDE.FCANCELSTATUS = 'A' 
            AND TDE.FDATE <= @Date AND FESTIMATEDATE >= @Date AND FESTIMATEDATE <= @ToDate
            AND NOT EXISTS(SELECT 1 FROM T_DE_EstimateTurnover WHERE FORGID = @OrgId AND FDATE <= @Date AND FDATE > TDE.FDATE ) 
            ORDER BY TDEE.FESTIMATEDATE;";

            List<SqlParam> para = new List<SqlParam>()
            {
                new SqlParam("@OrgId",KDDbType.Int64,orgId),
                new SqlParam("@Date",KDDbType.DateTime,applyDate),
                new SqlParam("@ToDate",KDDbType.DateTime,applyDate.AddDays(applyDays-1))
            };
            DynamicObjectCollection wyEstimateDayCollection = DBUtils.ExecuteDynamicObject(ctx, getWyEstimateAmountSql, null, null, CommandType.Text, para.ToArray());

            return wyEstimateDayCollection;


        }
        //获取预估食品数量和金额
        public DynamicObjectCollection GetWyEstimateFood(Context ctx, long orgId, long applyOrg, List<string> foodFilter, System.DateTime applyDate, int applyDays)
        {
            // Each filter fragment is joined with AND, and the FFoodNumber and FFoodName columns
            // are renamed to the PFD and PFD_L aliases used in TSWB. The result is only appended
            // when the list is non-empty. A null list makes string.Join throw.
            string filterStr = " AND " + string.Join(" AND ", foodFilter)
                .Replace("FFoodNumber", "PFD.FNumber")
                .Replace("FFoodName", "PFD_L.FName");

            StringBuilder sbSql = new StringBuilder();
            // CTE T lists every date in the window. The loop adds offsets 1 to applyDays minus 1,
            // so applyDays 3 yields applyDate, +1 and +2. applyDays of 1 or less yields only
            // applyDate.
            sbSql.AppendFormat(@"/*dialect*/WITH T AS (");
            sbSql.Append(@"SELECT @Date applyDate ");

            for (int i = 1; i < applyDays; i++)
            {

                sbSql.AppendFormat("UNION SELECT DATEADD(dd, {0}, @Date) ", i);
            }
            // TCWB keeps custom usage rows valid on each date. An entry passes if it has no
            // sub-entry with a nonzero store, or if its sub-entry store is the applying org.
            // ROW_NUMBER keeps one row per food and date, ranking a row bound to that org ahead of
            // general rows. TCWD totals usage times price per date. TSW repeats the latest-bill
            // selection with dosage entries.
            sbSql.Append($@"),
            --自定义万元销量中取优先级高(优先指定门店的数据，其次适用所有的)的数据
            TCWB AS(
            SELECT applyDate,FFOODID,FWYUSAGE,FPRICE,KINDNO
            FROM (SELECT T.applyDate,t1.FFOODID,t1.FWYUSAGE,PFD.FPRICE,PFD.KINDNO,ROW_NUMBER()over(partition by FFOODID,applyDate order by ISNULL(t2.FSTORE,0) DESC) num
                FROM T_SCMS_CustWYUsage t0
                INNER JOIN T_SCMS_CustWYUsageEntry t1 ON t0.FID = t1.FID 
                LEFT JOIN T_SCMS_CustWYUsageSubEntry t2 ON t1.FENTRYID = t2.FENTRYID
                INNER JOIN T ON T.applyDate >= t1.FEFFECTIVEDATE AND T.applyDate <= t1.FEXPIRYDATE
                INNER JOIN POS_FoodDEF PFD ON PFD.FOODID = t1.FFOODID AND PFD.FDOCUMENTSTATUS = 'C' AND PFD.FFORBIDSTATUS = 'A' AND PFD.FISNEEDESTIMATE='0'
                WHERE t0.FUSEORGID = @ApplyOrgId AND t0.FDOCUMENTSTATUS = 'C' AND t0.FFORBIDSTATUS = 'A' 
                AND (NOT EXISTS(SELECT 1 FROM T_SCMS_CustWYUsageSubEntry t3 
                WHERE t3.FEntryID = t1.FEntryID AND (t3.FSTORE IS NOT NULL AND t3.FSTORE <> 0))
                OR t2.FSTORE = t0.FUSEORGID)) ST where num = 1),
            --自定义万元销量预估占用万元用量金额
            TCWD AS(
             SELECT applyDate,SUM(FWYUSAGE * FPRICE) totalWyDayAmount
                FROM TCWB 
                GROUP BY applyDate),
            --自定义万元销量预估数据
            T_CustWy AS(
             SELECT TCWB.applyDate,TCWB.FFOODID,TCWB.FWYUSAGE,TCWB.FPRICE,KINDNO,totalWyDayAmount
                from TCWB
                INNER JOIN TCWD ON TCWD.applyDate = TCWB.applyDate),
            --食品万元销量及门预估营业额数据
            TSW AS(
            SELECT TDF.FID,TDEE.FESTIMATEDATE,TDEE.FREFERAMOUNT,TDEE.FESTIMATEAMOUNT,FDEPARTMENTID,TDFE.FFOODID,FWYQTY,TDFE.FAMOUNT 
                FROM T_DE_EstimateTurnover TDE
                INNER JOIN T_DE_EstimateTurnoverEntry TDEE ON TDEE.FID = TDE.FID 
                INNER JOIN T_DE_FoodWyDosage TDF ON TDF.FCALCULATEDATE = TDEE.FESTIMATEDATE AND TDF.FORGID = TDE.FORGID AND TDF.FDATASOURCE = 1
                INNER JOIN T_DE_FoodWyDosageEntry TDFE ON TDFE.FID = TDF.FID
                INNER JOIN POS_FoodDEF PFD ON PFD.FOODID = TDFE.FFOODID AND PFD.FDOCUMENTSTATUS = 'C' AND PFD.FFORBIDSTATUS = 'A' AND PFD.FISNEEDESTIMATE='0'
                WHERE TDE.FORGID = @OrgId AND TDE.FDATASOURCE = 1 AND TDE.FBillStatus = 'C' AND TDE.FCANCELSTATUS = 'A' 
                AND TDE.FDATE <= @Date AND FESTIMATEDATE >= @Date AND FESTIMATEDATE <= @ToDate
                AND NOT EXISTS(SELECT 1 FROM T_DE_EstimateTurnover WHERE FORGID = @OrgId AND FDATE <= @Date AND FDATE > TDE.FDATE)),
            --食品万元销量及门预估营业额数据，剔除掉存在自定义万元销量的食品，且转换为要货组织食品部门
            TSWB AS( ");
            // When the applying org is the estimating org, TSW rows are kept as they are, except
            // food-date pairs that already have a custom usage row. PFD and PFD_L are joined so
            // that the filter aliases resolve.
            if (applyOrg == orgId)
            {
                sbSql.Append(@$"SELECT TSW.FID,TSW.FESTIMATEDATE,TSW.FREFERAMOUNT,TSW.FESTIMATEAMOUNT,TSW.FDEPARTMENTID,TSW.FFOODID,TSW.FWYQTY,TSW.FAMOUNT
                FROM TSW
                INNER JOIN POS_FOODDEF PFD ON PFD.FOODID = TSW.FFOODID  
                INNER JOIN POS_FOODDEF_L PFD_L ON PFD_L.FOODID = PFD.FOODID
                WHERE NOT EXISTS(SELECT 1 FROM TCWB WHERE applyDate = TSW.FESTIMATEDATE AND FFOODID = TSW.FFOODID)");
            }
            else
            {
                // For another applying org, each food is mapped to that org's food with the same
                // master id. Its department comes from the mapped food's kind, and the
                // custom-usage exclusion is checked against the mapped food id.
                sbSql.Append(@$"SELECT TSW.FID,TSW.FESTIMATEDATE,TSW.FREFERAMOUNT,TSW.FESTIMATEAMOUNT,PFK.DEPTID FDEPARTMENTID,PFD.FOODID FFOODID,TSW.FWYQTY,TSW.FAMOUNT 
                FROM TSW
                INNER JOIN POS_FOODDEF PFDF ON PFDF.FOODID = TSW.FFOODID
                INNER JOIN POS_FOODDEF PFD ON PFD.FMASTERID = PFDF.FMASTERID AND PFD.FDocumentStatus = 'C' AND PFD.FForbidStatus = 'A' AND PFD.FUSEORGID = @ApplyOrgId
                INNER JOIN POS_FOODDEF_L PFD_L ON PFD_L.FOODID = PFD.FOODID 
                LEFT JOIN Pos_FoodKind PFK ON PFK.FID = PFD.KindNo
                WHERE NOT EXISTS(SELECT 1 FROM TCWB WHERE applyDate = TSW.FESTIMATEDATE AND FFOODID = PFD.FOODID)");
            }
            // The filter sits inside TSWB, so foods it removes are also left out of
            // validEstimateAmount below.
            if (foodFilter.Count > 0)
            {
                sbSql.AppendFormat("{0} ", filterStr);
            }
            // validEstimateAmount is the FAMOUNT total of the surviving foods per dosage bill.
            // Then factor = (estimate − customTotal × estimate / 10000) / validEstimateAmount.
            // Take estimate 20000, customTotal 1000 and valid 6000: the factor is 18000 / 6000 =
            // 3. FWYQTY 5 then gives QTY 3 × 5 × 2 = 30, and FAMOUNT 100 gives AMT 300.
            sbSql.Append(@$"),
             T_SysWy AS(
              SELECT FESTIMATEDATE,FREFERAMOUNT,FESTIMATEAMOUNT,validEstimateAmount,FDEPARTMENTID,FFOODID,FWYQTY,FAMOUNT 
                FROM TSWB
                INNER JOIN (SELECT FID,SUM(FAMOUNT) validEstimateAmount --剔除掉无效食品后，预估金额
                FROM TSWB 
                GROUP BY FID) ST ON ST.FID = TSWB.FID)
            --食品万元销量剔除掉存在自定义万元销量和非有效食品后，预估数量和金额
             SELECT 0 sysOrCust,T_SysWy.FDEPARTMENTID as FDEPTID,T_SysWy.FESTIMATEDATE,T_SysWy.FFOODID FOODID,
                SUM(((FESTIMATEAMOUNT - ISNULL(TCWD.totalWyDayAmount,0) * FESTIMATEAMOUNT / 10000)/validEstimateAmount) * T_SysWy.FWYQTY * FESTIMATEAMOUNT/ 10000) QTY,
                SUM(((FESTIMATEAMOUNT - ISNULL(TCWD.totalWyDayAmount,0) * FESTIMATEAMOUNT / 10000)/validEstimateAmount) * T_SysWy.FAMOUNT) AMT
                FROM T_SysWy
                LEFT JOIN TCWD ON TCWD.applyDate = T_SysWy.FESTIMATEDATE ");
            // Rows flagged 0 are summed per department, date and food.
            sbSql.Append("GROUP BY T_SysWy.FDEPARTMENTID,T_SysWy.FESTIMATEDATE,T_SysWy.FFOODID ");
            // Rows flagged 1 come from custom usage. Quantity is usage × estimate / 10000 and
            // amount is usage × price × estimate / 10000, with the department taken from the food
            // kind. Custom rows only appear on dates that have an estimate amount in TSW.
            sbSql.Append($@"UNION ALL SELECT 1 sysOrCust,PFK.DEPTID,T_CustWy.applyDate,T_CustWy.FFOODID,T_CustWy.FWYUSAGE * ST.FESTIMATEAMOUNT / 10000,T_CustWy.FWYUSAGE * T_CustWy.FPRICE * ST.FESTIMATEAMOUNT / 10000
                FROM T_CustWy
                INNER JOIN (SELECT DISTINCT FESTIMATEDATE,FESTIMATEAMOUNT FROM TSW) ST ON ST.FESTIMATEDATE = T_CustWy.applyDate
                LEFT JOIN Pos_FoodKind PFK ON PFK.FID = T_CustWy.KindNo ");
            // Rows flagged 2 return the raw TSW quantity and amount, with department 0, for
            // food-date pairs that custom usage displaced.
            sbSql.Append($@"UNION ALL SELECT 2,0,FESTIMATEDATE,FFOODID,FWYQTY,FAMOUNT
	        FROM TSW 
	        WHERE EXISTS(SELECT 1 FROM TCWB WHERE applyDate = TSW.FESTIMATEDATE AND FFOODID = TSW.FFOODID) ");
            // The ORDER BY uses the column names from the first SELECT: FDEPTID, FESTIMATEDATE and
            // FOODID.
            sbSql.Append("ORDER BY FDEPTID,FESTIMATEDATE,FOODID ;");

            List<SqlParam> para = new List<SqlParam>()
            {
                new SqlParam("@OrgId",KDDbType.Int64,orgId),
                new SqlParam("@ApplyOrgId",KDDbType.Int64,applyOrg),
                new SqlParam("@Date",KDDbType.DateTime,applyDate),
                new SqlParam("@ToDate",KDDbType.DateTime,applyDate.AddDays(applyDays-1))
            };

            DynamicObjectCollection wyEstimateFoodCollection = DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString(), null, null, CommandType.Text, para.ToArray());
            if (wyEstimateFoodCollection.Count == 0)
            {
                // An empty result comes back as null rather than an empty collection.
                return null;
            }

            return wyEstimateFoodCollection;
        }

        /// <summary>
		/// 获取宴席预估物料数量
		/// </summary>
		public DynamicObjectCollection GetFeastOrderFoodQty(Context ctx, List<long> estimateFidList, System.DateTime applyDate, int applyDays)
        {
            // Plan dates are clamped into the window. For a 10th–12th window, the 8th becomes the
            // 10th and the 15th becomes the 12th. Grouping uses the raw FDate, so several output
            // rows can share one clamped date.
            string sql = $@"SELECT FDOCUMENTTYPE,FENTITYDEPARTMENT FDEPTID,CASE WHEN FDate < @Date THEN @Date WHEN FDate > @ToDate THEN @ToDate ELSE FDate END FESTIMATEDATE,FFOODID FOODID,SUM(FESTIMATESALEQTY) QTY,SUM(FESTIMATESALEAMT) AMT
                from T_DE_EstimateFoodSalePlan TDEP 
                INNER JOIN T_DE_EstimateFoodSalePlanEntry TDEPE ON TDEPE.FID = TDEP.FID
                WHERE TDEP.FID in ({string.Join(",", estimateFidList)}) 
                GROUP BY FDOCUMENTTYPE,FENTITYDEPARTMENT,FDate,FFOODID
                ORDER BY FDOCUMENTTYPE,FENTITYDEPARTMENT,FDate,FFOODID ;";

            List<SqlParam> para = new List<SqlParam>()
            {
                new SqlParam("@Date",KDDbType.DateTime,applyDate),
                new SqlParam("@ToDate",KDDbType.DateTime,applyDate.AddDays(applyDays-1))
            };

            DynamicObjectCollection feastEstimateFoodCollection = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, para.ToArray());
            if (feastEstimateFoodCollection.Count == 0)
            {
                // As in GetWyEstimateFood, no rows means null is returned.
                return null;
            }

            return feastEstimateFoodCollection;


        }



        /// <summary>
		/// 获取大数据预估金额是否已经回写
		/// </summary>
		public bool ExistNotFoundBigDataEstAmt(Context ctx, long orgId, System.DateTime applyDate, int applyDays)
        {
            bool existNotFound = false;
            // Counts entries in the window of the latest turnover bill, selected as in
            // GetWyEstimateAmount but without the dosage join, whose FFoundBigData is 1.
            string findNotFoundSql = $@"/*dialect*/SELECT COUNT(*) FROM 
            (SELECT FFoundBigData
            FROM T_DE_EstimateTurnover TDE
            INNER JOIN T_DE_EstimateTurnoverEntry TDEE ON TDEE.FID = TDE.FID 
            WHERE TDE.FORGID = @OrgId AND TDE.FDATASOURCE = 1 AND TDE.FBillStatus = 'C' AND TDE.FCANCELSTATUS = 'A' 
            AND TDE.FDATE <= @Date AND FESTIMATEDATE >= @Date AND FESTIMATEDATE <= @ToDate
            AND NOT EXISTS(SELECT 1 FROM T_DE_EstimateTurnover WHERE FORGID = @OrgId AND FDATE <= @Date AND FDATE > TDE.FDATE )) T
            WHERE FFoundBigData = 1";

            List<SqlParam> para = new List<SqlParam>()
            {
                new SqlParam("@OrgId",KDDbType.Int64,orgId),
                new SqlParam("@Date",KDDbType.DateTime,applyDate),
                new SqlParam("@ToDate",KDDbType.DateTime,applyDate.AddDays(applyDays-1))
            };
            int countNum = DBUtils.ExecuteScalar<int>(ctx, findNotFoundSql, 0, para.ToArray());
            // Any single flagged entry makes the result true.
            if (countNum > 0)
            {
                existNotFound = true;
            }
            return existNotFound;
        }

        //更新大数据预估金额
        public void UpdateEstAmtByBigData(Context ctx, long orgId, List<EstimateSalesItem> bigDataEstimateSalesResponse)
        {
            StringBuilder sbSql = new StringBuilder();
            List<SqlParam> para = new List<SqlParam>();
            int index = 0;
            // Each item becomes one "union all SELECT" row with its own numbered parameters. The
            // date is bound as the string produced by Convert.ToString.
            foreach (var item in bigDataEstimateSalesResponse)
            {
                string dateName = "@EstimateDate" + index;
                string amountName = "@Amount" + index;
                sbSql.Append($@"union all SELECT {dateName} estimateDate, {amountName} amount ");
                para.Add(new SqlParam(dateName, KDDbType.String, Convert.ToString(item.Date)));
                para.Add(new SqlParam(amountName, KDDbType.Decimal, Convert.ToDecimal(item.Amount)));
                index++;
            }

            // An empty list returns before any SQL is built.
            if (sbSql.Length == 0)
            {
                return;
            }

            // Substring(9) removes the leading "union all" of the first row, so the CTE starts
            // with SELECT. The update covers entries of any approved, uncancelled data-source-1
            // bill of the org, not only the latest one. Only entries still flagged 0 on a matching
            // date are changed, and setting the flag to 1 stops them being overwritten later.
            string updateEstAmtSql = $@"/*dialect*/WITH ST AS({sbSql.ToString().Substring(9)})
                UPDATE TDEE
                SET FESTIMATEAMOUNT = ST.amount,FFoundBigData = 1 
                FROM T_DE_EstimateTurnover TDE,T_DE_EstimateTurnoverEntry TDEE,ST
                WHERE TDE.FDATASOURCE = 1 AND TDE.FBILLSTATUS = 'C' AND TDE.FCANCELSTATUS = 'A' AND TDE.FORGID = {orgId} AND TDE.FID = TDEE.FID 
                AND TDEE.FFoundBigData = 0 AND TDEE.FESTIMATEDATE = ST.estimateDate;";
            DBUtils.Execute(ctx, updateEstAmtSql, para);

        }

        //查询宴席套餐明细日期和食品
        public DynamicObjectCollection GetFoodMuti(Context ctx, List<long> lstEntryId)
        {
            // Returns distinct pairs of entry id and food from the activity food detail rows of
            // the given entries.
            string getMutiFoodSql = $@"SELECT distinct TDMD.FEntryID,TDMD.FFOODID FOODID    
                FROM T_TALNOVEL_MAFoodDetail TDMD
                --INNER JOIN T_TALNOVEL_MarketingActivityEntry TDME ON TDME.FEntryID = TDMD.FEntryID                
                WHERE TDMD.FEntryID IN ({string.Join(",", lstEntryId)}) ";
            return DBUtils.ExecuteDynamicObject(ctx, getMutiFoodSql);

        }

        //获取预估影响的活动事件或特殊属性事件
        public DynamicObjectCollection GetFoodInfluence(Context ctx, long orgId, System.DateTime applyDate, int applyDays, bool incloudFood = true)
        {
            StringBuilder sbSql = new StringBuilder();
            // CTE T lists the window dates as string literals formatted from DateTime, one per
            // day, in the same way as the loop in GetWyEstimateFood.
            sbSql.AppendFormat(@"/*dialect*/WITH T AS (SELECT '{0}' EstimateDate ", applyDate);
            for (int i = 1; i < applyDays; i++)
            {
                sbSql.AppendFormat("UNION ALL SELECT '{0}' ", applyDate.AddDays(i));

            }
            // Each event or activity entry yields one row per window date it covers. Type A rows
            // are special events, with their two lookup factors and names concatenated and fixed
            // fallback strings where a lookup is missing. Type B rows are activities of active
            // type '2' with row status 'A'.
            sbSql.AppendFormat($@") 
           SELECT T.EstimateDate,TDSE.FENTRYID,FSENAME,FEFFECTVALUE,'A' FDataType,FBEGINDATE,FENDDATE,FNatureCompute,
            ISNULL(TSE.BIGDATAFACTOR,'666') + ISNULL(TSE2.BIGDATAFACTOR, '666') SPECIALTYPE,
            TBAEL.FDATAVALUE + '/' + ISNULL(TBAEL2.FDATAVALUE,'Nu') EVENTNAME
            FROM T_TALNOVEL_SpecialEventManage TDS
            INNER JOIN T_TALNOVEL_SpecialEventManageEntry TDSE ON TDSE.FID = TDS.FID 
            INNER JOIN T ON FBEGINDATE <= T.EstimateDate AND FENDDATE >= T.EstimateDate
            LEFT JOIN T_DE_SpecialEvent TSE ON TSE.FSPECIALTYPE = TDSE.FSETYPE
            LEFT JOIN T_DE_SpecialEvent TSE2 ON TSE2.FSPECIALTYPE = TDSE.FDETAILTYPE
            LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L TBAEL ON TBAEL.FENTRYID = TDSE.FSETYPE
            LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L TBAEL2 ON TBAEL2.FENTRYID = TDSE.FDETAILTYPE
            WHERE FUSEORGID = @USEORGID AND FDocumentStatus = 'C' AND FForbidStatus = 'A' 
           UNION ALL SELECT T.EstimateDate,FENTRYID,FACTIVENAME,FEFFECTVALUE,'B' FDataType,FBEGINDATE,FENDDATE,FNatureCompute,'Nu','Nu'
            FROM T_TALNOVEL_MarketingActivity TDM
            INNER JOIN T_TALNOVEL_MarketingActivityEntry TDME ON TDME.FID = TDM.FID AND FROWSTATUS = 'A' AND FActiveType = '2'
            INNER JOIN T ON FBEGINDATE <= T.EstimateDate AND FENDDATE >= T.EstimateDate
            --AND NOT EXISTS(SELECT 1 FROM T_TALNOVEL_MAFoodDetail WHERE FENTRYID = TDME.FENTRYID )
            WHERE FUSEORGID = @USEORGID AND FDocumentStatus = 'C' AND FForbidStatus = 'A'");
            // When incloudFood is true, type C rows add type '1' activities that have food detail
            // rows, the same detail table that GetFoodMuti reads.
            if (incloudFood)
            {
                sbSql.AppendFormat($@"
                UNION ALL SELECT T.EstimateDate,FENTRYID,FACTIVENAME,FEFFECTVALUE,'C' FDataType,FBEGINDATE,FENDDATE,FNatureCompute,'Nu','Nu'
                FROM T_TALNOVEL_MarketingActivity TDM
                INNER JOIN T_TALNOVEL_MarketingActivityEntry TDME ON TDME.FID = TDM.FID AND FROWSTATUS = 'A' AND FActiveType = '1'
                INNER JOIN T ON FBEGINDATE <= T.EstimateDate AND FENDDATE >= T.EstimateDate
                AND EXISTS(SELECT 1 FROM T_TALNOVEL_MAFoodDetail WHERE FENTRYID = TDME.FENTRYID )
                WHERE FUSEORGID = @USEORGID AND FDocumentStatus = 'C' AND FForbidStatus = 'A' ");
            }
            // Rows are ordered by date and then by entry id across all the unioned types.
            sbSql.AppendFormat($@" ORDER BY T.EstimateDate,FENTRYID ");

            List<SqlParam> para = new List<SqlParam>()
            {
                new SqlParam("@USEORGID",KDDbType.Int64,orgId)
            };

            DynamicObjectCollection foodInLuenceCollection = DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString(), null, null, CommandType.Text, para.ToArray());
            return foodInLuenceCollection;
        }

        //获取预估记录的FID
        public DataTable GetFIDListByGUID(Context ctx, string GUIDStr)
        {

            DataTable dt = new DataTable();
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine("select FID from T_DE_EstimateGoods where ESTIMATEBATCHID = @GUIDStr");
            List<SqlParam> para = new List<SqlParam>()
            {
                new SqlParam("@GUIDStr",KDDbType.String,GUIDStr)
            };
            // Returns the first table, which holds every bill FID in the given estimate batch.
            dt = DBUtils.ExecuteDataSet(ctx, sbSql.ToString(), para).Tables[0];
            return dt;

        }
        /// <summary>
        /// Deletes a batch only when none of its headers has FBILLSTATUS 'C', and returns whether
        /// the delete ran.
        /// </summary>
        public bool CancelGetMaterialGroupBy(Context ctx, string GUIDStr)
        {
            bool isDeleted = false;
            string sql = " where ESTIMATEBATCHID = @GUIDStr ";
            string getsql = $"select count(1) from T_DE_EstimateGoods {sql} and FBILLSTATUS = 'C';";

            List<SqlParam> para = new List<SqlParam>()
            {
                new SqlParam("@GUIDStr",KDDbType.String,GUIDStr)
            };
            int count = DBUtils.ExecuteScalar<int>(ctx, getsql, 0, para.ToArray());

            if (count == 0)
            {
                // The same ESTIMATEBATCHID filter is applied to both the header table and the
                // entry table.
                getsql = $"DELETE T_DE_EstimateGoods {sql}; DELETE T_DE_EstimateGoodsEntry {sql};";
                isDeleted = true;
            }
            // Runs either the two deletes or, when approved headers exist, the count query again
            // with no further effect.
            DBUtils.Execute(ctx, getsql, para);
            return isDeleted;
        }
    }
}

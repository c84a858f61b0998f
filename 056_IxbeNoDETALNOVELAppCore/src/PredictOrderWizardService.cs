/*
 * Builds and runs one SQL Server query that turns a prediction scheme's historical sales into a
 * per-material daily quantity, optionally adding an increase or reduction from selected rate
 * bills, and deletes a generated prediction bill by id. GetPredictInfo reads the algorithm and
 * merge rule from the scheme object and picks the grouping column. It then assembles common table
 * expressions for the reference dates, splices in the per-algorithm union from GetRefData, and
 * takes the window start from GetStartRefDate before executing. The SQL fragments share the SumId
 * alias and the expression names TRef, TRefC and TRate, so the three builders must stay in step.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Common;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;
using IxbeNo.DE.TALNOVEL.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// Holds no fields; each call builds its SQL from its arguments alone.
    /// </summary>
    public class PredictOrderWizardService : IPredictOrderWizardService
    {
        /// <summary>
        /// Returns one row per grouping value, material master, base unit and stock unit. BASEQTY
        /// is the average daily quantity over the reference window, and IncreaseBaseQty is that
        /// average scaled by the summed rates. An empty increaseIdList yields IncreaseBaseQty 0 and
        /// leaves out the TT and TRate expressions entirely.
        /// </summary>
        public DynamicObjectCollection GetPredictInfo(Context ctx, DynamicObject predictShcemeDyObj, List<string> increaseIdList, int PredictDays)
        {
            // Both settings read as 0 when the field is absent, and the ints are cast straight to
            // the enums, so a merge rule matching no named case falls to the org-level default
            // branch.
            var predictAlgorithm = (Arithmetic)CommonExpand.GetDynamicValue<int>(predictShcemeDyObj, "PredictAlgorithm", 0);
            var estimateSumType = (EstimateSumType)CommonExpand.GetDynamicValue<int>(predictShcemeDyObj, "MergeRule", 0);
            var groupId = string.Empty;
            var increaseGroupId = string.Empty;
            // Three fragments travel together. groupId selects the grouping column aliased SumId
            // inside the reference union, increaseGroupId joins TRate on that same column, and
            // mgroupId re-selects SumId in the outer query. For SumAll all three are empty, so
            // rows collapse to one per material and unit across every organisation.
            var mgroupId = "ST.SumId,";
            switch (estimateSumType)
            {
                case EstimateSumType.Area:
                    groupId = "TOOS.FAREAID SumId,";
                    increaseGroupId = "TRate.FAREAID = ST.SumId AND";
                    break;
                case EstimateSumType.Brand:
                    groupId = "TOOS.FBrandID SumId,";
                    increaseGroupId = "TRate.FBrandID = ST.SumId AND";
                    break;
                case EstimateSumType.ChannelType:
                    groupId = "TOOS.FServiceProviderId SumId,";
                    increaseGroupId = "TRate.FServiceProviderId = ST.SumId AND";
                    break;
                case EstimateSumType.SumAll:
                    mgroupId = string.Empty;
                    break;
                default:
                    groupId = "TOO.FORGID SumId,";
                    increaseGroupId = "TRate.FORGID = ST.SumId AND";
                    break;
            }
            var sqlBuilder = new StringBuilder();
            // TBT is a recursive series of days from @StartRefDate through @ToDay - 1. TRef
            // expands each approved, unforbidden new-org parameter of the scheme's orgs into one
            // row per reference org and day up to the parameter's FDate. For example, a window
            // starting two days before a parameter's FDate, with two reference orgs, gives six
            // TRef rows. TRefC counts the distinct reference orgs per org, and that count later
            // divides their pooled sales.
            sqlBuilder.AppendFormat(@"--参考数据时间范围
                WITH TBT AS (SELECT @StartRefDate fdate 
	                UNION ALL SELECT DateAdd(day,1,fdate) FROM TBT WHERE fdate < @ToDay - 1),
                --新网点参考辅助数据                
                TRef AS(
	                SELECT TDPO.FORGID,TDNE.FREFERORGID,TBT.fdate,TDN.FRATE
	                FROM t_talnovel_PredictSchemeOrgid TDPO 
	                INNER JOIN T_TALNOVEL_NewOrgidParam TDN ON TDN.FDOCUMENTSTATUS = 'C' AND TDN.FFORBIDSTATUS = 'A' AND TDN.FORGID = TDPO.FORGID AND TDN.FDate >= @StartRefDate
	                INNER JOIN T_TALNOVEL_NewOrgidParamEntry TDNE ON TDNE.FID = TDN.FID
	                INNER JOIN TBT ON TBT.fdate <= TDN.FDate
	                WHERE TDPO.FID = @Fid 
                ),
                TRefC AS(
	                SELECT FORGID,COUNT(DISTINCT FREFERORGID) RefOrgNum FROM TRef GROUP BY FORGID
                ) ");

            // The two openings of the outer SELECT differ only in how IncreaseBaseQty is produced
            // and in whether TT and TRate are declared first.
            if (increaseIdList.Count == 0)
            {
                // BASEQTY divides the summed reference quantity by the window length in days and
                // rounds to the base unit's FPRECISION; e.g. 124 units over a 14-day window gives
                // 8.857, shown as 8.86 at precision 2.
                sqlBuilder.AppendFormat(@" SELECT {0}ST.FMASTERID,ST.FBASEUNITID,FSTOREUNITID,TBM.FNumber,TBM.FDOCUMENTSTATUS,TBM.FFORBIDSTATUS,
                ROUND(SUM(BASEQTY)/ DATEDIFF(dd,@StartRefDate, @ToDay), FPRECISION) BASEQTY,0 IncreaseBaseQty
                FROM( ", mgroupId);
            }
            else
            {
                // TT lists each future day from @ToDay + 1 to @ToDay + @ApplyDays. TRate adds
                // FAddReduceRate once for every such day inside a bill line's FDateFrom..FDATETO
                // range, per material master and grouping column. For example, a rate of 5
                // covering 3 days of the horizon contributes 15, so IncreaseBaseQty becomes the
                // daily average times 0.15. Argument {1} strips the alias prefix and SumId from
                // groupId, so TRate groups on the bare column name.
                sqlBuilder.AppendFormat(@"--增量辅助数据
                ,TT AS (SELECT DateAdd(day,1,@ToDay) fdate 
	                UNION ALL SELECT DateAdd(day,1,fdate) FROM TT WHERE fdate < DateAdd(day,@ApplyDays,@ToDay)),
                TRate AS (SELECT {1}TBM.FMASTERID, SUM(FAddReduceRate) TotalRate
	                FROM t_talnovel_AddReduceRate TDA 
	                INNER JOIN t_talnovel_AddReduceRateEntry TDAE ON TDAE.FID = TDA.FID 
                    INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TDAE.FMaterialID
	                INNER JOIN TT ON TT.fdate BETWEEN FDateFrom AND FDATETO
	                WHERE TDA.FDOCUMENTSTATUS = 'C' AND TDA.FFORBIDSTATUS = 'A'
	                AND TDA.FID IN ({0})
	                GROUP BY {1}TBM.FMASTERID) 
                SELECT {2}ST.FMASTERID,ST.FBASEUNITID,FSTOREUNITID,TBM.FNumber,TBM.FDOCUMENTSTATUS,TBM.FFORBIDSTATUS,
                    ROUND(SUM(BASEQTY)/ DATEDIFF(dd,@StartRefDate, @ToDay), FPRECISION) BASEQTY,
                    ROUND(SUM(BASEQTY) * ISNULL(TRate.TotalRate/100, 0) / DATEDIFF(dd,@StartRefDate, @ToDay), FPRECISION) IncreaseBaseQty
                FROM( ", string.Join(",", increaseIdList.Select((id, index) => "@IncreaseId" + index)), groupId.Replace("TOO.", "").Replace("TOOS.", "").Replace("SumId", ""), mgroupId);
            }

            // GetRefData supplies the body of the derived table ST: a union of own-org and new-org
            // reference quantities, already weighted for the chosen algorithm.
            sqlBuilder.Append(GetRefData(predictAlgorithm, groupId));

            if (increaseIdList.Count == 0)
            {
                // The four union parts are summed here per group, material and unit. The material
                // stock row provides the stock unit, and the unit row provides FPRECISION for
                // rounding.
                sqlBuilder.AppendFormat(@") ST
                    INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = ST.FMASTERID
                    INNER JOIN T_BD_MATERIALSTOCK TBMS ON TBMS.FMATERIALID = ST.FMASTERID
                    INNER JOIN T_bd_unit TBU ON TBU.FUnitId = ST.FBASEUNITID
                    GROUP BY {0}ST.FMASTERID,FBASEUNITID,FSTOREUNITID,FPRECISION,TBM.FNumber,TBM.FDOCUMENTSTATUS,TBM.FFORBIDSTATUS ", mgroupId);
            }
            else
            {
                // TRate is left-joined, so materials with no matching rate keep their BASEQTY and
                // get IncreaseBaseQty 0 through the ISNULL. TRate.TotalRate is in the GROUP BY
                // because it is used outside an aggregate.
                sqlBuilder.AppendFormat(@") ST
                    LEFT JOIN TRate ON {0} TRate.FMASTERID = ST.FMASTERID 
                    INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = ST.FMASTERID
                    INNER JOIN T_BD_MATERIALSTOCK TBMS ON TBMS.FMATERIALID = ST.FMASTERID
                    INNER JOIN T_bd_unit TBU ON TBU.FUnitId = ST.FBASEUNITID
                    GROUP BY {1}ST.FMASTERID,FBASEUNITID,FSTOREUNITID,TRate.TotalRate,FPRECISION,TBM.FNumber,TBM.FDOCUMENTSTATUS,TBM.FFORBIDSTATUS ", increaseGroupId, mgroupId);
            }
            // Without this, both recursive date expressions stop at SQL Server's default limit of
            // 100 recursions, and the query fails for windows or horizons longer than that.
            sqlBuilder.Append("OPTION(MAXRECURSION 0);");

            var fid = CommonExpand.GetDynamicValue<long>(predictShcemeDyObj, "Id", 0);
            // Round-tripping through the short date string leaves today's date with a zero time
            // part, so the day boundaries in the SQL fall at midnight.
            var toDay = Convert.ToDateTime(DateTime.Now.ToShortDateString());
            // The start date comes from the in-memory scheme object, while the Recently windows in
            // the SQL read FSinglerWeekDays and FTjWeekNumber from the stored scheme row. The two
            // agree only when the object matches what was saved.
            var startRefDate = GetStartRefDate(predictShcemeDyObj, predictAlgorithm, toDay);
            var dynamicParameterList = new List<SqlParam>();
            dynamicParameterList.Add(new SqlParam("@Fid", KDDbType.Int64, fid));
            dynamicParameterList.Add(new SqlParam("@StartRefDate", KDDbType.DateTime, startRefDate));
            dynamicParameterList.Add(new SqlParam("@ToDay", KDDbType.DateTime, toDay));
            // @ApplyDays only bounds TT, so it affects the result only when increase ids are
            // given.
            dynamicParameterList.Add(new SqlParam("@ApplyDays", KDDbType.Int16, PredictDays));
            // Each id is parsed with Convert.ToInt64, so a non-numeric entry throws
            // FormatException before any SQL runs. The names @IncreaseId0, @IncreaseId1 and so on
            // match those generated into the TRate IN list.
            for (var i = 0; i < increaseIdList.Count; i++)
            {
                dynamicParameterList.Add(new SqlParam("@IncreaseId" + i, KDDbType.Int64, Convert.ToInt64(increaseIdList[i])));
            }
            return DBUtils.ExecuteDynamicObject(ctx, "/*dialect*/" + sqlBuilder.ToString(), null, null, CommandType.Text, dynamicParameterList.ToArray());
        }

        /// <summary>
        /// Removes a prediction bill's header rows and entry rows that share the given fid, in one
        /// batch.
        /// </summary>
        public bool CancelNewPredictBill(Context ctx, long PredictId)
        {
            bool result = false;
            string sqlBuilder = "";
            // The same where clause serves both DELETE statements, so header and entries are
            // matched on the same fid column.
            string whereStr = string.Format(" where fid = {0}", PredictId);
            sqlBuilder = string.Format("DELETE T_TALNOVEL_MaterialPredict {0} DELETE T_TALNOVEL_MaterialPredictEntry {0} ;", whereStr);
            // result is set before execution and never reset. The method therefore returns true
            // whenever Execute returns, and a database error surfaces as an exception rather than
            // false.
            result = true;


            DBUtils.Execute(ctx, sqlBuilder);


            return result;
        }

        /// <summary>
        /// Returns the four-part UNION ALL placed inside ST. Two parts read the org's own sales
        /// out-stock and history sales data. The other two read the same sources from reference
        /// orgs on the days a new org borrows their figures. {0} selects the grouping column as
        /// SumId, and {1} is that column without the alias, for GROUP BY. Any algorithm other than
        /// Recently and Status yields an empty string.
        /// </summary>
        private string GetRefData(Arithmetic predictAlgorithm, string groupId)
        {
            var refDataSql = string.Empty;

            if (predictAlgorithm == Arithmetic.Recently)
            {
                // Recently weights periods. Each ratio row with sequence FSeq covers [@ToDay -
                // FSinglerWeekDays*FSeq, @ToDay - FSinglerWeekDays*(FSeq-1)), its quantity is
                // scaled by FRate/100, and the sum is multiplied by FTjWeekNumber. With two 7-day
                // periods, rates 60 and 40, and sales of 70 then 50, this gives (42 + 20) * 2 =
                // 124, which the outer query divides by 14 days. Own-org parts skip days listed in
                // TRef.
                refDataSql = string.Format(@"--本组织销售出库单历史参考数据
                SELECT {0}TBM.FMASTERID,TSE.FBASEUNITID,
	                SUM(TSE.FBASEUnitQTY * TDPR.FRate/ 100) * FTjWeekNumber BASEQTY
	                FROM t_talnovel_PredictScheme TDP
	                INNER JOIN t_talnovel_PredictSchemeOrgid TDPO ON TDPO.FID = TDP.FID
	                INNER JOIN t_talnovel_PredictSchemeSource TDPS ON TDPS.FID = TDP.FID AND TDPS.FSourceFormid = 'SAL_OUTSTOCK' 
                    INNER JOIN T_Talnovel_PredictSourceFormId TDPSF ON TDPSF.FEntryId = TDPS.FEntryId
	                INNER JOIN t_talnovel_PredictSchemeRatio TDPR ON TDPR.FID = TDP.FID
	                INNER JOIN T_SAL_OUTSTOCK TS ON TS.FBILLTYPEID = TDPSF.FFormId AND TS.FSTOCKORGID = TDPO.FORGID AND TS.FDOCUMENTSTATUS = 'C' AND TS.FCANCELSTATUS = 'A'
		                AND DATEADD(dd,-FSinglerWeekDays * TDPR.FSeq,@ToDay) <= TS.FDATE AND TS.FDATE < DATEADD(dd,-FSinglerWeekDays * (TDPR.FSeq - 1),@ToDay)
		                AND NOT EXISTS (SELECT 1 FROM TRef WHERE FORGID = TDPO.FORGID AND FDate = TS.FDATE)
	                INNER JOIN T_SAL_OUTSTOCKENTRY TSE ON TSE.FID = TS.FID 
	                INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TSE.FMATERIALID AND TBM.FDOCUMENTSTATUS = 'C' AND TBM.FFORBIDSTATUS = 'A'
	                INNER JOIN T_ORG_ORGANIZATIONS TOO ON TOO.FORGID = TDPO.FORGID
	                LEFT JOIN T_DEORG_Organizations_Sub TOOS ON TOOS.FORGID = TOO.FORGID
	                WHERE TDP.fid = @Fid
	                GROUP BY {1}TBM.FMASTERID,TSE.FBASEUNITID,FTjWeekNumber
                UNION ALL
                --本组织历史网点销售参考数据
                SELECT {0}TBM.FMASTERID,TSE.FBASEUNITID,
	                SUM(TSE.FBASEQTY * TDPR.FRate/ 100)* FTjWeekNumber BASEQTY
	                FROM t_talnovel_PredictScheme TDP
	                INNER JOIN t_talnovel_PredictSchemeOrgid TDPO ON TDPO.FID = TDP.FID
	                INNER JOIN t_talnovel_PredictSchemeSource TDPS ON TDPS.FID = TDP.FID AND TDPS.FSourceFormid = 'JALMEREN_HistorySalesData' 
                    INNER JOIN T_Talnovel_PredictSourceFormId TDPSF ON TDPSF.FEntryId = TDPS.FEntryId
	                INNER JOIN t_talnovel_PredictSchemeRatio TDPR ON TDPR.FID = TDP.FID 
	                INNER JOIN t_talnovel_HisSalesData TS ON TS.FBILLTYPEID = TDPSF.FFormId AND TS.FORGID = TDPO.FORGID AND TS.FDOCUMENTSTATUS = 'C' AND TS.FCANCELSTATUS = 'A'
		                AND DATEADD(dd,-FSinglerWeekDays * TDPR.FSeq,@ToDay) <= TS.FDATE AND TS.FDATE < DATEADD(dd,-FSinglerWeekDays * (TDPR.FSeq - 1),@ToDay)
		                AND NOT EXISTS (SELECT 1 FROM TRef WHERE FORGID = TDPO.FORGID AND FDate = TS.FDATE)
	                INNER JOIN t_talnovel_HisSalesDataMatrial TSE ON TSE.FID = TS.FID 
	                INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TSE.FMATERIALID AND TBM.FDOCUMENTSTATUS = 'C' AND TBM.FFORBIDSTATUS = 'A'
	                INNER JOIN T_ORG_ORGANIZATIONS TOO ON TOO.FORGID = TDPO.FORGID
	                LEFT JOIN T_DEORG_Organizations_Sub TOOS ON TOOS.FORGID = TOO.FORGID
	                WHERE TDP.fid = @Fid
	                GROUP BY {1}TBM.FMASTERID,TSE.FBASEUNITID,FTjWeekNumber
                UNION ALL
                --新网点参考销售出库单历史参考数据
                SELECT {0}TBM.FMASTERID,TSE.FBASEUNITID,
	                SUM(TSE.FBASEUnitQTY * TDPR.FRate/ 100 * (1+ TRef.FRATE) / RefOrgNum) * FTjWeekNumber BASEQTY
	                FROM t_talnovel_PredictScheme TDP
	                INNER JOIN t_talnovel_PredictSchemeOrgid TDPO ON TDPO.FID = TDP.FID
	                INNER JOIN t_talnovel_PredictSchemeSource TDPS ON TDPS.FID = TDP.FID AND TDPS.FSourceFormid = 'SAL_OUTSTOCK' 
                    INNER JOIN T_Talnovel_PredictSourceFormId TDPSF ON TDPSF.FEntryId = TDPS.FEntryId
	                INNER JOIN t_talnovel_PredictSchemeRatio TDPR ON TDPR.FID = TDP.FID 
	                INNER JOIN T_SAL_OUTSTOCK TS ON TS.FBILLTYPEID = TDPSF.FFormId AND TS.FDOCUMENTSTATUS = 'C' AND TS.FCANCELSTATUS = 'A' 
		                AND DATEADD(dd,-FSinglerWeekDays * TDPR.FSeq,@ToDay) <= TS.FDATE AND TS.FDATE < DATEADD(dd,-FSinglerWeekDays * (TDPR.FSeq - 1),@ToDay)
	                INNER JOIN TRef ON TRef.FORGID = TDPO.FORGID AND TRef.FREFERORGID = TS.FSTOCKORGID AND TRef.fdate = TS.FDATE
	                INNER JOIN TRefC ON TRefC.FORGID = TRef.FORGID
	                INNER JOIN T_SAL_OUTSTOCKENTRY TSE ON TSE.FID = TS.FID 
	                INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TSE.FMATERIALID AND TBM.FDOCUMENTSTATUS = 'C' AND TBM.FFORBIDSTATUS = 'A'
	                INNER JOIN T_ORG_ORGANIZATIONS TOO ON TOO.FORGID = TDPO.FORGID
	                LEFT JOIN T_DEORG_Organizations_Sub TOOS ON TOOS.FORGID = TOO.FORGID
	                WHERE TDP.fid = @Fid
	                GROUP BY {1}TBM.FMASTERID,TSE.FBASEUNITID,RefOrgNum,FTjWeekNumber
                UNION ALL
                --新网点参考历史网点销售参考数据
                SELECT {0}TBM.FMASTERID,TSE.FBASEUNITID,
	                SUM(TSE.FBASEQTY * TDPR.FRate/ 100 * (1+ TRef.FRATE) / RefOrgNum) * FTjWeekNumber BASEQTY
	                FROM t_talnovel_PredictScheme TDP
	                INNER JOIN t_talnovel_PredictSchemeOrgid TDPO ON TDPO.FID = TDP.FID
	                INNER JOIN t_talnovel_PredictSchemeSource TDPS ON TDPS.FID = TDP.FID AND TDPS.FSourceFormid = 'JALMEREN_HistorySalesData' 
                    INNER JOIN T_Talnovel_PredictSourceFormId TDPSF ON TDPSF.FEntryId = TDPS.FEntryId
	                INNER JOIN t_talnovel_PredictSchemeRatio TDPR ON TDPR.FID = TDP.FID 
	                INNER JOIN t_talnovel_HisSalesData TS ON TS.FBILLTYPEID = TDPSF.FFormId AND TS.FDOCUMENTSTATUS = 'C' AND TS.FCANCELSTATUS = 'A' 
		                AND DATEADD(dd,-FSinglerWeekDays * TDPR.FSeq,@ToDay) <= TS.FDATE AND TS.FDATE < DATEADD(dd,-FSinglerWeekDays * (TDPR.FSeq - 1),@ToDay)
	                INNER JOIN TRef ON TRef.FORGID = TDPO.FORGID AND TRef.FREFERORGID = TS.FORGID AND TRef.fdate = TS.FDATE
	                INNER JOIN TRefC ON TRefC.FORGID = TRef.FORGID
	                INNER JOIN t_talnovel_HisSalesDataMatrial TSE ON TSE.FID = TS.FID 
	                INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TSE.FMATERIALID AND TBM.FDOCUMENTSTATUS = 'C' AND TBM.FFORBIDSTATUS = 'A'
	                INNER JOIN T_ORG_ORGANIZATIONS TOO ON TOO.FORGID = TDPO.FORGID
	                LEFT JOIN T_DEORG_Organizations_Sub TOOS ON TOOS.FORGID = TOO.FORGID
	                WHERE TDP.fid = @Fid
	                GROUP BY {1}TBM.FMASTERID,TSE.FBASEUNITID,RefOrgNum,FTjWeekNumber", groupId, groupId.Replace("SumId", ""));
            }
            else if (predictAlgorithm == Arithmetic.Status)
            {
                // Status takes plain sums over [@StartRefDate, @ToDay) with no period weighting.
                // The new-org parts need no explicit date bounds, because TRef only holds TBT
                // days, which already lie inside the window. Example: two reference orgs selling
                // 50 and 30 of a material on a borrowed day with FRATE 0.2 contribute (50 + 30) *
                // 1.2 / 2 = 48.
                refDataSql = string.Format(@"--本组织销售出库单历史参考数据
                SELECT {0}TBM.FMASTERID,TSE.FBASEUNITID,
	                SUM(TSE.FBASEUnitQTY) BASEQTY
	                FROM t_talnovel_PredictScheme TDP
	                INNER JOIN t_talnovel_PredictSchemeOrgid TDPO ON TDPO.FID = TDP.FID
	                INNER JOIN t_talnovel_PredictSchemeSource TDPS ON TDPS.FID = TDP.FID AND TDPS.FSourceFormid = 'SAL_OUTSTOCK' 
                    INNER JOIN T_Talnovel_PredictSourceFormId TDPSF ON TDPSF.FEntryId = TDPS.FEntryId	                
                    INNER JOIN T_SAL_OUTSTOCK TS ON TS.FBILLTYPEID = TDPSF.FFormId AND TS.FSTOCKORGID = TDPO.FORGID AND TS.FDOCUMENTSTATUS = 'C' AND TS.FCANCELSTATUS = 'A' 
		                AND @StartRefDate <= TS.FDATE AND TS.FDATE < @ToDay
		                AND NOT EXISTS (SELECT 1 FROM TRef WHERE FORGID = TDPO.FORGID AND FDate = TS.FDATE)
	                INNER JOIN T_SAL_OUTSTOCKENTRY TSE ON TSE.FID = TS.FID 
	                INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TSE.FMATERIALID AND TBM.FDOCUMENTSTATUS = 'C' AND TBM.FFORBIDSTATUS = 'A'
	                INNER JOIN T_ORG_ORGANIZATIONS TOO ON TOO.FORGID = TDPO.FORGID
	                LEFT JOIN T_DEORG_Organizations_Sub TOOS ON TOOS.FORGID = TOO.FORGID
	                WHERE TDP.fid = @Fid
	                GROUP BY {1}TBM.FMASTERID,TSE.FBASEUNITID
                UNION ALL
                --本组织历史网点销售参考数据
                SELECT {0}TBM.FMASTERID,TSE.FBASEUNITID,
	                SUM(TSE.FBASEQTY) BASEQTY
	                FROM t_talnovel_PredictScheme TDP
	                INNER JOIN t_talnovel_PredictSchemeOrgid TDPO ON TDPO.FID = TDP.FID
	                INNER JOIN t_talnovel_PredictSchemeSource TDPS ON TDPS.FID = TDP.FID AND TDPS.FSourceFormid = 'JALMEREN_HistorySalesData' 
                    INNER JOIN T_Talnovel_PredictSourceFormId TDPSF ON TDPSF.FEntryId = TDPS.FEntryId	                
                    INNER JOIN t_talnovel_HisSalesData TS ON TS.FBILLTYPEID = TDPSF.FFormId AND TS.FORGID = TDPO.FORGID AND TS.FDOCUMENTSTATUS = 'C' AND TS.FCANCELSTATUS = 'A' 
		                AND @StartRefDate <= TS.FDATE AND TS.FDATE < @ToDay
		                AND NOT EXISTS (SELECT 1 FROM TRef WHERE FORGID = TDPO.FORGID AND FDate = TS.FDATE)
	                INNER JOIN t_talnovel_HisSalesDataMatrial TSE ON TSE.FID = TS.FID 
	                INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TSE.FMATERIALID AND TBM.FDOCUMENTSTATUS = 'C' AND TBM.FFORBIDSTATUS = 'A'
	                INNER JOIN T_ORG_ORGANIZATIONS TOO ON TOO.FORGID = TDPO.FORGID
	                LEFT JOIN T_DEORG_Organizations_Sub TOOS ON TOOS.FORGID = TOO.FORGID
	                WHERE TDP.fid = @Fid
	                GROUP BY {1}TBM.FMASTERID,TSE.FBASEUNITID
                UNION ALL
                --新网点参考销售出库单历史参考数据
                SELECT {0}TBM.FMASTERID,TSE.FBASEUNITID,
	                SUM(TSE.FBASEUnitQTY  * (1+ TRef.FRATE) / RefOrgNum) BASEQTY
	                FROM t_talnovel_PredictScheme TDP
	                INNER JOIN t_talnovel_PredictSchemeOrgid TDPO ON TDPO.FID = TDP.FID
	                INNER JOIN t_talnovel_PredictSchemeSource TDPS ON TDPS.FID = TDP.FID AND TDPS.FSourceFormid = 'SAL_OUTSTOCK' 
                    INNER JOIN T_Talnovel_PredictSourceFormId TDPSF ON TDPSF.FEntryId = TDPS.FEntryId
	                INNER JOIN T_SAL_OUTSTOCK TS ON TS.FBILLTYPEID = TDPSF.FFormId AND TS.FDOCUMENTSTATUS = 'C' AND TS.FCANCELSTATUS = 'A' 
	                INNER JOIN TRef ON TRef.FORGID = TDPO.FORGID AND TRef.FREFERORGID = TS.FSTOCKORGID AND TRef.fdate = TS.FDATE
	                INNER JOIN TRefC ON TRefC.FORGID = TRef.FORGID
	                INNER JOIN T_SAL_OUTSTOCKENTRY TSE ON TSE.FID = TS.FID 
	                INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TSE.FMATERIALID AND TBM.FDOCUMENTSTATUS = 'C' AND TBM.FFORBIDSTATUS = 'A'
	                INNER JOIN T_ORG_ORGANIZATIONS TOO ON TOO.FORGID = TDPO.FORGID
	                LEFT JOIN T_DEORG_Organizations_Sub TOOS ON TOOS.FORGID = TOO.FORGID
	                WHERE TDP.fid = @Fid
	                GROUP BY {1}TBM.FMASTERID,TSE.FBASEUNITID,RefOrgNum
                UNION ALL
                --新网点参考历史网点销售参考数据
                SELECT {0}TBM.FMASTERID,TSE.FBASEUNITID,
	                SUM(TSE.FBASEQTY * (1+ TRef.FRATE) / RefOrgNum) BASEQTY
	                FROM t_talnovel_PredictScheme TDP
	                INNER JOIN t_talnovel_PredictSchemeOrgid TDPO ON TDPO.FID = TDP.FID
	                INNER JOIN t_talnovel_PredictSchemeSource TDPS ON TDPS.FID = TDP.FID AND TDPS.FSourceFormid = 'JALMEREN_HistorySalesData'  
	                INNER JOIN T_Talnovel_PredictSourceFormId TDPSF ON TDPSF.FEntryId = TDPS.FEntryId
                    INNER JOIN t_talnovel_HisSalesData TS ON TS.FBILLTYPEID = TDPSF.FFormId AND TS.FDOCUMENTSTATUS = 'C' AND TS.FCANCELSTATUS = 'A'
	                INNER JOIN TRef ON TRef.FORGID = TDPO.FORGID AND TRef.FREFERORGID = TS.FORGID AND TRef.fdate = TS.FDATE
	                INNER JOIN TRefC ON TRefC.FORGID = TRef.FORGID
	                INNER JOIN t_talnovel_HisSalesDataMatrial TSE ON TSE.FID = TS.FID 
	                INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TSE.FMATERIALID AND TBM.FDOCUMENTSTATUS = 'C' AND TBM.FFORBIDSTATUS = 'A'
	                INNER JOIN T_ORG_ORGANIZATIONS TOO ON TOO.FORGID = TDPO.FORGID
	                LEFT JOIN T_DEORG_Organizations_Sub TOOS ON TOOS.FORGID = TOO.FORGID
	                WHERE TDP.fid = @Fid
	                GROUP BY {1}TBM.FMASTERID,TSE.FBASEUNITID,RefOrgNum ", groupId, groupId.Replace("SumId", ""));
            }

            return refDataSql;
        }

        /// <summary>
        /// Returns the first day of the reference window. For any algorithm other than Recently and
        /// Status the start equals toDay.
        /// </summary>
        private static DateTime GetStartRefDate(DynamicObject predictShcemeDyObj, Arithmetic predictAlgorithm, DateTime toDay)
        {
            var startRefDate = toDay; 
            if (predictAlgorithm == Arithmetic.Recently)
            {
                // Recently covers TjWeekNumber periods of SinglerWeekDays days each; e.g. 4
                // periods of 7 days start 28 days before toDay. A missing field reads as 0 and
                // leaves the start at toDay.
                var singlerWeekDays = CommonExpand.GetDynamicValue<int>(predictShcemeDyObj, "SinglerWeekDays", 0);
                var tjWeekNumber = CommonExpand.GetDynamicValue<int>(predictShcemeDyObj, "TjWeekNumber", 0);
                var days = singlerWeekDays * tjWeekNumber;
                startRefDate = toDay.AddDays(-days);
            }
            else if (predictAlgorithm == Arithmetic.Status)
            {
                var dateTimeUnit = CommonExpand.GetDynamicValue<int>(predictShcemeDyObj, "DateTimeUnit", 0);
                var tjLsDataQty = CommonExpand.GetDynamicValue<int>(predictShcemeDyObj, "TjLsDataDate", 0);
                // A DateTimeUnit of 1 or 7 counts TjLsDataDate in days or weeks; e.g. 3 with unit
                // 7 goes back 21 days. Any other unit counts calendar months.
                if (dateTimeUnit == 1 || dateTimeUnit == 7)
                {
                    var _days = tjLsDataQty * dateTimeUnit;
                    startRefDate = toDay.AddDays(-_days);
                }
                else
                {
                    // AddMonths clamps to the target month's last day, so stepping back from day
                    // 31 into a 30-day month lands on day 30.
                    startRefDate = toDay.AddMonths(-tjLsDataQty);
                }
            }

            return startRefDate;
        }
    }
}

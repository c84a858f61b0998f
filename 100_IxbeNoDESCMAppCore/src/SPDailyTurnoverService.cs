/*
 * Rebuilds per-store daily actual sales from POS bills, then regenerates forecast documents for
 * the coming days, then overwrites forecast amounts with values returned by an external model
 * service. The forecasts are a per-store daily turnover plus per-food usage per ten-thousand of
 * turnover. Run loads the schedule's parameters into wyScheduleArg and then runs the three phases
 * in a fixed order. Each phase collects SqlObject statements in a list passed by ref and runs them
 * with DBUtils.ExecuteBatch. Row IDs are reserved up front with SequenceReader and assigned in SQL
 * as a ROW_NUMBER offset, so each count queried beforehand must match the rows later inserted.
 * Header IDs of the estimate-turnover documents created in phase two are kept in
 * estimateAmountFidList, and phase three updates only those.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.App.Core;
using IxbeNo.DE.Common.BusinessEntity.SCMS;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.SCM.App.Core
{
    /// <summary>
    /// Holds state across the phases of one Run (context, parameters and the created estimate IDs),
    /// so an instance is not meant to serve two runs at once.
    /// </summary>
    public class SPDailyTurnoverService : IScheduleService
    {
        //计划参数
        protected class wyScheduleArgs
        {
            /// <summary>
            /// Sets every parameter in one call; within this class the instance is filled property
            /// by property in GetScheduleInfo instead.
            /// </summary>
            public wyScheduleArgs(Schedule schedule, bool isComputeByWeek, bool onlyAmtByWeek, bool isDeductInitDays,
                int createDays, int referDays, int initDays, DateTime sysDate)
            {
                this.Schedule = schedule;
                this.IsComputeByWeek = isComputeByWeek;
                this.OnlyAmtByWeek = onlyAmtByWeek;
                this.IsDeductInitDays = isDeductInitDays;
                this.CreateDays = createDays;
                this.ReferDays = referDays;
                this.InitDays = initDays;
                this.SysDate = sysDate;
            }
            public wyScheduleArgs()
            {
            }
            /// <summary>
            /// 计划
            /// </summary>
            public Schedule Schedule { get; set; }
            /// <summary>
            /// 按周比重
            /// </summary>
            public bool IsComputeByWeek { get; set; }
            /// <summary>
            /// 仅只修改预估营业额,后续根据预估营业额计算
            /// </summary>
            public bool OnlyAmtByWeek { get; set; }
            /// <summary>
            /// 是否扣减初始化
            /// </summary>
            public bool IsDeductInitDays { get; set; }
            /// <summary>
            /// 预估营业额生成天数
            /// </summary>
            public int CreateDays { get; set; }
            /// <summary>
            /// 参考销售日期
            /// </summary>
            public int ReferDays { get; set; }
            /// <summary>
            /// 初始化天数
            /// </summary>
            public int InitDays { get; set; }
            /// <summary>
            /// 系统日期
            /// </summary>
            public DateTime SysDate { get; set; }
        }

        /// <summary>
        /// Assigned at the start of Run; every helper reads it, so no helper may be called before
        /// Run.
        /// </summary>
        private Context ctx;
        /// <summary>
        /// Filled by GetScheduleInfo; SysDate is the current date at midnight and bounds both the
        /// reference window and the forecast days.
        /// </summary>
        private wyScheduleArgs wyScheduleArg = new wyScheduleArgs();
        /// <summary>
        /// 大数据预估营业额记录接口
        /// </summary>
        private List<long> estimateAmountFidList = new List<long>();
        public void Run(Context ctx, Schedule schedule)
        {
            this.ctx = ctx;
            // Each phase logs a completion line with the system time, so the log shows how long
            // each phase took.
            Logger.Info("JALMEREN_DailyTurnoverService", "销售预测计算助手计划启用"+TimeServiceHelper.GetSystemDateTime(ctx).ToString());
            // Must come first because every later step reads CreateDays, ReferDays, SysDate and
            // the flags from wyScheduleArg.
            GetScheduleInfo(schedule);
            // Forecast generation runs only after the actuals were rebuilt; if rebuilding throws,
            // the exception propagates and the existing forecasts are left as they are.
            SPYesterdayTurnoverGenerate();
            Logger.Info("JALMEREN_DailyTurnoverService", "销售预测计算助手计算实际销售用量完成" + TimeServiceHelper.GetSystemDateTime(ctx).ToString());
            // Reads the fact tables filled by the previous step, and truncates them again at the
            // end of its own batch.
            SPTurnoverGenerate();
            Logger.Info("JALMEREN_DailyTurnoverService", "销售预测计算助手生成预估营业额和万元用量完成" + TimeServiceHelper.GetSystemDateTime(ctx).ToString());
            //调用大数据获取预估营业额
            SetBigDataEstimateAmt();
            Logger.Info("JALMEREN_DailyTurnoverService", "获取大数据预测营业数据完成，计划执行完成" + TimeServiceHelper.GetSystemDateTime(ctx).ToString());
        }
        /// <summary>
        /// 生成昨日用量数据
        /// </summary>
        private void SPYesterdayTurnoverGenerate()
        {
            // Reference window is [SysDate - ReferDays, SysDate), so today is excluded; for
            // example, ReferDays 28 on the 29th covers the 1st through the 28th.
            DateTime minCreateDate = wyScheduleArg.SysDate.AddDays(-wyScheduleArg.ReferDays);
            List<SqlObject> SQLList = new List<SqlObject>();
            // The truncation runs as its own batch before the inserts, because the detail insert
            // joins headers on store and date and leftover rows would duplicate its output.
            DeleteFactData(ref SQLList);
            DBUtils.ExecuteBatch(ctx, SQLList);
            SQLList.Clear();
            NewFactDiscount(minCreateDate, wyScheduleArg.SysDate, ref SQLList);
            DBUtils.ExecuteBatch(ctx, SQLList);
            // Runs after the insert batch so it sees the freshly built rows; it drops days whose
            // turnover is not positive before they feed the averages.
            ValidZeroAmount(ctx);
        }

        private void ValidZeroAmount(Context ctx)
        {
            // The LEFT JOIN on the log locale only supplies a readable store name for the log, so
            // a missing translation yields a null name but the row is still selected.
            string strSql = string.Format(@"/*dialect*/SELECT TOOL.FNAME,TDF.FCALCULATEDATE,TDF.FID
                FROM T_DE_FoodFactWyDosage TDF
                LEFT JOIN T_ORG_ORGANIZATIONS_L TOOL ON TOOL.FORGID = TDF.FORGID AND TOOL.FLOCALEID = {0}
                WHERE TDF.FTOTALAMOUNT <= 0 
                ORDER BY TOOL.FNAME,TDF.FCALCULATEDATE; ", ctx.LogLocale.LCID);
            DynamicObjectCollection dycCollResult = DBUtils.ExecuteDynamicObject(ctx, strSql);
            // When no non-positive days exist, nothing is logged or deleted.
            if (dycCollResult.Count() > 0)
            {
                StringBuilder sbResult = new StringBuilder();
                foreach (var item in dycCollResult)
                {
                    sbResult.AppendLine(string.Format("{0}在{1},", item["FNAME"], item["FCALCULATEDATE"]));
                }
                Logger.Info("JALMEREN_DailyTurnoverService", "以下组织日期食品销售清单有营业数据但是营业额为零,剔除在参考范围:" + sbResult.ToString().TrimEnd(','));
                // Header and detail rows of the same days are removed in one statement so no
                // orphan details remain.
                var lstFid = dycCollResult.Select(p => Convert.ToInt64(p["FID"])).ToList();
                strSql = string.Format(@"DELETE T_DE_FoodFactWyDosage WHERE FID In ({0});
                DELETE T_DE_FoodFactWyDosageEntry WHERE FID IN ({0});", string.Join(",", lstFid));
                DBUtils.Execute(ctx, strSql);
            }
        }

        /// <summary>
        /// Queues the same truncation of both fact tables as DeleteFactData; the statement runs
        /// only when the caller executes the list.
        /// </summary>
        private void DeleteZeroFactData(ref List<SqlObject> SQLList)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append(@"Truncate TABLE T_DE_FoodFactWyDosageEntry;Truncate TABLE T_DE_FoodFactWyDosage;");
            SQLList.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
        }

        /// <summary>
        /// 销售预测计算助手生成预估营业额和万元用量
        /// </summary>
        private void SPTurnoverGenerate()
        {
            // Everything here goes into one list executed once at the end; the count queries
            // inside NewWy run immediately against the fact tables, which are still filled at that
            // point.
            List<SqlObject> SQLList = new List<SqlObject>();
            DateTime minCreateDate = wyScheduleArg.SysDate.AddDays(-wyScheduleArg.ReferDays);
            //生成
            DeleteWyData(ref SQLList);
            // Without the initialization deduction, every store shares the window from
            // minCreateDate; passing null to NewWy means no store filter.
            if (wyScheduleArg.IsDeductInitDays == false || wyScheduleArg.InitDays == 0)
            {
                NewWy(minCreateDate, null, ref SQLList);
                // The fact tables are truncated after the forecast inserts that read them, inside
                // the same batch.
                DeleteFactData(ref SQLList);
                DBUtils.ExecuteBatch(ctx, SQLList);
                return;
            }
            //计算组织实际有营业数据开始日期
            var dictParameter = new Dictionary<DateTime, List<long>>();
            // Earliest business date per store, used to skip each store's first InitDays days of
            // sales.
            DynamicObjectCollection orgSaleDateCollection = GetOrgMinSaleDate();
            foreach (DynamicObject item in orgSaleDateCollection)
            {
                long orgId = Convert.ToInt64(item["FORGID"]);
                DateTime minSaleDate = Convert.ToDateTime(item["FDATE"]);
                // Example: first sale on the 1st with InitDays 7 gives 8th; with ReferDays 28,
                // minRefer is 28 days after that.
                minSaleDate = minSaleDate.AddDays(wyScheduleArg.InitDays);
                DateTime minRefer = minSaleDate.AddDays(wyScheduleArg.ReferDays);
                // A store with a full reference window after its initialization period uses the
                // normal window ending at SysDate.
                if (wyScheduleArg.SysDate >= minRefer)//已满足要求
                {
                    minCreateDate = wyScheduleArg.SysDate.AddDays(-wyScheduleArg.ReferDays);
                    if (dictParameter.Keys.Contains(minCreateDate))
                    {
                        dictParameter[minCreateDate].Add(orgId);
                    }
                    else
                    {
                        dictParameter.Add(minCreateDate, new List<long> { orgId });
                    }
                }
                else if (wyScheduleArg.SysDate >= minSaleDate)//未满足参考天数,生成参考天数,校准为剩余预估营业额生成
                {
                    minCreateDate = minSaleDate;
                    if (dictParameter.Keys.Contains(minCreateDate))
                    {
                        dictParameter[minCreateDate].Add(orgId);
                    }
                    else
                    {
                        dictParameter.Add(minCreateDate, new List<long> { orgId });
                    }
                }
            }
            // Each NewWy call reserves its own ID blocks and restricts its SQL to its store list,
            // so the groups do not overwrite each other.
            foreach (KeyValuePair<DateTime, List<long>> dr in dictParameter)
            {
                NewWy(dr.Key, dr.Value, ref SQLList);
            }
            DeleteFactData(ref SQLList);
            DBUtils.ExecuteBatch(ctx, SQLList);
        }

        /// <summary>
        /// 调用大数据模型预估营业额
        /// </summary>
        void SetBigDataEstimateAmt()
        {
            // Request for the external model: the schedule date as acquisition time and CreateDays
            // (capped at 7) as the number of days to forecast.
            QureyBigDataModelBodyEntity QureyBigDataModelBodyEntity = new QureyBigDataModelBodyEntity();
            QureyBigDataModelBodyEntity.AppId = 100001;
            QureyBigDataModelBodyEntity.ModelId = "xgb_dwss_01";
            QureyBigDataModelBodyEntity.CustomerId = this.ctx.DBId;
            QureyBigDataModelBodyEntity.StoreId = "";
            QureyBigDataModelBodyEntity.AcqTime = wyScheduleArg.SysDate;
            QureyBigDataModelBodyEntity.Data = "";
            QureyBigDataModelBodyEntity.ApplyDays = wyScheduleArg.CreateDays;
            //调用大数据获取预估营业额
            List<EstimateSalesItem> bigDataEstimateSalesResponse = BigDataModelServiceHelper.BigDataEstimateAmountModel(ctx, QureyBigDataModelBodyEntity);
            // A null or empty answer leaves the forecasts computed from sales history unchanged.
            if (bigDataEstimateSalesResponse == null || bigDataEstimateSalesResponse.Count == 0)
            {
                return;
            }
            UpdateEstAmtByBigData(bigDataEstimateSalesResponse);
        }
        //更新预估营业金额
        void UpdateEstAmtByBigData(List<EstimateSalesItem> bigDataEstimateSalesResponse)
        {
            // Without estimate documents created in this run there is nothing the model's figures
            // could be applied to.
            if (estimateAmountFidList.Count == 0)
            {
                return;
            }
            // Turns the response into an inline table of rows joined with UNION ALL; Substring(9)
            // later removes the leading "union all" of the first fragment.
            StringBuilder unionStr = new StringBuilder();
            foreach (var item in bigDataEstimateSalesResponse)
            {
                // Store must be numeric and Date and Amount convertible; otherwise Convert throws
                // and the remaining updates are not applied.
                long store = Convert.ToInt64(item.Store);
                DateTime estimateDate = Convert.ToDateTime(item.Date);
                decimal amount = Convert.ToDecimal(item.Amount);
                // InvariantCulture keeps the decimal point and the ISO date text independent of
                // the server culture, so SQL can parse them.
                unionStr.Append(string.Format(CultureInfo.InvariantCulture, @"union all SELECT {0} store,'{1:yyyy-MM-ddTHH:mm:ss}' estimateDate, {2} amount ", store, estimateDate, amount));
            }
            // Only entries under this run's estimate headers whose store and estimate date match a
            // model row are updated; they get the model amount and FFoundBigData = 1, and other
            // entries keep their computed amount.
            string sql = string.Format(@"/*dialect*/WITH ST AS({0})
            UPDATE TDEE
            SET FESTIMATEAMOUNT = ST.amount,FFoundBigData = 1 
            FROM T_DE_EstimateTurnover TDE,T_DE_EstimateTurnoverEntry TDEE,ST
            WHERE TDE.Fid IN ({1}) AND TDE.FORGID = ST.store AND TDE.FID = TDEE.FID 
             AND TDEE.FESTIMATEDATE = ST.estimateDate; ", unionStr.ToString().Substring(9), string.Join(",", estimateAmountFidList));
            DBUtils.Execute(ctx, sql);
        }
        /// <summary>
        /// Queues truncation of the detail and header fact tables; nothing runs until the caller
        /// executes the list.
        /// </summary>
        private void DeleteFactData(ref List<SqlObject> SQLList)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append(@"Truncate TABLE T_DE_FoodFactWyDosageEntry;Truncate TABLE T_DE_FoodFactWyDosage;");
            SQLList.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
        }
        /// <summary>
        /// 昨日营业额用量生成
        /// </summary>
        /// <param name="minCreateDate"></param>
        private void NewFactDiscount(DateTime minCreateDate, DateTime toCreateDate, ref List<SqlObject> SQLList)
        {
            //获取记录数量
            string strSql = string.Format(@"SELECT COUNT(1) Num FROM
                (SELECT DISTINCT TDP.FORGID,FBUSINESSDATE 
                FROM T_TALNOVEL_POSSalesBill TDP
                INNER JOIN T_ORG_ORGANIZATIONS TOO ON TOO.FORGID = TDP.FORGID AND TOO.FDOCUMENTSTATUS = 'C' AND TOO.FFORBIDSTATUS = 'A'
                WHERE FISENDDAY = 1 AND TDP.FDOCUMENTSTATUS = 'C' 
                AND FBUSINESSDATE >= '{0}' AND FBUSINESSDATE < '{1}' 
                GROUP BY TDP.FORGID,FBUSINESSDATE) T", minCreateDate, toCreateDate);
            // The header insert below uses the same filters, so the reserved block covers every
            // header it numbers.
            int count = DBUtils.ExecuteScalar<int>(ctx, strSql, 0);
            if (count == 0) return;
            // IDs are computed as FidMin + offset, which relies on the reserved block being
            // consecutive.
            long FidMin = new SequenceReader(ctx).GetSequence<long>("T_DE_FoodFactWyDosage", count).ToArray()[0];
            //食品支出数据
            StringBuilder strAllSql = new StringBuilder();
            // Daily total per store signs each entry amount by bill mark: 'A' adds and any other
            // mark subtracts. For example, a 500 sale and a 50 reversal give 450.
            strAllSql.Append(string.Format(@"/*dialect*/INSERT INTO T_DE_FoodFactWyDosage(FID,FORGID,FCALCULATEDATE,FCREATORID,FCREATEDATE,FTOTALAMOUNT)
                SELECT ROW_NUMBER() OVER(ORDER BY FORGID,FBUSINESSDATE ) - 1 + @FidMin,FORGID,FBUSINESSDATE,@CreatorId,@SysDate,dayAmount
                FROM (
                SELECT TDP.FORGID,FBUSINESSDATE,SUM(CASE WHEN TDP.FBILLMARK = 'A' THEN TDPE.famount ELSE - TDPE.famount END) AS dayAmount
                FROM T_TALNOVEL_POSSalesBill TDP
                INNER JOIN T_TALNOVEL_POSSalesBillEntry TDPE ON TDPE.FID = TDP.FID 
                INNER JOIN T_ORG_ORGANIZATIONS TOO ON TOO.FORGID = TDP.FORGID AND TOO.FDOCUMENTSTATUS = 'C' AND TOO.FFORBIDSTATUS = 'A'
                WHERE FISENDDAY = 1 AND TDP.FDOCUMENTSTATUS = 'C' 
                AND FBUSINESSDATE >= @MinCreateDate AND FBUSINESSDATE < @CreateDate 
                GROUP BY TDP.FORGID,FBUSINESSDATE) ST; "));

            // T adds, per bill entry and food, FFEELQTY × (FSPECCOSTRATIO - 1) for cost-flagged
            // sub-items. For example, quantity 2 at ratio 1.5 adds 1, and ratio 1 adds nothing.
            // The detail insert then sums signed quantity plus this extra per header and food,
            // finds its header by store and date (so headers must be inserted first), and drops
            // foods whose net quantity is zero.
            strAllSql.Append(string.Format(@"WITH T AS
	            (SELECT TDPE.FEntryID,TDPE.FFOODID,SUM(ISNULL(sub.FFEELQTY, 0) * (PF.FSPECCOSTRATIO - 1)) AS FEELQTY
	            FROM T_TALNOVEL_POSSalesBill TDP
	            INNER JOIN T_TALNOVEL_POSSalesBillEntry TDPE ON TDPE.FID = TDP.FID
	            INNER JOIN T_TALNOVEL_POSSalesBillSubEntry sub ON TDPE.FEntryID = sub.FEntryID
	            INNER JOIN POS_Feels PF ON PF.FID = sub.FFEELID AND FIsCost = 1 AND FSPECCOSTRATIO > 0 
	            WHERE FISENDDAY = 1 AND TDP.FDOCUMENTSTATUS = 'C' 
                AND FBUSINESSDATE >= @MinCreateDate AND FBUSINESSDATE < @CreateDate
	            GROUP BY TDPE.FEntryID,TDPE.FFOODID  )
              INSERT INTO T_DE_FoodFactWyDosageEntry(FID,FFOODID,FQTY,FFOODAMOUNT)
               SELECT * FROM (
                SELECT TWY.FID,TDPE.FFOODID,
                SUM(CASE WHEN TDP.FBILLMARK = 'A' THEN ISNULL(FQTY, 0) + ISNULL(T.FEELQTY,0) ELSE -ISNULL(FQTY, 0) - ISNULL(T.FEELQTY,0) END) Qty,
                SUM(CASE WHEN TDP.FBILLMARK = 'A' THEN famount ELSE - famount END) AS foodAmount
                FROM T_TALNOVEL_POSSalesBill TDP
                INNER JOIN T_TALNOVEL_POSSalesBillEntry TDPE ON TDPE.FID = TDP.FID
                INNER JOIN T_DE_FoodFactWyDosage TWY ON TWY.FORGID = TDP.FORGID AND TWY.FCALCULATEDATE = TDP.FBUSINESSDATE
                LEFT JOIN T ON T.FEntryID = TDPE.FEntryID AND T.FFOODID = TDPE.FFOODID 
                WHERE FISENDDAY = 1 AND TDP.FDOCUMENTSTATUS = 'C' 
                 AND FBUSINESSDATE >= @MinCreateDate AND FBUSINESSDATE < @CreateDate 
                GROUP BY TWY.FID,TDPE.FFOODID ) ST
               WHERE Qty <> 0;"));
            List<SqlParam> ps = new List<SqlParam> {
                    new SqlParam("@SysDate", KDDbType.DateTime, wyScheduleArg.SysDate),
                    new SqlParam("@MinCreateDate", KDDbType.DateTime, minCreateDate),
                    new SqlParam("@CreateDate", KDDbType.DateTime, toCreateDate),
                    new SqlParam("@FidMin", KDDbType.Int64, FidMin),
                    new SqlParam("@CreatorId", KDDbType.Int64, ctx.UserId)
                };
            // The header and detail inserts share one SqlObject so they run in order with the same
            // parameter values.
            SQLList.Add(new SqlObject(strAllSql.ToString(), ps));
        }
        /// <summary>
        /// 预估营业额生成
        /// </summary>
        /// <param name="minReferDate"></param>
        /// <returns></returns>
        private void NewWy(DateTime minReferDate, List<long> lstOrgId, ref List<SqlObject> SQLList)
        {
            string sqlWhere = string.Format("FCALCULATEDATE >= '{0}' AND FCALCULATEDATE < '{1}'", minReferDate, wyScheduleArg.SysDate);
            // A null or empty store list leaves the filter on dates only, so all stores with fact
            // rows in the window are used.
            if (lstOrgId != null && lstOrgId.Count > 0)
            {
                sqlWhere += string.Format(" And FORGID IN ({0})", string.Join(",", lstOrgId));
            }
            string sqlHeadRefer = string.Format("WITH T AS (SELECT FORGID,FCALCULATEDATE,FTOTALAMOUNT FROM T_DE_FoodFactWyDosage WHERE {0})", sqlWhere);
            string sqlFEntityRefer = string.Format(@"WITH T AS 
            (SELECT TWY.FID,TWY.FORGID,FCALCULATEDATE,TWY.FTOTALAMOUNT,TWYE.FFOODID,TWYE.FQTY,TWYE.FFOODAMOUNT 
	            FROM T_DE_FoodFactWyDosage TWY
	            INNER JOIN T_DE_FoodFactWyDosageEntry TWYE ON TWYE.Fid = TWY.FID
	            AND {0})", sqlWhere);
            // 生成
            if (wyScheduleArg.IsComputeByWeek)
            {
                NewWyDiscountByWeek(sqlHeadRefer, sqlFEntityRefer, sqlWhere, ref SQLList);
            }
            else
            {
                NewWyDiscount(sqlHeadRefer, sqlFEntityRefer, ref SQLList);
            }
            // Queued after the forecast inserts so its updates act on rows inserted earlier in the
            // same batch; it replaces daily totals with weekday averages.
            if (wyScheduleArg.OnlyAmtByWeek)
            {
                AlterAmtByWeek(sqlHeadRefer, ref SQLList);
            }
        }


        /// <summary>
        /// 清除销售预估的数据和预估营业额数据
        /// </summary>
        private void DeleteWyData(ref List<SqlObject> SQLList)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendFormat(@"Delete T_DE_FoodWyDosageEntry where FID in (select fid from T_DE_FoodWyDosage where FCALCULATEDATE >= @SysDate AND FDATASOURCE = 1);
                Delete T_DE_FoodWyDosage where FCALCULATEDATE >= @SysDate AND FDATASOURCE = 1;");
            strSql.AppendFormat(@"Delete T_DE_EstimateTurnoverEntry where FID in (select fid from T_DE_EstimateTurnover where FDATE >= @SysDate AND FDATASOURCE = 1);
                Delete T_DE_EstimateTurnover_L where FID in (select fid from T_DE_EstimateTurnover where FDATE >= @SysDate AND FDATASOURCE = 1);
                Delete T_DE_EstimateTurnover where FDATE >= @SysDate AND FDATASOURCE = 1;");
            List<SqlParam> ps = new List<SqlParam> {
                    new SqlParam("@SysDate", KDDbType.DateTime, wyScheduleArg.SysDate)
                };
            SQLList.Add(new SqlObject(strSql.ToString(), ps));
        }
        /// <summary>
        /// 预估营业额生成
        /// </summary>
        /// <param name="sqlHeadRefer"></param>
        /// <param name="sqlFEntityRefer"></param>
        private void NewWyDiscount(string sqlHeadRefer, string sqlFEntityRefer, ref List<SqlObject> SQLList)
        {
            int CreateDays = wyScheduleArg.CreateDays;
            // One forecast header per store with reference data, per forecast day.
            string checkSql = string.Format(@"/*dialect*/ {0} SELECT COUNT(DISTINCT FORGID) FROM T ;", sqlHeadRefer);
            int FIDCount = DBUtils.ExecuteScalar<int>(ctx, checkSql, 0);
            if (FIDCount == 0) return;
            // Day 0 uses IDs FidMin to FidMin+FIDCount-1; day i is the same block shifted by
            // FIDCount*i.
            long FidMin = new SequenceReader(ctx).GetSequence<long>("T_DE_FoodWyDosage", FIDCount * CreateDays).ToArray()[0];
            string checkEntrySql = string.Format(@"/*dialect*/ {0} SELECT COUNT(1) FROM (SELECT DISTINCT T.FORGID,T.FFOODID FROM T 
                INNER JOIN POS_FoodDEF PFD ON PFD.FOODID = T.FFOODID AND PFD.FDOCUMENTSTATUS='C' AND PFD.FFORBIDSTATUS='A') ST ;", sqlFEntityRefer);
            int FIDEntryCount = DBUtils.ExecuteScalar<int>(ctx, checkEntrySql, 0);
            // Entry IDs are reserved as FIDEntryCount (distinct enabled store/food pairs) x
            // days; day i entries are offset by FIDEntryCount*i.
            long FEntryIdMin = new SequenceReader(ctx).GetSequence<long>("T_DE_FoodWyDosageEntry", FIDEntryCount * CreateDays).ToArray()[0];
            StringBuilder strSql = new StringBuilder();
            // Daily forecast = total turnover / number of reference days, rounded to 2 places. For
            // example, 200000 over 20 days gives 10000; FSTATICTISDAYS stores the 20.
            strSql.Append(string.Format(@"/*dialect*/ {0}
            INSERT INTO T_DE_FoodWyDosage(FID,FFormId,FBILLTYPEID,FORGID,FSTATICTISDAYS,FCALCULATEDATE,FTOTALAMOUNT,FBILLSTATUS,FCANCELSTATUS,FCREATORID,FCREATEDATE,FMODIFIERID,FMODIFYDATE,FAPPROVERID,FAPPROVEDATE,FCANCELLERID,FCANCELDATE,FREMARK,FDATASOURCE)
            SELECT ROW_NUMBER() OVER(ORDER BY FORGID) - 1 + @FidMin,@FFormId,@FBILLTYPEID,FORGID,DAYCOUNT,@CreateDate,ROUND(ISNULL(TOTALAMOUNT/DAYCOUNT,0),2),'C','A',@CreatorId,GETDATE(),@CreatorId,GETDATE(),@CreatorId,GETDATE(),0,NULL,'',1                        
            FROM (SELECT FORGID,SUM(FTOTALAMOUNT) TOTALAMOUNT,ISNULL((SELECT COUNT(1) FROM T WHERE FORGID = ST.FORGID),0) DAYCOUNT  FROM T ST GROUP BY FORGID) SST;", sqlHeadRefer));
            // FWYQTY = quantity × 10000 / header average daily amount / days. For example, 400
            // units, average 10000 and 20 days give 20 per ten-thousand. The entries find their
            // header by store and a SysDate date, so they must follow the header insert.
            strSql.Append(string.Format(@" {0}
            INSERT INTO T_DE_FoodWyDosageEntry(FID,FENTRYID,FDEPARTMENTID,FFOODID,FSEQ,FWYQTY,FAMOUNT)
            SELECT FID,FEntryId,DEPTID,FFOODID,ROW_NUMBER()over(partition by FID order by FID,FFOODID),ROUND(ISNULL(QTY*10000/FTOTALAMOUNT/FSTATICTISDAYS,0),2),ROUND(FOODAMOUNT/FSTATICTISDAYS,2)
            FROM (SELECT TWY.FID,ROW_NUMBER() OVER(ORDER BY TWY.FID,PFK.DEPTID,MT.FFOODID) - 1 + @FEntryIdMin FEntryId,PFK.DEPTID,MT.FFOODID,SUM(FQTY) QTY,SUM(MT.FFOODAMOUNT) FOODAMOUNT,
                TWY.FTOTALAMOUNT,TWY.FSTATICTISDAYS 
                FROM T MT 
                INNER JOIN T_DE_FoodWyDosage TWY ON TWY.FORGID = MT.FORGID AND DATEDIFF(dd ,TWY.FCALCULATEDATE ,@CreateDate)=0 
                INNER JOIN POS_FoodDEF PFD ON PFD.FOODID = MT.FFOODID AND PFD.FDOCUMENTSTATUS='C' AND PFD.FFORBIDSTATUS='A'
                LEFT JOIN Pos_FoodKind PFK ON PFK.FID = PFD.KindNo  
                GROUP BY TWY.FID,PFK.DEPTID,FFOODID,TWY.FTOTALAMOUNT,TWY.FSTATICTISDAYS) SST ;", sqlFEntityRefer));
            List<SqlParam> ps = new List<SqlParam> {
                    new SqlParam("@CreateDate", KDDbType.DateTime, wyScheduleArg.SysDate),
                    new SqlParam("@FidMin", KDDbType.Int64, FidMin),
                    new SqlParam("@FFormId", KDDbType.String, "JALMEREN_FoodWyDosage"),
                    new SqlParam("@FBILLTYPEID", KDDbType.String, "5bebca8dc3f52a"),
                    new SqlParam("@CreatorId", KDDbType.Int64, ctx.UserId),
                    new SqlParam("@FEntryIdMin", KDDbType.Int64, FEntryIdMin)
                };
            SQLList.Add(new SqlObject(strSql.ToString(), ps));
            strSql.Clear();
            // Exclusive upper bound of the day-0 header block that the loop copies.
            long FidMax = FidMin + FIDCount;
            // Copies the day-0 rows to each later day. For example, FidMin 1000 and FIDCount 3
            // give 1000-1002 for day 0, 1003-1005 for day 1 and 1006-1008 for day 2.
            for (int i = 1; i < CreateDays; i++)
            {
                DateTime theDay = wyScheduleArg.SysDate.AddDays(i);
                //FIDCount：是预估的单头数量，FIDEntryCount：是预估的单身数量，YGFidMin：是最小预估单头FID，YGFEntryIdMin：是最小预估单身
                long YGFidMin = FIDCount * i;
                // Entry IDs shift by FIDEntryCount per day, which requires the day-0 entry insert
                // to produce exactly FIDEntryCount rows.
                long YGFEntryIdMin = FIDEntryCount * i;
                // Selects rows inserted by the previous SqlObject, so this statement must stay
                // after it in the list.
                strSql.Append(string.Format(@"INSERT INTO T_DE_FoodWyDosage(FID,FFormId,FBILLTYPEID,FORGID,FSTATICTISDAYS,FCALCULATEDATE,FTOTALAMOUNT,FBILLSTATUS,FCANCELSTATUS,FCREATORID,FCREATEDATE,FMODIFIERID,FMODIFYDATE,FAPPROVERID,FAPPROVEDATE,FCANCELLERID,FCANCELDATE,FREMARK,FDATASOURCE)
               SELECT FID + {0},FFormId,FBILLTYPEID,FORGID,FSTATICTISDAYS,'{1}',FTOTALAMOUNT,FBILLSTATUS,FCANCELSTATUS,FCREATORID,FCREATEDATE,FMODIFIERID,FMODIFYDATE,FAPPROVERID,FAPPROVEDATE,FCANCELLERID,FCANCELDATE,FREMARK,FDATASOURCE
                FROM T_DE_FoodWyDosage
                WHERE FID >= {2} AND FID < {3};", YGFidMin, theDay, FidMin, FidMax));
                strSql.Append(string.Format(@"INSERT INTO T_DE_FoodWyDosageEntry(FID,FENTRYID,FDEPARTMENTID,FFOODID,FSEQ,FWYQTY,FAMOUNT)
               SELECT FID + {0},FENTRYID + {1},FDEPARTMENTID,FFOODID,FSEQ,FWYQTY,FAMOUNT 
                FROM T_DE_FoodWyDosageEntry
                WHERE FID >= {2} AND FID < {3};", YGFidMin, YGFEntryIdMin, FidMin, FidMax));
            }
            // Values are inlined in the text, so no parameters are needed.
            SQLList.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            //处理预估营业额
            HandleWyBill(FidMin, FIDCount, ref SQLList);
            //插入预估营业额单据
            NewEstimateTurnOver(FidMin, FIDCount, ref SQLList);
        }

        /// <summary>
        /// 预估营业额生成
        /// </summary>
        /// <param name="sqlHeadRefer"></param>
        /// <param name="sqlFEntityRefer"></param>
        private void NewWyDiscountByWeek(
            string sqlHeadRefer, string sqlFEntityRefer, string sqlWhere,
            ref List<SqlObject> SQLList)
        {
            StringBuilder strCountSql = new StringBuilder();
            // The int argument only sets capacity; the builder starts empty and collects
            // ",weekday" items that Substring(1) later trims.
            StringBuilder sbWeek = new StringBuilder(Convert.ToInt32(Convert.ToInt32(wyScheduleArg.SysDate.DayOfWeek.ToString("d"))));
            StringBuilder sbWYHead = new StringBuilder();
            StringBuilder sbWYEntry = new StringBuilder();
            // CreateDays is capped at 7, so each weekday occurs at most once here; that is what
            // lets weekday, store and food identify an entry row.
            for (int i = 0; i < wyScheduleArg.CreateDays; i++)
            {
                DateTime theDay = wyScheduleArg.SysDate.AddDays(i);
                var df = theDay.DayOfWeek.ToString("d");
                // DayOfWeek is 0 for Sunday, so +1 yields 1 to 7 as DATEPART(weekday) returns them
                // when the week starts on Sunday.
                int theWeekDay = Convert.ToInt16(df) + 1;//sql里面是用数值表示的:1-7 1为星期天        
                // The stores with reference data on that weekday, summed over all forecast days,
                // give the header count.
                strCountSql.Append(string.Format(@"UNION ALL SELECT COUNT(DISTINCT FORGID) num FROM T WHERE DATEPART(weekday, FCALCULATEDATE) = {0} ", theWeekDay));
                sbWeek.Append("," + theWeekDay);
                // Per forecast day and store: total turnover and number of reference days on the
                // same weekday.
                sbWYHead.Append(string.Format(@"UNION ALL SELECT FORGID,'{0}' FDate,SUM(FTOTALAMOUNT) TOTALAMOUNT,ISNULL((SELECT COUNT(1) FROM T WHERE FORGID = ST.FORGID AND DATEPART(weekday, FCALCULATEDATE) = {1}),0) DAYCOUNT
                    FROM T ST WHERE DATEPART(weekday, FCALCULATEDATE) = {1} GROUP BY FORGID ", theDay, theWeekDay));
                // Per forecast day: food sums from reference rows of that weekday, attached to the
                // header inserted for that store and day.
                sbWYEntry.Append(string.Format(@"UNION ALL SELECT TWY.FID,FFOODID,SUM(FQTY) QTY,SUM(MT.FFOODAMOUNT) FOODAMOUNT, TWY.FTOTALAMOUNT,TWY.FSTATICTISDAYS 
                    FROM T MT 
                    INNER JOIN T_DE_FoodWyDosage TWY ON TWY.FORGID = MT.FORGID AND DATEDIFF(dd ,TWY.FCALCULATEDATE ,'{0}')=0
                    WHERE DATEPART(weekday, MT.FCALCULATEDATE) = {1} 
                    GROUP BY TWY.FID,FFOODID,TWY.FTOTALAMOUNT,TWY.FSTATICTISDAYS ", theDay, theWeekDay));
            }
            // Substring(9) removes the leading "UNION ALL" of the first fragment.
            string wykcSql = string.Format(@"/*dialect*/ {0} select SUM(num) from ({1})SST;", sqlHeadRefer, strCountSql.ToString().Substring(9));
            int FIDCount = DBUtils.ExecuteScalar<int>(ctx, wykcSql, 0);
            if (FIDCount == 0) return;
            // FIDCount already covers all forecast days, so it is not multiplied by CreateDays
            // here.
            long FidMin = new SequenceReader(ctx).GetSequence<long>("T_DE_FoodWyDosage", FIDCount).ToArray()[0];
            // Counts distinct (weekday, store, food) rows, which must equal the entry rows produced,
            // since FENTRYID is assigned from this reserved block.
            string checkEntrySql = string.Format(@"/*dialect*/ {0}
               SELECT COUNT(1) FROM (SELECT DISTINCT DATEPART(weekday, FCALCULATEDATE) FWeek,T.FORGID,FFOODID FROM T 
                INNER JOIN POS_FoodDEF PFD ON PFD.FOODID = T.FFOODID AND PFD.FDOCUMENTSTATUS='C' AND PFD.FFORBIDSTATUS='A')ST 
	        WHERE FWeek IN ({1});", sqlFEntityRefer, sbWeek.ToString().Substring(1));
            int FIDEntryCount = DBUtils.ExecuteScalar<int>(ctx, checkEntrySql, 0);
            long FEntryIdMin = new SequenceReader(ctx).GetSequence<long>("T_DE_FoodWyDosageEntry", FIDEntryCount).ToArray()[0];
            StringBuilder strWySql = new StringBuilder();
            // Headers are numbered by date and then store, each averaging the turnover of its
            // weekday.
            strWySql.Append(string.Format(@"/*dialect*/ {0}
            INSERT into T_DE_FoodWyDosage(FID,FFormId,FBILLTYPEID,FORGID,FSTATICTISDAYS,FCALCULATEDATE,FTOTALAMOUNT,FBILLSTATUS,FCANCELSTATUS,FCREATORID,FCREATEDATE,FMODIFIERID,FMODIFYDATE,FAPPROVERID,FAPPROVEDATE,FCANCELLERID,FCANCELDATE,FREMARK,FDATASOURCE)
            SELECT ROW_NUMBER() OVER(ORDER BY FDate,FORGID) - 1 + @FidMin,@FFormId,@FBILLTYPEID,FORGID,DAYCOUNT,FDate,ROUND(ISNULL(TOTALAMOUNT/DAYCOUNT,0),2),'C','A',@CreatorId,GETDATE(),@CreatorId,GETDATE(),@CreatorId,GETDATE(),0,NULL,'',1
            FROM ({1}) SST ;", sqlHeadRefer, sbWYHead.ToString().Substring(9)));

            // Entries are numbered by header and food; FSEQ restarts at 1 for each header, and
            // FWYQTY uses the same formula as the flat variant.
            strWySql.Append(string.Format(@"{0}
            INSERT INTO T_DE_FoodWyDosageEntry(FID,FENTRYID,FDEPARTMENTID,FFOODID,FSEQ,FWYQTY,FAMOUNT)
            SELECT SSST.FID,SSST.FENTRYID,SSST.DEPTID,SSST.FFOODID,FSEQ,SSST.FWYQTY,SSST.FAMOUNT
            FROM ( SELECT SST.FID,ROW_NUMBER() OVER(ORDER BY SST.FID,SST.FFOODID) - 1 + @FEntryIdMin FENTRYID,SST.FFOODID,ROW_NUMBER()over(partition by SST.FID order by SST.FID,SST.FFOODID) FSEQ,
            ROUND(ISNULL(QTY*10000/FTOTALAMOUNT/FSTATICTISDAYS,0),2) FWYQTY,ROUND(FOODAMOUNT/FSTATICTISDAYS,2) FAMOUNT,PFK.DEPTID  
            FROM ({1}) SST 
            INNER JOIN POS_FoodDEF PFD ON PFD.FOODID = SST.FFOODID AND PFD.FDOCUMENTSTATUS='C' AND PFD.FFORBIDSTATUS='A'
            LEFT JOIN Pos_FoodKind PFK ON PFK.FID = PFD.KindNo ) SSST ;", sqlFEntityRefer, sbWYEntry.ToString().Substring(9)));
            List<SqlParam> ps = new List<SqlParam> {
                    new SqlParam("@FidMin", KDDbType.Int64, FidMin),
                    new SqlParam("@FFormId", KDDbType.String, "JALMEREN_FoodWyDosage"),
                    new SqlParam("@FBILLTYPEID", KDDbType.String, "5bebca8dc3f52a"),
                    new SqlParam("@CreatorId", KDDbType.Int64, ctx.UserId),
                    new SqlParam("@FEntryIdMin", KDDbType.Int64, FEntryIdMin)
                };
            SQLList.Add(new SqlObject(strWySql.ToString(), ps));
            //处理预估营业额
            HandleWyBill(FidMin, FIDCount, ref SQLList);
            NewEstimateTurnOverByWeek(FidMin, FIDCount, sqlWhere, ref SQLList);
        }

        /// <summary>
        /// 计算预估开始编码
        /// </summary>
        /// <param name="FIDCount">拼写记录条数</param>
        private void HandleWyBill(long FidMin, int FIDCount, ref List<SqlObject> SQLList)
        {
            StringBuilder strSql = new StringBuilder();
            CommonService commonService = new CommonService();
            // The count of numbers requested decides how many header IDs from FidMin receive a
            // bill number.
            List<BillNoInfo> lstBillNo = commonService.GetBillNo(ctx, "JALMEREN_FoodWyDosage", FIDCount * wyScheduleArg.CreateDays, null);
            StringBuilder unionStr = new StringBuilder();
            int rownum = 0;
            foreach (var item in lstBillNo)
            {
                // The nth number goes to FID FidMin + n; for example, with FidMin 1000 the first
                // number goes to 1000.
                unionStr.Append(string.Format("union all SELECT {0} rownum,'{1}' billNo ", (rownum + FidMin), item.BillNo));
                rownum++;
            }
            //采用哪个国家资源
            strSql.Append(string.Format(@"/*dialect*/MERGE INTO T_DE_FoodWyDosage TDF
            USING(SELECT DISTINCT TOAD.FSUBORGID,FCURRENCYID FROM T_BD_ACCOUNTBOOK TBA 
            INNER JOIN T_ORG_ACCOUNTSYSTEM TOAS ON TOAS.FACCTSYSTEMID = TBA.FACCTSYSTEMID
            INNER JOIN T_ORG_ACCTSYSENTRY TOAE ON TOAE.FACCTSYSTEMID = TBA.FACCTSYSTEMID
            INNER JOIN T_ORG_ACCTSYSDETAIL TOAD ON TOAD.FENTRYID = TOAE.FENTRYID )T
            ON (T.FSUBORGID = TDF.FORGID AND TDF.FID >= {0})
            WHEN MATCHED THEN 
            UPDATE SET FCURRENCYID = T.FCURRENCYID,
            FCURRENCYIDBASE = T.FCURRENCYID; ", FidMin));
            strSql.Append(string.Format(@"MERGE INTO T_DE_FoodWyDosage TDF
            USING({0})MT
            ON (MT.rownum = TDF.FID)
            WHEN MATCHED THEN 
            UPDATE SET FBillNo = MT.billNo; ", unionStr.ToString().Substring(9)));
            SQLList.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
        }
        /// <summary>
        /// 突然！！！需要预估营业额
        /// </summary>
        /// <param name="FidMin"></param>
        /// <param name="FIDCount">拼写记录条数</param>
        private void NewEstimateTurnOver(long FidMin, int FIDCount, ref List<SqlObject> SQLList)
        {
            StringBuilder strSql = new StringBuilder();
            CommonService commonService = new CommonService();
            // The new header IDs are also kept for the later model update.
            List<long> lstEstimateFid = new SequenceReader(ctx).GetSequence<long>("T_DE_EstimateTurnover", FIDCount).ToList();
            long YGFidMin = lstEstimateFid[0];
            lstEstimateFid.ToList().ForEach(p => estimateAmountFidList.Add(p));
            long YGFpkidMin = new SequenceReader(ctx).GetSequence<long>("T_DE_EstimateTurnover_L", FIDCount).ToArray()[0];
            long YGFEntryIdMin = new SequenceReader(ctx).GetSequence<long>("T_DE_EstimateTurnoverEntry", FIDCount * wyScheduleArg.CreateDays).ToArray()[0];
            // Positions here start at 0, unlike HandleWyBill, because they are matched against FID
            // - FidMin.
            List<BillNoInfo> lstBillNo = commonService.GetBillNo(ctx, "DE_StoreEstimateTurnover", FIDCount, null);
            StringBuilder unionStr = new StringBuilder();
            int rownum = 0;
            foreach (var item in lstBillNo)
            {
                unionStr.Append(string.Format("union all SELECT {0} rownum,'{1}' billNo ", rownum, item.BillNo));
                rownum++;
            }
            // Only day-0 headers are read, one per store. The estimate header ID is YGFidMin +
            // (forecast ID - FidMin), and currency is copied from the forecast header, so
            // HandleWyBill's statements must run first.
            strSql.Append(string.Format(@"/*dialect*/ INSERT INTO T_DE_EstimateTurnover
            (FID,FFormId,FBILLTYPEID,FBILLNO,FORGID,FDATE,FBILLSTATUS,FCANCELSTATUS,FREMARK,FCREATORID,FCREATEDATE,FMODIFIERID,FMODIFYDATE,FAPPROVERID,FAPPROVEDATE,FCANCELLERID,FCANCELDATE,FCURRENCYID,FCURRENCYIDBASE,FDEFAULTSAFEPARAM,FEXCHANGETYPEID,FDATASOURCE,FREFERDAYS)
           SELECT TDF.FID - @FidMin + @YGFidMin,@FFormId,@FBILLTYPEID,MT.billNo,FORGID,@SysDate,'C','A',NULL,@CreatorId,GETDATE(),@CreatorId,GETDATE(),@CreatorId,GETDATE(),0,NULL,FCURRENCYID,FCURRENCYIDBASE,1,1,1,@FREFERDAYS
            FROM T_DE_FoodWyDosage TDF
            INNER JOIN ({0})MT ON MT.rownum = TDF.FID - @FidMin
            WHERE FID >= @FidMin AND FID < @FidMaxRefer;", unionStr.ToString().Substring(9)));
            // One localized name per document in the user's locale, built from SysDate's year,
            // month and day.
            strSql.AppendFormat(@"INSERT INTO T_DE_EstimateTurnover_L
            (FPKID,FID,FLOCALEID,FNAME)
           SELECT MT.rownum +  @YGFpkidMin,MT.rownum + @YGFidMin,@localId,DATENAME(YEAR,@SysDate)+'年'+ DATENAME(MONTH,@SysDate)+'月'+ DATENAME(DAY,@SysDate)+'日'+'预估营业额'
            FROM ({0}) MT;", unionStr.ToString().Substring(9));
            // DENSE_RANK over FORGID reproduces the store order used to number the day-0 headers,
            // so each entry lands on its store's estimate header. FSEQ counts the days per store
            // by date, and both amounts start as the forecast daily total.
            strSql.Append(string.Format(@"INSERT INTO T_DE_EstimateTurnoverEntry
            (FID,FEntryID,FSeq,FESTIMATEDATE,FSAFEPARAM,FESTIMATEAMOUNT,FREFERAMOUNT)
           SELECT DENSE_RANK() over(order by FORGID) - 1 + @YGFidMin,FID - @FidMin + @YGFEntryIdMin,ROW_NUMBER()over(partition by FORGID order by FORGID,FCALCULATEDATE) ,FCALCULATEDATE,1,FTOTALAMOUNT,FTOTALAMOUNT 
            FROM T_DE_FoodWyDosage
            WHERE FId >= @FidMin AND FID < @FidAllMaxRefer;"));
            List<SqlParam> ps = new List<SqlParam> {
                    new SqlParam("@SysDate", KDDbType.DateTime, wyScheduleArg.SysDate),
                    new SqlParam("@FidMin", KDDbType.Int64, FidMin),
                    new SqlParam("@FidMaxRefer", KDDbType.Int64, FidMin + FIDCount),
                    new SqlParam("@FidAllMaxRefer", KDDbType.Int64, FidMin + FIDCount * wyScheduleArg.CreateDays),
                    new SqlParam("@YGFidMin", KDDbType.Int64, YGFidMin),
                    new SqlParam("@YGFpkidMin", KDDbType.Int64, YGFpkidMin),
                    new SqlParam("@YGFEntryIdMin", KDDbType.Int64, YGFEntryIdMin),
                    new SqlParam("@FFormId", KDDbType.String, "DE_StoreEstimateTurnover"),
                    new SqlParam("@FBILLTYPEID", KDDbType.String, "58cb8921d78850"),
                    new SqlParam("@CreatorId", KDDbType.Int64, ctx.UserId),
                    new SqlParam("@FREFERDAYS", KDDbType.Int16, wyScheduleArg.ReferDays),
                    new SqlParam("@localId", KDDbType.Int32, ctx.UserLocale.LCID)
                };
            SQLList.Add(new SqlObject(strSql.ToString(), ps));
        }
        /// <summary>
        /// 突然！！！需要预估营业额
        /// </summary>
        /// <param name="FidMin"></param>
        /// <param name="FIDCount">拼写记录条数</param>
        private void NewEstimateTurnOverByWeek(long FidMin, int FIDCount, string sqlWhere, ref List<SqlObject> SQLList)
        {
            StringBuilder strSql = new StringBuilder();
            CommonService commonService = new CommonService();
            // Runs at once against the fact table, which is still filled because its truncation
            // waits at the end of the batch.
            string strCount = string.Format(@"SELECT COUNT(DISTINCT FORGID) FROM T_DE_FoodFactWyDosage WHERE {0}", sqlWhere);
            int FIDOrgCount = DBUtils.ExecuteScalar<int>(ctx, strCount, 0);
            var lstTemp = new SequenceReader(ctx).GetSequence<long>("T_DE_EstimateTurnover", FIDOrgCount).ToList();
            long YGFidMin = lstTemp[0];
            lstTemp.ToList().ForEach(p => estimateAmountFidList.Add(p));
            long YGFpkidMin = new SequenceReader(ctx).GetSequence<long>("T_DE_EstimateTurnover_L", FIDOrgCount).ToArray()[0];
            // FIDCount is the total forecast header count here, so one entry ID is reserved per
            // header.
            long YGFEntryIdMin = new SequenceReader(ctx).GetSequence<long>("T_DE_EstimateTurnoverEntry", FIDCount).ToArray()[0];
            List<BillNoInfo> lstBillNo = commonService.GetBillNo(ctx, "DE_StoreEstimateTurnover", FIDOrgCount, null);
            StringBuilder unionStr = new StringBuilder();
            int rownum = 0;
            foreach (var item in lstBillNo)
            {
                unionStr.Append(string.Format("union all SELECT {0} rownum,'{1}' billNo ", rownum, item.BillNo));
                rownum++;
            }
            // Headers are numbered by FORGID over the distinct stores of this run's forecast
            // headers; the entry insert's DENSE_RANK uses the same order, so the two stay aligned.
            strSql.Append(string.Format(@"/*dialect*/ INSERT INTO T_DE_EstimateTurnover
            (FID,FFormId,FBILLTYPEID,FBILLNO,FORGID,FDATE,FBILLSTATUS,FCANCELSTATUS,FREMARK,FCREATORID,FCREATEDATE,FMODIFIERID,FMODIFYDATE,FAPPROVERID,FAPPROVEDATE,FCANCELLERID,FCANCELDATE,FCURRENCYID,FCURRENCYIDBASE,FDEFAULTSAFEPARAM,FEXCHANGETYPEID,FDATASOURCE,FREFERDAYS)
           SELECT T.rownum + @YGFidMin,@FFormId,@FBILLTYPEID,MT.billNo,FORGID,@SysDate,'C','A',NULL,@CreatorId,GETDATE(),@CreatorId,GETDATE(),@CreatorId,GETDATE(),0,NULL,FCURRENCYID,FCURRENCYIDBASE,1,1,1,@FREFERDAYS
            FROM (SELECT ROW_NUMBER() OVER(ORDER BY FORGID) -1 rownum,FORGID,FCURRENCYID,FCURRENCYIDBASE 
                FROM (Select DISTINCT FORGID,FCURRENCYID,FCURRENCYIDBASE FROM T_DE_FoodWyDosage WHERE FID >= @FidMin AND FID < @FidMaxRefer) TDF) T
            INNER JOIN ({0})MT ON MT.rownum = T.rownum;", unionStr.ToString().Substring(9)));
            strSql.AppendFormat(@"INSERT INTO T_DE_EstimateTurnover_L
            (FPKID,FID,FLOCALEID,FNAME)
           SELECT MT.rownum +  @YGFpkidMin,MT.rownum + @YGFidMin,@localId,DATENAME(YEAR,@SysDate)+'年'+ DATENAME(MONTH,@SysDate)+'月'+ DATENAME(DAY,@SysDate)+'日'+'预估营业额'
            FROM ({0})MT ;", unionStr.ToString().Substring(9));
            // The range up to FidMin + FIDCount covers every forecast day here.
            strSql.Append(string.Format(@"INSERT INTO T_DE_EstimateTurnoverEntry
            (FID,FEntryID,FSeq,FESTIMATEDATE,FSAFEPARAM,FESTIMATEAMOUNT,FREFERAMOUNT)
           SELECT DENSE_RANK() over(order by FORGID) - 1 + @YGFidMin,FID - @FidMin + @YGFEntryIdMin,ROW_NUMBER()over(partition by FORGID order by FORGID,FCALCULATEDATE) ,FCALCULATEDATE,1,FTOTALAMOUNT,FTOTALAMOUNT 
            FROM T_DE_FoodWyDosage
            WHERE FId >= @FidMin AND FID < @FidMaxRefer;"));
            List<SqlParam> ps = new List<SqlParam> {
                    new SqlParam("@SysDate", KDDbType.DateTime, wyScheduleArg.SysDate),
                    new SqlParam("@FidMin", KDDbType.Int64, FidMin),
                    new SqlParam("@FidMaxRefer", KDDbType.Int64, FidMin + FIDCount),
                    new SqlParam("@YGFidMin", KDDbType.Int64, YGFidMin),
                    new SqlParam("@YGFpkidMin", KDDbType.Int64, YGFpkidMin),
                    new SqlParam("@YGFEntryIdMin", KDDbType.Int64, YGFEntryIdMin),
                    new SqlParam("@FFormId", KDDbType.String, "DE_StoreEstimateTurnover"),
                    new SqlParam("@FBILLTYPEID", KDDbType.String, "58cb8921d78850"),
                    new SqlParam("@CreatorId", KDDbType.Int64, ctx.UserId),
                    new SqlParam("@FREFERDAYS", KDDbType.Int16, wyScheduleArg.ReferDays),
                    new SqlParam("@localId", KDDbType.Int32, ctx.UserLocale.LCID)
                };
            SQLList.Add(new SqlObject(strSql.ToString(), ps));
        }
        /// <summary>
        /// 重算预估营业额点
        /// </summary>
        private void AlterAmtByWeek(string sqlHeadRefer, ref List<SqlObject> SQLList)
        {
            var df = wyScheduleArg.SysDate.DayOfWeek.ToString("d");
            int thisWeekDay = Convert.ToInt16(df);//sql里面是用数值表示的
            // Moves each weekday to the next date on or after SysDate. For example, from Wednesday
            // (4), Monday (2) gives +5 and Friday (6) gives +2; dates with no forecast row match
            // nothing.
            string sqlWeekAmt = string.Format(@"/*dialect*/ {0} ,ST AS (
            SELECT FORGID,CASE WHEN weekDay >= thisWeekDay THEN DATEADD(dd,weekDay - thisWeekDay, '{1}') ELSE DATEADD(dd,weekDay + 7 - thisWeekDay, '{1}') END estimateDate,
                ROUND(TOTALAMOUNT/DAYCOUNT, 2) dayAmt
            FROM (SELECT FORGID,DATEPART(weekday, FCALCULATEDATE) weekDay,DATEPART(weekday ,'{1}') thisWeekDay,SUM(FTOTALAMOUNT) TOTALAMOUNT,COUNT(1) DAYCOUNT
            FROM T  
            GROUP BY FORGID,DATEPART(weekday, FCALCULATEDATE)) DT) ", sqlHeadRefer, wyScheduleArg.SysDate);
            StringBuilder strSql = new StringBuilder();
            strSql.Append(sqlWeekAmt);
            // Only estimate documents dated SysDate with FDATASOURCE = 1 are changed, which are
            // the ones this run created.
            strSql.AppendFormat(@"UPDATE TDEE
            SET FESTIMATEAMOUNT = ST.dayAmt, FREFERAMOUNT = ST.dayAmt
            FROM T_DE_EstimateTurnover TDE,T_DE_EstimateTurnoverEntry TDEE,ST
            WHERE TDE.FID = TDEE.FID AND FDATE = '{0}' AND FDATASOURCE = 1
            AND TDE.FORGID = ST.FORGID AND TDEE.FESTIMATEDATE = ST.estimateDate;", wyScheduleArg.SysDate);
            // The CTE is repeated because a WITH clause belongs only to the single statement after
            // it.
            strSql.AppendLine(sqlWeekAmt);
            // Scales each food amount by new total / old total. For example, 300 with 10000
            // changing to 12000 becomes 360; this reads the old FTOTALAMOUNT, so it must run
            // before the header update.
            strSql.AppendFormat(@"UPDATE TDEE
            SET FAMOUNT = ROUND(FAMOUNT * ST.dayAmt / FTOTALAMOUNT, 2)
            FROM t_DE_FoodWyDosage TDE,t_DE_FoodWyDosageEntry TDEE,ST
            WHERE TDE.FID = TDEE.FID  AND FDATASOURCE = 1
            AND TDE.FORGID = ST.FORGID AND TDE.FCALCULATEDATE = ST.estimateDate;");
            strSql.AppendLine(sqlWeekAmt);
            // Header totals are replaced last; FWYQTY is left unchanged.
            strSql.AppendFormat(@"UPDATE TDE
            SET FTOTALAMOUNT = ST.dayAmt
            FROM t_DE_FoodWyDosage TDE,ST
            WHERE FDATASOURCE = 1
            AND TDE.FORGID = ST.FORGID AND TDE.FCALCULATEDATE = ST.estimateDate");
            List<SqlParam> ps = new List<SqlParam> { };
            SQLList.Add(new SqlObject(strSql.ToString(), ps));
        }

        /// <summary>
        /// 获取计划
        /// </summary>
        /// <param name="schedule"></param>
        private void GetScheduleInfo(Schedule schedule)
        {
            string upDatetSql = @"SELECT Top 1 FCreateDays,FReferDays,FISCOMPUTEBYWEEK,FONLYAMTBYWEEK,FISDEDUCTINITDAYS,FInitDays FROM T_TALNOVEL_DailyTurnoverService WHERE FSCHEDULEID=@ScheduleId";
            DynamicObjectCollection upPsnFormIdTypes = DBUtils.ExecuteDynamicObject(ctx, upDatetSql, null, null, CommandType.Text,
                new SqlParam("@ScheduleId", KDDbType.String, schedule.ScheduleTypeId));
            DynamicObject item = upPsnFormIdTypes.First();
            wyScheduleArg.Schedule = schedule;
            // Formatting and re-parsing the short date drops the time, so SysDate is today at
            // midnight.
            wyScheduleArg.SysDate = Convert.ToDateTime(TimeServiceHelper.GetSystemDateTime(ctx).ToShortDateString());
            // Forecast days are capped at 7, so a setting of 10 yields 7.
            wyScheduleArg.CreateDays = Convert.ToInt16(item["FCreateDays"]) > 7 ? 7 : Convert.ToInt16(item["FCreateDays"]);
            wyScheduleArg.ReferDays = Convert.ToInt16(item["FReferDays"]);
            wyScheduleArg.IsComputeByWeek = Convert.ToBoolean(Convert.ToInt16(item["FISCOMPUTEBYWEEK"]));
            wyScheduleArg.OnlyAmtByWeek = Convert.ToBoolean(Convert.ToInt16(item["FONLYAMTBYWEEK"]));
            wyScheduleArg.IsDeductInitDays = Convert.ToBoolean(Convert.ToInt16(item["FISDEDUCTINITDAYS"]));
            wyScheduleArg.InitDays = Convert.ToInt16(item["FInitDays"]);
        }
        /// <summary>
        /// 获取组织最小消费日期
        /// </summary>
        /// <returns></returns>
        private DynamicObjectCollection GetOrgMinSaleDate()
        {
            //获取组织最小开始计算时间
            string strSql = @"SELECT DISTINCT FORGID,MIN(FBUSINESSDATE) FDATE FROM T_TALNOVEL_POSSalesBill WHERE FDOCUMENTSTATUS = 'C' GROUP BY FORGID;";
            return DBUtils.ExecuteDynamicObject(ctx, strSql);
        }

        /// <summary>
        /// 事实餐厅搂数据集合是否有数据
        /// </summary>
        private bool IsHaveFactWyData()
        {
            bool bResult = false;
            string strSql = @"SELECT COUNT(1) FROM T_DE_FoodFactWyDosage ;";
            int wyCount = DBUtils.ExecuteScalar<int>(ctx, strSql, 0);
            if (wyCount > 0)
            {
                bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// Steps back from sysDate by the schedule interval in its unit; for example, interval 2 in
        /// weeks gives 14 days, and any other unit returns sysDate unchanged.
        /// </summary>
        private DateTime GetMinCreateDay(DateTime sysDate, Schedule schedule)
        {
            DateTime minCreateDate = sysDate;
            switch (schedule.ExecuteIntervalUnit)
            {
                case ExecuteIntervalUnit.Day:
                    minCreateDate = sysDate.AddDays(-schedule.ExecuteInterval);
                    break;
                case ExecuteIntervalUnit.Week:
                    minCreateDate = sysDate.AddDays(-schedule.ExecuteInterval * 7);
                    break;
                case ExecuteIntervalUnit.Month:
                    minCreateDate = sysDate.AddMonths(-schedule.ExecuteInterval);
                    break;
                case ExecuteIntervalUnit.Year:
                    minCreateDate = sysDate.AddYears(-schedule.ExecuteInterval);
                    break;
                default:
                    break;
            }
            return minCreateDate;
        }

    }
}

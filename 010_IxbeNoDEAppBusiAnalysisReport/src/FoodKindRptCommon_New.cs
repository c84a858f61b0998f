/*
 * Builds the SQL for a POS sales report with one row per settled bill: its shop, time period,
 * room, cashier and cook, plus two amount columns for each food kind. CrossKindInfo reads the food
 * kinds under the current org filter once per filter value. It turns them into the column list and
 * the matching sum(case ...) SQL, and SplitQuoteName tests a line's shop against the orgs that use
 * each kind. ViewTable needs Getfilter to have stored g_filter first. It stages bills, lookups,
 * bill lines, per-bill kind totals and cook rosters in seven temp tables, selects the joined rows
 * into the target table and drops the temp tables in the same batch.
 */
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.Report;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    public class FoodKindRptCommon_New : SimpleRptBase_New
    {
        /// <summary>
        /// 存放条件过滤器
        /// </summary>
        protected IRptParams g_filter;

        /// <summary>
        /// Cached result of CrossKindInfo; null until first read, then replaced whenever the org
        /// filter text changes.
        /// </summary>
        private Tuple<List<Tuple<string, string, string>>, string> crossKindInfo = null;        

        /// <summary>
        /// Item1 holds one (kind name, amount column, discounted-amount column) triple per
        /// kind/name pair. Item2 is the SQL fragment that computes those same columns in that same
        /// order, so ViewTable can emit the select list and the sums from one object.
        /// </summary>
        protected Tuple<List<Tuple<string, string, string>>, string> CrossKindInfo
        {
            get
            {                            
                // The cache key lastOrgFilterString is per instance, so the cache is rebuilt when
                // this instance's filter differs from the one it was last built for.
                if (crossKindInfo == null || lastOrgFilterString!= OrgFilterString)
                {
                    lastOrgFilterString = OrgFilterString;
                    // Distinct kind number, using org and localized name; the name falls back to
                    // the kind number when the user's locale has no translation.
                    string sql = string.Format(@"SELECT distinct PF.FNUMBER KINDNO,FUSEORGID,ISNULL(PFL.FNAME,PF.FNUMBER) FName
                                        FROM POS_FOODKIND PF LEFT JOIN POS_FOODKIND_L PFL ON PF.FID=PFL.FID AND PFL.FLocaleID={0} 
                                        WHERE 1=1 {1} ", Context.UserLocale.LCID, string.IsNullOrEmpty(OrgFilterString) ? string.Empty : string.Format(" And {0}", OrgFilterString));
                    DataTable dt = DBServiceHelper.ExecuteDataSet(Context, sql).Tables[0];
                    // Groups rows by kind number, then by name within each number, so one number
                    // with two different names yields two columns. NameGrp joins the orgs sharing
                    // that number and name with a doubled single quote, which is one quote once
                    // placed inside a SQL literal.
                    var q = from dr in dt.AsEnumerable()
                            group dr by dr.Field<string>("KINDNO")
                            into drGrp
                            select from kde in drGrp
                                   group kde by kde.Field<string>("FName")
                                   into drpGrp
                                   select new { KindNo = drGrp.Key, FName = drpGrp.Key, NameGrp = string.Join("''", from kind in drpGrp select kind["FUSEORGID"]) };
                    List<Tuple<string, string, string>> ttList = new List<Tuple<string, string, string>>();
                    StringBuilder caseWhenClause = new StringBuilder();
                    // i and j advance together once per pair, so FKind{n} and FKindDisc{n} always
                    // share an index with the n-th entry in ttList.
                    var i = 0;
                    var j = 0;
                    foreach (var kindGroup in q)
                    {
                        foreach (var namedKind in kindGroup)
                        {
                            // Single quotes in the kind number are doubled so it can sit inside
                            // the KindNo='...' literal.
                            string kindNo = (namedKind.KindNo ?? string.Empty).Replace("'", "''");
                            ttList.Add(new Tuple<string, string, string>(string.Format(@"{0}", namedKind.FName), string.Format(@"FKind{0}", i), string.Format(@"FKindDisc{0}", i)));
                            // Per-bill sum of line amount minus the matching cancel amount,
                            // counted only for lines of this kind whose shop is in the org group
                            // and whose Qty is nonzero.
                            caseWhenClause.Append(string.Format(@",sum(case when (KindNo='{1}' and ({2}) and Qty<>0) then isnull(aa.TotalAmt,0)-isnull(B.FCancelAmt,0) else 0 end) FKind{0}", i++, kindNo, SplitQuoteName(namedKind.NameGrp)));
                            // Same as the previous column but also subtracts the free amount and
                            // the scheme-deducted amount.
                            caseWhenClause.Append(string.Format(@",sum(case when (KindNo='{1}' and ({2}) and Qty<>0) then isnull(aa.TotalAmt,0)-isnull(B.FCancelAmt,0)-isnull(C.FFreeAmt,0)-isnull(aa.FSchemeDeductedAmt,0) else 0 end) FKindDisc{0}", j++, kindNo, SplitQuoteName(namedKind.NameGrp)));
                        }
                    }
                    crossKindInfo = new Tuple<List<Tuple<string, string, string>>, string>(ttList, caseWhenClause.ToString());
                }
                return crossKindInfo;
            }
        }

        private string lastOrgFilterString = string.Empty;

        /// <summary>
        /// Returns a SQL condition that is true when aa.fshopid is one of the ids in str, a list
        /// separated by doubled quotes. QUOTENAME wraps both the shop id and the list in quote
        /// characters, so CHARINDEX only matches a whole id, never part of a longer one.
        /// </summary>
        private string SplitQuoteName(string str)
        {
            StringBuilder strBuider = new StringBuilder();
            // QUOTENAME accepts only 128 characters of input, so lists longer than 100 characters
            // are cut into pieces joined with "or".
            if (str.Length <= 100)
            {
                strBuider.Append(string.Format("CHARINDEX(QUOTENAME(aa.fshopid,''''),QUOTENAME('{0}',''''))>0", str));
            }
            else
            {
                // Rough number of pieces; for a 250-character list tlen is 2, giving at most three
                // conditions.
                int tlen = str.Length / 100;
                string cstr = str;
                for (int i = 0; i < tlen; i++)
                {
                    if (strBuider.Length > 0)
                    {
                        strBuider.Append(" or ");
                    }
                    // Looks for the first separator at or after character 100, so a cut never
                    // falls inside an id.
                    int nIndex = cstr.Substring(100, cstr.Length - 100).IndexOf("''");
                    if (nIndex < 0)
                    {
                        // No separator after character 100: the whole remainder goes into one
                        // condition.
                        strBuider.Append(string.Format("CHARINDEX(QUOTENAME(aa.fshopid,''''),QUOTENAME('{0}',''''))>0", cstr));
                        break;
                    }
                    string subStr = cstr.Substring(0, 100 + nIndex);
                    strBuider.Append(string.Format("CHARINDEX(QUOTENAME(aa.fshopid,''''),QUOTENAME('{0}',''''))>0", subStr));
                    // The remainder keeps its leading separator, so its first id is still
                    // delimited by quotes.
                    cstr = cstr.Substring(100 + nIndex, cstr.Length - (100 + nIndex));

                    // Stops once the rest is short enough or the planned piece count is used up,
                    // emitting the remainder as the final condition. For 250 characters: piece 1
                    // ends near 103, piece 2 near 205, and the rest becomes the third condition.
                    if (cstr.Length <= 100 || (i + 1) >= tlen)
                    {
                        if (strBuider.Length > 0)
                        {
                            strBuider.Append(" or ");
                        }
                        strBuider.Append(string.Format("CHARINDEX(QUOTENAME(aa.fshopid,''''),QUOTENAME('{0}',''''))>0", cstr));
                        break;
                    }
                }
            }
            return strBuider.ToString();
        }

        protected override string DefaultOrder
        {
            get;
            set;
        }

        public override void Initialize()
        {
            base.Initialize();
            // Turns on group summaries and all-column mode after the base setup has run.
            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.SimpleAllCols = true;
        }

        /// <summary>
        /// Returns one SQL batch; tableName receives the final rows, and every temp table created
        /// here is dropped at the end of the batch.
        /// </summary>
        protected override string ViewTable(string tableName)
        {
            DynamicObject filterObject = this.g_filter.FilterParameter.CustomFilter;
            // Dates are reduced to yyyy-MM-dd strings and compared against shopday as text
            // literals.
            string FBeginDate = Convert.ToDateTime(this.GetDataByKey(filterObject, "FBeginDate")).ToString("yyyy-MM-dd");
            string FEndDate = Convert.ToDateTime(this.GetDataByKey(filterObject, "FEndDate")).ToString("yyyy-MM-dd");

            // The three POS tables are resolved through GetSplitTableSQL for the chosen date
            // range, and the results are used as FROM sources.
            string billTable = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_Bill", FBeginDate, FEndDate);
            string stateTable = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillState", FBeginDate, FEndDate);
            string foodTable = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillFood", FBeginDate, FEndDate);

            //拼接SQL的过滤条件
            StringBuilder sbSql = new StringBuilder();

            var tmpTbl_1 = this.GetTmpTableName();
            var tmpTbl_2 = this.GetTmpTableName();
            var tmpTbl_3 = this.GetTmpTableName();
            var tmpTbl_4 = this.GetTmpTableName();
            var tmpTbl_5 = this.GetTmpTableName();
            var tmpTbl_6 = this.GetTmpTableName();
            var tmpTbl_7 = this.GetTmpTableName();

            // When opened from a parent report, the org comes from the parent's current row
            // instead of this report's filter.
            FilterParameter parentFilter = this.g_filter.GetParentReportFilter();
            string orgIdFilterInfo = "";
            if (parentFilter != null)
            {
                var rowInfo = this.g_filter.GetParentReportCurrentRow();
                orgIdFilterInfo = rowInfo["FOrgID"].ToString();
            }
            else
            {
                orgIdFilterInfo = this.GetDataByKey(filterObject, "FOrgID");//组织
            }
            // Reduces the org value to a plain comma-separated numeric list before it goes into
            // the IN (...) clauses.
            orgIdFilterInfo = ToIdList(orgIdFilterInfo);

            //FTableSeatNum 台位数（取自POS餐厅模块中餐台维护的餐位数字段）
            sbSql.AppendLine(string.Format(@"/*dialect*/SELECT B.FShopID,B.BillID,substring(convert(char(6),100000 + BS.streamID),2,5) AS FBILLNO, B.RoomNo,B.ShopDay,BS.ActionTime,BS.DoneTime, B.CASHEMPID FUSERNO ,tUser.FName FUserName, (case when  biv.INVAMT IS null then 1 else 2 end ) as FInvState INTO {0} FROM {1} B INNER JOIN {2} BS ON B.FShopID=BS.FShopID AND B.BillID=BS.BillID AND B.BillStateID=BS.BillStateID AND BS.BillState=49 left join POS_BILLINVOICE biv with (nolock) on b.BILLID = biv.BILLID  and b.FSHOPID = biv.FSHOPID LEFT JOIN T_SEC_USER tUser with (nolock) ON tUser.FUserID = B.CashEmpID WHERE  b.fshopid in ({3}) AND b.shopday >= '{4}' AND b.shopday <= '{5}'", tmpTbl_1, billTable, stateTable, orgIdFilterInfo, FBeginDate, FEndDate));
            sbSql.AppendLine(string.Format(@"SELECT a.FORGID,FNUMBER FOrgNumber,FNAME FOrgName INTO {0} FROM T_ORG_ORGANIZATIONS a with (nolock) LEFT JOIN T_ORG_ORGANIZATIONS_L al with (nolock) ON a.FORGID=al.FORGID AND AL.FLocaleID={1}", tmpTbl_2, Context.UserLocale.LCID));
            sbSql.AppendLine(string.Format(@"SELECT a.FID FTimePeriodID,a.FNUMBER FTimePeriodNo,al.FNAME FTimePeriodName,FTimeStart,FTimeEnd,a.FUSEORGID INTO {0} FROM v_POS_ShopPeriod A with (nolock) LEFT JOIN POS_SHOPPERIOD_L AL with (nolock) ON A.FID=AL.FID AND AL.FLocaleID={1}", tmpTbl_3, Context.UserLocale.LCID));
            sbSql.AppendLine(string.Format(@"SELECT a.FID FRoomID,a.FNUMBER FRoomNo,al.FNAME FRoomName,b.FID FFloorID,b.FNumber FFloorNo,bl.FName FFloorName,a.FUSEORGID,a.PERSONNUM FTableSeatNum INTO {0} FROM POS_ROOMS a with (nolock) LEFT JOIN POS_ROOMS_L al with (nolock) ON (a.FID=al.FID  AND AL.FLocaleID={1}) LEFT JOIN POS_FLOOR b with (nolock) ON a.FFLOORINFO = b.FID AND a.FUSEORGID=b.FUSEORGID LEFT JOIN POS_FLOOR_L bl with (nolock) ON (b.FID = bl.FID  AND BL.FLocaleID={1})  LEFT JOIN pos_roomtype rt with (nolock) on a.FUSEORGID  = rt.FUSEORGID  and a.roomtype = rt.FNumber LEFT JOIN POS_ROOMTYPE_L rtl with (nolock) on rt.FID=rtl.FID and rtl.FLOCALEID={1} ", tmpTbl_4, Context.UserLocale.LCID));
            // Bill lines restricted to the bills staged in the first temp table.
            sbSql.AppendLine(string.Format(@"select bf.* into {0} from {1} as bf inner join {2} b on b.billid=bf.billid and bf.fshopid=b.fshopid WHERE b.fshopid in ({3}) AND b.shopday >= '{4}' AND b.shopday <= '{5}'", tmpTbl_5, foodTable, tmpTbl_1, orgIdFilterInfo, FBeginDate, FEndDate));

            // Per-bill totals, one row per shop and bill, with the per-kind columns from
            // CrossKindInfo inserted after BILLID.
            sbSql.AppendLine(@"	SELECT aa.FShopID,BILLID");
            sbSql.AppendLine(CrossKindInfo.Item2);
            sbSql.AppendLine(string.Format(@",sum(isnull(aa.TotalAmt,0)-isnull(B.FCancelAmt,0)) FTotal,sum(isnull(aa.FSchemeDeductedAmt,0)) FSchemeDeductedAmt,sum(isnull(aa.TotalAmt,0)-isnull(B.FCancelAmt,0)-isnull(C.FFreeAmt,0)-isnull(aa.FSchemeDeductedAmt,0)) FFoodDiscAmt  "));
            sbSql.AppendLine(string.Format(@" INTO {0} FROM {1} aa", tmpTbl_6, tmpTbl_5));
            // B sums cancelled lines per FreeCancID and C sums free lines; each ordered line picks
            // them up by matching its OrderId to FreeCancID within the same shop.
            sbSql.AppendLine(@" LEFT JOIN (select FShopID,FreeCancID,min(CAUSEID) CAUSEID,MIN(ORDEREMPID) as ORDEREMPID,MIN(CANCELTIME)as FCancelTime, ");
            sbSql.AppendLine(string.Format(@" sum(CancelQTY) CancelQTY, 0-sum(ISNULL(TOTALAMT,0)) FCancelAmt from {0} bb where CancelQty>0 group by FShopID,FreeCancID) B", tmpTbl_5));
            sbSql.AppendLine(@" ON aa.OrderId = b.FreeCancID AND  aa.FShopID=B.FShopID ");
            sbSql.AppendLine(@" LEFT JOIN (select FShopID,FreeCancID,min(CAUSEID) CAUSEID,MIN(ORDEREMPID) as ORDEREMPID,MIN(FREETIME)as FFreeTime,");
            sbSql.AppendLine(string.Format(@" sum(FREEQTY) FREEQTY,0-sum(isnull(TOTALAMT,0)) FFreeAmt from {0} cc  where FreeQty>0 group by FShopID,FreeCancID) C ", tmpTbl_5));
            sbSql.AppendLine(@" ON aa.OrderId = C.FreeCancID  AND aa.FShopID =C.FShopID ");
            sbSql.AppendLine(@" WHERE aa.qty>0");
            sbSql.AppendLine(" GROUP BY aa.FShopID,BILLID");

            //餐厅厨师每天的排班表
            sbSql.AppendLine(string.Format(@"SELECT rcm.FDATE SHOPDAY, r.FNUMBER ROOMNO, emp.FNUMBER FCookerNo,emp.FNAME FCookerName INTO {0} FROM T_TALNOVEL_RoomCookerMap rcm with (nolock) INNER JOIN T_TALNOVEL_RoomCookerMapDetail rcd with (nolock) ON rcm.FID = rcd.FID INNER JOIN pos_rooms r with (nolock) ON r.FID = rcd.FROOMNO INNER JOIN (select T_HR_EMPINFO.*,T_HR_EMPINFO_L.FNAME from T_HR_EMPINFO with (nolock) left join T_HR_EMPINFO_L with (nolock) on T_HR_EMPINFO_L.FID=T_HR_EMPINFO.FID) emp ON rcd.FCOOKERID = emp.FID", tmpTbl_7));

            // Outer wrapper that selects into tableName, adding a newid() FROWID and the base
            // report's KSQL_SEQ and QryString columns.
            sbSql.AppendLine(string.Format(@"SELECT *,{0} into {1} from (SELECT newid() {2},{3} FROM (", KSQL_SEQ, tableName, "FROWID", QryString));
            sbSql.AppendLine("select * from ( ");

            sbSql.AppendLine(@"SELECT B.FShopID FOrgID,O.FOrgNumber,O.FOrgName");
            sbSql.AppendLine(@"	,B.SHOPDAY FShopDay");
            sbSql.AppendLine(@"	,T.FTimePeriodID,T.FTimePeriodNo,T.FTimePeriodName");
            sbSql.AppendLine(@"	,B.BillID FBillID, B.FBILLNO,B.FInvState");
            sbSql.AppendLine(@"	,FRoomID,FRoomNo,FRoomName,FFloorID,FFloorNo,FFloorName");
            sbSql.AppendLine(@" ,B.ActionTime FActionTime");
            sbSql.AppendLine(@"	,B.DoneTime FDoneTime");
            // Time-of-day parts of the action and done timestamps, as separate columns.
            sbSql.AppendLine(@" ,Convert(time,convert(varchar,ActionTime,24)) FActionTimeTime");
            sbSql.AppendLine(@"	,Convert(time,convert(varchar,DoneTime,24)) FDoneTimeTime");

            // Emits the kind columns in the same order that Item2 computed them into the per-bill
            // totals table.
            foreach (var item in CrossKindInfo.Item1)
            {
                sbSql.AppendFormat(",BK.{0}", item.Item2);
                sbSql.AppendFormat(",BK.{0}", item.Item3);
            }

            sbSql.AppendLine(@" ,BK.FTotal ");
            sbSql.AppendLine(@" ,BK.FFoodDiscAmt ");
            // FDecimal is a constant 2 on every row.
            sbSql.AppendLine(@" ,2 FDecimal, FUSERNO,FUserName,FCOOKERNO,FCookerName ");
            sbSql.AppendLine(string.Format(@" FROM {0} B", tmpTbl_1));
            sbSql.AppendLine(string.Format(@" LEFT JOIN {0} O ON B.FShopId=O.FOrgID", tmpTbl_2));
            // The bill's done time, as text, picks the shop period whose start and end bracket it.
            sbSql.AppendLine(string.Format(@" LEFT JOIN {0} T ON  CONVERT(varchar,B.DONETIME,108) BETWEEN FTimeStart AND FTimeEnd AND B.FShopID=T.FUseOrgId", tmpTbl_3));
            sbSql.AppendLine(string.Format(@" LEFT JOIN {0} R ON B.FShopID =R.FUseOrgID AND R.FRoomNo=B.RoomNo", tmpTbl_4));
            sbSql.AppendLine(@" LEFT JOIN (SELECT FUSEORGID FROM POS_ROOMS GROUP BY FUSEORGID)TS ON R.FUSEORGID=TS.FUSEORGID ");
            sbSql.AppendLine(string.Format(@" LEFT JOIN {0} BK ON B.FShopID=BK.FShopID AND B.BillID=BK.BillID", tmpTbl_6));
            sbSql.AppendLine(string.Format(@" LEFT JOIN {0} rc ON b.SHOPDAY = rc.SHOPDAY AND rc.ROOMNO = b.ROOMNO ", tmpTbl_7));
            sbSql.AppendLine(") aaaaa");
            sbSql.AppendLine(" ) tmpTbl ");
            // The report's own filter and the base GroupByString are applied to the fully joined
            // rows.
            sbSql.AppendLine(string.Format(@"Where {0} {1}", GetFilterString(g_filter), this.GroupByString));

            sbSql.AppendLine(" ) tmp ");

            //drop t_table
            sbSql.AppendLine(string.Format(@"DROP TABLE {0}", tmpTbl_1));
            sbSql.AppendLine(string.Format(@"DROP TABLE {0}", tmpTbl_2));
            sbSql.AppendLine(string.Format(@"DROP TABLE {0}", tmpTbl_3));
            sbSql.AppendLine(string.Format(@"DROP TABLE {0}", tmpTbl_4));
            sbSql.AppendLine(string.Format(@"DROP TABLE {0}", tmpTbl_5));
            sbSql.AppendLine(string.Format(@"DROP TABLE {0}", tmpTbl_6));
            sbSql.AppendLine(string.Format(@"DROP TABLE {0}", tmpTbl_7));

            return sbSql.ToString();
        }

        /// <summary>
        /// Normalizes an id list; for example "'101', 102,,'103'" becomes "101,102,103". Empty
        /// parts are skipped, and a part that is not a whole number makes long.Parse throw, so
        /// nothing but digits reaches the SQL.
        /// </summary>
        private static string ToIdList(string ids)
        {
            if (string.IsNullOrEmpty(ids))
            {
                return string.Empty;
            }
            List<string> list = new List<string>();
            foreach (string part in ids.Split(','))
            {
                string s = part.Trim().Trim('\'').Trim();
                if (s.Length == 0)
                {
                    continue;
                }
                list.Add(long.Parse(s, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            }
            return string.Join(",", list);
        }

        protected override string GetOrgFilterString(IRptParams filter)
        {
            // Passes the report field FOrgId and the column FUseOrgID; the latter matches the
            // FUSEORGID column that CrossKindInfo filters POS_FOODKIND on.
            return this.GetFilterString(filter, "FOrgId", "FUseOrgID");
        }

        protected override void Getfilter(IRptParams filter)
        {
            // Must run before ViewTable, which reads the custom filter and parent-report row from
            // g_filter.
            this.g_filter = filter;
        }
    }
}

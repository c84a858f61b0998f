/*
 * Builds the SQL source for a dining bill report and the payment-type columns that cross it. The
 * filter hooks run first: Getfilter keeps the report parameters, and GetPayWayFilterString turns
 * shop and date values into a condition on POS_BILLBALANCE and clears the cached payment-type
 * data. ViewTable then reads those parameters and CrossBlncTypeInfo to assemble one query over the
 * date-split bill tables. It returns that query as a derived table named tmpTbl. CrossBlncTypeInfo
 * queries the settlement types once and caches both the column list and the matching SUM
 * fragments, so the SELECT list and the balance subquery use the same aliases.
 */
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Core.Report;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;

namespace IxbeNo.DE.App.Dining.Report
{
    /// <summary>
    /// Abstract base for dining bill reports. It supplies the bill-level view and the dynamic
    /// per-payment-type amount columns; derived reports add the rest.
    /// </summary>
    public abstract class BizRpt_New : SimpleRptBase
    {
        /// <summary>
        /// 过滤对象
        /// </summary>
        protected IRptParams g_filter;
        /// <summary>
        /// Comma-separated settlement type numbers that limit the cross columns. When it is not
        /// empty, the next CrossBlncTypeInfo read queries again and then resets it to "".
        /// </summary>
        protected string PayWayType = "";
        /// <summary>
        /// SQL condition text that starts with " and ". It is built by GetPayWayFilterString and
        /// placed inside the EXISTS subquery of CrossBlncTypeInfo.
        /// </summary>
        protected string PayWayTypefilterStr = "";

        /// <summary>
        /// Cached result of CrossBlncTypeInfo. Null means the settlement types must be queried
        /// again.
        /// </summary>
        private Tuple<List<Tuple<string, string>>, string> crossBlncTypeInfo;

        /// <summary>
        /// 报表排序。注意：表格合并时总的头列、尾列必须放在最前面。
        /// </summary>
        protected override string DefaultOrder { get; set; }

        /// <summary>
        /// 初始化参数
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Turns on group summary rows for the report.
            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.SimpleAllCols = true;//简版报表参数必须在基类调用之后赋值,此时参数才被赋值.
        }

        /// <summary>
        /// Alias of a constant 0 column. It is inserted through the {1} placeholder that ViewTable
        /// fills in its final string.Format call.
        /// </summary>
        public string FGOrder
        {
            get
            {
                return "FGOrder";
            }
        }

        /// <summary>
        /// 原始数据尽量重用已有SQL结构，表名与列名如果扩充的话，最好有特定关键字，以免基类改造时无法识别处理分支。
        /// </summary>
        protected override string ViewTable
        {
            get
            {
                // Only the date part of each bound is passed on. The split-table helper receives
                // these strings to choose the physical tables for the four bill tables.
                var param = this.g_filter.FilterParameter.CustomFilter;
                var startTime = Convert.ToDateTime(this.GetDataByKey(param, "FBeginDate"));
                var startDate = startTime.ToString("yyyy-MM-dd");
                var endDate = Convert.ToDateTime(this.GetDataByKey(param, "FEndDate")).ToString("yyyy-MM-dd");
                var billTableSql = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_Bill", startDate, endDate);// 拆分表得到最终的SQL
                var billStateTableSql = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillState", startDate, endDate);// 拆分表得到最终的SQL
                var billBalanceTableSql = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillBalance", startDate, endDate);// 拆分表得到最终的SQL          
                var pos_BillFood = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillFood", startDate, endDate);// 拆分表得到最终的SQL          

                // The text holds {0} for the user's locale LCID and {1} for FGOrder. The
                // AppendFormat calls below replace their own placeholders at once, so only these
                // two are left for the final Format.
                var sb = new StringBuilder();

                sb.Append(" /*dialect*/  select * from ( ");
                sb.Append("SELECT 0 {1}, B.FShopID FOrgID,O.FOrgNumber,O.FOrgName");
                sb.Append("\t,B.SHOPDAY FShopDay");
                sb.Append("\t,T.FTimePeriodID,T.FTimePeriodNo,T.FTimePeriodName");
                sb.Append("\t,B.BillID FBillID, B.FBILLNO");
                sb.Append("\t,FRoomID,FRoomNo,FRoomName,FRoomTypeNo,FRoomTypeName,FFloorID,FFloorNo,FFloorName");
                sb.Append(" ,tba.FSOURCENO,tba.FSOURCENAME");
                sb.Append("\t,B.PersonNum FPersonNum");
                sb.Append(" ,B.ActionTime FActionTime");
                sb.Append("\t,B.DoneTime FDoneTime");
                sb.Append(" ,Convert(time,convert(varchar,ActionTime,24)) FActionTimeTime");
                sb.Append("\t,Convert(time,convert(varchar,DoneTime,24)) FDoneTimeTime");
                sb.Append("\t,U.FUSERID,U.FUSERNO,U.FUserName");
                sb.Append(" ,BK.FTotal ");
                sb.Append(" ,BK.FFoodDiscAmt ");
                sb.Append(" ,BK.FSchemeDeductedAmt ");
                sb.Append(" ,B.OrderAmt FOrderAmt,B.ServAmt FServAmt,B.RoomAmt FRoomAmt,B.DiscAmt FDiscAmt,B.DiscPerAmt FDiscPerAmt,B.DiscPercent FDiscPercent,B.DiscCouponAmt FDiscCouponAmt,B.FDiscCouponAmtDisplay"); //这几个用于做金额显示容错
                sb.Append(" ,B.BillAmt FBillAmt"); //账单合计（入账）字段(账单表的BillAmt含税账单额，取账单表billAmt-TaxNotBillAmt..即可得到含税的账单额)
                sb.Append(" ,BS.FDebit,BS.FCredit,BS.FRealAmt");//借方、贷方、实收
                sb.Append(" ,BI.INVAMT FInvAmt,CASE WHEN BI.INVAMT is NULL THEN 1 ELSE 2 END FInvState"); //账单发票信息
                sb.Append("\t,BS.FTakingAmt,BS.FNotTakingAmt");
                sb.Append(" ,BS.FCashAmt");
                sb.Append(" ,B.FTAXAMOUNT"); //脱离点菜单，保留账单含税金额
                sb.Append(" ,B.TaxNotBillAmt"); //账单含税金额
                sb.Append(" ,B.TaxNotOrderAmt"); //菜品含税金额
                sb.Append(" ,B.TaxNotServAmt"); //服务费含税金额

                // Each alias here must have a matching SUM in Item2 of the balance subquery. Both
                // values come from the same cached tuple.
                foreach (var col in this.CrossBlncTypeInfo.Item1)
                {
                    sb.AppendFormat(",BS.{0}", col.Item2); //费用小计字段
                }

                sb.Append(" ,C.FCookerID,C.FCookerNo,C.FCookerName "); //服务员
                sb.Append(" ,R.FTableSeatNum ");
                sb.Append(" ,TS.FTableNumSum,TS.FTableSeatNumSum ");
                sb.Append(" ,pcrdi.FObjNote");
                // Constant column that gives every row a value of 2 in FDecimal.
                sb.Append(" ,2 FDecimal ");

                // Inner bill set joins each bill to its state row, keeping only bills that are not
                // revoked and whose BillState is 49. FBILLNO is the stream id padded to five
                // digits: 42 becomes 100042, then "00042". FTAXAMOUNT is BillAmt minus
                // TaxNotBillAmt, or 0 when either is null.
                sb.AppendFormat(" FROM (SELECT B.FShopID,B.BillID,substring(convert(char(6),100000 + BS.streamID),2,5) AS FBILLNO, B.RoomNo,B.CloseEmpID,B.ShopDay"
                    + ",BS.PersonNum,BS.ActionTime,BS.DoneTime,BS.OrderAmt,BS.ServAmt,ISNull(BS.RoomAmt,0.0) RoomAmt,BS.DiscAmt,BS.DiscPerAmt,BS.DiscType2,BS.DiscPercent,BS.DiscCouponAmt,B.DiscCouponAmt FDiscCouponAmtDisplay,BS.BillAmt,isnull(BS.BillAmt-BS.TaxNotBillAmt,0) as FTAXAMOUNT ,BS.TaxNotBillAmt ,BS.TaxNotOrderAmt ,BS.TaxNotServAmt"
                    + " FROM {0} B INNER JOIN {1} BS ON B.FShopID=BS.FShopID AND B.BillStateID=BS.BillStateID AND B.ISREVOKED = 0 AND BS.BillState=49 ) B", billTableSql, billStateTableSql);
                sb.Append("\tLEFT JOIN (SELECT a.FORGID,FNUMBER FOrgNumber,FNAME FOrgName FROM T_ORG_ORGANIZATIONS a LEFT JOIN T_ORG_ORGANIZATIONS_L al ON a.FORGID=al.FORGID AND AL.FLocaleID={0}) O ON B.FShopId=O.FOrgID");
                // Matches a time period when the bill's DoneTime as hh:mi:ss text falls between
                // FTimeStart and FTimeEnd for the same shop.
                sb.Append("\tLEFT JOIN (SELECT a.FID FTimePeriodID,a.FNUMBER FTimePeriodNo,al.FNAME FTimePeriodName,FTimeStart,FTimeEnd,a.FUSEORGID FROM v_POS_ShopPeriod A LEFT JOIN POS_SHOPPERIOD_L AL ON A.FID=AL.FID AND AL.FLocaleID={0}) T ON  CONVERT(varchar,B.DONETIME,108) BETWEEN FTimeStart AND FTimeEnd AND B.FShopID=T.FUseOrgId");
                sb.Append("\tLEFT JOIN (SELECT a.FID FRoomID,a.FNUMBER FRoomNo,al.FNAME FRoomName,rt.FNUMBER FRoomTypeNo ,rtl.FNAME FRoomTypeName,b.FID FFloorID,b.FNumber FFloorNo,bl.FName FFloorName,a.FUSEORGID,a.PERSONNUM FTableSeatNum FROM POS_ROOMS a LEFT JOIN POS_ROOMS_L al ON (a.FID=al.FID  AND AL.FLocaleID={0}) LEFT JOIN POS_FLOOR b ON a.FFLOORINFO = b.FID AND a.FUSEORGID=b.FUSEORGID LEFT JOIN POS_FLOOR_L bl ON (b.FID = bl.FID  AND BL.FLocaleID={0})  LEFT JOIN pos_roomtype rt on a.FUSEORGID  = rt.FUSEORGID  and a.roomtype = rt.FNumber LEFT JOIN POS_ROOMTYPE_L rtl on rt.FID=rtl.FID and rtl.FLOCALEID={0} ) R ON B.FShopID =R.FUseOrgID AND R.FRoomNo=B.RoomNo");
                // Room count and total seats for every room of the shop. These totals ignore the
                // bill filters.
                sb.Append(" LEFT JOIN (SELECT FUSEORGID,COUNT(*) FTableNumSum,SUM(PERSONNUM) FTableSeatNumSum FROM POS_ROOMS GROUP BY FUSEORGID)TS ON R.FUSEORGID=TS.FUSEORGID\t");
                sb.Append("\tLEFT JOIN (SELECT FUSERID,FNUMBER FUSERNO,FNAME FUserName FROM T_SEC_USER) U ON U.FUserID=B.CloseEmpID");

                sb.Append("\tLEFT JOIN (SELECT FShopID,BILLID");
                // Sums the food lines of each bill into its total, scheme deductions and food
                // discounts.
                sb.AppendFormat(",sum(TotalAmt) FTotal,sum(FSchemeDeductedAmt) FSchemeDeductedAmt,sum(FFoodDiscAmt) FFoodDiscAmt FROM {0} aa GROUP BY FShopID,BILLID) BK ON B.FShopID=BK.FShopID AND B.BillID=BK.BillID", pos_BillFood);//菜品品单据关联
                sb.Append("\tLEFT JOIN (SELECT FShopID,BillID");
                // Appends one SUM column per payment-type alias, each already starting with a
                // comma.
                sb.Append(this.CrossBlncTypeInfo.Item2);
                // Aggregates the balance lines of each bill, leaving out 'BAMT'. FRealAmt is debit
                // minus credit. FCashAmt counts only settlement category 1. FTakingAmt and
                // FNotTakingAmt split the net amount on whether NOTTAKING is null or '0'.
                sb.AppendFormat(",sum(ISNULL(Debit,0.0)) FDebit,sum(ISNULL(Credit,0.0)) FCredit,sum(ISNULL(Debit,0.0)-ISNULL(Credit,0.0)) FRealAmt,sum(CASE BS.FSETTLECATEGORY WHEN 1 THEN ISNULL(debit,0.0) - ISNULL(credit,0.0) ELSE 0.00 END) FCashAmt,sum(CASE WHEN ISNULL(BS.NOTTAKING,'0')='0' THEN ISNULL(debit,0.0) - ISNULL(credit,0.0) ELSE 0.00 END) FTakingAmt,sum(CASE WHEN ISNULL(BS.NOTTAKING,'0')<>'0' THEN ISNULL(debit,0.0) - ISNULL(credit,0.0) ELSE 0.00 END) FNotTakingAmt FROM {0} BB LEFT JOIN T_BD_SETTLETYPE BS ON BB.BLNCTYPE=BS.FNUMBER WHERE BlncType<>'BAMT' GROUP BY FShopID,BillID) BS ON B.FShopID=BS.FShopID AND B.BillID=BS.BillID", billBalanceTableSql);//账单支付关联

                sb.Append(" LEFT JOIN POS_BillInvoice BI with (nolock) ON B.FShopID=BI.FShopID AND B.BillID=BI.BillID"); //发票信息
                // STUFF with FOR XML PATH joins the distinct room-change notes of each target bill
                // with commas, then removes the leading comma. FFlag 0, 1 and 2 give transfer,
                // merge and split texts; any other flag gives an empty note.
                sb.Append(" LEFT JOIN (SELECT FShopID,FObjBillID,FObjNote = (STUFF((SELECT DISTINCT ',' + FObjNote");
                sb.Append(" FROM (SELECT FShopID,FObjBillID,");
                sb.Append(" CASE WHEN FFlag = 0 THEN '从'+FSourceRoomNo+'转到'+FObjRoomNo");
                sb.Append(" WHEN FFlag = 1 THEN '从'+FSourceRoomNo+'并到'+FObjRoomNo");
                sb.Append(" WHEN FFlag = 2 THEN '从'+FSourceRoomNo+'分单'+FObjRoomNo ELSE '' END");
                sb.Append(" AS FObjNote FROM POS_ChgRoomDvdInfo with (nolock)) A WHERE FSHOPID = A1.FSHOPID");
                sb.Append(" AND FObjBillID = A1.FObjBillID FOR XML PATH('')),1,1,''))");
                sb.Append(" FROM (SELECT FShopID,FObjBillID,");
                sb.Append(" CASE WHEN FFlag = 0 THEN '从'+FSourceRoomNo+'转到'+FObjRoomNo");
                sb.Append(" WHEN FFlag = 1 THEN '从'+FSourceRoomNo+'并到'+FObjRoomNo");
                sb.Append(" WHEN FFlag = 2 THEN '从'+FSourceRoomNo+'分单'+FObjRoomNo ELSE '' END");
                sb.Append(" AS FObjNote FROM POS_ChgRoomDvdInfo with (nolock)) A1 GROUP BY FShopID,FObjBillID) pcrdi");
                sb.Append(" ON B.FShopID = pcrdi.FShopID AND B.BillID = pcrdi.FObjBillID");
                // Finds the cooker mapped to the bill's room on the bill's shop day.
                sb.Append(" LEFT JOIN (select a.FDate,al.FRoomNo FCookerRoomID,al.FCookerID from t_TALNOVEL_RoomCookerMap a Left join t_TALNOVEL_RoomCookerMapDetail al on a.FID=al.fid) CRM on R.FRoomID=CRM.FCookerRoomID And B.ShopDay = CRM.FDATE");
                sb.Append(" LEFT JOIN (select a.FID FCookerID,a.FNumber FCookerNo,al.FName FCookerName from T_HR_EMPINFO a left join T_HR_EMPINFO_L al on a.FID=al.FID and FLOCALEID={0}) C on CRM.FCOOKERID = C.FCookerID");
                //增加账单来源数据
                sb.Append(" LEFT JOIN POS_BillSource pbs with (nolock)\r\n\t\t\t\t\t\t\t\t\tON bs.BILLID = pbs.FBillID AND b.FSHOPID = pbs.FShopID \r\n\t\t\t\t\t\t\t\t\tLEFT JOIN (SELECT a.FNUMBER as FSOURCENO,b.FDATAVALUE as FSOURCENAME FROM T_BAS_ASSISTANTDATAENTRY a with (nolock)\r\n\t\t\t\t\t\t\t\t\tINNER JOIN T_BAS_ASSISTANTDATAENTRY_L b with (nolock)\r\n\t\t\t\t\t\t\t\t\tON a.FENTRYID = b.FENTRYID WHERE a.FID = '5b4fffeb224e45') tba \r\n\t\t\t\t\t\t\t\t\tON pbs.FBillSourceNo = tba.FSOURCENO ");
                // Wraps the whole query so the report can treat the result as a plain set of rows.
                sb.Append(") aaaaa");

                // Fills {0} with the LCID and {1} with FGOrder, then turns the query into the
                // derived table tmpTbl.
                return string.Format("({0}) tmpTbl", string.Format(sb.ToString(), this.Context.UserLocale.LCID, this.FGOrder));
            }

        }

        /// <summary>
        /// 客满率与翻台率需要考量门店的全局性？
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected override string GetOrgFilterString(IRptParams filter)
        {
            //直接使用基类来处理 SysReportBaseService 
            return this.GetFilterString(filter, "FOrgId", "FUseOrgID", FieldType.Org);
        }

        /// <summary>
        /// ViewTable reads g_filter, so this hook must run before the view is built.
        /// </summary>
        protected override void Getfilter(IRptParams filter)
        {
            this.g_filter = filter;
        }

        /// <summary>
        /// 此函数用来控制有关交叉付款方式字段的附带过滤器组成,转换成SQl条件语句。
        /// </summary>
        /// <param name="filter"></param>
        protected override void GetPayWayFilterString(IRptParams filter)
        {
            // A parent filter means this report was opened by drilling down from another report.
            // In that case shop and day come from the parent's current row.
            var parentfilter = filter.GetParentReportFilter();

            if (parentfilter == null)
            {
                // FOrgId may hold several ids. ToIdList rebuilds the list as numbers, and when the
                // list is empty the shop clause is left out entirely.
                string shopIds = ToIdList(filter.FilterParameter.CustomFilter["FOrgId"]);
                this.PayWayTypefilterStr = string.Format("{0} and  GIVEDATE >= '{1}'  and  GIVEDATE <= '{2}' ", string.IsNullOrEmpty(shopIds) ? string.Empty : string.Format(" and  Fshopid in ({0})", shopIds),
                                                                                                                     ToSqlDateTime(filter.FilterParameter.CustomFilter["FBeginDate"]),
                                                                                                                     ToSqlDateTime(filter.FilterParameter.CustomFilter["FEndDate"]));
            }
            else
            {
                var currentrow = filter.GetParentReportCurrentRow();

                // In a drill-down both date bounds come from the same FShopDay value of the parent
                // row.
                this.PayWayTypefilterStr = string.Format(" and  Fshopid in ({0}) and  GIVEDATE >= '{1}'  and  GIVEDATE <= '{2}' ", ToIdList(currentrow["FOrgID"]),
                                                                                                                     ToSqlDateTime(currentrow["FShopDay"]),
                                                                                                                     ToSqlDateTime(currentrow["FShopDay"]));
            }
            // Clears the cache so the next CrossBlncTypeInfo read queries the settlement types
            // with the new condition.
            this.crossBlncTypeInfo = null;
        }

        /// <summary>
        /// Parses each comma-separated part as Int64 and skips empty parts: " 12, 34,,5" becomes
        /// "12,34,5". A null value gives "", and any part that is not a number throws a
        /// FormatException.
        /// </summary>
        private static string ToIdList(object value)
        {
            var ids = new List<string>();
            foreach (var part in Convert.ToString(value).Split(','))
            {
                var idText = part.Trim();
                if (idText.Length > 0)
                {
                    ids.Add(Convert.ToInt64(idText).ToString(CultureInfo.InvariantCulture));
                }
            }
            return string.Join(",", ids);
        }

        /// <summary>
        /// Formats the value as "yyyy-MM-dd HH:mm:ss" in invariant culture, so the SQL literal does
        /// not depend on the thread culture.
        /// </summary>
        private static string ToSqlDateTime(object value)
        {
            return Convert.ToDateTime(value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Item1 lists (display caption, column alias) pairs. Item2 is the matching ",sum(...)
        /// alias" SQL list for the balance subquery.
        /// </summary>
        protected Tuple<List<Tuple<string, string>>, string> CrossBlncTypeInfo
        {
            get
            {
                // Queries again when nothing is cached or when a PayWayType filter is pending.
                if (this.crossBlncTypeInfo == null || !string.IsNullOrEmpty(this.PayWayType))
                {
                    //支付方式列
                    var sql = string.Format(@"SELECT A.FNUMBER BLNCTYPE,ISNULL(Al.FNAME,A.FNUMBER) FName,FSETTLECATEGORY 
                        FROM T_BD_SETTLETYPE A LEFT JOIN T_BD_SETTLETYPE_L AL ON A.FID=AL.FID AND AL.FLocaleID={0}
                        WHERE EXISTS (SELECT 1 FROM POS_BILLBALANCE WHERE BLNCTYPE=A.FNUMBER AND BLNCTYPE<>'BAMT' {2} ) {1}  order by A.FNUMBER ",
                    this.Context.UserLocale.LCID, string.IsNullOrEmpty(this.PayWayType) ? string.Empty :
                    $" {" AND "} A.FNUMBER IN ({"'" + this.PayWayType.Replace("'", "''").Replace(",", "','") + "'"}) ", this.PayWayTypefilterStr);
                    var payResult = DBServiceHelper.ExecuteDataSet(this.Context, sql).Tables[0];
                    var blncTypeCols = new List<Tuple<string, string>>();
                    var blncTypeSql = new StringBuilder();
                    // One counter runs across all rows, so the aliases are unique and in sequence.
                    int i = 0;

                    foreach (DataRow blncType in payResult.Rows)
                    {
                        // Category "49" types get two extra columns, for FPrincipalAmt and
                        // FPresentAmt, before the net column. Example: a category-49 type followed
                        // by another type gives FBlncType0 (principal), FBlncType1 (present),
                        // FBlncType2 (net of the first) and FBlncType3 (net of the second).
                        if (blncType["FSETTLECATEGORY"].ToString().Trim() == "49")
                        {
                            blncTypeCols.Add(new Tuple<string, string>(string.Format(ResManager.LoadKDString("{0}(本金)", "016082000000659", SubSystemType.DINING), blncType["FName"]), $"FBlncType{i}"));
                            blncTypeSql.AppendFormat(",sum(case BLNCTYPE when '{1}' then FPrincipalAmt else 0 end) FBlncType{0}", i++, blncType["BLNCTYPE"]);

                            blncTypeCols.Add(new Tuple<string, string>(string.Format(ResManager.LoadKDString("{0}(赠送)", "016082000000660", SubSystemType.DINING), blncType["FName"]), $"FBlncType{i}"));
                            blncTypeSql.AppendFormat(",sum(case BLNCTYPE when '{1}' then FPresentAmt else 0 end) FBlncType{0}", i++, blncType["BLNCTYPE"]);
                        }
                        // Every type gets a net debit-minus-credit column.
                        blncTypeCols.Add(new Tuple<string, string>($"{blncType["FName"]}", $"FBlncType{i}"));
                        blncTypeSql.AppendFormat(",sum(case BLNCTYPE when '{1}' then ISNULL(debit,0.0) - ISNULL(credit,0.0) else 0 end) FBlncType{0}", i++, blncType["BLNCTYPE"]);
                    }
                    this.crossBlncTypeInfo = new Tuple<List<Tuple<string, string>>, string>(blncTypeCols, blncTypeSql.ToString());
                    // Clearing the filter makes later reads in the same pass, such as the second
                    // read in ViewTable, return this cached tuple, so Item1 and Item2 stay in
                    // step.
                    this.PayWayType = "";
                }
                return this.crossBlncTypeInfo;
            }
        }
    }
}

/*
 * Builds, in one SQL Server batch, the detail table for a dining set-meal sales report and hands
 * it to the report framework; the class is abstract, so derived reports supply the caption, key
 * field, column list and any extra filters. BuilderReportSqlAndTempTable is the entry point: it
 * reads the employee mode, stores the filter, may swap in the parent report's filter on
 * drill-down, and then calls ViewTable on SQL Server only. ViewTable chains about ten temporary
 * tables from bill, order-line, discount, user, room and kind data and ends with one SELECT ...
 * INTO the framework's table. The SQL text passes through BuildSQLArray before it is run, and
 * GetSummaryColumnInfo then names the columns the grid totals.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core.Report;
using System;
using System.Collections.Generic;
using System.Text;

namespace IxbeNo.DE.App.Dining.Report
{
    /// <summary>
    /// Derived reports must override Caption, BillKeyFieldName and QryString, whose base getters
    /// throw, and may override the filter, grouping, pay-way and decimal hooks to change the
    /// generated SQL.
    /// </summary>
    public abstract class DE_TALNOVEL_SetMealSaleDetailCommon_New : SysReportBaseService
    {
        protected DE_TALNOVEL_SetMealSaleDetailCommon_New()
        {
        }

        /// <summary>
        /// Column name given to the newid() value in the outer SELECT, so every output row gets a
        /// unique identifier.
        /// </summary>
        public const string ROWID = "FROWID";

        /// <summary>
        /// Filter captured by Getfilter at the start of each build; ViewTable reads dates, org,
        /// sort and parent data through it, so it must be set before ViewTable runs.
        /// </summary>
        protected IRptParams g_filter;

        /// <summary>
        /// Becomes true after the first drill-down build has copied the parent filter in, so later
        /// builds on the same instance keep the filter as it already is.
        /// </summary>
        protected bool IsPostBack;

        /// <summary>
        /// 标题
        /// </summary>
        protected virtual string Caption
        {
            // Base getter throws NotImplementedException, so a derived report that reads Caption
            // without overriding it fails at run time.
            get { throw new NotImplementedException("Caption必须在应用类中实现"); }
        }

        /// <summary>
        /// 单据主键字段
        /// </summary>
        protected virtual string BillKeyFieldName
        {
            // Also used as the default sort through DefaultOrder, so a derived class that leaves
            // this unimplemented throws whenever the user has set no sort.
            get { throw new NotImplementedException("KeyFieldName必须在应用类中实现"); }
        }

        /// <summary>
        /// 数据查询语句
        /// </summary>
        protected virtual string QryString
        {
            // Text placed after "newid() FROWID," in the outer SELECT, so it must be a column list
            // valid against the inner query's columns.
            get { throw new NotImplementedException("QueryString必须在应用类中实现"); }
        }

        /// <summary>
        /// 报表过滤条件
        /// </summary>
        protected virtual string GetFilterString(IRptParams filter)
        {
            // Inserted after "Where" in ViewTable's outer query, so the default "1=1" keeps the
            // SQL valid while adding no condition.
            return "1=1";
        }

        protected virtual string GetOrgFilterString(IRptParams filter)
        {
            // Result is stored in OrgFilterString at each build; the default "1=1" adds no
            // condition.
            return "1=1";
        }

        /// <summary>
        /// Set only by BuilderReportSqlAndTempTable from GetOrgFilterString, and readable by
        /// derived classes.
        /// </summary>
        protected string OrgFilterString { get; private set; }

        /// <summary>
        /// 默认排序
        /// </summary>
        protected virtual string DefaultOrder
        {
            // With an empty SortString, ViewTable orders ROW_NUMBER by this value, which defaults
            // to the bill key field name.
            get { return BillKeyFieldName; }
            // Setter throws, so the value can be changed only by overriding the property.
            set { throw new NotImplementedException("DefaultOrder必须在应用类中实现"); }
        }

        /// <summary>
        /// 附加在过滤条件之后的语句
        /// </summary>
        protected virtual string GroupByString
        {
            // Appended right after the outer WHERE condition; empty by default, so nothing is
            // added.
            get { return string.Empty; }
        }

        /// <summary>
        /// Hook called just before ViewTable on SQL Server builds; the base version does nothing.
        /// </summary>
        protected virtual void GetPayWayStyle(IRptParams filter)
        {
        }

        /// <summary>
        /// 支付方式条件
        /// </summary>
        protected virtual void GetPayWayFilterString(IRptParams filter)
        {
        }

        /// <summary>
        /// 高级分组字段
        /// </summary>
        protected virtual string AdvGroupByString { get; set; }
        /// <summary>
        /// 构建待执行的SQL语句列表
        /// </summary>
        protected virtual List<string> BuildSQLArray(IRptParams filter, string tableName, string sql = "")
        {
            // Returns a new list each call holding only the given SQL, or an empty list when that
            // SQL is null or blank; overrides can add more statements to run in the same batch
            // call.
            List<string> list = new List<string>();
            if (!string.IsNullOrWhiteSpace(sql))
            {
                list.Add(sql);
            }
            return list;
        }

        /// <summary>
        /// Sets the report properties the framework reads: the drill-down target is a normal report
        /// with the fixed detail id below, and group summaries are on.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            base.ReportProperty.DetailReportId = "JALMEREN_DE_DA_FoodSalesDetailRpt_New";
            base.ReportProperty.DetailReportType = ReportType.REPORT_NORMAL;
            base.ReportProperty.IsGroupSummary = true;
            base.ReportProperty.SimpleAllCols = true;        //快速模式标识

        }
        /// <summary>
        /// 重排序字段
        /// </summary>
        public string FGOrder
        {
            // Always returns the literal column name; ViewTable uses it as the alias of a constant
            // 0 column in every row.
            get { return "FGOrder"; }
        }

        /// <summary>
        /// 小数位数控制列表
        /// </summary>
        protected virtual List<DecimalControlField> DecimalControlList
        {
            // Builds a new empty list on each read; overrides return the fields whose decimal
            // places are controlled.
            get { return new List<DecimalControlField>(); }
        }

        protected virtual void Getfilter(IRptParams filter)
        {
            // Only stores the reference, so a later change to filter.FilterParameter on the same
            // object is also seen through g_filter.
            this.g_filter = filter;
        }

        /// <summary>
        /// 构建临时表
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        protected string ViewTable(string tableName)
        {
            //过滤
            DynamicObject dyFilter = g_filter.FilterParameter.CustomFilter;
            // Dates come from the custom filter and are turned into yyyy-MM-dd text; that text
            // feeds both the split-table lookups and the SHOPDAY range checks, and
            // Convert.ToDateTime throws if a value is not a date.
            string beginDateText = Convert.ToDateTime(this.GetDataByKey(dyFilter, "FBeginDate")).ToString("yyyy-MM-dd");
            string endDateText = Convert.ToDateTime(this.GetDataByKey(dyFilter, "FEndDate")).ToString("yyyy-MM-dd");
            // Each call returns SQL text that is put where a table name goes in the FROM clauses
            // below, built from the same begin and end dates.
            string FPOS_Bill = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_Bill", beginDateText, endDateText);
            string FPOS_BillState = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillState", beginDateText, endDateText);
            string FPOS_BillBalance = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillBalance", beginDateText, endDateText);
            string FPOS_BillFood = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillFood", beginDateText, endDateText);
            string FPOS_BillFoodFeel = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillFoodFeel", beginDateText, endDateText);

            // The user's sort wins; with none, DefaultOrder is used, e.g. an empty SortString and
            // a key field FID give "order by FID".
            string orderby = string.Format("order by {0}", g_filter.FilterParameter.SortString.Length > 0 ? g_filter.FilterParameter.SortString : DefaultOrder);
            // Sets the inherited sequence expression, so the final table gets a FIDENTITYID
            // numbered in the order chosen above.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER({0}) FIDENTITYID", orderby);

            StringBuilder builder = new StringBuilder();


            // Ten temporary table names are taken here; all are created by SELECT ... INTO in the
            // batch and dropped at its end, after the final table is filled.
            string tmpBill = this.GetTmpTableName();
            string tmTimePeriod = this.GetTmpTableName();
            string tmPOS_BillFoodinfo = this.GetTmpTableName();
            string tmBF = this.GetTmpTableName();
            string tmPOS_BillFee = this.GetTmpTableName();
            string tmUser = this.GetTmpTableName();
            string tmRoom = this.GetTmpTableName();
            string tmKind = this.GetTmpTableName();
            string tmFoodCombine = this.GetTmpTableName();
            string tmPOS_BillFood = this.GetTmpTableName();
            // On drill-down the shops come from the parent report's current row; otherwise from
            // the FOrgID custom filter value.
            FilterParameter parentFilter = g_filter.GetParentReportFilter();
            string tmporg = "";
            if (parentFilter != null)
            {
                var existsFilter = g_filter.GetParentReportCurrentRow();
                // Goes through ToIdList, so only numeric ids reach the IN list.
                tmporg = ToIdList(existsFilter["FOrgID"].ToString());
            }
            else
            {
                tmporg = ToIdList(this.GetDataByKey(dyFilter, "FOrgID"));
            }


            // Only the value "2" takes this branch; any other value, including the default "1",
            // takes the else branch. The branches differ in which employee id is carried through
            // tmBF and used to join users.
            if (employeeType == "2")
            {
                // Keeps bills of the selected shops and date range whose current state row has
                // BillState 49. FBILLNO is the stream id padded to five digits: 42 becomes 100042,
                // char(6) gives "100042", and substring from position 2 for 5 gives "00042".
                builder.AppendLine(string.Format(@"/*dialect*/SELECT PB.BillID,PB.orderempid,substring(convert(char(6),100000 + BS.streamID),2,5) AS FBILLNO, PB.SHOPDAY,ROOMNO,PB.FSHOPID,BS.DoneTime INTO {0} FROM {1} PB INNER JOIN {2} BS ON PB.FShopID=BS.FShopID AND PB.BillID=BS.BillID AND PB.BillStateID=BS.BillStateID AND BS.BillState=49 AND PB.FShopID in ({3}) AND PB.SHOPDAY>='{4}' AND PB.SHOPDAY<='{5}'", tmpBill, FPOS_Bill, FPOS_BillState, tmporg, beginDateText, endDateText));
                // Time periods per organization, with names in the user's locale; joined later by
                // bill finish time.
                builder.AppendLine(string.Format(@"SELECT a.FID FTimePeriodID,a.FNUMBER FTimePeriodNo,al.FNAME FTimePeriodName,FTimeStart,FTimeEnd,a.FUSEORGID INTO {0} FROM v_POS_ShopPeriod A LEFT JOIN POS_SHOPPERIOD_L AL ON A.FID=AL.FID AND AL.FLocaleID={1}", tmTimePeriod, this.Context.UserLocale.LCID));
                // Copies every order line of the bills kept in tmpBill, so the later steps read a
                // small table instead of the split source again.
                builder.AppendLine(string.Format(@"select bf.* INTO {0} from {1} bf inner join {2} b on b.billid=bf.billid and bf.fshopid=b.fshopid WHERE b.FShopID in ({3}) AND b.SHOPDAY>='{4}' AND b.SHOPDAY<='{5}'", tmPOS_BillFood,FPOS_BillFood,tmpBill,tmporg,beginDateText,endDateText));

                // For each line whose food type is neither 1 nor NULL, finds its component foods
                // in POS_FOODCOMBINE and sums the amounts and food discounts of lines in the same
                // bill, shop, cancel flag and main order that sell those components. With no match
                // the sums are NULL.
                builder.AppendLine(string.Format(@"SELECT bf.ORDERID ,
                                                            bf.FSHOPID ,
                                                            bf.BILLID ,
                                                            bf.FOODID ,
                                                            SUM(pbf.TotalAmt) AS TotalAmt ,
                                                            SUM(pbf.FFoodDiscAmt) AS FFoodDiscAmt
                                                     INTO {0}
                                                     FROM {1} bf
                                                            LEFT JOIN POS_FOODCOMBINE pfc with (nolock) ON bf.FOODID = pfc.FOODID
                                                            LEFT JOIN {1} pbf ON pbf.FOODID = pfc.FOGNO
                                                                                          AND bf.FSHOPID = pbf.FSHOPID
                                                                                          AND pbf.BILLID = bf.BILLID
                                                                                          AND bf.ISCANCELED = pbf.ISCANCELED
                                                                                          AND bf.MAINORDERID = pbf.MAINORDERID
                                                     WHERE  bf.FOODID IN (
                                                            SELECT  FOODID
                                                            FROM    dbo.POS_FOODDEF with (nolock)
                                                            WHERE   FOODTYPE <> 1
                                                                    AND FOODTYPE IS NOT NULL )
                                                     GROUP BY bf.FSHOPID ,
                                                            bf.BILLID ,
                                                            bf.FOODID ,
                                                            bf.ORDERID", tmFoodCombine, tmPOS_BillFood));


                // The inner join keeps only lines that got a row in tmFoodCombine, and adds the
                // component sums to the line's own amounts, e.g. a line of 0 with components of 30
                // and 20 gives TotalAmt 50. This branch also carries DRAWMONEYEMPID.
                builder.AppendLine(string.Format(@"SELECT bf.ORDERID ,
                                        bf.MAINORDERID,
                                        bf.FSHOPID ,
                                        bf.BILLID ,
                                        FOODNAME ,
                                        KINDNO ,
                                        bf.FOODID ,
                                        bf.foodno ,
                                        ISCANCELED ,
                                        bf.QTY ,
                                        FreeCancID ,
                                        cancelqty ,
                                        isnull(bf.TotalAmt,0) + isnull(a.TotalAmt,0) as TotalAmt,
                                        freeqty ,
                                        isnull(bf.FFoodDiscAmt,0) + isnull(a.FFoodDiscAmt,0) as FFoodDiscAmt,
                                        bf.FSCHEMEDEDUCTEDAMT ,
                                        bf.FFoodGroupID ,
                                        bf.FFoodDeptID ,
                                        bf.FSchemeEntryName ,
                                        bf.FFreeCommissionAmt ,
                                        bf.ORDERTIME  ,
                                        bf.OrderEmpID ,
                                        bf.FNoFreeCommissionAmt,
                                        bf.DRAWMONEYEMPID
                                INTO {0}
                                FROM {1} bf
                                        INNER JOIN {2} AS a ON bf.BILLID = a.BILLID
                                                             AND bf.FOODID = a.FOODID
                                                             AND bf.FSHOPID = a.FSHOPID
                                                             AND bf.ORDERID = a.ORDERID", tmPOS_BillFoodinfo, tmPOS_BillFood, tmFoodCombine));


                // Aggregates lines with qty above 0. Cancel and free rows point back to the
                // original line through FreeCancID, so B and C sum them per original order; MAX
                // picks one cause code when several exist, and both amounts are stored negated.
                // Style 120 text drops milliseconds from ORDERTIME.
                builder.AppendLine(string.Format(@"SELECT  CONVERT(DATETIME,  CONVERT(varchar(100), A.ORDERTIME, 120) ) FORDERTIME, datepart(hour,a.ORDERTIME) FORDERTIMEHour,A.BillID,A.DRAWMONEYEMPID,A.ORDERID,A.mainorderid, B.CAUSEID,C.CAUSEID AS FreeId ,ISNULL(A.FFreeCommissionAmt,0) FFreeCommissionAmt,ISNULL(A.FNoFreeCommissionAmt,0) FNoFreeCommissionAmt,A.FOODID,A.FOODNO,A.FOODNAME,A.KINDNO,A.FSHOPID,sum(A.QTY) FQty,sum(A.TOTALAMT) FTotalAmt,A.FSchemeEntryName,sum(A.FSchemeDeductedAmt) FSchemeDeductedAmt,sum(A.FFoodDiscAmt) FFoodDiscAmt,sum(ISNULL(B.CancelQTY,0)) FCancelQty,0-sum(ISNULL(b.TOTALAMT,0)) FCancelAmt,sum(ISNULL(C.FREEQTY,0)) FFreeQty,0-sum(ISNULL(C.TOTALAMT,0)) FFreeAmt 
                            INTO {0} FROM {1} A 
                            LEFT JOIN (SELECT FreeCancID,FShopID,MAX(CAUSEID) CAUSEID,SUM(CancelQty) CancelQty,SUM(TOTALAMT) TOTALAMT FROM {2} WHERE CancelQty>0 GROUP BY FreeCancID,FShopID) B ON A.OrderId = b.FreeCancID AND A.FShopID=B.FShopID LEFT JOIN (SELECT FreeCancID,FShopID,MAX(CAUSEID) CAUSEID,SUM(FreeQty) FreeQty,SUM(TOTALAMT) TOTALAMT FROM {2} WHERE FreeQty>0 GROUP BY FreeCancID,FShopID) C ON A.OrderId = C.FreeCancID AND A.FShopID =C.FShopID WHERE A.qty>0 GROUP BY A.BillID,A.DRAWMONEYEMPID,A.FOODID,A.ORDERID,a.mainorderid,A.FFreeCommissionAmt,A.FNoFreeCommissionAmt,A.FOODNO,A.FOODNAME,A.KINDNO,A.FSHOPID,A.FSchemeEntryName, A.ORDERTIME,B.CAUSEID,C.CAUSEID", tmBF, tmPOS_BillFoodinfo, tmPOS_BillFood));


                // Sums the feel discount per order and shop from the split source; it is not
                // limited to the chosen shops, but only rows that match an order in tmBF are used
                // later.
                builder.AppendLine(string.Format(@"select sum(FFeelDiscAmt) FFeelDiscAmt,orderid,fshopid INTO {0} from {1} aa group by orderid,fshopid", tmPOS_BillFee, FPOS_BillFoodFeel));

                // One row per user and organization pair, with the department found through the
                // linked staff record in that organization.
                builder.AppendLine(string.Format(@"SELECT U.FUSERID,U.FNUMBER FUSERNO,U.FNAME FUserName,D.FDEPTID FUserDeptID,D.FNUMBER FUserDeptNo,DL.FNAME FUserDeptName,UO.FORGID AS FUSEORGID INTO {0} FROM T_SEC_USER U with (nolock) LEFT JOIN T_SEC_USERORG UO with (nolock) ON U.FUSERID = UO.FUSERID LEFT JOIN T_BD_STAFF S with (nolock) ON U.FLINKOBJECT=S.FPERSONID AND UO.FORGID = S.FUSEORGID LEFT JOIN T_BD_DEPARTMENT D with (nolock) ON (S.FDEPTID=D.FDEPTID AND D.FUseOrgId=S.FUseOrgId) LEFT JOIN T_BD_DEPARTMENT_L Dl with (nolock) ON D.FDEPTID=DL.FDEPTID AND DL.FLOCALEID={1}", tmUser, this.Context.UserLocale.LCID));
                // Rooms with their floors per organization, names in the user's locale; joined to
                // bills by room number.
                builder.AppendLine(string.Format(@"SELECT a.FID FRoomID,a.FNUMBER FRoomNo,al.FNAME FRoomName,b.FID FFloorID,b.FNumber FFloorNo,bl.FName FFloorName,a.FUSEORGID INTO {0} FROM POS_ROOMS a with (nolock) LEFT JOIN POS_ROOMS_L al with (nolock) ON (a.FID=al.FID AND al.FLOCALEID={1}) LEFT JOIN POS_FLOOR b with (nolock) ON a.FFLOORINFO = b.FID AND a.FUSEORGID=b.FUSEORGID LEFT JOIN POS_FLOOR_L bl with (nolock) ON (b.FID = bl.FID AND bl.FLOCALEID={1}) ", tmRoom, this.Context.UserLocale.LCID));
                // Food kinds with their department per organization; joined to lines by kind
                // number.
                builder.AppendLine(string.Format(@"SELECT a.FID FFoodKindId,a.FNUMBER FFoodKindNo,al.FNAME FFoodKindName,a.DEPTID FKindDeptID,D.FNUMBER FKindDeptNo,DL.FName FKindDeptName,a.FUSEORGID INTO {0} FROM POS_FOODKIND a with (nolock) LEFT JOIN POS_FOODKIND_L al with (nolock) ON (a.FID=al.FID AND al.FLOCALEID={1}) LEFT JOIN T_BD_DEPARTMENT D with (nolock) ON a.DEPTID=D.FDEPTID AND D.FUseOrgId=a.FUseOrgId LEFT JOIN T_BD_DEPARTMENT_L DL with (nolock) ON (D.FDEPTID=DL.FDEPTID AND DL.FLOCALEID={1})", tmKind, this.Context.UserLocale.LCID));


                // Opens the final statement: the outer SELECT adds FIDENTITYID and writes into the
                // framework's table, and the next level adds FROWID and the derived class's column
                // list. The closing brackets and WHERE are added after the branches.
                builder.AppendLine(string.Format("SELECT *,{0} into {1} from (SELECT newid() {2},{3} FROM (", KSQL_SEQ, tableName, ROWID, QryString));
                builder.AppendLine("select * from ( ");

                // Starts from tmpBill with LEFT JOINs below, so a bill with no matching line would
                // still give a row here with NULL line columns.
                builder.AppendLine(string.Format(" SELECT 0 {0}, B.BillID FBillID,bd.mainorderid as FMainOrderId,B.FBILLNO,B.SHOPDAY FShopDay,B.FSHOPID FOrgID ", FGOrder));
                builder.AppendLine("   ,T.FTimePeriodID,T.FTimePeriodNo,T.FTimePeriodName");
                builder.AppendLine("   ,BD.FFreeCommissionAmt,BD.FNoFreeCommissionAmt");
                builder.AppendLine("   ,BD.FORDERTIME,BD.FORDERTIMEHour");
                builder.AppendLine("   ,Convert(time,convert(varchar,FORDERTIME,24)) FActionTimeTime");
                // FPrice avoids a division by zero, e.g. FTotalAmt 90 and FQty 3 give 30, while
                // FQty 0 gives 0. With FQty 5, FCancelQty 1 and FFreeQty 1, FSaleQty is 4 and
                // FAbsQty is 3.
                builder.AppendLine("   ,BD.FOODID,FOODNO,FOODNAME,G.FOODTYPE,case when FQty>0 then FTotalAmt/FQty else 0 end FPrice,FQty,FTotalAmt,FCancelQty,FCancelAmt,(FQty-FCancelQty) FSaleQty,(FTotalAmt-FCancelAmt) FSaleAmt,FFreeQty,FFreeAmt,(FQty-FCancelQty-FFreeQty) FAbsQty,(isnull(FFeelDiscAmt,0)+isnull(FFoodDiscAmt,0)) FAbsAmt  ");
                // Net amount: total less the stored cancel, free and scheme-deduction values, then
                // less the food and feel discounts, with NULL discounts read as 0.
                builder.AppendLine("   ,(FTotalAmt-FCancelAmt-FFreeAmt-FSchemeDeductedAmt)-(isnull(FFoodDiscAmt,0)+isnull(FFeelDiscAmt,0)) FDiscedAmt");
                // The output FSCHEMEDEDUCTEDAMT folds the free amount into the scheme deduction,
                // with a NULL deduction read as 0.
                builder.AppendLine("  , ISNULL(FSCHEMEDEDUCTEDAMT,0)+FFreeAmt as FSCHEMEDEDUCTEDAMT");
                builder.AppendLine("   ,isnull(FFoodDiscAmt,0)+isnull(FFeelDiscAmt,0) FDiscAmt");
                builder.AppendLine("   ,FUSERID,FUSERNO,FUserName,FUserDeptID,FUserDeptNo,FUserDeptName ");
                builder.AppendLine("   ,FOrgNumber,FOrgName ");
                builder.AppendLine("   ,CC.FCAUSENAME AS FCancelName,CF.FCAUSENAME AS FFreeName");
                builder.AppendLine("   ,FRoomID,FRoomNo,FRoomName,FFloorID,FFloorNo,FFloorName ");
                builder.AppendLine("   , FFoodSubKindNo,FFoodSubKindName ");
                builder.AppendLine("   ,FFoodKindId,FFoodKindNo,FFoodKindName,FKindDeptID,FKindDeptNo,FKindDeptName ");
                builder.AppendLine("   ,FSchemeEntryName,BD.FFoodDiscAmt,PBFF.FFeelDiscAmt");
                builder.AppendLine("   ,2 FDecimal ");
                builder.AppendLine(string.Format(" FROM {0} B ", tmpBill));
                // Style 108 gives the finish time as hh:mi:ss text, which BETWEEN compares with
                // the period start and end of the same shop, both ends included.
                builder.AppendLine(string.Format(" LEFT JOIN {0} T ON  CONVERT(varchar,B.DONETIME,108) BETWEEN FTimeStart AND FTimeEnd AND B.FShopID=T.FUseOrgId", tmTimePeriod));
                // Joins on bill and shop only, so a bill gives one row per tmBF row, i.e. per
                // aggregated order line.
                builder.AppendLine(string.Format(" LEFT JOIN {0} BD ON B.BillID=BD.BillID AND B.FShopID=BD.FShopID ", tmBF));
                // Joined on order and shop, so only the discount of this line is added.
                builder.AppendLine(string.Format(" LEFT JOIN {0} PBFF on BD.FSHOPID = PBFF.FSHOPID and BD.ORDERID = PBFF.ORDERID", tmPOS_BillFee));
                // CC and CF are the same cause lookup joined twice, once on the cancel cause and
                // once on the free cause, giving two separate names.
                builder.AppendLine(string.Format(" LEFT JOIN (SELECT C.FID,FUSEORGID,C.FNUMBER FCAUSENO,CL.FNAME FCAUSENAME FROM POS_CAUSE C with (nolock) LEFT JOIN POS_CAUSE_L CL with (nolock) ON C.FID=CL.FID AND CL.FLOCALEID={0} ) CC ON BD.FSHOPID=CC.FUSEORGID AND  BD.CAUSEID=CC.FCAUSENO ", this.Context.UserLocale.LCID));
                builder.AppendLine(string.Format(" LEFT JOIN (SELECT C.FID,FUSEORGID,C.FNUMBER FCAUSENO,CL.FNAME FCAUSENAME FROM POS_CAUSE C with (nolock) LEFT JOIN POS_CAUSE_L CL with (nolock) ON C.FID=CL.FID AND CL.FLOCALEID={0} ) CF ON BD.FSHOPID=CF.FUSEORGID AND  BD.FreeId=CF.FCAUSENO ", this.Context.UserLocale.LCID));
                // Uses the line's DrawMoneyEmpID, or the bill's orderempid when that is NULL or 0.
                builder.AppendLine(string.Format(" LEFT JOIN {0} U ON B.FShopID=U.FUseOrgId And U.FUSERID= (case when IsNull(BD.DrawMoneyEmpID,0)=0 then B.orderempid else BD.DrawMoneyEmpID end)", tmUser));
                builder.AppendLine(string.Format(" LEFT JOIN (SELECT a.FORGID,FNUMBER FOrgNumber,FNAME FOrgName FROM T_ORG_ORGANIZATIONS a with (nolock) LEFT JOIN T_ORG_ORGANIZATIONS_L al with (nolock) ON (a.FORGID=al.FORGID and al.FLOCALEID={0})) O ON B.FShopId=O.FOrgID ", this.Context.UserLocale.LCID));
                // Rooms are matched by number within the bill's shop.
                builder.AppendLine(string.Format(" LEFT JOIN {0} R ON B.FShopID =R.FUseOrgID AND R.FRoomNo=B.RoomNo ", tmRoom));
                // Food definitions with their food group; the FOODTYPE taken here drives the
                // filter that closes this inner query.
                builder.AppendLine(@"  LEFT JOIN (SELECT PF.FOODID,PF.FOODTYPE,PF.FUnit, fdg.FNUMBER FFoodSubKindNo,fdgl.FNAME FFoodSubKindName from POS_FoodDef PF with (nolock) left join POS_FOODGROUPFOOD fdgf with (nolock) ");
                builder.AppendLine(string.Format(@"  on PF.FOODID = fdgf.FOODID left join POS_FOODGROUP fdg with (nolock) on fdgf.fid = fdg.FID LEFT JOIN POS_FOODGROUP_L fdgl with (nolock) on fdg.FID=fdgl.FID AND fdgl.FLOCALEID={0}) G ON BD.FOODID=G.FOODID   ", this.Context.UserLocale.LCID));
                // Kind is matched by kind number within the bill's shop.
                builder.AppendLine(string.Format(" LEFT JOIN {0} K ON B.FShopID= K.FUseOrgId And  BD.KindNo = K.FFoodKindNo", tmKind));

                // Drops rows whose food type is 1 or missing, which also removes bills that had no
                // line in tmBF, since their FOODTYPE is NULL.
                builder.AppendLine(") aaaaa WHERE FOODTYPE <>1 AND FOODTYPE IS NOT NULL");
            }
            else
            {
                // Same bill selection and bill number padding as the other branch.
                builder.AppendLine(string.Format(@"/*dialect*/SELECT PB.BillID,PB.orderempid,substring(convert(char(6),100000 + BS.streamID),2,5) AS FBILLNO, PB.SHOPDAY,ROOMNO,PB.FSHOPID,BS.DoneTime INTO {0} FROM {1} PB INNER JOIN {2} BS ON PB.FShopID=BS.FShopID AND PB.BillID=BS.BillID AND PB.BillStateID=BS.BillStateID AND BS.BillState=49 AND PB.FShopID in ({3}) AND PB.SHOPDAY>='{4}' AND PB.SHOPDAY<='{5}'", tmpBill, FPOS_Bill, FPOS_BillState, tmporg, beginDateText, endDateText));
                builder.AppendLine(string.Format(@"SELECT a.FID FTimePeriodID,a.FNUMBER FTimePeriodNo,al.FNAME FTimePeriodName,FTimeStart,FTimeEnd,a.FUSEORGID INTO {0} FROM v_POS_ShopPeriod A with (nolock) LEFT JOIN POS_SHOPPERIOD_L AL with (nolock) ON A.FID=AL.FID AND AL.FLocaleID={1}", tmTimePeriod, this.Context.UserLocale.LCID));
                builder.AppendLine(string.Format(@"select bf.* INTO {0} from {1} bf inner join {2} b on b.billid=bf.billid and bf.fshopid=b.fshopid where b.FShopID in ({3}) AND b.SHOPDAY>='{4}' AND b.SHOPDAY<='{5}'", tmPOS_BillFood, FPOS_BillFood, tmpBill, tmporg, beginDateText, endDateText));


                builder.AppendLine(string.Format(@"SELECT bf.ORDERID ,
                                                                bf.FSHOPID ,
                                                                bf.BILLID ,
                                                                bf.FOODID ,
                                                                SUM(pbf.TotalAmt) AS TotalAmt ,
                                                                SUM(pbf.FFoodDiscAmt) AS FFoodDiscAmt
                                                         INTO {0}
                                                         FROM   {1} bf
                                                                LEFT JOIN POS_FOODCOMBINE pfc with (nolock) ON bf.FOODID = pfc.FOODID
                                                                LEFT JOIN {1} pbf ON pbf.FOODID = pfc.FOGNO
                                                                                              AND bf.FSHOPID = pbf.FSHOPID
                                                                                              AND pbf.BILLID = bf.BILLID
                                                                                              AND bf.ISCANCELED = pbf.ISCANCELED
                                                                                              AND bf.MAINORDERID = pbf.MAINORDERID
                                                         WHERE  bf.FOODID IN (
                                                                SELECT  FOODID
                                                                FROM    dbo.POS_FOODDEF with (nolock)
                                                                WHERE   FOODTYPE <> 1
                                                                        AND FOODTYPE IS NOT NULL )
                                                         GROUP BY bf.FSHOPID ,
                                                                bf.BILLID ,
                                                                bf.FOODID ,
                                                                bf.ORDERID", tmFoodCombine, tmPOS_BillFood));


                // Same combine step as the other branch, except that this version carries no
                // DRAWMONEYEMPID and wraps only the line's own amounts in isnull.
                builder.AppendLine(string.Format(@"SELECT    bf.ORDERID ,
                                            bf.MAINORDERID,
                                            bf.FSHOPID ,
                                            bf.BILLID ,
                                            FOODNAME ,
                                            KINDNO ,
                                            bf.FOODID ,
                                            bf.foodno ,
                                            ISCANCELED ,
                                            bf.QTY ,
                                            FreeCancID ,
                                            cancelqty ,
                                            isnull(bf.TotalAmt,0) + a.TotalAmt as TotalAmt,
                                            freeqty ,
                                            isnull(bf.FFoodDiscAmt,0) + a.FFoodDiscAmt as FFoodDiscAmt,
                                            bf.FSCHEMEDEDUCTEDAMT ,
                                            bf.FFoodGroupID ,
                                            bf.FFoodDeptID ,
                                            bf.FSchemeEntryName ,
                                            bf.FFreeCommissionAmt ,
                                             bf.ORDERTIME ,
                                            bf.OrderEmpID ,
                                            bf.FNoFreeCommissionAmt
                                            INTO {0}
                                            FROM {1} bf
                                            INNER JOIN {2} AS a ON bf.BILLID = a.BILLID
                                                                 AND bf.FOODID = a.FOODID
                                                                 AND bf.FSHOPID = a.FSHOPID
                                                                 AND bf.ORDERID = a.ORDERID", tmPOS_BillFoodinfo, tmPOS_BillFood, tmFoodCombine));


                // Same aggregation as the other branch, but grouped and output by OrderEmpID
                // instead of DRAWMONEYEMPID.
                builder.AppendLine(string.Format(@"SELECT CONVERT(DATETIME,  CONVERT(varchar(100), A.ORDERTIME, 120) ) FORDERTIME, datepart(hour,a.ORDERTIME) FORDERTIMEHour,A.BillID,A.OrderEmpID,A.ORDERID,A.mainorderid, B.CAUSEID,C.CAUSEID AS FreeId ,ISNULL(A.FFreeCommissionAmt,0) FFreeCommissionAmt,ISNULL(A.FNoFreeCommissionAmt,0) FNoFreeCommissionAmt,A.FOODID,A.FOODNO,A.FOODNAME,A.KINDNO,A.FSHOPID,sum(A.QTY) FQty,sum(A.TOTALAMT) FTotalAmt,A.FSchemeEntryName,sum(A.FSchemeDeductedAmt) FSchemeDeductedAmt,sum(A.FFoodDiscAmt) FFoodDiscAmt,sum(ISNULL(B.CancelQTY,0)) FCancelQty,0-sum(ISNULL(b.TOTALAMT,0)) FCancelAmt,sum(ISNULL(C.FREEQTY,0)) FFreeQty,0-sum(ISNULL(C.TOTALAMT,0)) FFreeAmt 
                                INTO {0} FROM {1} A 
                                LEFT JOIN (SELECT FreeCancID,FShopID,MAX(CAUSEID) CAUSEID,SUM(CancelQty) CancelQty,SUM(TOTALAMT) TOTALAMT FROM {2} WHERE CancelQty>0 GROUP BY FreeCancID,FShopID) B ON A.OrderId = b.FreeCancID AND A.FShopID=B.FShopID LEFT JOIN (SELECT FreeCancID,FShopID,MAX(CAUSEID) CAUSEID,SUM(FreeQty) FreeQty,SUM(TOTALAMT) TOTALAMT FROM {2} WHERE FreeQty>0 GROUP BY FreeCancID,FShopID) C ON A.OrderId = C.FreeCancID AND A.FShopID =C.FShopID WHERE A.qty>0 GROUP BY A.BillID,A.OrderEmpID,A.FOODID,A.ORDERID,a.mainorderid,A.FFreeCommissionAmt,A.FNoFreeCommissionAmt,A.FOODNO,A.FOODNAME,A.KINDNO,A.FSHOPID,A.FSchemeEntryName, A.ORDERTIME,B.CAUSEID,C.CAUSEID", tmBF, tmPOS_BillFoodinfo, tmPOS_BillFood));


                builder.AppendLine(string.Format(@"select sum(FFeelDiscAmt) FFeelDiscAmt,orderid,fshopid INTO {0} from {1} aa group by orderid,fshopid", tmPOS_BillFee, FPOS_BillFoodFeel));


                builder.AppendLine(string.Format(@"SELECT U.FUSERID,U.FNUMBER FUSERNO,U.FNAME FUserName,D.FDEPTID FUserDeptID,D.FNUMBER FUserDeptNo,DL.FNAME FUserDeptName,UO.FORGID AS FUSEORGID INTO {0} FROM T_SEC_USER U with (nolock) LEFT JOIN T_SEC_USERORG UO with (nolock) ON U.FUSERID = UO.FUSERID LEFT JOIN T_BD_STAFF S with (nolock) ON U.FLINKOBJECT=S.FPERSONID AND UO.FORGID = S.FUSEORGID LEFT JOIN T_BD_DEPARTMENT D with (nolock) ON (S.FDEPTID=D.FDEPTID AND D.FUseOrgId=S.FUseOrgId) LEFT JOIN T_BD_DEPARTMENT_L Dl with (nolock) ON D.FDEPTID=DL.FDEPTID AND DL.FLOCALEID={1}", tmUser, this.Context.UserLocale.LCID));
                builder.AppendLine(string.Format(@"SELECT a.FID FRoomID,a.FNUMBER FRoomNo,al.FNAME FRoomName,b.FID FFloorID,b.FNumber FFloorNo,bl.FName FFloorName,a.FUSEORGID INTO {0} FROM POS_ROOMS a with (nolock) LEFT JOIN POS_ROOMS_L al with (nolock) ON (a.FID=al.FID AND al.FLOCALEID={1}) LEFT JOIN POS_FLOOR b with (nolock) ON a.FFLOORINFO = b.FID AND a.FUSEORGID=b.FUSEORGID LEFT JOIN POS_FLOOR_L bl with (nolock) ON (b.FID = bl.FID AND bl.FLOCALEID={1}) ", tmRoom, this.Context.UserLocale.LCID));
                builder.AppendLine(string.Format(@"SELECT a.FID FFoodKindId,a.FNUMBER FFoodKindNo,al.FNAME FFoodKindName,a.DEPTID FKindDeptID,D.FNUMBER FKindDeptNo,DL.FName FKindDeptName,a.FUSEORGID INTO {0} FROM POS_FOODKIND a with (nolock) LEFT JOIN POS_FOODKIND_L al with (nolock) ON (a.FID=al.FID AND al.FLOCALEID={1}) LEFT JOIN T_BD_DEPARTMENT D with (nolock) ON a.DEPTID=D.FDEPTID AND D.FUseOrgId=a.FUseOrgId LEFT JOIN T_BD_DEPARTMENT_L DL with (nolock) ON (D.FDEPTID=DL.FDEPTID AND DL.FLOCALEID={1})", tmKind, this.Context.UserLocale.LCID));


                builder.AppendLine(string.Format("SELECT *,{0} into {1} from (SELECT newid() {2},{3} FROM (", KSQL_SEQ, tableName, ROWID, QryString));
                builder.AppendLine("select * from ( ");



                builder.AppendLine(string.Format(" SELECT 0 {0}, B.BillID FBillID,bd.mainorderid as FMainOrderId,B.FBILLNO,B.SHOPDAY FShopDay,B.FSHOPID FOrgID ", FGOrder));
                builder.AppendLine("   ,T.FTimePeriodID,T.FTimePeriodNo,T.FTimePeriodName");
                builder.AppendLine("   ,BD.FFreeCommissionAmt,BD.FNoFreeCommissionAmt");
                builder.AppendLine("   , BD.FORDERTIME,BD.FORDERTIMEHour ");
                builder.AppendLine("   ,Convert(time,convert(varchar,FORDERTIME,24)) FActionTimeTime");
                builder.AppendLine("   ,BD.FOODID,FOODNO,FOODNAME,G.FOODTYPE,case when FQty>0 then FTotalAmt/FQty else 0 end FPrice,FQty,FTotalAmt,FCancelQty,FCancelAmt,(FQty-FCancelQty) FSaleQty,(FTotalAmt-FCancelAmt) FSaleAmt,FFreeQty,FFreeAmt,(FQty-FCancelQty-FFreeQty) FAbsQty,(isnull(FFeelDiscAmt,0)+isnull(FFoodDiscAmt,0)) FAbsAmt ");
                builder.AppendLine("   ,(FTotalAmt-FCancelAmt-FFreeAmt-FSchemeDeductedAmt)-(isnull(FFoodDiscAmt,0)+isnull(FFeelDiscAmt,0)) FDiscedAmt");
                builder.AppendLine("   ,isnull(FFoodDiscAmt,0)+isnull(FFeelDiscAmt,0) FDiscAmt");
                builder.AppendLine("  , ISNULL(FSCHEMEDEDUCTEDAMT,0)+FFreeAmt as FSCHEMEDEDUCTEDAMT");
                builder.AppendLine("   ,FUSERID,FUSERNO,FUserName,FUserDeptID,FUserDeptNo,FUserDeptName ");
                builder.AppendLine("   ,FOrgNumber,FOrgName ");
                builder.AppendLine("   ,CC.FCAUSENAME AS FCancelName,CF.FCAUSENAME AS FFreeName");
                builder.AppendLine("   ,FRoomID,FRoomNo,FRoomName,FFloorID,FFloorNo,FFloorName ");
                builder.AppendLine("   ,FFoodSubKindNo,FFoodSubKindName ");
                builder.AppendLine("   ,FFoodKindId,FFoodKindNo,FFoodKindName,FKindDeptID,FKindDeptNo,FKindDeptName ");
                builder.AppendLine("   ,FSchemeEntryName,BD.FFoodDiscAmt,PBFF.FFeelDiscAmt");
                builder.AppendLine("   ,2 FDecimal ");
                builder.AppendLine(string.Format(" FROM {0} B   ", tmpBill));
                builder.AppendLine(string.Format(" LEFT JOIN {0} T ON  CONVERT(varchar,B.DONETIME,108) BETWEEN FTimeStart AND FTimeEnd AND B.FShopID=T.FUseOrgId", tmTimePeriod));
                builder.AppendLine(string.Format(" LEFT JOIN {0} BD ON B.BillID=BD.BillID AND B.FShopID=BD.FShopID ", tmBF));
                builder.AppendLine(string.Format(" LEFT JOIN {0} PBFF on BD.FSHOPID = PBFF.FSHOPID and BD.ORDERID = PBFF.ORDERID", tmPOS_BillFee));
                builder.AppendLine(string.Format(" LEFT JOIN (SELECT C.FID,FUSEORGID,C.FNUMBER FCAUSENO,CL.FNAME FCAUSENAME FROM POS_CAUSE C with (nolock) LEFT JOIN POS_CAUSE_L CL with (nolock) ON C.FID=CL.FID AND CL.FLOCALEID={0} ) CC ON BD.FSHOPID=CC.FUSEORGID AND  BD.CAUSEID=CC.FCAUSENO ", this.Context.UserLocale.LCID));
                builder.AppendLine(string.Format(" LEFT JOIN (SELECT C.FID,FUSEORGID,C.FNUMBER FCAUSENO,CL.FNAME FCAUSENAME FROM POS_CAUSE C with (nolock) LEFT JOIN POS_CAUSE_L CL with (nolock) ON C.FID=CL.FID AND CL.FLOCALEID={0} ) CF ON BD.FSHOPID=CF.FUSEORGID AND  BD.FreeId=CF.FCAUSENO ", this.Context.UserLocale.LCID));
                // In this branch the user is always the line's OrderEmpID, with no fallback to the
                // bill.
                builder.AppendLine(string.Format(" LEFT JOIN {0} U ON B.FShopID=U.FUseOrgId And U.FUSERID= BD.OrderEmpID", tmUser));
                builder.AppendLine(string.Format(" LEFT JOIN (SELECT a.FORGID,FNUMBER FOrgNumber,FNAME FOrgName FROM T_ORG_ORGANIZATIONS a with (nolock) LEFT JOIN T_ORG_ORGANIZATIONS_L al with (nolock) ON (a.FORGID=al.FORGID and al.FLOCALEID={0})) O ON B.FShopId=O.FOrgID ", this.Context.UserLocale.LCID));
                builder.AppendLine(string.Format(" LEFT JOIN {0} R ON B.FShopID =R.FUseOrgID AND R.FRoomNo=B.RoomNo ", tmRoom));
                builder.AppendLine(@"  LEFT JOIN (SELECT PF.FOODID,PF.FOODTYPE,PF.FUnit, fdg.FNUMBER FFoodSubKindNo,fdgl.FNAME FFoodSubKindName from POS_FoodDef PF with (nolock) left join POS_FOODGROUPFOOD fdgf with (nolock) ");
                builder.AppendLine(string.Format(@"  on PF.FOODID = fdgf.FOODID left join POS_FOODGROUP fdg with (nolock) on fdgf.fid = fdg.FID LEFT JOIN POS_FOODGROUP_L fdgl with (nolock) on fdg.FID=fdgl.FID AND fdgl.FLOCALEID={0}) G ON BD.FOODID=G.FOODID   ", this.Context.UserLocale.LCID));
                builder.AppendLine(string.Format(" LEFT JOIN {0} K ON B.FShopID= K.FUseOrgId And  BD.KindNo = K.FFoodKindNo", tmKind));
                // Same food-type filter as the other branch, so the two branches produce the same
                // columns.
                builder.AppendLine(") aaaaa WHERE FOODTYPE <>1 AND FOODTYPE IS NOT NULL");
            }




            // Closes the inner query of both branches; the derived filter and GroupByString apply
            // to the combined columns.
            builder.AppendLine(" ) tmpTbl ");
            // Because GetFilterString sees g_filter after any parent swap, a drill-down applies
            // the parent's filter values here.
            builder.AppendLine(string.Format("Where {0} {1}", GetFilterString(g_filter), GroupByString));
            builder.AppendLine(" ) tmp ");

            // Drops the temporary tables in the same batch once the final SELECT ... INTO has read
            // them.
            builder.AppendLine(string.Format("DROP TABLE {0}", tmpBill));
            builder.AppendLine(string.Format("DROP TABLE {0}", tmTimePeriod));
            builder.AppendLine(string.Format("DROP TABLE {0}", tmPOS_BillFoodinfo));
            builder.AppendLine(string.Format("DROP TABLE {0}", tmBF));
            builder.AppendLine(string.Format("DROP TABLE {0}", tmPOS_BillFee));
            builder.AppendLine(string.Format("DROP TABLE {0}", tmUser));
            builder.AppendLine(string.Format("DROP TABLE {0}", tmRoom));
            builder.AppendLine(string.Format("DROP TABLE {0}", tmKind));
            builder.AppendLine(string.Format("DROP TABLE {0}", tmFoodCombine));
            builder.AppendLine(string.Format("DROP TABLE {0}", tmPOS_BillFood));


            // Returns one batch text; it is not run here, which BuilderReportSqlAndTempTable does
            // through BuildSQLArray.
            return builder.ToString();
        }
        /// <summary>
        /// Splits on commas, trims spaces and single quotes, and keeps only tokens that parse as
        /// long, e.g. "'101', 102 ,abc" gives "101,102". If nothing parses the result is an empty
        /// string.
        /// </summary>
        private static string ToIdList(string ids)
        {
            List<string> list = new List<string>();
            if (!string.IsNullOrEmpty(ids))
            {
                foreach (string part in ids.Split(','))
                {
                    long id;
                    // The value is rebuilt from the parsed number, so the text put in the IN list
                    // holds only digits and a possible minus sign.
                    if (long.TryParse(part.Trim(' ', '\''), out id))
                    {
                        list.Add(id.ToString());
                    }
                }
            }
            return string.Join(",", list.ToArray());
        }

        /// <summary>
        /// Instance state set at each build and read by ViewTable to pick a branch; "1" until the
        /// first build sets it.
        /// </summary>
        private string employeeType = "1";
        /// <summary>
        /// 重载此方法，使用sql处理数据
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // Drill-down is detected by a parent filter being present; the employee mode comes
            // from the parent only when it also has a non-blank quick filter string.
            var parentFilter = filter.GetParentReportFilter();
            if (parentFilter != null && !string.IsNullOrWhiteSpace(parentFilter.QuickFilterString))
            {
                employeeType = this.GetDataByKey(parentFilter.CustomFilter, "FEmployeeType");
            }
            else
            {
                // Otherwise the mode comes from this report's own FEmployeeType enum value.
                employeeType = this.GetEnmString(filter, "FEmployeeType");
            }
            // Must run before the swap below so that g_filter and filter are the same object and
            // both see the parent parameters.
            this.Getfilter(filter);

            // On the first drill-down build the parent's filter parameters replace this report's,
            // but the current sort is kept, so user sorting still applies. IsPostBack stops the
            // replace on later builds.
            if (parentFilter != null && this.IsPostBack == false)
            {
                string orderString = filter.FilterParameter.SortString;
                filter.FilterParameter = parentFilter;
                filter.FilterParameter.SortString = orderString;
                this.IsPostBack = true;
            }
            // Computed after any swap, so it reflects the filter actually in use.
            this.OrgFilterString = GetOrgFilterString(filter);
            // The temp-table build runs only on SQL Server; on other databases only the base build
            // below runs.
            bool isK3 = this.Context.DatabaseType == DatabaseType.MS_SQL_Server;
            if (isK3)
            {
                FilterParameter fp = filter.FilterParameter;
                AdvGroupByString = fp.GroupbyString;
                // Pay-way hook runs before the SQL is built, so an override can prepare state used
                // in it.
                GetPayWayStyle(filter);

                #region 建临时表
                // The batch text passes through BuildSQLArray before DBUtils.ExecuteBatchWithTime
                // runs it, so an override there can add statements. The table must exist before
                // the base call below.
                string sql = ViewTable(tableName);

                //执行缓存的SQL语句
                DBUtils.ExecuteBatchWithTime(this.Context, this.BuildSQLArray(filter, tableName, sql), 1, 60 * 10);
                #endregion
            }
            // Always called, after the table is filled on SQL Server, or without it on other
            // databases.
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }



        /// <summary>
        /// 增加汇总行,
        /// </summary>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // A new list is built on each call from the same eleven names, all summed; the filter
            // is not read.
            List<SummaryField> summaryCols = new List<SummaryField>();
            //总计
            string[] sumStrs = {"FQty","FTotalAmt","FCancelQty","FCancelAmt","FSaleQty",
            "FSaleAmt","FFreeQty","FFreeAmt","FAbsQty","FAbsAmt",  "FSchemeDeductedAmt"
};
            SummaryField summaryField = null;
            // Each name must match an output column; FSchemeDeductedAmt is the folded value from
            // ViewTable, which already includes the free amount.
            foreach (string str in sumStrs)
            {
                summaryField = new SummaryField(str, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                summaryCols.Add(summaryField);
            }
            // Columns not listed here, such as FPrice, FDiscedAmt and FDiscAmt, get no total.
            return summaryCols;
        }

    }
}

/*
 * Builds the data behind a dining sales report. For a date range and a set of shops, it reads POS
 * bills, their food lines, cancel and free lines and fee discounts, and writes the result into the
 * report's temporary table. BuilderReportSqlAndTempTable does the work in order. It reads the
 * employee type, stores the filter in g_filter, takes over the parent report's filter once when
 * drilled into, and calls the pay-way hook. On SQL Server it then asks ViewTable for one SQL batch
 * and runs it. That batch fills a dozen intermediate temp tables, joins them into tableName with a
 * row id and a row number, and drops them again. Subclasses must supply Caption, BillKeyFieldName
 * and QryString, and may override the filter, grouping and pay-way hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Contracts.Report;
using System.Data.SqlClient;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using IxbeNo.DE.Core.Report;

namespace IxbeNo.DE.App.Dining.Report
{
    /// <summary>
    /// 销售统计(按菜品编码汇总)
    /// </summary>
    public abstract class SalesRpt_New1 : SysReportBaseService
    {
        #region ========字段定义、属性========
        /// <summary>
        /// Column name given to the newid() value in the result table, so each row gets a unique
        /// identifier alongside the ROW_NUMBER sequence.
        /// </summary>
        public const string ROWID = "FROWID";

        /// <summary>
        /// Set by Getfilter during BuilderReportSqlAndTempTable and read throughout ViewTable, so
        /// ViewTable must only run after Getfilter has stored the current filter.
        /// </summary>
        protected IRptParams g_filter;

        /// <summary>
        /// 是否过往点击过查询（切换组织前后）
        /// </summary>
        protected bool IsPostBack = false;

        /// <summary>
        /// Initialize reads this as the report name, so every concrete subclass has to override it
        /// or Initialize throws NotImplementedException.
        /// </summary>
        protected virtual string Caption
        {
            get
            {
                throw new System.NotImplementedException("Caption必须在应用类中实现");
            }
        }

        /// <summary>
        /// Initialize also reads this, and the default DefaultOrder returns it, so it doubles as
        /// the sort column whenever the user has chosen no sort.
        /// </summary>
        protected virtual string BillKeyFieldName
        {
            get
            {
                throw new System.NotImplementedException("KeyFieldName必须在应用类中实现");
            }
        }

        /// <summary>
        /// Placed as the select list of the middle query, as SELECT newid() FROWID, QryString FROM
        /// (inner rows) tmpTbl. It may only name columns that the inner select produces, such as
        /// FQty, FSaleAmt or FOrgName, and its output columns are what ends up in the report table.
        /// </summary>
        protected virtual string QryString
        {
            get
            {
                throw new System.NotImplementedException("QueryString必须在应用类中实现");
            }
        }
        //注意：需要查询参数，请覆盖
        protected virtual string GetFilterString(IRptParams filter)
        {
            // Placed straight after WHERE on the QryString output, so an override must return a
            // complete boolean expression; the neutral 1=1 keeps the clause valid when no
            // filtering is needed.
            return "1=1";
        }

        /// <summary>
        /// Comma-separated list of bill type ids placed verbatim inside IN (...). Left empty, or
        /// containing -99999, it adds no bill type condition; the base GetPayWayStyle never fills
        /// it.
        /// </summary>
        protected String PayWayType_New = "";//付款类型

        /// <summary>
        /// Its result is stored in OrgFilterString at the start of every
        /// BuilderReportSqlAndTempTable call; the default 1=1 leaves shops unrestricted.
        /// </summary>
        protected virtual string GetOrgFilterString(IRptParams filter)
        {
            return "1=1";
        }

        /// <summary>
        /// Only BuilderReportSqlAndTempTable assigns it, so subclasses can read but not change it.
        /// </summary>
        protected String OrgFilterString { get; private set; }

        /// <summary>
        /// Used in ViewTable only when the filter's SortString is empty; the setter always throws,
        /// so the order can be changed only by overriding the getter.
        /// </summary>
        protected virtual string DefaultOrder
        {
            get
            {
                return BillKeyFieldName;
            }
            set
            {
                throw new System.NotImplementedException("DefaultOrder必须在应用类中实现");
            }
        }

        /// <summary>
        /// Appended right after the GetFilterString predicate, so a non-empty override must start
        /// with its own keyword, for example GROUP BY FOODNO, and its columns must be valid over
        /// tmpTbl.
        /// </summary>
        protected virtual string GroupByString
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Called just before ViewTable builds its SQL, which makes it the place to fill
        /// PayWayType_New from the filter.
        /// </summary>
        protected virtual void GetPayWayStyle(IRptParams filter)
        {
        }

        protected virtual void GetPayWayFilterString(IRptParams filter)
        {

        }

        //高级查询排序优先
        protected virtual string AdvGroupByString { get; set; }

        /// <summary>
        /// Returns a new empty list on each read, so by default Initialize hands the report no
        /// decimal-precision fields.
        /// </summary>
        protected virtual List<DecimalControlField> DecimalControlList
        {
            get
            {
                return new List<DecimalControlField>();
            }
        }
        #endregion

        /// <summary>
        /// Properties that depend on the subclass are set before base.Initialize. IsGroupSummary
        /// and SimpleAllCols are set after it, so these two values win over whatever the base call
        /// leaves in them.
        /// </summary>
        public override void Initialize()
        {
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue(this.Caption, this.Context.UserLocale.LCID);
            this.ReportProperty.BillKeyFieldName = this.BillKeyFieldName;
            this.ReportProperty.SimpleAllCols = false;
            this.ReportProperty.DecimalControlFieldList = this.DecimalControlList;
            base.Initialize();
            this.ReportProperty.IsGroupSummary = true;//分组汇总，行业报表，必须设置为True
            this.ReportProperty.SimpleAllCols = true;//启用简单的列选择界面
        }

        /// <summary>
        /// Passes the base titles through unchanged; subclasses can override to add title entries.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            ReportTitles result = base.GetReportTitles(filter);

            return result;
        }


        /// <summary>
        /// 构建创建表的SQL
        /// </summary>
        protected virtual List<String> BuildSQLArray(IRptParams filter, String tableName, string sql = "")
        {
            // The returned list is the batch handed to DBUtils.ExecuteBatchWithTime, one entry per
            // statement.
            List<String> result = new List<String>();
            // An empty or whitespace-only sql gives an empty list, so nothing is executed and no
            // report table is created by this class.
            if (!string.IsNullOrWhiteSpace(sql))
                result.Add(sql);
            return result;
        }

        /// <summary>
        /// Alias of a constant 0 column in the inner select, giving every detail row the same
        /// group-order value.
        /// </summary>
        public string FGOrder
        {
            get
            {
                return "FGOrder";
            }
        }

        /// <summary>
        /// 劳务类型
        /// </summary>
        private string employeeType = "1";
        /// <summary>
        /// Returns one SQL batch that turns POS bills in the filter's date range into rows of
        /// tableName. The batch first selects finished bills into a temp table, then fills temp
        /// tables for time periods, food lines with cancel and free totals, line totals, fee
        /// discounts and localized lookups. It joins all of them per bill and food line, filters by
        /// bill type, applies the subclass projection and filter, numbers the rows, and finally
        /// drops every temp table it created. All temp table names come from GetTmpTableName.
        /// </summary>
        protected string ViewTable(string tableName)
        {
            #region
            //分店营业明细
            string FViewTable_A = this.GetTmpTableName();

            //时段表
            string KViewTable_A = this.GetTmpTableName();

            //销售菜品
            string Filter_OrderFood = this.GetTmpTableName();

            //销售菜品汇总
            string FShopOrderFood_View = this.GetTmpTableName();


            //取消和赠送原因
            string FCauseView = this.GetTmpTableName();

            //服务员信息

            string FStaffView = this.GetTmpTableName();


            //分厂表

            string FOrgView = this.GetTmpTableName();

            //包房信息

            string FRoomsInfoView = this.GetTmpTableName();

            //食品信息

            string FFoodDefView = this.GetTmpTableName();

            //销售类型
            string FBillTypeView = this.GetTmpTableName();

            //食品分类
            string FFoodKindView = this.GetTmpTableName();

            // Twelfth temp table name; every name created in this method is matched by a DROP
            // TABLE at the end of the batch.
            string KFilter_BillFee_A_Region = this.GetTmpTableName();

            #endregion
            // Date and shop values come from the custom filter of g_filter, whose FilterParameter
            // may already have been swapped for the parent's in BuilderReportSqlAndTempTable.
            var DateFilter = g_filter.FilterParameter.CustomFilter;
            // The time part is dropped, so the begin and end values are whole days when passed to
            // GetSplitTableSQL.
            string beginDate = Convert.ToDateTime(this.GetDataByKey(DateFilter, "FBeginDate")).ToString("yyyy-MM-dd");
            string endDate = Convert.ToDateTime(this.GetDataByKey(DateFilter, "FEndDate")).ToString("yyyy-MM-dd");

            //查询组件中筛选的组织
            var parentFilter = g_filter.GetParentReportFilter();
            //组织过滤
            String FOrgFilter = "";
            // Three variants of the same shop condition exist because each one is inserted into a
            // query that uses a different alias: PB, A or aa2.
            String FOrgFilter_Real = "";
            String FOrgFilter_Real3 = "";
            // When the report was opened from a parent report, the shop ids come from the parent's
            // current row. Otherwise they come from this report's own FOrgID filter value. Either
            // value is inserted verbatim into IN (...), so it must be a comma-separated id list;
            // for example 100001,100002 gives " and PB.FShopID IN (100001,100002) ".
            if (parentFilter != null)
            {
                var curRowData = g_filter.GetParentReportCurrentRow();
                FOrgFilter = string.Format(" and PB.FShopID IN ({0}) ", curRowData["FOrgID"].ToString());
                FOrgFilter_Real = string.Format(" and A.FShopID IN ({0}) ", curRowData["FOrgID"].ToString());
                FOrgFilter_Real3 = string.Format(" and aa2.FShopID IN ({0}) ", curRowData["FOrgID"].ToString());
            }
            else
            {
                FOrgFilter = string.Format(" and PB.FShopID IN ({0}) ", this.GetDataByKey(DateFilter, "FOrgID"));
                FOrgFilter_Real = string.Format(" and A.FShopID IN ({0}) ", this.GetDataByKey(DateFilter, "FOrgID"));
                FOrgFilter_Real3 = string.Format(" and aa2.FShopID IN ({0}) ", this.GetDataByKey(DateFilter, "FOrgID"));
            }

            //账单主表
            string KSQL_Bill_A = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_Bill", beginDate, endDate);
            //账单状态表
            string KSQL_BillState_A = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillState", beginDate, endDate);
            //非分摊作帐款
            string KSQL_BillBalance_A = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillBalance", beginDate, endDate);
            //账单菜品明细表
            string KSQL_BillFood_A = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillFood", beginDate, endDate);
            //菜品附加费表
            string FSQL_BillFoodFeel = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillFoodFeel", beginDate, endDate);

            // Uses the user's sort string when there is one, otherwise DefaultOrder, which is
            // BillKeyFieldName unless overridden.
            string KSQL_OrderBy = string.Format("order by {0}", g_filter.FilterParameter.SortString.Length > 0 ? g_filter.FilterParameter.SortString : this.DefaultOrder);
            // Added as a column of the outermost SELECT INTO, so FIDENTITYID numbers the final
            // rows in the sort order; the sort columns must therefore exist in the QryString
            // output.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER({0}) FIDENTITYID", KSQL_OrderBy);

            StringBuilder FSBQL = new StringBuilder();


            // The bill number is built by adding 100000 to streamID and dropping the first
            // character. For example, streamID 42 gives 100042 and then 00042, a five-digit
            // zero-padded number for stream ids from 0 to 99999.
            FSBQL.AppendLine("/*dialect*/SELECT PB.BillID,PB.orderempid,substring(convert(char(6),100000 + BS.streamID),2,5) AS FBILLNO, PB.SHOPDAY,ROOMNO,PB.FSHOPID,BS.DoneTime ");
            FSBQL.AppendLine(string.Format("into {0} ", FViewTable_A));
            // The inner join keeps only bills whose state row, matched on shop, bill and state id,
            // has BillState equal to 49.
            FSBQL.AppendLine(string.Format("FROM {0} PB INNER JOIN {1} BS ON PB.FShopID=BS.FShopID AND PB.BillID=BS.BillID AND PB.BillStateID=BS.BillStateID AND BS.BillState=49", KSQL_Bill_A, KSQL_BillState_A));

            // Starting with 1=1 lets the shop condition, which begins with " and", be appended
            // unchanged.
            FSBQL.AppendLine(string.Format("where 1=1 {0} ", FOrgFilter));


            // employeeType is set from the filter in BuilderReportSqlAndTempTable before this
            // runs, and defaults to "1". Value "2" takes the branch that uses ORDERTIME and the
            // draw-money employee. Any other value takes the branch that uses sendtokittime and
            // the order employee.
            if (employeeType == "2")
            {
                #region ========餐厅-佣金按包厢人数结转模板提取sql========

                // Time periods with localized names, later matched to each bill by its completion
                // time within the same shop.
                FSBQL.AppendLine(string.Format("SELECT a.FID FTimePeriodID,a.FNUMBER FTimePeriodNo,al.FNAME FTimePeriodName,FTimeStart,FTimeEnd,a.FUSEORGID INTO {0} FROM v_POS_ShopPeriod A (NOLOCK) LEFT JOIN POS_SHOPPERIOD_L AL (NOLOCK) ON A.FID=AL.FID AND AL.FLocaleID={1}", KViewTable_A, this.Context.UserLocale.LCID));

                // One row per ordered food line, with the time truncated to whole seconds by style
                // 120 and its hour taken separately. Cancel and free amounts are negated through
                // 0-sum, while the cancel and free quantities stay positive.
                FSBQL.AppendLine("SELECT  CONVERT(DATETIME,  CONVERT(varchar(100), A.ORDERTIME, 120) ) FSendToKitTime, datepart(hour,a.ORDERTIME) FSendToKitHour,A.BillID,A.DRAWMONEYEMPID,A.ORDERID,a.MAINORDERID, B.CAUSEID,C.CAUSEID AS FreeId ,ISNULL(A.FFreeCommissionAmt,0) FFreeCommissionAmt,ISNULL(A.FNoFreeCommissionAmt,0) FNoFreeCommissionAmt,A.FOODID,A.FOODNO,A.FOODNAME,A.KINDNO,A.FSHOPID,A.FSchemeEntryName,sum(A.FSchemeDeductedAmt) FSchemeDeductedAmt,sum(ISNULL(B.CancelQTY,0)) FCancelQty,0-sum(ISNULL(b.TOTALAMT,0)) FCancelAmt,sum(ISNULL(C.FREEQTY,0)) FFreeQty,0-sum(ISNULL(C.TOTALAMT,0)) FFreeAmt ");
                FSBQL.AppendLine(string.Format("into {0} ", Filter_OrderFood));

                // Subqueries B and C gather the rows of the same food table that carry CancelQty
                // or FreeQty. They group them by FreeCancID and attach them to the original line
                // through OrderId. Several cancel rows for one order add up; for example,
                // quantities 1 and 2 give CancelQTY 3, and min(CAUSEID) keeps a single cause per
                // order.
                FSBQL.AppendLine(string.Format("FROM {0} A LEFT JOIN (select FShopID,FreeCancID,min(CAUSEID) CAUSEID,sum(CancelQTY) CancelQTY,sum(TOTALAMT) TOTALAMT from {0} aa where CancelQty>0 group by FShopID,FreeCancID) B ON A.OrderId = b.FreeCancID AND  A.FShopID=B.FShopID LEFT JOIN (select FShopID,FreeCancID,min(CAUSEID) CAUSEID,sum(FREEQTY) FREEQTY,sum(TOTALAMT) TOTALAMT from {0} aa1 where FreeQty>0 group by FShopID,FreeCancID) C ON A.OrderId = C.FreeCancID  AND A.FShopID =C.FShopID ", KSQL_BillFood_A));
                // Only lines with qty above zero become rows of A. B and C do not filter on qty,
                // so their rows are counted only through the OrderId match.
                FSBQL.AppendLine(string.Format("WHERE A.qty>0 {0} ", FOrgFilter_Real));
                FSBQL.AppendLine("GROUP BY A.BillID,A.DRAWMONEYEMPID,A.FOODID,A.ORDERID,a.MAINORDERID,A.FFreeCommissionAmt,A.FNoFreeCommissionAmt,A.FOODNO,A.FOODNAME,A.KINDNO,A.FSHOPID,A.FSchemeEntryName, A.ORDERTIME,B.CAUSEID,C.CAUSEID");

                // Quantity, amount and food discount per order line. Because qty and TOTALAMT are
                // also grouping columns, lines of one order with different values stay as separate
                // rows.
                FSBQL.AppendLine(string.Format("SELECT BillID,OrderEmpID,FOODID,ORDERID,FShopID,sum(QTY) FQty,sum(TOTALAMT) FTotalAmt,sum(FFoodDiscAmt) FFoodDiscAmt INTO {0} from {1} aa2  WHERE qty>0 {2} group by BillID,OrderEmpID,FOODID,ORDERID,FShopID,qty,TOTALAMT", FShopOrderFood_View, KSQL_BillFood_A, FOrgFilter_Real3));

                // Fee-line discounts summed per order and shop over the whole split table for the
                // date range; no shop condition is applied here.
                FSBQL.AppendLine(string.Format("select sum(FFeelDiscAmt) FFeelDiscAmt,orderid,fshopid INTO {0} from {1} feel group by orderid,fshopid", KFilter_BillFee_A_Region, FSQL_BillFoodFeel));

                // Cancel and free reasons with names in the user's language, looked up later by
                // shop and reason number.
                FSBQL.AppendLine(string.Format("SELECT C.FID,FUSEORGID,C.FNUMBER FCAUSENO,CL.FNAME FCAUSENAME INTO {0} FROM POS_CAUSE C (NOLOCK) LEFT JOIN POS_CAUSE_L CL (NOLOCK) ON C.FID=CL.FID AND CL.FLOCALEID={1} ", FCauseView, this.Context.UserLocale.LCID));

                // Maps each user to the organizations it belongs to and, through the staff record
                // for that organization, to a department with a localized name.
                FSBQL.AppendLine(string.Format("SELECT U.FUSERID,U.FNUMBER FUSERNO,U.FNAME FUserName,D.FDEPTID FUserDeptID,D.FNUMBER FUserDeptNo,DL.FNAME FUserDeptName,UO.FORGID AS FUSEORGID INTO {0} FROM T_SEC_USER U (NOLOCK) LEFT JOIN T_SEC_USERORG UO (NOLOCK) ON U.FUSERID = UO.FUSERID LEFT JOIN T_BD_STAFF S (NOLOCK) ON U.FLINKOBJECT=S.FPERSONID AND UO.FORGID = S.FUSEORGID LEFT JOIN T_BD_DEPARTMENT D (NOLOCK) ON (S.FDEPTID=D.FDEPTID AND D.FUseOrgId=S.FUseOrgId) LEFT JOIN T_BD_DEPARTMENT_L Dl (NOLOCK) ON D.FDEPTID=DL.FDEPTID AND DL.FLOCALEID={1}", FStaffView, this.Context.UserLocale.LCID));

                FSBQL.AppendLine(string.Format("SELECT a.FORGID,FNUMBER FOrgNumber,FNAME FOrgName INTO {0} FROM T_ORG_ORGANIZATIONS a (NOLOCK) LEFT JOIN T_ORG_ORGANIZATIONS_L al (NOLOCK) ON (a.FORGID=al.FORGID and al.FLOCALEID={1})", FOrgView, this.Context.UserLocale.LCID));
                FSBQL.AppendLine(string.Format("SELECT a.FID FRoomID,a.FNUMBER FRoomNo,al.FNAME FRoomName,b.FID FFloorID,b.FNumber FFloorNo,bl.FName FFloorName,a.FUSEORGID INTO {0} FROM POS_ROOMS a (NOLOCK) LEFT JOIN POS_ROOMS_L al (NOLOCK) ON (a.FID=al.FID AND al.FLOCALEID={1}) LEFT JOIN POS_FLOOR b (NOLOCK) ON a.FFLOORINFO = b.FID AND a.FUSEORGID=b.FUSEORGID LEFT JOIN POS_FLOOR_L bl (NOLOCK) ON (b.FID = bl.FID AND bl.FLOCALEID={1}) ", FRoomsInfoView, this.Context.UserLocale.LCID));

                // Food definitions with their food group and localized unit name; a food in
                // several groups yields one row per group.
                FSBQL.AppendLine(string.Format("SELECT PF.FOODID,PF.FOODTYPE,bul.FNAME as FUnit,fdg.FID FFoodSubKindID,fdg.FNUMBER FFoodSubKindNo,fdgl.FNAME FFoodSubKindName INTO {0} from POS_FoodDef PF (NOLOCK) left join POS_FOODGROUPFOOD fdgf (NOLOCK) on PF.FOODID = fdgf.FOODID left join POS_FOODGROUP fdg (NOLOCK) on fdgf.fid = fdg.FID LEFT JOIN POS_FOODGROUP_L fdgl (NOLOCK) on fdg.FID=fdgl.FID AND fdgl.FLOCALEID={1} left join T_BD_UNIT_L bul on bul.FUNITID=pf.FUnit  and bul.FLOCALEID={1}", FFoodDefView, this.Context.UserLocale.LCID));

                FSBQL.AppendLine(string.Format("select a.FID,a.FNUMBER,b.FNAME INTO {0} from T_TALNOVEL_POSBillType a (NOLOCK) INNER JOIN T_TALNOVEL_POSBillType_L b (NOLOCK) on a.FID = b.FID", FBillTypeView));

                FSBQL.AppendLine(string.Format("SELECT a.FID FFoodKindId,a.FNUMBER FFoodKindNo,al.FNAME FFoodKindName,a.DEPTID FKindDeptID,D.FNUMBER FKindDeptNo,DL.FName FKindDeptName,a.FUSEORGID INTO {0} FROM POS_FOODKIND a (NOLOCK) LEFT JOIN POS_FOODKIND_L al (NOLOCK) ON (a.FID=al.FID AND al.FLOCALEID={1}) LEFT JOIN T_BD_DEPARTMENT D (NOLOCK) ON a.DEPTID=D.FDEPTID AND D.FUseOrgId=a.FUseOrgId LEFT JOIN T_BD_DEPARTMENT_L DL (NOLOCK) ON (D.FDEPTID=DL.FDEPTID AND DL.FLOCALEID={1})", FFoodKindView, this.Context.UserLocale.LCID));
                #endregion

                // Opens the two outer levels of the final statement: SELECT *, row number INTO
                // tableName FROM (SELECT newid() FROWID, QryString FROM ( ... ) tmpTbl WHERE ... )
                // tmp. The closing parentheses are appended after the branch.
                FSBQL.AppendLine(string.Format("SELECT *,{0} into {1} from (SELECT newid() {2},{3} FROM (", KSQL_SEQ, tableName, ROWID, this.QryString));
                FSBQL.Append("select * from ( ");
                FSBQL.AppendFormat(" SELECT 0 {0}, B.BillID FBillID,bd.mainorderid as Fmainorderid,B.FBILLNO,B.SHOPDAY FShopDay,B.FSHOPID FOrgID,bt.FID as BILLTYPE  ", FGOrder);
                FSBQL.Append("   ,T.FTimePeriodID,T.FTimePeriodNo,T.FTimePeriodName");


                FSBQL.Append("   ,BD.FFreeCommissionAmt,BD.FNoFreeCommissionAmt");

                FSBQL.Append("   ,BD.FSendToKitTime,BD.FSendToKitHour");
                FSBQL.Append("   ,Convert(time,convert(varchar,FSendToKitTime,24)) FActionTimeTime");
                // FPrice is FTotalAmt divided by FQty, or 0 when FQty is not above zero, which
                // avoids a division by zero. For quantities, FQty 5 with FCancelQty 1 and FFreeQty
                // 1 gives FSaleQty 4 and FAbsQty 3.
                FSBQL.Append("   ,BD.FOODID,FOODNO,FOODNAME,case when FQty>0 then FTotalAmt/FQty else 0 end FPrice,FQty,FTotalAmt,FSchemeDeductedAmt,FCancelQty,FCancelAmt,(FQty-FCancelQty) FSaleQty,(FTotalAmt-FCancelAmt) FSaleAmt,FFreeQty,FFreeAmt,(FQty-FCancelQty-FFreeQty) FAbsQty,(FTotalAmt-FCancelAmt-FFreeAmt-FSchemeDeductedAmt) FAbsAmt ");
                // Food and fee discounts that are missing count as 0, so a line with no discount
                // rows keeps its full FAbsAmt as FDiscedAmt.
                FSBQL.Append("   ,(FTotalAmt-FCancelAmt-FFreeAmt-FSchemeDeductedAmt)-(isnull(FFoodDiscAmt,0)+isnull(FFeelDiscAmt,0)) FDiscedAmt");
                FSBQL.Append("   ,isnull(FFoodDiscAmt,0)+isnull(FFeelDiscAmt,0) FDiscAmt");

                FSBQL.Append("   ,FUSERID,FUSERNO,FUserName,FUserDeptID,FUserDeptNo,FUserDeptName ");
                FSBQL.Append("   ,FOrgNumber,FOrgName ");
                FSBQL.Append("   ,CC.FCAUSENAME AS FCancelName,CF.FCAUSENAME AS FFreeName");
                FSBQL.Append("   ,FRoomID,FRoomNo,FRoomName,FFloorID,FFloorNo,FFloorName ");
                FSBQL.Append("   ,G.FOODTYPE,FFoodSubKindID,FFoodSubKindNo,FFoodSubKindName,FUnit ");
                FSBQL.Append("   ,FFoodKindId,FFoodKindNo,FFoodKindName,FKindDeptID,FKindDeptNo,FKindDeptName ");
                FSBQL.Append("   ,FSchemeEntryName,FFoodDiscAmt,PBFF.FFeelDiscAmt");
                FSBQL.Append("   ,2 FDecimal ");
                // Only FoodType 1, 3 and 4 get a label; any other value, or a food missing from G,
                // leaves FFOODTYPE NULL.
                FSBQL.Append("   ,(case when  G.FoodType=1 then '普通食品' when  G.FoodType=3 then '套餐' when  G.FoodType=4 then '拼盘' end) AS FFOODTYPE ");

                FSBQL.AppendFormat(" FROM {0} B ", FViewTable_A);
                // The bill's completion time, as hh:mm:ss text, is compared with each shop
                // period's start and end. A bill outside every period keeps NULL period columns,
                // and a bill inside overlapping periods appears once per match.
                FSBQL.AppendFormat(" LEFT JOIN {0} T ON  CONVERT(varchar,B.DONETIME,108) BETWEEN FTimeStart AND FTimeEnd AND B.FShopID=T.FUseOrgId ", KViewTable_A);
                // A left join, so a bill without any food row still yields one row, with NULL food
                // columns.
                FSBQL.AppendFormat(" LEFT JOIN {0} BD ON B.BillID=BD.BillID AND B.FShopID=BD.FShopID ", Filter_OrderFood);

                FSBQL.AppendFormat(" LEFT JOIN {0} fd ON fd.BillID=BD.BillID  and fd.FShopID=BD.FShopID and fd.ORDERID=bd.ORDERID ", FShopOrderFood_View);

                FSBQL.AppendFormat(" LEFT JOIN {0} PBFF on BD.FSHOPID = PBFF.FSHOPID and BD.ORDERID = PBFF.ORDERID", KFilter_BillFee_A_Region);
                FSBQL.AppendFormat(" LEFT JOIN {0} CC ON BD.FSHOPID=CC.FUSEORGID AND  BD.CAUSEID=CC.FCAUSENO ", FCauseView);
                FSBQL.AppendFormat(" LEFT JOIN {0} CF ON BD.FSHOPID=CF.FUSEORGID AND  BD.FreeId=CF.FCAUSENO ", FCauseView);
                // The staff member is the line's DrawMoneyEmpID when it is neither NULL nor 0;
                // otherwise the bill's orderempid is used.
                FSBQL.AppendFormat(" LEFT JOIN {0} U ON B.FShopID=U.FUseOrgId And U.FUSERID= (case when IsNull(BD.DrawMoneyEmpID,0)=0 then B.orderempid else BD.DrawMoneyEmpID end)", FStaffView);

                FSBQL.AppendFormat(" LEFT JOIN {0} O ON B.FShopId=O.FOrgID ", FOrgView);
                FSBQL.AppendFormat(" LEFT JOIN {0} R ON B.FShopID =R.FUseOrgID AND R.FRoomNo=B.RoomNo ", FRoomsInfoView);
                FSBQL.AppendFormat(" LEFT JOIN {0} G ON BD.FOODID=G.FOODID ", FFoodDefView);

                FSBQL.AppendLine(" LEFT JOIN POS_BillTypeID pbt (NOLOCK) ON B.BILLID = pbt.BillID and B.FSHOPID = pbt.FShopID ");
                FSBQL.AppendFormat(" LEFT JOIN {0} bt ON  pbt.TypeID = bt.FID ", FBillTypeView);

                FSBQL.AppendFormat(" LEFT JOIN {0} K ON B.FShopID= K.FUseOrgId And  BD.KindNo = K.FFoodKindNo", FFoodKindView);


                // The derived table is aliased aaaaa, and 1=1 gives the optional bill type
                // condition a place to append with "and".
                FSBQL.Append(") aaaaa where 1=1 ");

                // For example, "101,102,-88888" adds "and ( aaaaa.BILLTYPE in (101,102,-88888) or
                // aaaaa.BILLTYPE is NULL )". When -88888 is absent, bills with no bill type are
                // excluded.
                if (!this.PayWayType_New.Contains("-99999") && this.PayWayType_New != "")
                {
                    FSBQL.AppendFormat("  and (  aaaaa.BILLTYPE in ({0}) ", this.PayWayType_New);
                    if (this.PayWayType_New.Contains("-88888"))
                    {
                        FSBQL.Append(" or  aaaaa.BILLTYPE is NULL ");
                    }
                    FSBQL.Append(" ) ");
                }
            }
            else
            {
                #region ========餐厅-佣金按下单哦人数结转模板提取sql========

                FSBQL.AppendLine(string.Format("SELECT a.FID FTimePeriodID,a.FNUMBER FTimePeriodNo,al.FNAME FTimePeriodName,FTimeStart,FTimeEnd,a.FUSEORGID INTO {0} FROM v_POS_ShopPeriod A (NOLOCK) LEFT JOIN POS_SHOPPERIOD_L AL (NOLOCK) ON A.FID=AL.FID AND AL.FLocaleID={1}", KViewTable_A, this.Context.UserLocale.LCID));

                // Same shape as the other branch, but the kitchen time comes from sendtokittime
                // and rows are grouped by OrderEmpID instead of DRAWMONEYEMPID.
                FSBQL.AppendLine("SELECT CONVERT(DATETIME,  CONVERT(varchar(100), A.sendtokittime, 120) ) FSendToKitTime, datepart(hour,a.sendtokittime) FSendToKitHour,A.BillID,A.OrderEmpID,A.ORDERID,a.MAINORDERID, B.CAUSEID,C.CAUSEID AS FreeId ,ISNULL(A.FFreeCommissionAmt,0) FFreeCommissionAmt,ISNULL(A.FNoFreeCommissionAmt,0) FNoFreeCommissionAmt,A.FOODID,A.FOODNO,A.FOODNAME,A.KINDNO,A.FSHOPID,A.FSchemeEntryName,sum(A.FSchemeDeductedAmt) FSchemeDeductedAmt,sum(ISNULL(B.CancelQTY,0)) FCancelQty,0-sum(ISNULL(b.TOTALAMT,0)) FCancelAmt,sum(ISNULL(C.FREEQTY,0)) FFreeQty,0-sum(ISNULL(C.TOTALAMT,0)) FFreeAmt ");
                FSBQL.AppendLine(string.Format("into {0} ", Filter_OrderFood));
                FSBQL.AppendLine(string.Format("FROM {0} A LEFT JOIN (select FShopID,FreeCancID,min(CAUSEID) CAUSEID,sum(CancelQTY) CancelQTY,sum(TOTALAMT) TOTALAMT from {0} aa where CancelQty>0 group by FShopID,FreeCancID) B ON A.OrderId = b.FreeCancID AND  A.FShopID=B.FShopID LEFT JOIN (select FShopID,FreeCancID,min(CAUSEID) CAUSEID,sum(FREEQTY) FREEQTY,sum(TOTALAMT) TOTALAMT from {0} aa1 where FreeQty>0 group by FShopID,FreeCancID) C ON A.OrderId = C.FreeCancID  AND A.FShopID =C.FShopID ", KSQL_BillFood_A));
                FSBQL.AppendLine(string.Format("WHERE A.qty>0 {0} ", FOrgFilter_Real));
                FSBQL.AppendLine("GROUP BY A.BillID,A.OrderEmpID,A.FOODID,A.ORDERID,a.MAINORDERID,A.FFreeCommissionAmt,A.FNoFreeCommissionAmt,A.FOODNO,A.FOODNAME,A.KINDNO,A.FSHOPID,A.FSchemeEntryName, A.sendtokittime,B.CAUSEID,C.CAUSEID");

                FSBQL.AppendLine(string.Format("SELECT BillID,OrderEmpID,FOODID,ORDERID,FShopID,sum(QTY) FQty,sum(TOTALAMT) FTotalAmt,sum(FFoodDiscAmt) FFoodDiscAmt INTO {0} from {1} aa2  WHERE qty>0 {2} group by BillID,OrderEmpID,FOODID,ORDERID,FShopID,qty,TOTALAMT", FShopOrderFood_View, KSQL_BillFood_A, FOrgFilter_Real3));

                FSBQL.AppendLine(string.Format("select sum(FFeelDiscAmt) FFeelDiscAmt,orderid,fshopid INTO {0} from {1} feel group by orderid,fshopid", KFilter_BillFee_A_Region, FSQL_BillFoodFeel));

                FSBQL.AppendLine(string.Format("SELECT C.FID,FUSEORGID,C.FNUMBER FCAUSENO,CL.FNAME FCAUSENAME INTO {0} FROM POS_CAUSE C (NOLOCK) LEFT JOIN POS_CAUSE_L CL (NOLOCK) ON C.FID=CL.FID AND CL.FLOCALEID={1} ", FCauseView, this.Context.UserLocale.LCID));

                FSBQL.AppendLine(string.Format("SELECT U.FUSERID,U.FNUMBER FUSERNO,U.FNAME FUserName,D.FDEPTID FUserDeptID,D.FNUMBER FUserDeptNo,DL.FNAME FUserDeptName,UO.FORGID AS FUSEORGID INTO {0} FROM T_SEC_USER U (NOLOCK) LEFT JOIN T_SEC_USERORG UO (NOLOCK) ON U.FUSERID = UO.FUSERID LEFT JOIN T_BD_STAFF S (NOLOCK) ON U.FLINKOBJECT=S.FPERSONID AND UO.FORGID = S.FUSEORGID LEFT JOIN T_BD_DEPARTMENT D (NOLOCK) ON (S.FDEPTID=D.FDEPTID AND D.FUseOrgId=S.FUseOrgId) LEFT JOIN T_BD_DEPARTMENT_L Dl (NOLOCK) ON D.FDEPTID=DL.FDEPTID AND DL.FLOCALEID={1} ", FStaffView, this.Context.UserLocale.LCID));

                FSBQL.AppendLine(string.Format("SELECT a.FORGID,FNUMBER FOrgNumber,FNAME FOrgName INTO {0} FROM T_ORG_ORGANIZATIONS a (NOLOCK) LEFT JOIN T_ORG_ORGANIZATIONS_L al (NOLOCK) ON (a.FORGID=al.FORGID and al.FLOCALEID={1})", FOrgView, this.Context.UserLocale.LCID));
                FSBQL.AppendLine(string.Format("SELECT a.FID FRoomID,a.FNUMBER FRoomNo,al.FNAME FRoomName,b.FID FFloorID,b.FNumber FFloorNo,bl.FName FFloorName,a.FUSEORGID INTO {0} FROM POS_ROOMS a (NOLOCK) LEFT JOIN POS_ROOMS_L al (NOLOCK) ON (a.FID=al.FID AND al.FLOCALEID={1}) LEFT JOIN POS_FLOOR b (NOLOCK) ON a.FFLOORINFO = b.FID AND a.FUSEORGID=b.FUSEORGID LEFT JOIN POS_FLOOR_L bl (NOLOCK) ON (b.FID = bl.FID AND bl.FLOCALEID={1}) ", FRoomsInfoView, this.Context.UserLocale.LCID));

                FSBQL.AppendLine(string.Format("SELECT PF.FOODID,PF.FOODTYPE,bul.FNAME as FUnit, fdg.FID FFoodSubKindID,fdg.FNUMBER FFoodSubKindNo,fdgl.FNAME FFoodSubKindName INTO {0} from POS_FoodDef PF (NOLOCK) left join POS_FOODGROUPFOOD fdgf (NOLOCK) on PF.FOODID = fdgf.FOODID left join POS_FOODGROUP fdg (NOLOCK) on fdgf.fid = fdg.FID LEFT JOIN POS_FOODGROUP_L fdgl (NOLOCK) on fdg.FID=fdgl.FID AND fdgl.FLOCALEID={1} left join T_BD_UNIT_L bul (NOLOCK) on bul.FUNITID=pf.FUnit  and bul.FLOCALEID={1}", FFoodDefView, this.Context.UserLocale.LCID));

                FSBQL.AppendLine(string.Format("select a.FID,a.FNUMBER,b.FNAME INTO {0} from T_TALNOVEL_POSBillType a (NOLOCK) INNER JOIN T_TALNOVEL_POSBillType_L b (NOLOCK) on a.FID = b.FID", FBillTypeView));

                FSBQL.AppendLine(string.Format("SELECT a.FID FFoodKindId,a.FNUMBER FFoodKindNo,al.FNAME FFoodKindName,a.DEPTID FKindDeptID,D.FNUMBER FKindDeptNo,DL.FName FKindDeptName,a.FUSEORGID INTO {0} FROM POS_FOODKIND a (NOLOCK) LEFT JOIN POS_FOODKIND_L al (NOLOCK) ON (a.FID=al.FID AND al.FLOCALEID={1}) LEFT JOIN T_BD_DEPARTMENT D (NOLOCK) ON a.DEPTID=D.FDEPTID AND D.FUseOrgId=a.FUseOrgId LEFT JOIN T_BD_DEPARTMENT_L DL (NOLOCK) ON (D.FDEPTID=DL.FDEPTID AND DL.FLOCALEID={1})", FFoodKindView, this.Context.UserLocale.LCID));
                #endregion

                FSBQL.AppendLine(string.Format("SELECT *,{0} into {1} from (SELECT newid() {2},{3} FROM (", KSQL_SEQ, tableName, ROWID, this.QryString));

                FSBQL.Append(" select * from ( ");
                FSBQL.AppendFormat(" SELECT 0 {0}, B.BillID FBillID,bd.mainorderid as Fmainorderid,B.FBILLNO,B.SHOPDAY FShopDay,B.FSHOPID FOrgID,bt.FID as BILLTYPE ", FGOrder);
                FSBQL.Append("   ,T.FTimePeriodID,T.FTimePeriodNo,T.FTimePeriodName");


                FSBQL.Append("   ,BD.FFreeCommissionAmt,BD.FNoFreeCommissionAmt");

                FSBQL.Append("   ,BD.FSendToKitTime,BD.FSendToKitHour");
                FSBQL.Append("   ,Convert(time,convert(varchar,FSendToKitTime,24)) FActionTimeTime");
                FSBQL.Append("   ,BD.FOODID,FOODNO,FOODNAME,case when FQty>0 then FTotalAmt/FQty else 0 end FPrice,FQty,FTotalAmt,FSchemeDeductedAmt,FCancelQty,FCancelAmt,(FQty-FCancelQty) FSaleQty,(FTotalAmt-FCancelAmt) FSaleAmt,FFreeQty,FFreeAmt,(FQty-FCancelQty-FFreeQty) FAbsQty,(FTotalAmt-FCancelAmt-FFreeAmt-FSchemeDeductedAmt) FAbsAmt ");
                FSBQL.Append("   ,(FTotalAmt-FCancelAmt-FFreeAmt-FSchemeDeductedAmt)-(isnull(FFoodDiscAmt,0)+isnull(FFeelDiscAmt,0)) FDiscedAmt");
                FSBQL.Append("   ,isnull(FFoodDiscAmt,0)+isnull(FFeelDiscAmt,0) FDiscAmt");

                FSBQL.Append("   ,FUSERID,FUSERNO,FUserName,FUserDeptID,FUserDeptNo,FUserDeptName ");
                FSBQL.Append("   ,FOrgNumber,FOrgName ");
                FSBQL.Append("   ,CC.FCAUSENAME AS FCancelName,CF.FCAUSENAME AS FFreeName");
                FSBQL.Append("   ,FRoomID,FRoomNo,FRoomName,FFloorID,FFloorNo,FFloorName ");
                FSBQL.Append("   ,G.FOODTYPE,FFoodSubKindID,FFoodSubKindNo,FFoodSubKindName,FUnit ");
                FSBQL.Append("   ,FFoodKindId,FFoodKindNo,FFoodKindName,FKindDeptID,FKindDeptNo,FKindDeptName ");
                FSBQL.Append("   ,FSchemeEntryName,FFoodDiscAmt,PBFF.FFeelDiscAmt");
                FSBQL.Append("   ,2 FDecimal ");
                FSBQL.Append("   ,(case when  G.FoodType=1 then '普通食品' when  G.FoodType=3 then '套餐' when  G.FoodType=4 then '拼盘' end) AS FFOODTYPE ");

                FSBQL.AppendFormat(" FROM {0} B ", FViewTable_A);
                FSBQL.AppendFormat(" LEFT JOIN {0} T ON  CONVERT(varchar,B.DONETIME,108) BETWEEN FTimeStart AND FTimeEnd AND B.FShopID=T.FUseOrgId", KViewTable_A, this.Context.UserLocale.LCID);
                FSBQL.AppendFormat(" LEFT JOIN {0} BD ON B.BillID=BD.BillID AND B.FShopID=BD.FShopID ", Filter_OrderFood);

                // In this branch the line totals are matched by bill, order employee and order id
                // rather than by bill, shop and order id.
                FSBQL.AppendFormat(" LEFT JOIN {0} fd ON fd.BillID=BD.BillID  and fd.OrderEmpID=bd.OrderEmpID and fd.ORDERID=bd.ORDERID ", FShopOrderFood_View);

                FSBQL.AppendFormat(" LEFT JOIN {0} PBFF on BD.FSHOPID = PBFF.FSHOPID and BD.ORDERID = PBFF.ORDERID", KFilter_BillFee_A_Region);
                FSBQL.AppendFormat(" LEFT JOIN {0} CC ON BD.FSHOPID=CC.FUSEORGID AND  BD.CAUSEID=CC.FCAUSENO ", FCauseView);
                FSBQL.AppendFormat(" LEFT JOIN {0} CF ON BD.FSHOPID=CF.FUSEORGID AND  BD.FreeId=CF.FCAUSENO ", FCauseView);
                // Here the staff member is always the line's order employee, with no fallback to
                // the bill.
                FSBQL.AppendFormat(" LEFT JOIN {0} U ON B.FShopID=U.FUseOrgId And U.FUSERID= BD.OrderEmpID", FStaffView);
                FSBQL.AppendFormat(" LEFT JOIN {0} O ON B.FShopId=O.FOrgID ", FOrgView);
                FSBQL.AppendFormat(" LEFT JOIN {0} R ON B.FShopID =R.FUseOrgID AND R.FRoomNo=B.RoomNo ", FRoomsInfoView);
                FSBQL.AppendFormat(" LEFT JOIN {0} G ON BD.FOODID=G.FOODID ", FFoodDefView);

                FSBQL.AppendLine(" LEFT JOIN POS_BillTypeID pbt (NOLOCK) ON B.BILLID = pbt.BillID and B.FSHOPID = pbt.FShopID ");
                FSBQL.AppendFormat(" LEFT JOIN {0} bt ON  pbt.TypeID = bt.FID ", FBillTypeView);

                FSBQL.AppendFormat(" LEFT JOIN {0} K ON B.FShopID= K.FUseOrgId And  BD.KindNo = K.FFoodKindNo", FFoodKindView);
                FSBQL.Append(") aaaaa where 1=1 ");

                // Same bill type rule as the other branch, applied to this branch's rows.
                if (!this.PayWayType_New.Contains("-99999") && this.PayWayType_New != "")
                {
                    FSBQL.AppendFormat("  and (  aaaaa.BILLTYPE in ({0}) ", this.PayWayType_New);
                    if (this.PayWayType_New.Contains("-88888"))
                    {
                        FSBQL.Append(" or  aaaaa.BILLTYPE is NULL ");
                    }
                    FSBQL.Append(" ) ");
                }
            }


            // Closes the inner rows as tmpTbl, then applies the subclass filter and optional
            // grouping to the QryString projection.
            FSBQL.AppendLine(" ) tmpTbl ");
            FSBQL.AppendLine(string.Format("Where {0} {1}", GetFilterString(this.g_filter), GroupByString));

            // Closes the projection as tmp, which completes the SELECT INTO that fills tableName.
            FSBQL.AppendLine(" ) tmp ");
            // The drops follow the SELECT INTO in the same batch, because that statement still
            // reads every one of these temp tables.
            FSBQL.AppendLine(string.Format("DROP TABLE {0}", FViewTable_A));
            FSBQL.AppendLine(string.Format("DROP TABLE {0}", KViewTable_A));
            FSBQL.AppendLine(string.Format("DROP TABLE {0}", Filter_OrderFood));
            FSBQL.AppendLine(string.Format("DROP TABLE {0}", FShopOrderFood_View));
            FSBQL.AppendLine(string.Format("DROP TABLE {0}", KFilter_BillFee_A_Region));
            FSBQL.AppendLine(string.Format("DROP TABLE {0}", FCauseView));
            FSBQL.AppendLine(string.Format("DROP TABLE {0}", FStaffView));
            FSBQL.AppendLine(string.Format("DROP TABLE {0}", FOrgView));
            FSBQL.AppendLine(string.Format("DROP TABLE {0}", FRoomsInfoView));
            FSBQL.AppendLine(string.Format("DROP TABLE {0}", FFoodDefView));
            FSBQL.AppendLine(string.Format("DROP TABLE {0}", FBillTypeView));

            FSBQL.AppendLine(string.Format("DROP TABLE {0}", FFoodKindView));
            // The whole batch is returned as one string; with the default BuildSQLArray it runs as
            // a single statement entry.
            return FSBQL.ToString();
        }
        /// <summary>
        /// Must run before ViewTable, which reads only g_filter. Since g_filter holds the same
        /// object as filter, a later change to filter.FilterParameter is also seen through
        /// g_filter.
        /// </summary>
        protected virtual void Getfilter(IRptParams filter)
        {
            g_filter = filter;
        }

        /// <summary>
        /// 用于分组汇总行的统计
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Names the columns that group summary rows total; each name must be a column produced
            // by QryString.
            List<SummaryField> summaryFieldLst = new List<SummaryField>();
            string[] summaryCols = {
                "FQty",
                "FTotalAmt",
                "FCancelQty",
                "FCancelAmt",
                "FSaleQty",
                "FSaleAmt",
                "FFreeQty",
                "FFreeAmt",
                "FAbsQty",
                "FAbsAmt",
                "FSchemeDeductedAmt"
            };

            SummaryField summaryField = null;
            // Each name gets its own SUM field, kept in the order of the array.
            foreach (string item in summaryCols)
            {
                summaryField = new SummaryField(item, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                summaryFieldLst.Add(summaryField);
            }
            return summaryFieldLst;
        }


        /// <summary>
        /// Sets the employee type and filter state, runs the generated batch on SQL Server so that
        /// tableName is filled, and then lets the base class continue with that table.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {

            // When a parent report supplied a non-empty quick filter, the employee type comes from
            // the parent's custom filter; otherwise it comes from this report's own filter.
            var parentFilter = filter.GetParentReportFilter();
            if (parentFilter != null && !string.IsNullOrWhiteSpace(parentFilter.QuickFilterString))
            {
                employeeType = this.GetDataByKey(parentFilter.CustomFilter, "FEmployeeType");
            }
            else
            {
                employeeType = this.GetEnmString(filter, "FEmployeeType");
            }

            // Stored before the parent swap below, but since it is the same object, ViewTable
            // still sees the swapped FilterParameter.
            this.Getfilter(filter);

            // On the first drill-down run, the parent's FilterParameter replaces this report's
            // own, and only the current sort string is carried over, written onto the parent's
            // object. IsPostBack then stays true, so later runs keep whatever FilterParameter they
            // receive.
            if (parentFilter != null && !this.IsPostBack)
            {
                var sortString = filter.FilterParameter.SortString;
                filter.FilterParameter = parentFilter;
                filter.FilterParameter.SortString = sortString;
                this.IsPostBack = true;
            }



            // Recomputed on every run, after the parent filter may have been taken over.
            this.OrgFilterString = GetOrgFilterString(filter);
            // The SQL is built and run only on SQL Server; on other databases only the base call
            // below happens.
            bool isSqlDb = this.Context.DatabaseType == DatabaseType.MS_SQL_Server;
            if (isSqlDb)
            {


                FilterParameter dp = filter.FilterParameter;
                this.AdvGroupByString = dp.GroupbyString;
                // Runs before ViewTable, so any PayWayType_New it sets is already in place when
                // the bill type condition is built.
                this.GetPayWayStyle(filter);



                String ViewTableStr = this.ViewTable(tableName);
                // The batch list comes from BuildSQLArray, which a subclass can override to add or
                // change statements around the generated one.
                DBUtils.ExecuteBatchWithTime(this.Context, BuildSQLArray(filter, tableName, ViewTableStr), 1, 600);
            }
            // Called after the batch has run, so the base class works on a tableName that is
            // already filled.
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }

    }
}

/*
 * Produces the data source for a sales-detail report of combination foods (FOODTYPE not 1), where
 * the amounts of component lines are folded into the parent line. BuilderReportSqlAndTempTable
 * first reads the FEmployeeType filter into the employeeType field, then hands off to the base
 * build. ViewTable returns one of two near-identical derived-table queries. Value "2" attributes
 * each line to DrawMoneyEmpID, falling back to the bill's ordering employee; any other value
 * attributes it to the line's OrderEmpID. GetSummaryColumnInfo names the columns that get group
 * subtotals, and those names must match aliases that ViewTable produces.
 */
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.Report;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.Dining.Report
{
    /// <summary>
    /// 套餐销售明细
    /// </summary>
    public abstract class DE_TALNOVEL_SetMealSaleDetailCommon : SimpleRptBase
    {
        public override void Initialize()
        {
            // The base setup runs first so that the four assignments below are applied after it
            // and are the values left in ReportProperty.
            base.Initialize();

            // DE_DA_FoodSalesDetailRpt is registered as the detail report, of list type.
            // IsGroupSummary enables group subtotals, and GetSummaryColumnInfo supplies their
            // columns.
            base.ReportProperty.DetailReportId = "DE_DA_FoodSalesDetailRpt"; // 报表Id
            base.ReportProperty.DetailReportType = ReportType.REPORT_LIST; // 报表类型
            base.ReportProperty.IsGroupSummary = true; // 分组小计
            base.ReportProperty.SimpleAllCols = true;
        }

        #region 定义变量
        /// <summary>
        /// This is the alias of the constant 0 column that each query emits first; ViewTable
        /// substitutes it for placeholder {1}.
        /// </summary>
        public string FGOrder
        {
            get
            {
                return "FGOrder";
            }
        }
        /// <summary>
        /// 就餐人类型
        /// </summary>
        private string employeeType = "1";
        #endregion

        /// <summary>
        /// 构建表格和数据
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            //外层的过滤参数
            var parentFilter = filter.GetParentReportFilter();

            // A parent filter with a non-blank quick filter string means the toolbar query was
            // used, so the employee type is read from the parent's custom filter. Otherwise,
            // including when there is no parent report, it is read from this report's own filter.
            // A null result, or any value other than "2", selects the OrderEmpID query in
            // ViewTable.
            if(parentFilter != null && !string.IsNullOrWhiteSpace(parentFilter.QuickFilterString))
            {
                // 查询模式是从工具栏的查询
                employeeType = this.GetDataByKey(parentFilter.CustomFilter, "FEmployeeType");
            }
            else
            {
                // 查询模式是从右侧的简单查询
                employeeType = this.GetEnmString(filter, "FEmployeeType");
            }
            // employeeType is an instance field that outlives a single run, so it is reassigned on
            // every build before this call. Any read of ViewTable during the base build therefore
            // reflects this request's filter rather than an earlier one.
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }

        /// <summary>
        /// 查询数据源
        /// </summary>
        protected override string ViewTable
        {
            // The two branches emit the same column list. They differ only in which employee id BD
            // groups by and which user the U join picks, so a column change has to be made in both
            // strings.
            get
            {
                // This is the consumer branch. Each line is attributed to the employee in
                // DrawMoneyEmpID, or to the bill's orderempid when that is null or 0.
                if (employeeType == "2")
                {
                    #region 消费人统计
                    StringBuilder ssb = new StringBuilder();
                    #region originalSql
                    // The whole select is wrapped as derived table aaaaa so that the final WHERE
                    // can test FOODTYPE, which only exists after the G join.
                    ssb.Append("select * from ( ");
                    //基础数据
                    ssb.Append(" SELECT 0 {1}, B.BillID FBillID,bd.mainorderid as FMainOrderId,B.FBILLNO,B.SHOPDAY FShopDay,B.FSHOPID FOrgID ");
                    // Period columns stay null when the bill's completion time falls in no period
                    // window of its shop.
                    ssb.Append("   ,T.FTimePeriodID,T.FTimePeriodNo,T.FTimePeriodName");
                    ssb.Append("   ,BD.FFreeCommissionAmt,BD.FNoFreeCommissionAmt");
                    ssb.Append("   ,BD.FSendToKitTime,BD.FSendToKitHour");
                    ssb.Append("   ,Convert(time,convert(varchar,FSendToKitTime,24)) FActionTimeTime");
                    // FPrice is the average unit amount, e.g. FTotalAmt 130 over FQty 2 gives 65,
                    // and it is 0 when FQty is not positive, which avoids dividing by zero. Sale
                    // columns remove cancellations. Abs columns also remove free items and, for
                    // the amount, the scheme deduction. With FTotalAmt 130, FCancelAmt 20,
                    // FFreeAmt 10 and FSchemeDeductedAmt 5, FSaleAmt is 110 and FAbsAmt is 95.
                    ssb.Append("   ,BD.FOODID,FOODNO,FOODNAME,G.FOODTYPE,case when FQty>0 then FTotalAmt/FQty else 0 end FPrice,FQty,FTotalAmt,FSchemeDeductedAmt,FCancelQty,FCancelAmt,(FQty-FCancelQty) FSaleQty,(FTotalAmt-FCancelAmt) FSaleAmt,FFreeQty,FFreeAmt,(FQty-FCancelQty-FFreeQty) FAbsQty,(FTotalAmt-FCancelAmt-FFreeAmt-FSchemeDeductedAmt) FAbsAmt ");
                    // FDiscedAmt is FAbsAmt less both discounts, each counted as 0 when null.
                    // Continuing the example with a food discount of 8 and no feel discount row,
                    // it is 95 - 8 = 87.
                    ssb.Append("   ,(FTotalAmt-FCancelAmt-FFreeAmt-FSchemeDeductedAmt)-(isnull(FFoodDiscAmt,0)+isnull(FFeelDiscAmt,0)) FDiscedAmt");
                    // FFeelDiscAmt comes from PBFF and is null for orders without pos_billfoodfeel
                    // rows, hence the isnull.
                    ssb.Append("   ,isnull(FFoodDiscAmt,0)+isnull(FFeelDiscAmt,0) FDiscAmt");
                    // The user and department columns come from the U join, whose employee key is
                    // the one thing that differs between the branches.
                    ssb.Append("   ,FUSERID,FUSERNO,FUserName,FUserDeptID,FUserDeptNo,FUserDeptName ");
                    ssb.Append("   ,FOrgNumber,FOrgName ");
                    // These are the cause names of the cancellation and free rows linked to the
                    // line; they are null when the line has none.
                    ssb.Append("   ,CC.FCAUSENAME AS FCancelName,CF.FCAUSENAME AS FFreeName");
                    ssb.Append("   ,FRoomID,FRoomNo,FRoomName,FFloorID,FFloorNo,FFloorName ");
                    ssb.Append("   ,FGrpID,FGrpNo,FGrpName ");
                    ssb.Append("   ,FFoodKindId,FFoodKindNo,FFoodKindName,FKindDeptID,FKindDeptNo,FKindDeptName ");
                    ssb.Append("   ,FSchemeEntryName,BD.FFoodDiscAmt,PBFF.FFeelDiscAmt");
                    // The constant 2 is exposed as column FDecimal on every row.
                    ssb.Append("   ,2 FDecimal ");
                    // B keeps only bills whose current state row (matched through BillStateID) has
                    // BillState 49. FBILLNO left-pads streamID to five digits: streamID 42 becomes
                    // 100042, and characters 2 to 6 give 00042.
                    ssb.Append(" FROM (SELECT PB.BillID,PB.orderempid,substring(convert(char(6),100000 + BS.streamID),2,5) AS FBILLNO, PB.SHOPDAY,ROOMNO,PB.FSHOPID,BS.DoneTime FROM POS_BILL PB INNER JOIN POS_BillState BS ON PB.FShopID=BS.FShopID AND PB.BillID=BS.BillID AND PB.BillStateID=BS.BillStateID AND BS.BillState=49) B   ");
                    // The bill's DoneTime is cut to hh:mi:ss by style 108 and compared with each
                    // period window of the same shop. A time outside every window leaves the
                    // period columns null rather than dropping the bill.
                    ssb.Append("	LEFT JOIN (SELECT a.FID FTimePeriodID,a.FNUMBER FTimePeriodNo,al.FNAME FTimePeriodName,FTimeStart,FTimeEnd,a.FUSEORGID FROM v_POS_ShopPeriod A LEFT JOIN POS_SHOPPERIOD_L AL ON A.FID=AL.FID AND AL.FLocaleID={0}) T ON  CONVERT(varchar,B.DONETIME,108) BETWEEN FTimeStart AND FTimeEnd AND B.FShopID=T.FUseOrgId");
                    // BD sums the lines grouped by bill, order line and their descriptive columns.
                    // FSendToKitTime passes through style 120 text and back, which keeps it to
                    // whole seconds, and FSendToKitHour is its hour. Cancel and free amounts are
                    // negated with 0-sum, and the outer select subtracts the negated value; a
                    // summed cancel TOTALAMT of -20 gives FCancelAmt 20. DRAWMONEYEMPID is grouped
                    // on so that the U join can read it.
                    ssb.Append(" LEFT JOIN (SELECT  CONVERT(DATETIME,  CONVERT(varchar(100), A.sendtokittime, 120) ) FSendToKitTime, datepart(hour,a.sendtokittime) FSendToKitHour,A.BillID,A.DRAWMONEYEMPID,A.ORDERID,A.mainorderid, B.CAUSEID,C.CAUSEID AS FreeId ,ISNULL(A.FFreeCommissionAmt,0) FFreeCommissionAmt,ISNULL(A.FNoFreeCommissionAmt,0) FNoFreeCommissionAmt,A.FOODID,A.FOODNO,A.FOODNAME,A.KINDNO,A.FSHOPID,sum(A.QTY) FQty,sum(A.TOTALAMT) FTotalAmt,A.FSchemeEntryName,sum(A.FSchemeDeductedAmt) FSchemeDeductedAmt,sum(A.FFoodDiscAmt) FFoodDiscAmt,sum(ISNULL(B.CancelQTY,0)) FCancelQty,0-sum(ISNULL(b.TOTALAMT,0)) FCancelAmt,sum(ISNULL(C.FREEQTY,0)) FFreeQty,0-sum(ISNULL(C.TOTALAMT,0)) FFreeAmt FROM ");
                    // A keeps only combination-food lines, because the inner join to a admits only
                    // lines whose food has a FOODTYPE other than 1. For each such line, a sums the
                    // amounts and food discounts of lines in the same shop, bill, cancel flag and
                    // MAINORDERID whose food is one of its FOGNO components in POS_FOODCOMBINE. A
                    // adds those sums to the line's own values. A line of 50 with components 10
                    // and 5 gives TotalAmt 65. With no matching components the sums are null,
                    // isnull makes them 0, and TotalAmt stays 50.
                    ssb.Append(@" 
                            ( SELECT    bf.ORDERID ,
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
                                        bf.sendtokittime ,
                                        bf.OrderEmpID ,
                                        bf.FNoFreeCommissionAmt,
                                        bf.DRAWMONEYEMPID
                              FROM      POS_BILLFOOD bf
                                        INNER JOIN ( SELECT bf.ORDERID ,
                                                            bf.FSHOPID ,
                                                            bf.BILLID ,
                                                            bf.FOODID ,
                                                            SUM(pbf.TotalAmt) AS TotalAmt ,
                                                            SUM(pbf.FFoodDiscAmt) AS FFoodDiscAmt
                                                     FROM   dbo.pos_billfood bf
                                                            LEFT JOIN POS_FOODCOMBINE pfc ON bf.FOODID = pfc.FOODID
                                                            LEFT JOIN pos_billfood pbf ON pbf.FOODID = pfc.FOGNO
                                                                                          AND bf.FSHOPID = pbf.FSHOPID
                                                                                          AND pbf.BILLID = bf.BILLID
                                                                                          AND bf.ISCANCELED = pbf.ISCANCELED
                                                                                          AND bf.MAINORDERID = pbf.MAINORDERID
                                                     WHERE  bf.FOODID IN (
                                                            SELECT  FOODID
                                                            FROM    dbo.POS_FOODDEF
                                                            WHERE   FOODTYPE <> 1
                                                                    AND FOODTYPE IS NOT NULL )
                                                     GROUP BY bf.FSHOPID ,
                                                            bf.BILLID ,
                                                            bf.FOODID ,
                                                            bf.ORDERID
                                                   ) AS a ON bf.BILLID = a.BILLID
                                                             AND bf.FOODID = a.FOODID
                                                             AND bf.FSHOPID = a.FSHOPID
                                                             AND bf.ORDERID = a.ORDERID
                            )
                            A ");
                    // Cancel rows (B) and free rows (C) point back at the ordered line through
                    // FreeCancID. Only rows with CancelQty > 0 or FreeQty > 0 count; they are
                    // summed per ordered line before the join, so each line joins at most one B
                    // and one C row (with the highest cause) and its own sums are not repeated.
                    ssb.Append(" LEFT JOIN (SELECT FreeCancID,FShopID,MAX(CAUSEID) CAUSEID,SUM(CancelQty) CancelQty,SUM(TOTALAMT) TOTALAMT FROM POS_BILLFOOD WHERE CancelQty>0 GROUP BY FreeCancID,FShopID) B ON A.OrderId = b.FreeCancID AND A.FShopID=B.FShopID LEFT JOIN (SELECT FreeCancID,FShopID,MAX(CAUSEID) CAUSEID,SUM(FreeQty) FreeQty,SUM(TOTALAMT) TOTALAMT FROM POS_BILLFOOD WHERE FreeQty>0 GROUP BY FreeCancID,FShopID) C ON A.OrderId = C.FreeCancID AND A.FShopID =C.FShopID WHERE A.qty>0 GROUP BY A.BillID,A.DRAWMONEYEMPID,A.FOODID,A.ORDERID,a.mainorderid,A.FFreeCommissionAmt,A.FNoFreeCommissionAmt,A.FOODNO,A.FOODNAME,A.KINDNO,A.FSHOPID,A.FSchemeEntryName, A.sendtokittime,B.CAUSEID,C.CAUSEID) BD ON B.BillID=BD.BillID AND B.FShopID=BD.FShopID ");
                    // Feel discounts are summed per order and shop before the join, so an order
                    // with several pos_billfoodfeel rows still matches one row and its BD line is
                    // not repeated.
                    ssb.Append(" LEFT JOIN (select sum(FFeelDiscAmt) FFeelDiscAmt,orderid,fshopid from pos_billfoodfeel group by orderid,fshopid) PBFF on BD.FSHOPID = PBFF.FSHOPID and BD.ORDERID = PBFF.ORDERID");
                    // The cancel cause is matched by shop and by the cause number (FNUMBER), not
                    // by FID, and its name comes in the user's locale through {0}.
                    ssb.Append(" LEFT JOIN (SELECT C.FID,FUSEORGID,C.FNUMBER FCAUSENO,CL.FNAME FCAUSENAME FROM POS_CAUSE C LEFT JOIN POS_CAUSE_L CL ON C.FID=CL.FID AND CL.FLOCALEID={0} ) CC ON BD.FSHOPID=CC.FUSEORGID AND  BD.CAUSEID=CC.FCAUSENO ");
                    // This is the same lookup for the free cause, keyed by BD.FreeId.
                    ssb.Append(" LEFT JOIN (SELECT C.FID,FUSEORGID,C.FNUMBER FCAUSENO,CL.FNAME FCAUSENAME FROM POS_CAUSE C LEFT JOIN POS_CAUSE_L CL ON C.FID=CL.FID AND CL.FLOCALEID={0} ) CF ON BD.FSHOPID=CF.FUSEORGID AND  BD.FreeId=CF.FCAUSENO ");
                    // The user is BD.DrawMoneyEmpID, or the bill's orderempid when that is null or
                    // 0, within the bill's shop. The department comes through a staff record of
                    // the same org linked by FLINKOBJECT; without one, the department columns are
                    // null.
                    ssb.Append(" LEFT JOIN (SELECT U.FUSERID,U.FNUMBER FUSERNO,U.FNAME FUserName,D.FDEPTID FUserDeptID,D.FNUMBER FUserDeptNo,DL.FNAME FUserDeptName,UO.FORGID AS FUSEORGID FROM T_SEC_USER U LEFT JOIN T_SEC_USERORG UO ON U.FUSERID = UO.FUSERID LEFT JOIN T_BD_STAFF S ON U.FLINKOBJECT=S.FPERSONID AND UO.FORGID = S.FUSEORGID LEFT JOIN T_BD_DEPARTMENT D ON (S.FDEPTID=D.FDEPTID AND D.FUseOrgId=S.FUseOrgId) LEFT JOIN T_BD_DEPARTMENT_L Dl ON D.FDEPTID=DL.FDEPTID AND DL.FLOCALEID={0}) U ON B.FShopID=U.FUseOrgId And U.FUSERID= (case when IsNull(BD.DrawMoneyEmpID,0)=0 then B.orderempid else BD.DrawMoneyEmpID end)");
                    // This supplies the number and localized name of the bill's shop organization.
                    ssb.Append(" LEFT JOIN (SELECT a.FORGID,FNUMBER FOrgNumber,FNAME FOrgName FROM T_ORG_ORGANIZATIONS a LEFT JOIN T_ORG_ORGANIZATIONS_L al ON (a.FORGID=al.FORGID and al.FLOCALEID={0})) O ON B.FShopId=O.FOrgID ");
                    // The room and its floor are matched by room number within the bill's shop,
                    // with localized names for both.
                    ssb.Append(" LEFT JOIN (SELECT a.FID FRoomID,a.FNUMBER FRoomNo,al.FNAME FRoomName,b.FID FFloorID,b.FNumber FFloorNo,bl.FName FFloorName,a.FUSEORGID FROM POS_ROOMS a LEFT JOIN POS_ROOMS_L al ON (a.FID=al.FID AND al.FLOCALEID={0}) LEFT JOIN POS_FLOOR b ON a.FFLOORINFO = b.FID AND a.FUSEORGID=b.FUSEORGID LEFT JOIN POS_FLOOR_L bl ON (b.FID = bl.FID AND bl.FLOCALEID={0}) ) R ON B.FShopID =R.FUseOrgID AND R.FRoomNo=B.RoomNo ");
                    // G supplies the food group and FOODTYPE, and this FOODTYPE is the one the
                    // final WHERE tests.
                    ssb.Append(" LEFT JOIN (SELECT FOODID,A.FID FGrpID,A.FNUMBER FGrpNO,AL.FNAME FGrpName,pf.FOODTYPE from POS_FoodDef PF LEFT JOIN V_TALNOVEL_FoodGroup A ON PF.FFoodGroup = A.FID LEFT JOIN V_TALNOVEL_FoodGroup_L AL ON (A.FID=AL.FID AND AL.FLOCALEID={0})) G ON BD.FOODID=G.FOODID ");
                    // The food kind is matched by the line's KindNo against kind numbers in the
                    // same shop, together with the kind's department.
                    ssb.Append(" LEFT JOIN (SELECT a.FID FFoodKindId,a.FNUMBER FFoodKindNo,al.FNAME FFoodKindName,a.DEPTID FKindDeptID,D.FNUMBER FKindDeptNo,DL.FName FKindDeptName,a.FUSEORGID FROM POS_FOODKIND a LEFT JOIN POS_FOODKIND_L al ON (a.FID=al.FID AND al.FLOCALEID={0}) LEFT JOIN T_BD_DEPARTMENT D ON a.DEPTID=D.FDEPTID AND D.FUseOrgId=a.FUseOrgId LEFT JOIN T_BD_DEPARTMENT_L DL ON (D.FDEPTID=DL.FDEPTID AND DL.FLOCALEID={0})) K ON B.FShopID= K.FUseOrgId And  BD.KindNo = K.FFoodKindNo");
                    // This repeats the combination-food test on G.FOODTYPE. It also drops bills
                    // for which BD found no lines, since the left joins leave their FOODTYPE null.
                    ssb.Append(") aaaaa WHERE FOODTYPE <>1 AND FOODTYPE IS NOT NULL");
                    #endregion
                    // {0} becomes the user's LCID in every localized _L join, and {1} becomes the
                    // FGOrder alias. Because string.Format runs over the SQL, any literal brace
                    // added to it would need doubling. The result is wrapped as derived table
                    // tmpTbl.
                    return string.Format("({0}) tmpTbl", string.Format(ssb.ToString(), Context.UserLocale.LCID, FGOrder));
                    #endregion
                }
                
                #region 服务员统计
                // This is the default branch, also taken when employeeType is "1" or null. It is
                // the same query, except that lines are grouped and attributed by OrderEmpID.
                StringBuilder sb = new StringBuilder();
                #region originalSql
                sb.Append("select * from ( ");
                //基础数据
                sb.Append(" SELECT 0 {1}, B.BillID FBillID,bd.mainorderid as FMainOrderId,B.FBILLNO,B.SHOPDAY FShopDay,B.FSHOPID FOrgID ");
                sb.Append("   ,T.FTimePeriodID,T.FTimePeriodNo,T.FTimePeriodName");
                sb.Append("   ,BD.FFreeCommissionAmt,BD.FNoFreeCommissionAmt");
                sb.Append("   ,BD.FSendToKitTime,BD.FSendToKitHour");
                sb.Append("   ,Convert(time,convert(varchar,FSendToKitTime,24)) FActionTimeTime");
                sb.Append("   ,BD.FOODID,FOODNO,FOODNAME,G.FOODTYPE,case when FQty>0 then FTotalAmt/FQty else 0 end FPrice,FQty,FTotalAmt,FSchemeDeductedAmt,FCancelQty,FCancelAmt,(FQty-FCancelQty) FSaleQty,(FTotalAmt-FCancelAmt) FSaleAmt,FFreeQty,FFreeAmt,(FQty-FCancelQty-FFreeQty) FAbsQty,(FTotalAmt-FCancelAmt-FFreeAmt-FSchemeDeductedAmt) FAbsAmt ");
                sb.Append("   ,(FTotalAmt-FCancelAmt-FFreeAmt-FSchemeDeductedAmt)-(isnull(FFoodDiscAmt,0)+isnull(FFeelDiscAmt,0)) FDiscedAmt");
                sb.Append("   ,isnull(FFoodDiscAmt,0)+isnull(FFeelDiscAmt,0) FDiscAmt");
                sb.Append("   ,FUSERID,FUSERNO,FUserName,FUserDeptID,FUserDeptNo,FUserDeptName ");
                sb.Append("   ,FOrgNumber,FOrgName ");
                sb.Append("   ,CC.FCAUSENAME AS FCancelName,CF.FCAUSENAME AS FFreeName");
                sb.Append("   ,FRoomID,FRoomNo,FRoomName,FFloorID,FFloorNo,FFloorName ");
                sb.Append("   ,FGrpID,FGrpNo,FGrpName ");
                sb.Append("   ,FFoodKindId,FFoodKindNo,FFoodKindName,FKindDeptID,FKindDeptNo,FKindDeptName ");
                sb.Append("   ,FSchemeEntryName,BD.FFoodDiscAmt,PBFF.FFeelDiscAmt");
                sb.Append("   ,2 FDecimal ");
                sb.Append(" FROM (SELECT PB.BillID,PB.orderempid,substring(convert(char(6),100000 + BS.streamID),2,5) AS FBILLNO, PB.SHOPDAY,ROOMNO,PB.FSHOPID,BS.DoneTime FROM POS_BILL PB INNER JOIN POS_BillState BS ON PB.FShopID=BS.FShopID AND PB.BillID=BS.BillID AND PB.BillStateID=BS.BillStateID AND BS.BillState=49) B   ");
                sb.Append("	LEFT JOIN (SELECT a.FID FTimePeriodID,a.FNUMBER FTimePeriodNo,al.FNAME FTimePeriodName,FTimeStart,FTimeEnd,a.FUSEORGID FROM v_POS_ShopPeriod A LEFT JOIN POS_SHOPPERIOD_L AL ON A.FID=AL.FID AND AL.FLocaleID={0}) T ON  CONVERT(varchar,B.DONETIME,108) BETWEEN FTimeStart AND FTimeEnd AND B.FShopID=T.FUseOrgId");
                // Unlike the consumer branch, BD groups by the line's OrderEmpID instead of
                // DRAWMONEYEMPID, and A here does not select DRAWMONEYEMPID.
                sb.Append(" LEFT JOIN (SELECT CONVERT(DATETIME,  CONVERT(varchar(100), A.sendtokittime, 120) ) FSendToKitTime, datepart(hour,a.sendtokittime) FSendToKitHour,A.BillID,A.OrderEmpID,A.ORDERID,A.mainorderid, B.CAUSEID,C.CAUSEID AS FreeId ,ISNULL(A.FFreeCommissionAmt,0) FFreeCommissionAmt,ISNULL(A.FNoFreeCommissionAmt,0) FNoFreeCommissionAmt,A.FOODID,A.FOODNO,A.FOODNAME,A.KINDNO,A.FSHOPID,sum(A.QTY) FQty,sum(A.TOTALAMT) FTotalAmt,A.FSchemeEntryName,sum(A.FSchemeDeductedAmt) FSchemeDeductedAmt,sum(A.FFoodDiscAmt) FFoodDiscAmt,sum(ISNULL(B.CancelQTY,0)) FCancelQty,0-sum(ISNULL(b.TOTALAMT,0)) FCancelAmt,sum(ISNULL(C.FREEQTY,0)) FFreeQty,0-sum(ISNULL(C.TOTALAMT,0)) FFreeAmt FROM ");
                sb.Append(@"
                                ( SELECT    bf.ORDERID ,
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
                                            bf.sendtokittime ,
                                            bf.OrderEmpID ,
                                            bf.FNoFreeCommissionAmt
                                  FROM      POS_BILLFOOD bf
                                            INNER JOIN ( SELECT bf.ORDERID ,
                                                                bf.FSHOPID ,
                                                                bf.BILLID ,
                                                                bf.FOODID ,
                                                                SUM(pbf.TotalAmt) AS TotalAmt ,
                                                                SUM(pbf.FFoodDiscAmt) AS FFoodDiscAmt
                                                         FROM   dbo.pos_billfood bf
                                                                LEFT JOIN POS_FOODCOMBINE pfc ON bf.FOODID = pfc.FOODID
                                                                LEFT JOIN pos_billfood pbf ON pbf.FOODID = pfc.FOGNO
                                                                                              AND bf.FSHOPID = pbf.FSHOPID
                                                                                              AND pbf.BILLID = bf.BILLID
                                                                                              AND bf.ISCANCELED = pbf.ISCANCELED
                                                                                              AND bf.MAINORDERID = pbf.MAINORDERID
                                                         WHERE  bf.FOODID IN (
                                                                SELECT  FOODID
                                                                FROM    dbo.POS_FOODDEF
                                                                WHERE   FOODTYPE <> 1
                                                                        AND FOODTYPE IS NOT NULL )
                                                         GROUP BY bf.FSHOPID ,
                                                                bf.BILLID ,
                                                                bf.FOODID ,
                                                                bf.ORDERID
                                                       ) AS a ON bf.BILLID = a.BILLID
                                                                 AND bf.FOODID = a.FOODID
                                                                 AND bf.FSHOPID = a.FSHOPID
                                                                 AND bf.ORDERID = a.ORDERID
                                )
                                A ");
                // The cancel and free pre-aggregation matches the consumer branch. The GROUP BY
                // carries A.OrderEmpID so that it reaches the U join.
                sb.Append(" LEFT JOIN (SELECT FreeCancID,FShopID,MAX(CAUSEID) CAUSEID,SUM(CancelQty) CancelQty,SUM(TOTALAMT) TOTALAMT FROM POS_BILLFOOD WHERE CancelQty>0 GROUP BY FreeCancID,FShopID) B ON A.OrderId = b.FreeCancID AND A.FShopID=B.FShopID LEFT JOIN (SELECT FreeCancID,FShopID,MAX(CAUSEID) CAUSEID,SUM(FreeQty) FreeQty,SUM(TOTALAMT) TOTALAMT FROM POS_BILLFOOD WHERE FreeQty>0 GROUP BY FreeCancID,FShopID) C ON A.OrderId = C.FreeCancID AND A.FShopID =C.FShopID WHERE A.qty>0 GROUP BY A.BillID,A.OrderEmpID,A.FOODID,A.ORDERID,a.mainorderid,A.FFreeCommissionAmt,A.FNoFreeCommissionAmt,A.FOODNO,A.FOODNAME,A.KINDNO,A.FSHOPID,A.FSchemeEntryName, A.sendtokittime,B.CAUSEID,C.CAUSEID) BD ON B.BillID=BD.BillID AND B.FShopID=BD.FShopID ");
                sb.Append(" LEFT JOIN (select sum(FFeelDiscAmt) FFeelDiscAmt,orderid,fshopid from pos_billfoodfeel group by orderid,fshopid) PBFF on BD.FSHOPID = PBFF.FSHOPID and BD.ORDERID = PBFF.ORDERID");
                sb.Append(" LEFT JOIN (SELECT C.FID,FUSEORGID,C.FNUMBER FCAUSENO,CL.FNAME FCAUSENAME FROM POS_CAUSE C LEFT JOIN POS_CAUSE_L CL ON C.FID=CL.FID AND CL.FLOCALEID={0} ) CC ON BD.FSHOPID=CC.FUSEORGID AND  BD.CAUSEID=CC.FCAUSENO ");
                sb.Append(" LEFT JOIN (SELECT C.FID,FUSEORGID,C.FNUMBER FCAUSENO,CL.FNAME FCAUSENAME FROM POS_CAUSE C LEFT JOIN POS_CAUSE_L CL ON C.FID=CL.FID AND CL.FLOCALEID={0} ) CF ON BD.FSHOPID=CF.FUSEORGID AND  BD.FreeId=CF.FCAUSENO ");
                // The user is taken straight from BD.OrderEmpID with no fallback. A line whose
                // OrderEmpID has no user in the bill's shop shows null user and department
                // columns.
                sb.Append(" LEFT JOIN (SELECT U.FUSERID,U.FNUMBER FUSERNO,U.FNAME FUserName,D.FDEPTID FUserDeptID,D.FNUMBER FUserDeptNo,DL.FNAME FUserDeptName,UO.FORGID AS FUSEORGID FROM T_SEC_USER U LEFT JOIN T_SEC_USERORG UO ON U.FUSERID = UO.FUSERID LEFT JOIN T_BD_STAFF S ON U.FLINKOBJECT=S.FPERSONID AND UO.FORGID = S.FUSEORGID LEFT JOIN T_BD_DEPARTMENT D ON (S.FDEPTID=D.FDEPTID AND D.FUseOrgId=S.FUseOrgId) LEFT JOIN T_BD_DEPARTMENT_L Dl ON D.FDEPTID=DL.FDEPTID AND DL.FLOCALEID={0}) U ON B.FShopID=U.FUseOrgId And U.FUSERID= BD.OrderEmpID");
                sb.Append(" LEFT JOIN (SELECT a.FORGID,FNUMBER FOrgNumber,FNAME FOrgName FROM T_ORG_ORGANIZATIONS a LEFT JOIN T_ORG_ORGANIZATIONS_L al ON (a.FORGID=al.FORGID and al.FLOCALEID={0})) O ON B.FShopId=O.FOrgID ");
                sb.Append(" LEFT JOIN (SELECT a.FID FRoomID,a.FNUMBER FRoomNo,al.FNAME FRoomName,b.FID FFloorID,b.FNumber FFloorNo,bl.FName FFloorName,a.FUSEORGID FROM POS_ROOMS a LEFT JOIN POS_ROOMS_L al ON (a.FID=al.FID AND al.FLOCALEID={0}) LEFT JOIN POS_FLOOR b ON a.FFLOORINFO = b.FID AND a.FUSEORGID=b.FUSEORGID LEFT JOIN POS_FLOOR_L bl ON (b.FID = bl.FID AND bl.FLOCALEID={0}) ) R ON B.FShopID =R.FUseOrgID AND R.FRoomNo=B.RoomNo ");
                sb.Append(" LEFT JOIN (SELECT FOODID,A.FID FGrpID,A.FNUMBER FGrpNO,AL.FNAME FGrpName,pf.FOODTYPE from POS_FoodDef PF LEFT JOIN V_TALNOVEL_FoodGroup A ON PF.FFoodGroup = A.FID LEFT JOIN V_TALNOVEL_FoodGroup_L AL ON (A.FID=AL.FID AND AL.FLOCALEID={0})) G ON BD.FOODID=G.FOODID ");
                sb.Append(" LEFT JOIN (SELECT a.FID FFoodKindId,a.FNUMBER FFoodKindNo,al.FNAME FFoodKindName,a.DEPTID FKindDeptID,D.FNUMBER FKindDeptNo,DL.FName FKindDeptName,a.FUSEORGID FROM POS_FOODKIND a LEFT JOIN POS_FOODKIND_L al ON (a.FID=al.FID AND al.FLOCALEID={0}) LEFT JOIN T_BD_DEPARTMENT D ON a.DEPTID=D.FDEPTID AND D.FUseOrgId=a.FUseOrgId LEFT JOIN T_BD_DEPARTMENT_L DL ON (D.FDEPTID=DL.FDEPTID AND DL.FLOCALEID={0})) K ON B.FShopID= K.FUseOrgId And  BD.KindNo = K.FFoodKindNo");
                // This applies the same FOODTYPE filter as the consumer branch, with the same
                // effect on bills without lines.
                sb.Append(") aaaaa WHERE FOODTYPE <>1 AND FOODTYPE IS NOT NULL");
                #endregion
                // The placeholders are filled exactly as in the consumer branch.
                return string.Format("({0}) tmpTbl", string.Format(sb.ToString(), Context.UserLocale.LCID, FGOrder));
                #endregion
            }
        }

        /// <summary>
        /// 设置汇总的字段
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> sumCols = new List<SummaryField>();
            // Only these eleven columns get SUM subtotals; FPrice, FDiscAmt and FDiscedAmt are
            // left out. Each key must equal an alias produced by ViewTable.
            string[] strArray = new string[] { "FQty", "FTotalAmt", "FCancelQty", "FCancelAmt", "FSaleQty", "FSaleAmt", "FFreeQty", "FFreeAmt", "FAbsQty", "FAbsAmt", "FSchemeDeductedAmt" };
            SummaryField summaryField = null;
            foreach (string colKey in strArray)
            {
                // Each column gets its own SummaryField of type SUM; the variable is reassigned on
                // each pass, so no instance is shared between columns.
                summaryField = new SummaryField(colKey, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                sumCols.Add(summaryField);
            }
            // A new list is built on every call, so callers never share it.
            return sumCols;
        }
    }
}

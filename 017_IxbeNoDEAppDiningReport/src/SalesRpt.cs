/*
 * Builds the source query for a dining sales report that lists each dish line of completed,
 * unrevoked POS bills with its quantities, amounts, cancellations, gifts, discounts, time period,
 * employee, room, food group and bill type. BuilderReportSqlAndTempTable puts the employee type
 * into a private field, taken from the parent report's custom filter or from the current filter,
 * and then calls the base builder. ViewTable reads that field and picks one of two SQL texts: one
 * keyed on DrawMoneyEmpID and one keyed on OrderEmpID. The protected PayWayType string limits rows
 * to a list of bill-type ids, which SafeIdList reduces to plain tokens before they go into the
 * SQL. GetSummaryColumnInfo names the quantity and amount columns that group summaries add up.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Core;
using IxbeNo.DE.Core.Report;
using IxbeNo.DE.Core;

namespace IxbeNo.DE.App.Dining.Report
{
    /// <summary>
    /// 基类
    /// </summary>
    public abstract class SalesRpt : SimpleRptBase
    {
        protected SalesRpt()
        {

        }
        /// <summary>
        /// Comma-separated bill-type ids, read only by ViewTable. An empty string, or any text
        /// containing -99999, leaves the bill type unfiltered. Text containing -88888 also keeps
        /// rows that have no bill type.
        /// </summary>
        protected string PayWayType = "";
        /// <summary> 结算分类
        /// 
        /// </summary>
        private string employeeType = "1";//员工类型 默认为1

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Group summaries are turned on here; the columns they add up are the ones listed by
            // GetSummaryColumnInfo.
            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.SimpleAllCols = true;
        }

        /// <summary>
        /// ViewTable puts this value into placeholder {1}, so every row carries a constant 0 column
        /// with this name.
        /// </summary>
        public string FGOrder
        {
            get
            {
                return "FGOrder";
            }
        }

        /// <summary>
        /// 重写生成临时表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // There are three cases. If a parent report has non-blank quick filter text,
            // FEmployeeType comes from the parent's custom filter. If the parent's quick filter is
            // blank, or there is no parent, the value comes from the current filter's enum field.
            if (filter.GetParentReportFilter() != null)
            {
                if (!string.IsNullOrWhiteSpace(filter.GetParentReportFilter().QuickFilterString))
                {
                    var customFilter = filter.GetParentReportFilter().CustomFilter;

                    // The returned string is stored unchanged. Only "2" changes the query in
                    // ViewTable, so any other value, null included, selects the OrderEmpID form.
                    employeeType = this.GetDataByKey(customFilter, "FEmployeeType");
                }
                else
                {
                    employeeType = this.GetEnmString(filter, "FEmployeeType");
                }
            }
            else
            {
                employeeType = this.GetEnmString(filter, "FEmployeeType");
            }
            // ViewTable reads employeeType, so the field is assigned before the base builder runs.
            // Every path above reassigns it, so the default "1" only counts if ViewTable is read
            // before this method is called.
            base.BuilderReportSqlAndTempTable(filter, tableName);

        }

        /// <summary>
        /// 只保留由字母、数字、连字符或下划线组成（可带单引号）的ID
        /// </summary>
        private static string SafeIdList(string ids)
        {
            var items = new List<string>();
            // ids must not be null. Each comma-separated token is trimmed. One pair of enclosing
            // single quotes is stripped for the check only and kept in the output. Example: "
            // '101', b-2 ,x;y,,''" yields "'101',b-2". x;y fails on the semicolon, and the empty
            // token and '' have no inner characters.
            foreach (string raw in ids.Split(','))
            {
                string item = raw.Trim();
                string inner = (item.Length >= 2 && item.StartsWith("'") && item.EndsWith("'")) ? item.Substring(1, item.Length - 2) : item;
                // char.IsLetterOrDigit accepts any Unicode letter or digit, not only ASCII ones.
                if (inner.Length > 0 && inner.All(ch => char.IsLetterOrDigit(ch) || ch == '-' || ch == '_'))
                {
                    items.Add(item);
                }
            }
            // When no token survives, NULL is returned, so the caller's IN (NULL) matches no row,
            // because a comparison with NULL is never true. An empty IN list would be a SQL syntax
            // error.
            return items.Count > 0 ? string.Join(",", items) : "NULL";
        }

        /// <summary>
        /// 临时表
        /// </summary>
        protected override string ViewTable
        {
            get
            {
                // "2" selects the DrawMoneyEmpID form, and every other value uses the OrderEmpID
                // form below. Both forms produce the same output columns, so the report layout
                // does not depend on the branch.
                if (employeeType == "2")
                {
                    var sb = new StringBuilder();
                    // The text is a format string: {0} becomes the user's locale id and {1} the
                    // FGOrder alias. Any literal brace added to this SQL must be written twice.
                    sb.Append("select * from ( ");
                    // BILLTYPE comes from bt and is NULL when the bill has no bill-type row. The
                    // -88888 option below relies on this.
                    sb.Append(" SELECT 0 {1}, B.BillID FBillID,bd.mainorderid as Fmainorderid,B.FBILLNO,B.SHOPDAY FShopDay,B.FSHOPID FOrgID,bt.FID as BILLTYPE  ");
                    sb.Append("   ,T.FTimePeriodID,T.FTimePeriodNo,T.FTimePeriodName");
                    sb.Append("   ,BD.FFreeCommissionAmt,BD.FNoFreeCommissionAmt");
                    sb.Append("   ,BD.FSendToKitTime,BD.FSendToKitHour");
                    // Converts the send time to text and then to time, so only the time of day
                    // remains.
                    sb.Append("   ,Convert(time,convert(varchar,FSendToKitTime,24)) FActionTimeTime");
                    // FPrice is 0 when FQty is not positive, which avoids division by zero.
                    sb.Append("   ,BD.FOODID,FOODNO,FOODNAME,case when FQty>0 then FTotalAmt/FQty else 0 end FPrice,FQty,FTotalAmt,FSchemeDeductedAmt,FCancelQty,FCancelAmt,(FQty-FCancelQty) FSaleQty,(FTotalAmt-FCancelAmt) FSaleAmt,FFreeQty,FFreeAmt,(FQty-FCancelQty-FFreeQty) FAbsQty,(FTotalAmt-FCancelAmt-FFreeAmt-FSchemeDeductedAmt) FAbsAmt ");
                    // FDiscedAmt is FAbsAmt minus the food and feel discounts, with a missing
                    // discount counted as 0. Example: FQty 4, FTotalAmt 100, FCancelQty 1,
                    // FCancelAmt 25, FFreeQty 1, FFreeAmt 25, FSchemeDeductedAmt 5, FFoodDiscAmt 3
                    // and FFeelDiscAmt 2 give FPrice 25, FSaleQty 3, FSaleAmt 75, FAbsQty 2,
                    // FAbsAmt 45, FDiscAmt 5 and FDiscedAmt 40.
                    sb.Append("   ,(FTotalAmt-FCancelAmt-FFreeAmt-FSchemeDeductedAmt)-(isnull(FFoodDiscAmt,0)+isnull(FFeelDiscAmt,0)) FDiscedAmt");
                    sb.Append("   ,isnull(FFoodDiscAmt,0)+isnull(FFeelDiscAmt,0) FDiscAmt");
                    sb.Append("   ,FUSERID,FUSERNO,FUserName,FUserDeptID,FUserDeptNo,FUserDeptName ");
                    sb.Append("   ,FOrgNumber,FOrgName ");
                    sb.Append("   ,CC.FCAUSENAME AS FCancelName,CF.FCAUSENAME AS FFreeName");
                    sb.Append("   ,FRoomID,FRoomNo,FRoomName,FFloorID,FFloorNo,FFloorName ");
                    sb.Append("   ,G.FOODTYPE,FFoodSubKindID,FFoodSubKindNo,FFoodSubKindName,FUnit ");//新增成分[大类]信息
                    sb.Append("   ,FFoodKindId,FFoodKindNo,FFoodKindName,FKindDeptID,FKindDeptNo,FKindDeptName ");
                    sb.Append("   ,FSchemeEntryName,FFoodDiscAmt,PBFF.FFeelDiscAmt");//方案名称
                    sb.Append("   ,2 FDecimal ");
                    // Only food types 1, 3 and 4 get a label. Any other type, or a dish with no
                    // POS_FoodDef row, yields NULL.
                    sb.Append("   ,(case when  G.FoodType=1 then '普通食品' when  G.FoodType=3 then '套餐' when  G.FoodType=4 then '拼盘' end) AS FFOODTYPE,FOODUNITNAME ");
                    // Base rows are bills with IsRevoked = 0 whose current state row, matched on
                    // BillStateID, has BillState 49. FBILLNO pads the stream number to five
                    // digits: streamID 42 becomes 100042 and then 00042. This holds for stream
                    // numbers from 0 to 99999.
                    sb.Append(" FROM (SELECT PB.BillID,PB.orderempid,substring(convert(char(6),100000 + BS.streamID),2,5) AS FBILLNO, PB.SHOPDAY,ROOMNO,PB.FSHOPID,BS.DoneTime FROM POS_BILL PB INNER JOIN POS_BillState BS ON PB.FShopID=BS.FShopID AND PB.BillID=BS.BillID AND PB.BillStateID=BS.BillStateID AND PB.IsRevoked =0 AND BS.BillState=49) B   ");
                    // The hh:mm:ss text of the bill's DoneTime (style 108) is compared with each
                    // time period of the same shop. BETWEEN includes both bounds. A bill with no
                    // matching period keeps its row, with NULL period columns.
                    sb.Append("	LEFT JOIN (SELECT a.FID FTimePeriodID,a.FNUMBER FTimePeriodNo,al.FNAME FTimePeriodName,FTimeStart,FTimeEnd,a.FUSEORGID FROM v_POS_ShopPeriod A LEFT JOIN POS_SHOPPERIOD_L AL ON A.FID=AL.FID AND AL.FLocaleID={0}) T ON  CONVERT(varchar,B.DONETIME,108) BETWEEN FTimeStart AND FTimeEnd AND B.FShopID=T.FUseOrgId");
                    // Gives one row per bill line with qty > 0, grouped by DrawMoneyEmpID, order
                    // line, dish, cause codes and ORDERTIME, cut to whole seconds by style 120.
                    // Cancel totals (B) and free totals (C) come from other POS_BILLFOOD rows in
                    // the same shop whose FreeCancID equals this line's OrderId. Their amounts are
                    // negated by 0-sum, and min(CAUSEID) keeps a single cause when there are
                    // several.
                    sb.Append(" LEFT JOIN (SELECT  CONVERT(DATETIME,  CONVERT(varchar(100), A.ORDERTIME, 120) ) FSendToKitTime, datepart(hour,a.ORDERTIME) FSendToKitHour,A.BillID,A.DRAWMONEYEMPID,A.ORDERID,a.MAINORDERID, B.CAUSEID,C.CAUSEID AS FreeId ,ISNULL(A.FFreeCommissionAmt,0) FFreeCommissionAmt,ISNULL(A.FNoFreeCommissionAmt,0) FNoFreeCommissionAmt,A.FOODID,A.FOODNO,A.FOODNAME,A.KINDNO,A.FSHOPID,A.FSchemeEntryName,sum(A.FSchemeDeductedAmt) FSchemeDeductedAmt,sum(ISNULL(B.CancelQTY,0)) FCancelQty,0-sum(ISNULL(b.TOTALAMT,0)) FCancelAmt,sum(ISNULL(C.FREEQTY,0)) FFreeQty,0-sum(ISNULL(C.TOTALAMT,0)) FFreeAmt FROM POS_BILLFOOD A LEFT JOIN (select FShopID,FreeCancID,min(CAUSEID) CAUSEID,sum(CancelQTY) CancelQTY,sum(TOTALAMT) TOTALAMT from POS_BILLFOOD where CancelQty>0 group by FShopID,FreeCancID) B ON A.OrderId = b.FreeCancID AND  A.FShopID=B.FShopID LEFT JOIN (select FShopID,FreeCancID,min(CAUSEID) CAUSEID,sum(FREEQTY) FREEQTY,sum(TOTALAMT) TOTALAMT from POS_BILLFOOD where FreeQty>0 group by FShopID,FreeCancID) C ON A.OrderId = C.FreeCancID  AND A.FShopID =C.FShopID  WHERE A.qty>0 GROUP BY A.BillID,A.DRAWMONEYEMPID,A.FOODID,A.ORDERID,a.MAINORDERID,A.FFreeCommissionAmt,A.FNoFreeCommissionAmt,A.FOODNO,A.FOODNAME,A.KINDNO,A.FSHOPID,A.FSchemeEntryName, A.ORDERTIME,B.CAUSEID,C.CAUSEID) BD ON B.BillID=BD.BillID AND B.FShopID=BD.FShopID ");
                    // Quantity, total and dish discount are summed per bill, employee, dish, order
                    // line and shop, and joined by bill, order line and shop: the cashier of BD
                    // need not be the ordering employee.
                    sb.Append("	LEFT JOIN (SELECT BillID,OrderEmpID,FOODID,ORDERID,FShopID,sum(QTY) FQty,sum(TOTALAMT) FTotalAmt,sum(FFoodDiscAmt) FFoodDiscAmt from POS_BILLFOOD  WHERE qty>0 group by BillID,OrderEmpID,FOODID,ORDERID,FShopID,qty,TOTALAMT) fd ON fd.BillID=BD.BillID  and fd.ORDERID=bd.ORDERID and fd.FShopID = bd.FShopID ");
                    // The feel discount is summed per order line and shop, so several feel rows on
                    // one line still give a single value.
                    sb.Append(" LEFT JOIN (select sum(FFeelDiscAmt) FFeelDiscAmt,orderid,fshopid from pos_billfoodfeel group by orderid,fshopid) PBFF on BD.FSHOPID = PBFF.FSHOPID and BD.ORDERID = PBFF.ORDERID");
                    // The unit name comes from the order line's feel rows whose feel kind is 3.
                    // Each matching feel row joins on its own, so a line with several matches
                    // appears once per match.
                    sb.Append(" LEFT JOIN (SELECT bff.ORDERID,bff.FSHOPID,rs.FNAME as FOODUNITNAME FROM POS_BILLFOODFEEL bff ");
                    sb.Append(" INNER JOIN (SELECT a.FUSEORGID,a.FID,a.FUSEUNITFOOD,b.FNAME FROM POS_FEELS a ");
                    sb.Append(" INNER JOIN POS_FEELS_L b ON a.FID = b.FID WHERE a.ENMFEELKIND = 3) rs ");
                    sb.Append(" ON bff.FEELID = rs.FID AND bff.FSHOPID = rs.FUSEORGID) rs1 ");
                    sb.Append(" ON BD.ORDERID = rs1.ORDERID AND BD.FSHOPID = rs1.FSHOPID ");
                    // Cancel reasons (CC) and free reasons (CF) are looked up by shop and by cause
                    // number (FNUMBER), not by FID, using the cause codes that BD keeps.
                    sb.Append(" LEFT JOIN (SELECT C.FID,FUSEORGID,C.FNUMBER FCAUSENO,CL.FNAME FCAUSENAME FROM POS_CAUSE C LEFT JOIN POS_CAUSE_L CL ON C.FID=CL.FID AND CL.FLOCALEID={0} ) CC ON BD.FSHOPID=CC.FUSEORGID AND  BD.CAUSEID=CC.FCAUSENO ");
                    sb.Append(" LEFT JOIN (SELECT C.FID,FUSEORGID,C.FNUMBER FCAUSENO,CL.FNAME FCAUSENAME FROM POS_CAUSE C LEFT JOIN POS_CAUSE_L CL ON C.FID=CL.FID AND CL.FLOCALEID={0} ) CF ON BD.FSHOPID=CF.FUSEORGID AND  BD.FreeId=CF.FCAUSENO ");
                    // Employee columns belong to DrawMoneyEmpID, or to the bill's orderempid when
                    // DrawMoneyEmpID is NULL or 0. The path runs from the user, through the user's
                    // organization equal to the bill's shop, to the staff record of the linked
                    // person, and then to that staff's department.
                    sb.Append(" LEFT JOIN (SELECT U.FUSERID,U.FNUMBER FUSERNO,U.FNAME FUserName,D.FDEPTID FUserDeptID,D.FNUMBER FUserDeptNo,DL.FNAME FUserDeptName,UO.FORGID AS FUSEORGID FROM T_SEC_USER U LEFT JOIN T_SEC_USERORG UO ON U.FUSERID = UO.FUSERID LEFT JOIN T_BD_STAFF S ON U.FLINKOBJECT=S.FPERSONID AND UO.FORGID = S.FUSEORGID LEFT JOIN T_BD_DEPARTMENT D ON (S.FDEPTID=D.FDEPTID AND D.FUseOrgId=S.FUseOrgId) LEFT JOIN T_BD_DEPARTMENT_L Dl ON D.FDEPTID=DL.FDEPTID AND DL.FLOCALEID={0}) U ON B.FShopID=U.FUseOrgId And U.FUSERID= (case when IsNull(BD.DrawMoneyEmpID,0)=0 then B.orderempid else BD.DrawMoneyEmpID end)");
                    sb.Append(" LEFT JOIN (SELECT a.FORGID,FNUMBER FOrgNumber,FNAME FOrgName FROM T_ORG_ORGANIZATIONS a LEFT JOIN T_ORG_ORGANIZATIONS_L al ON (a.FORGID=al.FORGID and al.FLOCALEID={0})) O ON B.FShopId=O.FOrgID ");
                    // The room is matched by shop and by room number, and the floor comes from the
                    // room's FFLOORINFO within the same organization.
                    sb.Append(" LEFT JOIN (SELECT a.FID FRoomID,a.FNUMBER FRoomNo,al.FNAME FRoomName,b.FID FFloorID,b.FNumber FFloorNo,bl.FName FFloorName,a.FUSEORGID FROM POS_ROOMS a LEFT JOIN POS_ROOMS_L al ON (a.FID=al.FID AND al.FLOCALEID={0}) LEFT JOIN POS_FLOOR b ON a.FFLOORINFO = b.FID AND a.FUSEORGID=b.FUSEORGID LEFT JOIN POS_FLOOR_L bl ON (b.FID = bl.FID AND bl.FLOCALEID={0}) ) R ON B.FShopID =R.FUseOrgID AND R.FRoomNo=B.RoomNo ");
                    sb.AppendLine(" LEFT JOIN (SELECT PF.FOODID,PF.FOODTYPE,bul.FNAME as FUnit,fdg.FID FFoodSubKindID,fdg.FNUMBER FFoodSubKindNo,fdgl.FNAME FFoodSubKindName from POS_FoodDef PF left join POS_FOODGROUPFOOD fdgf  ");//新增成分[大类]信息
                    // The food group name and unit name use the fixed locale id 2052 rather than
                    // {0}. G is matched on FOODID only, so a dish listed in several food groups
                    // gives one row per group.
                    sb.AppendLine("  on PF.FOODID = fdgf.FOODID left join POS_FOODGROUP fdg on fdgf.fid = fdg.FID LEFT JOIN POS_FOODGROUP_L fdgl on fdg.FID=fdgl.FID AND fdgl.FLOCALEID=2052 left join T_BD_UNIT_L bul on bul.FUNITID=pf.FUnit  and bul.FLOCALEID=2052) G ON BD.FOODID=G.FOODID    ");
                    // Bill type goes from POS_BillTypeID, matched by bill and shop, to the
                    // bill-type master with its name table. No match leaves BILLTYPE NULL.
                    sb.AppendLine(" LEFT JOIN POS_BillTypeID pbt ON B.BILLID = pbt.BillID and B.FSHOPID = pbt.FShopID ");
                    sb.AppendLine(" LEFT JOIN (select a.FID,a.FNUMBER,b.FNAME from T_TALNOVEL_POSBillType a ");
                    sb.AppendLine(" INNER JOIN T_TALNOVEL_POSBillType_L b on a.FID = b.FID) bt ON  pbt.TypeID = bt.FID ");
                    // The food kind is matched by shop and kind number, together with the
                    // department assigned to that kind.
                    sb.Append(" LEFT JOIN (SELECT a.FID FFoodKindId,a.FNUMBER FFoodKindNo,al.FNAME FFoodKindName,a.DEPTID FKindDeptID,D.FNUMBER FKindDeptNo,DL.FName FKindDeptName,a.FUSEORGID FROM POS_FOODKIND a LEFT JOIN POS_FOODKIND_L al ON (a.FID=al.FID AND al.FLOCALEID={0}) LEFT JOIN T_BD_DEPARTMENT D ON a.DEPTID=D.FDEPTID AND D.FUseOrgId=a.FUseOrgId LEFT JOIN T_BD_DEPARTMENT_L DL ON (D.FDEPTID=DL.FDEPTID AND DL.FLOCALEID={0})) K ON B.FShopID= K.FUseOrgId And  BD.KindNo = K.FFoodKindNo");
                    // Wrapping the query as aaaaa lets the filter below use the BILLTYPE alias.
                    // The where 1=1 lets each added condition start with and.
                    sb.Append(") aaaaa where 1=1 ");
                    // Example: PayWayType "'101','-88888'" appends and ( aaaaa.BILLTYPE in
                    // ('101','-88888') or aaaaa.BILLTYPE is NULL ). A value that contains -99999
                    // appends nothing.
                    if (!PayWayType.Contains("-99999") && PayWayType != "")
                    {
                        sb.Append("  and (  aaaaa.BILLTYPE in (" + SafeIdList(PayWayType) + ") ");
                        if (PayWayType.Contains("-88888"))
                        { sb.Append(" or  aaaaa.BILLTYPE is NULL "); }
                        sb.Append(" ) ");

                    }
                    // The inner Format fills {0} with the user's LCID and {1} with FGOrder. The
                    // outer Format wraps the result as a derived table named tmpTbl.
                    return string.Format("({0}) tmpTbl", string.Format(sb.ToString(), Context.UserLocale.LCID, FGOrder));
                }
                else
                {
                    var sb = new StringBuilder();
                    // This form matches the one above except in four places. BD takes the send
                    // time and hour from sendtokittime and groups by OrderEmpID. fd is also
                    // matched on OrderEmpID. The employee columns come from BD.OrderEmpID.
                    sb.Append("select * from ( ");
                    sb.Append(" SELECT 0 {1}, B.BillID FBillID,bd.mainorderid as Fmainorderid,B.FBILLNO,B.SHOPDAY FShopDay,B.FSHOPID FOrgID,bt.FID as BILLTYPE ");
                    sb.Append("   ,T.FTimePeriodID,T.FTimePeriodNo,T.FTimePeriodName");
                    sb.Append("   ,BD.FFreeCommissionAmt,BD.FNoFreeCommissionAmt");
                    sb.Append("   ,BD.FSendToKitTime,BD.FSendToKitHour");
                    sb.Append("   ,Convert(time,convert(varchar,FSendToKitTime,24)) FActionTimeTime");
                    sb.Append("   ,BD.FOODID,FOODNO,FOODNAME,case when FQty>0 then FTotalAmt/FQty else 0 end FPrice,FQty,FTotalAmt,FSchemeDeductedAmt,FCancelQty,FCancelAmt,(FQty-FCancelQty) FSaleQty,(FTotalAmt-FCancelAmt) FSaleAmt,FFreeQty,FFreeAmt,(FQty-FCancelQty-FFreeQty) FAbsQty,(FTotalAmt-FCancelAmt-FFreeAmt-FSchemeDeductedAmt) FAbsAmt ");
                    sb.Append("   ,(FTotalAmt-FCancelAmt-FFreeAmt-FSchemeDeductedAmt)-(isnull(FFoodDiscAmt,0)+isnull(FFeelDiscAmt,0)) FDiscedAmt");
                    sb.Append("   ,isnull(FFoodDiscAmt,0)+isnull(FFeelDiscAmt,0) FDiscAmt");
                    sb.Append("   ,FUSERID,FUSERNO,FUserName,FUserDeptID,FUserDeptNo,FUserDeptName ");
                    sb.Append("   ,FOrgNumber,FOrgName ");
                    sb.Append("   ,CC.FCAUSENAME AS FCancelName,CF.FCAUSENAME AS FFreeName");
                    sb.Append("   ,FRoomID,FRoomNo,FRoomName,FFloorID,FFloorNo,FFloorName ");
                    sb.Append("   ,G.FOODTYPE,FFoodSubKindID,FFoodSubKindNo,FFoodSubKindName,FUnit ");//新增成分[大类]信息
                    sb.Append("   ,FFoodKindId,FFoodKindNo,FFoodKindName,FKindDeptID,FKindDeptNo,FKindDeptName ");
                    sb.Append("   ,FSchemeEntryName,FFoodDiscAmt,PBFF.FFeelDiscAmt");//方案名称
                    sb.Append("   ,2 FDecimal ");
                    sb.Append("   ,(case when  G.FoodType=1 then '普通食品' when  G.FoodType=3 then '套餐' when  G.FoodType=4 then '拼盘' end) AS FFOODTYPE, FOODUNITNAME ");
                    sb.Append(" FROM (SELECT PB.BillID,PB.orderempid,substring(convert(char(6),100000 + BS.streamID),2,5) AS FBILLNO, PB.SHOPDAY,ROOMNO,PB.FSHOPID,BS.DoneTime FROM POS_BILL PB INNER JOIN POS_BillState BS ON PB.FShopID=BS.FShopID AND PB.BillID=BS.BillID AND PB.BillStateID=BS.BillStateID AND PB.IsRevoked =0 AND BS.BillState=49) B   ");
                    sb.Append("	LEFT JOIN (SELECT a.FID FTimePeriodID,a.FNUMBER FTimePeriodNo,al.FNAME FTimePeriodName,FTimeStart,FTimeEnd,a.FUSEORGID FROM v_POS_ShopPeriod A LEFT JOIN POS_SHOPPERIOD_L AL ON A.FID=AL.FID AND AL.FLocaleID={0}) T ON  CONVERT(varchar,B.DONETIME,108) BETWEEN FTimeStart AND FTimeEnd AND B.FShopID=T.FUseOrgId");
                    // Send time and hour come from sendtokittime, cut to whole seconds, and lines
                    // are grouped by OrderEmpID instead of DrawMoneyEmpID.
                    sb.Append(" LEFT JOIN (SELECT CONVERT(DATETIME,  CONVERT(varchar(100), A.sendtokittime, 120) ) FSendToKitTime, datepart(hour,a.sendtokittime) FSendToKitHour,A.BillID,A.OrderEmpID,A.ORDERID,a.MAINORDERID, B.CAUSEID,C.CAUSEID AS FreeId ,ISNULL(A.FFreeCommissionAmt,0) FFreeCommissionAmt,ISNULL(A.FNoFreeCommissionAmt,0) FNoFreeCommissionAmt,A.FOODID,A.FOODNO,A.FOODNAME,A.KINDNO,A.FSHOPID,A.FSchemeEntryName,sum(A.FSchemeDeductedAmt) FSchemeDeductedAmt,sum(ISNULL(B.CancelQTY,0)) FCancelQty,0-sum(ISNULL(b.TOTALAMT,0)) FCancelAmt,sum(ISNULL(C.FREEQTY,0)) FFreeQty,0-sum(ISNULL(C.TOTALAMT,0)) FFreeAmt FROM POS_BILLFOOD A LEFT JOIN (select FShopID,FreeCancID,min(CAUSEID) CAUSEID,sum(CancelQTY) CancelQTY,sum(TOTALAMT) TOTALAMT from POS_BILLFOOD where CancelQty>0 group by FShopID,FreeCancID) B ON A.OrderId = b.FreeCancID AND  A.FShopID=B.FShopID LEFT JOIN (select FShopID,FreeCancID,min(CAUSEID) CAUSEID,sum(FREEQTY) FREEQTY,sum(TOTALAMT) TOTALAMT from POS_BILLFOOD where FreeQty>0 group by FShopID,FreeCancID) C ON A.OrderId = C.FreeCancID  AND A.FShopID =C.FShopID WHERE A.qty>0 GROUP BY A.BillID,A.OrderEmpID,A.FOODID,A.ORDERID,a.MAINORDERID,A.FFreeCommissionAmt,A.FNoFreeCommissionAmt,A.FOODNO,A.FOODNAME,A.KINDNO,A.FSHOPID,A.FSchemeEntryName, A.sendtokittime,B.CAUSEID,C.CAUSEID) BD ON B.BillID=BD.BillID AND B.FShopID=BD.FShopID ");
                    // fd is also matched on OrderEmpID, so its quantity, total and dish discount
                    // belong to the same ordering employee as the BD row.
                    sb.Append("	LEFT JOIN (SELECT BillID,OrderEmpID,FOODID,ORDERID,FShopID,sum(QTY) FQty,sum(TOTALAMT) FTotalAmt,sum(FFoodDiscAmt) FFoodDiscAmt from POS_BILLFOOD  WHERE qty>0 group by BillID,OrderEmpID,FOODID,ORDERID,FShopID,qty,TOTALAMT) fd ON fd.BillID=BD.BillID  and fd.OrderEmpID=bd.OrderEmpID and fd.ORDERID=bd.ORDERID and fd.FShopID = bd.FShopID ");
                    sb.Append(" LEFT JOIN (select sum(FFeelDiscAmt) FFeelDiscAmt,orderid,fshopid from pos_billfoodfeel group by orderid,fshopid) PBFF on BD.FSHOPID = PBFF.FSHOPID and BD.ORDERID = PBFF.ORDERID");
                    sb.Append(" LEFT JOIN (SELECT bff.ORDERID,bff.FSHOPID,rs.FNAME as FOODUNITNAME FROM POS_BILLFOODFEEL bff ");
                    sb.Append(" INNER JOIN (SELECT a.FUSEORGID,a.FID,a.FUSEUNITFOOD,b.FNAME FROM POS_FEELS a ");
                    sb.Append(" INNER JOIN POS_FEELS_L b ON a.FID = b.FID WHERE a.ENMFEELKIND = 3) rs ");
                    sb.Append(" ON bff.FEELID = rs.FID AND bff.FSHOPID = rs.FUSEORGID) rs1 ");
                    sb.Append(" ON BD.ORDERID = rs1.ORDERID AND BD.FSHOPID = rs1.FSHOPID ");
                    sb.Append(" LEFT JOIN (SELECT C.FID,FUSEORGID,C.FNUMBER FCAUSENO,CL.FNAME FCAUSENAME FROM POS_CAUSE C LEFT JOIN POS_CAUSE_L CL ON C.FID=CL.FID AND CL.FLOCALEID={0} ) CC ON BD.FSHOPID=CC.FUSEORGID AND  BD.CAUSEID=CC.FCAUSENO ");
                    sb.Append(" LEFT JOIN (SELECT C.FID,FUSEORGID,C.FNUMBER FCAUSENO,CL.FNAME FCAUSENAME FROM POS_CAUSE C LEFT JOIN POS_CAUSE_L CL ON C.FID=CL.FID AND CL.FLOCALEID={0} ) CF ON BD.FSHOPID=CF.FUSEORGID AND  BD.FreeId=CF.FCAUSENO ");
                    // Employee columns come straight from BD.OrderEmpID, with no fallback to the
                    // bill's orderempid.
                    sb.Append(" LEFT JOIN (SELECT U.FUSERID,U.FNUMBER FUSERNO,U.FNAME FUserName,D.FDEPTID FUserDeptID,D.FNUMBER FUserDeptNo,DL.FNAME FUserDeptName,UO.FORGID AS FUSEORGID FROM T_SEC_USER U LEFT JOIN T_SEC_USERORG UO ON U.FUSERID = UO.FUSERID LEFT JOIN T_BD_STAFF S ON U.FLINKOBJECT=S.FPERSONID AND UO.FORGID = S.FUSEORGID LEFT JOIN T_BD_DEPARTMENT D ON (S.FDEPTID=D.FDEPTID AND D.FUseOrgId=S.FUseOrgId) LEFT JOIN T_BD_DEPARTMENT_L Dl ON D.FDEPTID=DL.FDEPTID AND DL.FLOCALEID={0}) U ON B.FShopID=U.FUseOrgId And U.FUSERID= BD.OrderEmpID");
                    sb.Append(" LEFT JOIN (SELECT a.FORGID,FNUMBER FOrgNumber,FNAME FOrgName FROM T_ORG_ORGANIZATIONS a LEFT JOIN T_ORG_ORGANIZATIONS_L al ON (a.FORGID=al.FORGID and al.FLOCALEID={0})) O ON B.FShopId=O.FOrgID ");
                    sb.Append(" LEFT JOIN (SELECT a.FID FRoomID,a.FNUMBER FRoomNo,al.FNAME FRoomName,b.FID FFloorID,b.FNumber FFloorNo,bl.FName FFloorName,a.FUSEORGID FROM POS_ROOMS a LEFT JOIN POS_ROOMS_L al ON (a.FID=al.FID AND al.FLOCALEID={0}) LEFT JOIN POS_FLOOR b ON a.FFLOORINFO = b.FID AND a.FUSEORGID=b.FUSEORGID LEFT JOIN POS_FLOOR_L bl ON (b.FID = bl.FID AND bl.FLOCALEID={0}) ) R ON B.FShopID =R.FUseOrgID AND R.FRoomNo=B.RoomNo ");
                    sb.AppendLine(" LEFT JOIN (SELECT PF.FOODID,PF.FOODTYPE,bul.FNAME as FUnit, fdg.FID FFoodSubKindID,fdg.FNUMBER FFoodSubKindNo,fdgl.FNAME FFoodSubKindName from POS_FoodDef PF left join POS_FOODGROUPFOOD fdgf  ");//新增成分[大类]信息
                    sb.AppendLine("  on PF.FOODID = fdgf.FOODID left join POS_FOODGROUP fdg on fdgf.fid = fdg.FID LEFT JOIN POS_FOODGROUP_L fdgl on fdg.FID=fdgl.FID AND fdgl.FLOCALEID=2052 left join T_BD_UNIT_L bul on bul.FUNITID=pf.FUnit  and bul.FLOCALEID=2052) G ON BD.FOODID=G.FOODID    ");
                    sb.AppendLine(" LEFT JOIN POS_BillTypeID pbt ON B.BILLID = pbt.BillID and B.FSHOPID = pbt.FShopID ");
                    sb.AppendLine(" LEFT JOIN (select a.FID,a.FNUMBER,b.FNAME from T_TALNOVEL_POSBillType a ");
                    sb.AppendLine(" INNER JOIN T_TALNOVEL_POSBillType_L b on a.FID = b.FID) bt ON  pbt.TypeID = bt.FID ");
                    sb.Append(" LEFT JOIN (SELECT a.FID FFoodKindId,a.FNUMBER FFoodKindNo,al.FNAME FFoodKindName,a.DEPTID FKindDeptID,D.FNUMBER FKindDeptNo,DL.FName FKindDeptName,a.FUSEORGID FROM POS_FOODKIND a LEFT JOIN POS_FOODKIND_L al ON (a.FID=al.FID AND al.FLOCALEID={0}) LEFT JOIN T_BD_DEPARTMENT D ON a.DEPTID=D.FDEPTID AND D.FUseOrgId=a.FUseOrgId LEFT JOIN T_BD_DEPARTMENT_L DL ON (D.FDEPTID=DL.FDEPTID AND DL.FLOCALEID={0})) K ON B.FShopID= K.FUseOrgId And  BD.KindNo = K.FFoodKindNo");
                    sb.Append(") aaaaa where 1=1 ");
                    // Same bill-type filter as in the DrawMoneyEmpID form, built from the same
                    // PayWayType value.
                    if (!PayWayType.Contains("-99999") && PayWayType != "")
                    {
                        sb.Append("  and (  aaaaa.BILLTYPE in (" + SafeIdList(PayWayType) + ") ");
                        if (PayWayType.Contains("-88888"))
                        { sb.Append(" or  aaaaa.BILLTYPE is NULL "); }
                        sb.Append(" ) ");

                    }
                    return string.Format("({0}) tmpTbl", string.Format(sb.ToString(), Context.UserLocale.LCID, FGOrder));
                }
            }
        }


        /// <summary>
        /// 合计列信息
        /// </summary>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // filter is not read, so the same eleven columns are returned for every query. FPrice,
            // FDiscAmt and FDiscedAmt are not in the list and get no summary value.
            List<SummaryField> list = new List<SummaryField>();
            //分类汇总
            string[] cols = new string[] {
                "FQty","FTotalAmt",         //计数
                "FCancelQty","FCancelAmt",  //消数
                "FSaleQty","FSaleAmt",      //实销
                "FFreeQty","FFreeAmt",      //赠送
                "FAbsQty","FAbsAmt",        //消化
                "FSchemeDeductedAmt"        //扣率
                 };
            SummaryField fieldInfo = null;
            foreach (string col in cols)
            {
                // Every listed column is summed. Each name is a column alias produced by
                // ViewTable.
                fieldInfo = new SummaryField(col, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                list.Add(fieldInfo);
            }
            return list;
        }
    }
}

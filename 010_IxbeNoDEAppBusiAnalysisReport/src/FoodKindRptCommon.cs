/*
 * Builds the SQL view behind a food-kind sales report, which has one amount column and one
 * discount column for each food kind. ViewTable puts together a query over completed, unrevoked
 * POS bills. It joins them to shop, time period, room and floor, cook, and per-bill food totals,
 * and then fills in the user's locale ID. The per-kind columns come from CrossKindInfo, which
 * reads the kinds sold in the filtered shops. It caches both the column names that ViewTable
 * selects and the SQL aggregate text that goes into the food subquery, and rebuilds them when the
 * org filter string differs from the one they were built with.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.Core.SCM;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.Report;
using IxbeNo.FIN.Core;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    public class FoodKindRptCommon : IxbeNo.DE.Core.Report.SimpleRptBase
    {
        protected override string DefaultOrder 
        {
            get;
            set;
        }

        /// <summary>
        /// Turns on group summary rows and the full column set after the base initialization has
        /// run, so the base call cannot overwrite these two settings afterwards.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            ReportProperty.IsGroupSummary = true;
            ReportProperty.SimpleAllCols = true;
        }

        protected override string ViewTable
        {
            get
            {
                #region 获取数据SQL
    
                StringBuilder sbSQL = new StringBuilder();

                sbSQL.Append("select * from ( ");
                sbSQL.Append("SELECT B.FShopID FOrgID,O.FOrgNumber,O.FOrgName");
                sbSQL.Append("	,B.SHOPDAY FShopDay");
                sbSQL.Append("	,T.FTimePeriodID,T.FTimePeriodNo,T.FTimePeriodName");
                sbSQL.Append("	,B.BillID FBillID, B.FBILLNO,B.FInvState");
                sbSQL.Append("	,FRoomID,FRoomNo,FRoomName,FFloorID,FFloorNo,FFloorName");
                sbSQL.Append(" ,B.ActionTime FActionTime");
                sbSQL.Append("	,B.DoneTime FDoneTime");
                // Style 24 renders only hh:mi:ss, so these columns hold the clock time without the
                // date; for example, an action at 2:05:09 PM gives 14:05:09.
                sbSQL.Append(" ,Convert(time,convert(varchar,ActionTime,24)) FActionTimeTime");
                sbSQL.Append("	,Convert(time,convert(varchar,DoneTime,24)) FDoneTimeTime");
                // Each kind adds its amount column FKind{i} and its discount column FKindDisc{i}.
                // These names must match the aliases generated in CrossKindInfo.Item2, which is
                // inserted into the BK subquery below.
                foreach (var p in CrossKindInfo.Item1)
                {
                    sbSQL.AppendFormat(",BK.{0}", p.Item2); 
                    sbSQL.AppendFormat(",BK.{0}", p.Item3); 
                }
                sbSQL.Append(" ,BK.FTotal ");
                sbSQL.Append(" ,BK.FFoodDiscAmt ");
                // FDecimal is a constant 2 on every row, and FUSERNO is the bill's cashier
                // employee ID taken from the inner bill query.
                sbSQL.Append(" ,2 FDecimal, FUSERNO, FCOOKERNO ");

                // Only bills that are not revoked and whose current state row has BillState 49 are
                // kept. FBILLNO pads the stream ID to five digits: 42 gives 100042, char(6) gives
                // '100042', and characters 2 to 6 give '00042'. FInvState is 1 when no invoice
                // amount joins and 2 otherwise.
                sbSQL.Append(" FROM (SELECT B.FShopID,B.BillID,substring(convert(char(6),100000 + BS.streamID),2,5) AS FBILLNO, B.RoomNo,B.ShopDay,BS.ActionTime,BS.DoneTime, B.CASHEMPID FUSERNO , (case when  biv.INVAMT IS null then 1 else 2 end ) as FInvState FROM POS_Bill B INNER JOIN POS_BillState BS ON B.FShopID=BS.FShopID AND B.BillID=BS.BillID AND B.BillStateID=BS.BillStateID AND B.IsRevoked = 0 AND BS.BillState=49 left join POS_BILLINVOICE biv on b.BILLID = biv.BILLID  and b.FSHOPID = biv.FSHOPID ) B");
                sbSQL.Append("	LEFT JOIN (SELECT a.FORGID,FNUMBER FOrgNumber,FNAME FOrgName FROM T_ORG_ORGANIZATIONS a LEFT JOIN T_ORG_ORGANIZATIONS_L al ON a.FORGID=al.FORGID AND AL.FLocaleID={0}) O ON B.FShopId=O.FOrgID");
                // A bill gets the period of its own shop whose start and end times bracket the
                // bill's done time as hh:mm:ss text. If periods overlap, a bill appears once per
                // matching period.
                sbSQL.Append("	LEFT JOIN (SELECT a.FID FTimePeriodID,a.FNUMBER FTimePeriodNo,al.FNAME FTimePeriodName,FTimeStart,FTimeEnd,a.FUSEORGID FROM v_POS_ShopPeriod A LEFT JOIN POS_SHOPPERIOD_L AL ON A.FID=AL.FID AND AL.FLocaleID={0}) T ON  CONVERT(varchar,B.DONETIME,108) BETWEEN FTimeStart AND FTimeEnd AND B.FShopID=T.FUseOrgId");
                // Rooms are matched on shop and room number, and the floor and room-type names are
                // joined in the user's locale.
                sbSQL.Append("	LEFT JOIN (SELECT a.FID FRoomID,a.FNUMBER FRoomNo,al.FNAME FRoomName,b.FID FFloorID,b.FNumber FFloorNo,bl.FName FFloorName,a.FUSEORGID,a.PERSONNUM FTableSeatNum FROM POS_ROOMS a LEFT JOIN POS_ROOMS_L al ON (a.FID=al.FID  AND AL.FLocaleID={0}) LEFT JOIN POS_FLOOR b ON a.FFLOORINFO = b.FID AND a.FUSEORGID=b.FUSEORGID LEFT JOIN POS_FLOOR_L bl ON (b.FID = bl.FID  AND BL.FLocaleID={0})  LEFT JOIN pos_roomtype rt on a.FUSEORGID  = rt.FUSEORGID  and a.roomtype = rt.FNumber LEFT JOIN POS_ROOMTYPE_L rtl on rt.FID=rtl.FID and rtl.FLOCALEID={0} ) R ON B.FShopID =R.FUseOrgID AND R.FRoomNo=B.RoomNo");
                sbSQL.Append(" LEFT JOIN (SELECT FUSEORGID FROM POS_ROOMS GROUP BY FUSEORGID)TS ON R.FUSEORGID=TS.FUSEORGID	");
                sbSQL.Append("	LEFT JOIN (SELECT bf.FShopID,bf.BILLID");
                sbSQL.Append(CrossKindInfo.Item2);
                // FFoodDiscAmt adds each food line's own discount to the summed discounts of its
                // feel rows, and a missing feel total counts as 0.
                sbSQL.Append(",sum(TotalAmt) FTotal,sum(FSchemeDeductedAmt) FSchemeDeductedAmt,sum(bf.FFoodDiscAmt+isnull(bff.FFEELDISCAMT,0)) FFoodDiscAmt FROM POS_BILLFOOD bf");
                // Feel discounts are summed per shop and order first, so each food line joins at
                // most one row and its amounts are not repeated.
                sbSQL.Append(" LEFT JOIN (SELECT FSHOPID,ORDERID,sum(isnull(FFEELDISCAMT,0)) as FFEELDISCAMT FROM POS_BILLFOODFEEL GROUP BY FSHOPID,ORDERID) bff");
                sbSQL.Append(" ON bf.ORDERID = bff.ORDERID AND bf.FSHOPID = bff.FSHOPID");
                sbSQL.Append(" GROUP BY bf.FShopID,bf.BILLID) BK ON B.FShopID=BK.FShopID AND B.BillID=BK.BillID");
                // The cook comes from the room-cooker mapping for the bill's shop day and room
                // number. A day and room with several cooks gives one row per cook.
                sbSQL.Append(" LEFT JOIN ( SELECT rcm.FDATE SHOPDAY, r.FNUMBER ROOMNO, emp.FNUMBER FCookerNo FROM T_TALNOVEL_RoomCookerMap rcm INNER JOIN T_TALNOVEL_RoomCookerMapDetail rcd ON rcm.FID = rcd.FID INNER JOIN pos_rooms r ON r.FID = rcd.FROOMNO INNER JOIN T_HR_EMPINFO emp ON rcd.FCOOKERID = emp.FID ) rc ON b.SHOPDAY = rc.SHOPDAY AND rc.ROOMNO = b.ROOMNO ");
                sbSQL.Append(") aaaaa");

                // Every {0} in the text becomes the user's locale ID, and the result is wrapped as
                // a derived table named tmpTbl.
                return string.Format("({0}) tmpTbl", string.Format(sbSQL.ToString(),Context.UserLocale.LCID));

                #endregion
            }
        }

        /// <summary>
        /// This is the org filter the cached kind columns were built for. It starts empty, and
        /// because crossKindInfo also starts null, the first access always builds the columns.
        /// </summary>
        private string lastOrgFilterString = string.Empty;
        protected override string GetOrgFilterString(Kingdee.BOS.Core.Report.IRptParams filter)
        {
            // Builds the filter for the report's FOrgId condition against the FUseOrgID column,
            // treated as an integer field.
            return (this as SysReportBaseService).GetFilterString(filter, "FOrgId", "FUseOrgID", FieldType.Int);
        }

        /// <summary>
        /// Item1 lists the kind name, amount column and discount column for each kind, and Item2 is
        /// the matching SQL aggregate text.
        /// </summary>
        private Tuple<List<Tuple<string, string, string>>, string> crossKindInfo;
        protected Tuple<List<Tuple<string, string, string>>, string> CrossKindInfo
        {
            get
            {
                // The column set is rebuilt whenever the org filter changes. lastOrgFilterString
                // belongs to this instance, so each report tracks its own filter.
                if (crossKindInfo == null || lastOrgFilterString!= OrgFilterString)
                {
                    lastOrgFilterString = OrgFilterString;
                    string sql = string.Format(
                                        @"SELECT distinct PF.FNUMBER KINDNO,FUSEORGID,ISNULL(PFL.FNAME,PF.FNUMBER) FName
                                        FROM POS_FOODKIND PF LEFT JOIN POS_FOODKIND_L PFL ON PF.FID=PFL.FID AND PFL.FLocaleID={0} 
                                        WHERE EXISTS (SELECT 1 FROM POS_BILLFOOD PB WHERE PB.KINDNO=PF.FNUMBER and FshopID=PF.FUSEORGID) {1} ",Context.UserLocale.LCID, string.IsNullOrEmpty(OrgFilterString) ? string.Empty : string.Format(" And {0}", OrgFilterString));

                    var all = DBServiceHelper.ExecuteDataSet(Context, sql).Tables[0];
                    // Rows are grouped by kind number, then by name within it. A kind number named
                    // differently in different shops therefore yields one column pair per name,
                    // each listing the shops that use that name.
                    var kindGrps = from dr in all.AsEnumerable()
                                   group dr by dr.Field<string>("KINDNO") into drGrp
                                   select from kde in drGrp
                                    group kde by kde.Field<string>("FName")
                            into drpGrp
                                   select new { KindNo = drGrp.Key, FName = drpGrp.Key, NameGrp = string.Join<object>("''", from kind in drpGrp
                                                                                                                        select kind["FUSEORGID"]) };

                    var kindColSelect = new List<Tuple<string, string, string>>();
                    StringBuilder sbLoss = new StringBuilder();
                    int i = 0;
                    int j = 0;
                    foreach (var kindGrp in kindGrps)
                    {
                        foreach (var kind in kindGrp)
                        {
                            // Single quotes in the kind number are doubled so that it stays inside
                            // the SQL literal.
                            string kindNo = (kind.KindNo ?? string.Empty).Replace("'", "''");
                            kindColSelect.Add(new Tuple<string, string, string>(string.Format("{0}", kind.FName), string.Format("FKind{0}", i), string.Format("FKindDisc{0}", i)));
                            // The shop IDs sharing this kind number and name are joined with two
                            // quotes, which the SQL literal reads as one quote. The literal adds a
                            // quote at each end of the list, and QUOTENAME wraps the bill's shop
                            // ID in quotes. For example,
                            // shops 100 and 200 give the list '100'200', and shop 100 gives
                            // '100', which CHARINDEX finds inside it. Lines with Qty 0 are left
                            // out. The amount is net of scheme deductions.
                            sbLoss.AppendFormat(",sum(case when (KindNo='{1}' and CHARINDEX(QUOTENAME(bf.fshopid,''''),'''{2}''')>0 and Qty<>0) then TotalAmt-FSchemeDeductedAmt else 0 end) FKind{0}", i++, kindNo, kind.NameGrp);
                            // j advances together with i, so a kind's discount column always
                            // carries the same index as its amount column.
                            sbLoss.AppendFormat(",sum(case when (KindNo='{1}' and CHARINDEX(QUOTENAME(bf.fshopid,''''),'''{2}''')>0 and Qty<>0) then FFoodDiscAmt+isnull(bff.FFEELDISCAMT,0) else 0 end) FKindDisc{0}", j++, kindNo, kind.NameGrp);
                        }
                    }
                    // The pair is cached here. When no kinds are found, Item2 is empty and only
                    // the fixed totals are selected.
                    crossKindInfo = new Tuple<List<Tuple<string, string, string>>, string>(kindColSelect, sbLoss.ToString());
                }

                return crossKindInfo;
            }
        }
    }
}

/*
 * Shared base for dish detail reports on cancelled or free dishes. Getfilter keeps the filter
 * parameters in g_filter, and CAUSEFORMAT later reads the date range from them, so Getfilter must
 * run first. The query pairs each ordered dish line with the lines that cancel or give it away. It
 * limits results to bills in one given state that are not revoked. It adds shop, staff, floor,
 * room, kind, department and reason names in the user's language. The cause type only chooses
 * which quantity must be positive.
 */
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.ServiceHelper;
using System;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using IxbeNo.DE.Core.Report;
using IxbeNo.DE.Core;
using Kingdee.BOS.Core.Report;

namespace IxbeNo.DE.App.Dining.Report.FoodCause
{
    public abstract class FoodRpt_New : IxbeNo.DE.Core.Report.SimpleRptBase
    {
        /// <summary>
        /// Null until Getfilter runs; CAUSEFORMAT dereferences it without a check.
        /// </summary>
        protected IRptParams g_filter;
        protected virtual CauseType_New CauseType { get; set; }
        public override void Initialize()
        {
            base.Initialize();
            // Set after base.Initialize, so these values replace any the base assigned.
            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.SimpleAllCols = true;
        }
        public string FGOrder { get { return "FOrgID"; } }
        protected override void Getfilter(IRptParams filter)
        {
            g_filter = filter;
        }
        /// <summary>
        /// 构建退菜或赠送菜品明细的查询SQL
        /// </summary>
        /// <param name="type">退菜或赠送</param>
        /// <returns></returns>
        protected string CAUSEFORMAT(CauseType_New type)
        {
            // Start and end dates come from the custom filter; a value that cannot convert to a
            // date makes Convert.ToDateTime throw before any SQL is built.
            DynamicObject filterObj = g_filter.FilterParameter.CustomFilter;//过滤字段
            /*计算限制日期*/
            DateTime Fbegin = Convert.ToDateTime(this.GetDataByKey(filterObj, "FBeginDate"));
            // Only the date part is passed on, as yyyy-MM-dd text.
            String FBeginMonth = Fbegin.ToString("yyyy-MM-dd"); ;
            DateTime FEnd = Convert.ToDateTime(this.GetDataByKey(filterObj, "FEndDate"));
            String FEndMonth = FEnd.ToString("yyyy-MM-dd");
            // GetSplitTableSQL turns each POS table name and the date range into the table source
            // used in the query. The food, bill and bill-state results fill placeholders {0}, {1}
            // and {2}.
            String TMPBILLNAME = this.GetSplitTableSQL(this.Context, "POS_Bill", FBeginMonth, FEndMonth);
            String TMPSTATENAME = this.GetSplitTableSQL(this.Context, "POS_BillState", FBeginMonth, FEndMonth);
            String TMPFILENAME = this.GetSplitTableSQL(this.Context, "POS_BillBalance", FBeginMonth, FEndMonth);
            String TMPFOODNAME = this.GetSplitTableSQL(this.Context, "POS_BillFood", FBeginMonth, FEndMonth);
            // The inner BF select joins the food table to itself. PB is ordered lines with QTY
            // above zero, and PC is lines whose FREECANCID points at a PB ORDERID in the same
            // shop. Cancel and free columns both come from that one PC row. Users are joined three
            // times: ordering, cancelling and giving staff. FPRICE divides by QTY, which the inner
            // WHERE keeps above zero. FBILLNO pads STREAMID to five digits: 42 gives 00042, while
            // 123456 keeps its last five, 23456.
            StringBuilder sb = new StringBuilder();
            // {3} puts PC.CANCELQTY>0 or PC.FREEQTY>0 into the self-join, and {5} repeats the
            // choice on BF in the outer WHERE. Any type other than Cancel takes the free branch.
            // {4} is the user's locale id, so each name lookup returns text in that language, or
            // NULL where none exists. Name lookups are left joins, so a missing match blanks the
            // name but keeps the row.
            sb.AppendFormat(@"
            SELECT  ORG.FORGID,
		            ORG.FORGNO,
		            ORG.FORGNAME,
	                BF.BillID FBillID,
		            BF.FOODNO FFOODNO,
		            BF.FOODNAME FFOODNAME,
		            KIND.FKINDNO,
		            KIND.FKINDNAME,
		            DEPT.FDEPTNO,
		            DEPT.FDEPTNAME,
		            PB.SHOPDAY FSHOPDAY,
		            RIGHT('00000'+CAST(BS.STREAMID AS VARCHAR),5) AS FBILLNO,
		            FLR.FFLOORNO,
                    FLR.FFLOORNAME,
                    ROOM.FROOMNO,	
                    ROOM.FROOMNAME,	
                    (BF.TOTALAMT/BF.QTY) AS  FPRICE,	
                    US.FUSERNO AS FORDERENO,
                    US.FUSERNAME AS FORDERENAME,
                    BF.ORDERTIME AS FORDERTIME,
                    ABS(BF.QTY) AS FORDERQTY,
                    ABS(BF.TOTALAMT) AS FORDERAMT,
                    CASE WHEN BF.FCAUSEQTY>0 THEN UC.FUSERNO ELSE NULL END AS FCAUSEENO,
		            CASE WHEN BF.FCAUSEQTY>0 THEN UC.FUSERNAME ELSE NULL END AS FCAUSEENAME,
		            CASE WHEN BF.FCAUSEQTY>0 THEN BF.FCAUSETIME ELSE NULL END AS FCAUSETIME ,
		            CASE WHEN BF.FCAUSEQTY>0 THEN BF.FCAUSETIME-BF.ORDERTIME ELSE NULL END AS FORDERCAUSEDIFFTIME ,
		            CASE WHEN BF.FCAUSEQTY>0 THEN CC.FCAUSENAME ELSE NULL END AS  FCAUSENAME,	
		            CASE WHEN BF.FCAUSEQTY>0 THEN ABS(ISNULL(BF.FCAUSEQTY,0)) ELSE 0 END AS FCAUSEQTY,
		            CASE WHEN BF.FCAUSEQTY>0 THEN ABS(ISNULL(BF.FCAUSEAMT,0)) ELSE 0 END AS FCAUSEAMT, 
		            CASE WHEN BF.FFREEQTY>0 THEN UF.FUSERNO ELSE NULL END AS FFREEENO,
		            CASE WHEN BF.FFREEQTY>0 THEN UF.FUSERNAME ELSE NULL END AS FFREEENAME,
		            CASE WHEN BF.FFREEQTY>0 THEN BF.FFREETIME ELSE NULL END AS FFREETIME ,
		            CASE WHEN BF.FFREEQTY>0 THEN BF.FFREETIME-BF.ORDERTIME ELSE NULL END AS FORDERFREEDIFFTIME ,
		            CASE WHEN BF.FFREEQTY>0 THEN CF.FCAUSENAME ELSE NULL END AS  FFREENAME,	
		            CASE WHEN BF.FFREEQTY>0 THEN ABS(ISNULL(BF.FFREEQTY,0)) ELSE 0 END AS FFREEQTY,
		            CASE WHEN BF.FFREEQTY>0 THEN ABS(ISNULL(BF.FFREEAMT,0)) ELSE 0 END AS FFREEAMT,
		            2 FDECIMAL
            FROM (SELECT PB.FSHOPID,PB.BILLID,PB.ORDEREMPID,PB.QTY,PB.TOTALAMT,PB.ORDERTIME,PB.FOODID,PB.FOODNO,PB.FOODNAME,PB.KINDNO,
		            PC.CANCELQTY FCAUSEQTY,PC.TOTALAMT FCAUSEAMT,PC.ORDEREMPID FCAUSEENO,PC.CANCELTIME FCAUSETIME,PC.CAUSEID CAUSEID,
		           -- PF.FREEQTY FFREEQTY,PF.TOTALAMT FFREEAMT,PF.ORDEREMPID FFREEENO,PF.FREETIME FFREETIME,PF.CAUSEID FREEID
                    PC.FREEQTY FFREEQTY,PC.TOTALAMT FFREEAMT,PC.ORDEREMPID FFREEENO,PC.FREETIME FFREETIME,PC.CAUSEID FREEID
		            FROM {0} PB
		            inner JOIN {0} PC 
		            --ON PB.ORDERID = PC.FREECANCID AND PC.CANCELQTY>0 AND PB.FSHOPID=PC.FSHOPID 
                    ON PB.ORDERID = PC.FREECANCID  AND PB.FSHOPID=PC.FSHOPID AND {3} 
		           -- LEFT JOIN POS_BILLFOOD PF 
		           -- ON PB.ORDERID = PF.FREECANCID AND PF.FREEQTY>0 AND PB.FSHOPID =PF.FSHOPID 
		            WHERE PB.QTY>0) BF
            INNER JOIN {1} PB 
            ON BF.FSHOPID=PB.FSHOPID 
            AND BF.BILLID = PB.BILLID
            INNER JOIN {2} BS 
            ON PB.FSHOPID=BS.FSHOPID AND PB.BILLID=BS.BILLID AND PB.BILLSTATEID=BS.BILLSTATEID AND BS.BILLSTATE=49
            LEFT JOIN (SELECT U.FUSERID,U.FNUMBER FUSERNO,U.FNAME FUSERNAME,UO.FORGID FUSEORGID 
	                    FROM T_SEC_USER U 
	                    LEFT JOIN T_SEC_USERORG UO 
	                    ON U.FUSERID = UO.FUSERID) US 
            ON BF.FSHOPID = US.FUSEORGID 
            AND  BF.ORDEREMPID = US.FUSERID
            LEFT JOIN (SELECT U.FUSERID,U.FNUMBER FUSERNO,U.FNAME FUSERNAME,UO.FORGID FUSEORGID 
	                    FROM T_SEC_USER U 
	                    LEFT JOIN T_SEC_USERORG UO 
	                    ON U.FUSERID = UO.FUSERID) UC
            ON BF.FSHOPID = UC.FUSEORGID 
            AND BF.FCAUSEENO = UC.FUSERID
            LEFT JOIN (SELECT U.FUSERID,U.FNUMBER FUSERNO,U.FNAME FUSERNAME,UO.FORGID FUSEORGID 
	                    FROM T_SEC_USER U 
	                    LEFT JOIN T_SEC_USERORG UO 
	                    ON U.FUSERID = UO.FUSERID) UF
            ON BF.FSHOPID = UF.FUSEORGID 
            AND BF.FFREEENO = UF.FUSERID
            LEFT JOIN (SELECT ORG.FORGID,ORG.FNUMBER FORGNO,ORGL.FNAME FORGNAME 
			            FROM T_ORG_ORGANIZATIONS ORG 
			            LEFT JOIN T_ORG_ORGANIZATIONS_L ORGL 
			            ON ORG.FORGID=ORGL.FORGID 
			            AND ORGL.FLOCALEID={4}) ORG
            ON BF.FSHOPID = ORG.FORGID
            LEFT JOIN (SELECT C.FID,FUSEORGID,C.FNUMBER FCAUSENO,CL.FNAME FCAUSENAME 
	                    FROM POS_CAUSE C 
	                    LEFT JOIN POS_CAUSE_L CL 
	                    ON C.FID=CL.FID 
	                    AND CL.FLOCALEID={4}) CC 
            ON  BF.FSHOPID = CC.FUSEORGID 
            AND  BF.CAUSEID = CC.FCAUSENO
            LEFT JOIN (SELECT C.FID,FUSEORGID,C.FNUMBER FCAUSENO,CL.FNAME FCAUSENAME 
	                    FROM POS_CAUSE C 
	                    LEFT JOIN POS_CAUSE_L CL 
	                    ON C.FID=CL.FID 
	                    AND CL.FLOCALEID={4}) CF 
            ON  BF.FSHOPID = CF.FUSEORGID 
            AND  BF.FREEID = CF.FCAUSENO
            LEFT JOIN (SELECT R.FNUMBER FROOMNO,RL.FNAME FROOMNAME,R.FUSEORGID,R.FLOORNO 
	                    FROM POS_ROOMS R 
	                    LEFT JOIN POS_ROOMS_L RL 
	                    ON R.FID=RL.FID 
	                    AND RL.FLOCALEID={4}) ROOM 
            ON ROOM.FUSEORGID=PB.FSHOPID 
            AND  ROOM.FROOMNO = PB.ROOMNO
            LEFT JOIN (SELECT F.FUSEORGID,F.FNUMBER FFLOORNO,FL.FNAME FFLOORNAME 
	                    FROM POS_FLOOR F 
	                    LEFT JOIN POS_FLOOR_L FL 
	                    ON F.FID=FL.FID 
	                    AND FL.FLOCALEID={4}) FLR 
            ON FLR.FUSEORGID = BF.FSHOPID 
            AND FLR.FFLOORNO = ROOM.FLOORNO
            LEFT JOIN (SELECT K.FUSEORGID,K.FNUMBER FKINDNO,KL.FNAME FKINDNAME,K.DEPTID FDEPTID 
	                    FROM POS_FOODKIND K 
	                    LEFT JOIN POS_FOODKIND_L KL 
	                    ON K.FID=KL.FID 
	                    AND KL.FLOCALEID={4}) KIND 
            ON KIND.FUSEORGID = BF.FSHOPID 
            AND KIND.FKINDNO = BF.KINDNO
            LEFT JOIN (SELECT D.FDEPTID,D.FUSEORGID,D.FNUMBER FDEPTNO,DL.FNAME FDEPTNAME 
	                    FROM T_BD_DEPARTMENT D 
	                    LEFT JOIN T_BD_DEPARTMENT_L DL 
	                    ON D.FDEPTID = DL.FDEPTID 
	                    AND DL.FLOCALEID={4}) DEPT 
            ON DEPT.FUSEORGID = BF.FSHOPID 
            AND DEPT.FDEPTID = KIND.FDEPTID
            WHERE (PB.ISREVOKED = 0) AND (PB.CASHEMPID > 0) AND {5}"
             , TMPFOODNAME, TMPBILLNAME, TMPSTATENAME
             , type == CauseType_New.Cancel ? "PC.CANCELQTY>0" : "PC.FREEQTY>0"
             , Context.UserLocale.LCID
             , type == CauseType_New.Cancel ? "(BF.FCAUSEQTY > 0)" : "(BF.FFREEQTY > 0)"
            );

            // Returns only the query text; running it is left to the caller.
            return sb.ToString();
        }
    }
}

/*
 * Abstract base for the food-cause reports. Initialize turns on group summaries and all-column
 * display, and CAUSEFORMAT builds the SQL text for cancelled or free food lines. The query pairs
 * each ordered food line with the lines that point back to it through FREECANCID. It keeps only
 * unrevoked, cashed bills whose state row has BILLSTATE 49, and joins names for users,
 * organization, causes, room, floor, kind and department. The returned text still holds {0} for an
 * extra WHERE condition and {1} for the locale id of the name tables, so it must be formatted
 * before it runs.
 */
using IxbeNo.DE.Core.Report;
namespace IxbeNo.DE.App.Dining.Report.FoodCause
{
    public abstract class FoodRpt : SimpleRptBase
    {
        /// <summary>
        /// Virtual so a derived report can set its cause kind; CAUSEFORMAT takes its type as an
        /// argument rather than reading this property.
        /// </summary>
        protected virtual CauseType CauseType { get; set; }

        public override void Initialize()
        {
            // The base setup runs first, so these two properties are applied on top of its
            // defaults rather than being reset by it.
            base.Initialize();
            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.SimpleAllCols = true;
        }


        public string FGOrder
        {
            get
            {
                // Always the organization id column name.
                return "FOrgID";
            }
        }

        protected string CAUSEFORMAT(CauseType type)
        {
            // strFormat stops partway through the ON clause of the PC self-join, ending in AND, so
            // the cause condition chosen below completes that join. Bill stream 42 prints as
            // '00042' (RIGHT 5 of '00000'+'42'). A line totalling 30 for quantity 2 gets FPRICE
            // 15, and the divisor cannot be zero because the inner query keeps only PB.QTY>0.
            // Cause columns are filled only when the cancel quantity is above zero, and free
            // columns only when the free quantity is; otherwise they are NULL or 0.
            string strFormat = @"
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
		            FROM POS_BILLFOOD PB
		            inner JOIN POS_BILLFOOD PC 
		            --ON PB.ORDERID = PC.FREECANCID AND PC.CANCELQTY>0 AND PB.FSHOPID=PC.FSHOPID 
                    ON PB.ORDERID = PC.FREECANCID  AND PB.FSHOPID=PC.FSHOPID AND ";
            // The tail closes the inner query and keeps bills whose current state row has
            // BILLSTATE 49. Users are resolved with left joins, so a missing user gives NULL
            // names. Causes, kinds, departments and the floor are matched within the bill's shop,
            // and the room within the bill's shop, through FUSEORGID. The text ends at AND {0}, so
            // a condition must be supplied for the SQL to be complete, and {1} selects the
            // language of every name table.
            string strFormatTail = @"  
		           -- LEFT JOIN POS_BILLFOOD PF 
		           -- ON PB.ORDERID = PF.FREECANCID AND PF.FREEQTY>0 AND PB.FSHOPID =PF.FSHOPID 
		            WHERE PB.QTY>0) BF
            INNER JOIN POS_BILL PB 
            ON BF.FSHOPID=PB.FSHOPID 
            AND BF.BILLID = PB.BILLID
            INNER JOIN POS_BILLSTATE BS 
            ON PB.FSHOPID=BS.FSHOPID AND PB.BILLID=BS.BILLID AND PB.BILLSTATEID=BS.BILLSTATEID AND BS.BILLSTATE=49
            LEFT JOIN (SELECT U.FUSERID,U.FNUMBER FUSERNO,U.FNAME FUSERNAME FROM T_SEC_USER U) US
            --LEFT JOIN (SELECT U.FUSERID,U.FNUMBER FUSERNO,U.FNAME FUSERNAME,UO.FORGID FUSEORGID 
	        --            FROM T_SEC_USER U 
	        --            LEFT JOIN T_SEC_USERORG UO 
	        --            ON U.FUSERID = UO.FUSERID) US 
            --ON BF.FSHOPID = US.FUSEORGID 
            --AND  BF.ORDEREMPID = US.FUSERID
            ON BF.ORDEREMPID = US.FUSERID
            LEFT JOIN (SELECT U.FUSERID,U.FNUMBER FUSERNO,U.FNAME FUSERNAME FROM T_SEC_USER U) UC
            --LEFT JOIN (SELECT U.FUSERID,U.FNUMBER FUSERNO,U.FNAME FUSERNAME,UO.FORGID FUSEORGID 
	        --            FROM T_SEC_USER U 
	        --            LEFT JOIN T_SEC_USERORG UO 
	        --            ON U.FUSERID = UO.FUSERID) UC
            --ON BF.FSHOPID = UC.FUSEORGID 
            --AND BF.FCAUSEENO = UC.FUSERID
            ON BF.FCAUSEENO = UC.FUSERID
            LEFT JOIN (SELECT U.FUSERID,U.FNUMBER FUSERNO,U.FNAME FUSERNAME FROM T_SEC_USER U) UF
            --LEFT JOIN (SELECT U.FUSERID,U.FNUMBER FUSERNO,U.FNAME FUSERNAME,UO.FORGID FUSEORGID 
	        --            FROM T_SEC_USER U 
	        --            LEFT JOIN T_SEC_USERORG UO 
	        --            ON U.FUSERID = UO.FUSERID) UF
            --ON BF.FSHOPID = UF.FUSEORGID 
            --AND BF.FFREEENO = UF.FUSERID
            ON BF.FFREEENO = UF.FUSERID
            LEFT JOIN (SELECT ORG.FORGID,ORG.FNUMBER FORGNO,ORGL.FNAME FORGNAME 
			            FROM T_ORG_ORGANIZATIONS ORG 
			            LEFT JOIN T_ORG_ORGANIZATIONS_L ORGL 
			            ON ORG.FORGID=ORGL.FORGID 
			            AND ORGL.FLOCALEID={1}) ORG
            ON BF.FSHOPID = ORG.FORGID
            LEFT JOIN (SELECT C.FID,FUSEORGID,C.FNUMBER FCAUSENO,CL.FNAME FCAUSENAME 
	                    FROM POS_CAUSE C 
	                    LEFT JOIN POS_CAUSE_L CL 
	                    ON C.FID=CL.FID 
	                    AND CL.FLOCALEID={1}) CC 
            ON  BF.FSHOPID = CC.FUSEORGID 
            AND  BF.CAUSEID = CC.FCAUSENO
            LEFT JOIN (SELECT C.FID,FUSEORGID,C.FNUMBER FCAUSENO,CL.FNAME FCAUSENAME 
	                    FROM POS_CAUSE C 
	                    LEFT JOIN POS_CAUSE_L CL 
	                    ON C.FID=CL.FID 
	                    AND CL.FLOCALEID={1}) CF 
            ON  BF.FSHOPID = CF.FUSEORGID 
            AND  BF.FREEID = CF.FCAUSENO
            LEFT JOIN (SELECT R.FNUMBER FROOMNO,RL.FNAME FROOMNAME,R.FUSEORGID,R.FLOORNO 
	                    FROM POS_ROOMS R 
	                    LEFT JOIN POS_ROOMS_L RL 
	                    ON R.FID=RL.FID 
	                    AND RL.FLOCALEID={1}) ROOM 
            ON ROOM.FUSEORGID=PB.FSHOPID 
            AND  ROOM.FROOMNO = PB.ROOMNO
            LEFT JOIN (SELECT F.FUSEORGID,F.FNUMBER FFLOORNO,FL.FNAME FFLOORNAME 
	                    FROM POS_FLOOR F 
	                    LEFT JOIN POS_FLOOR_L FL 
	                    ON F.FID=FL.FID 
	                    AND FL.FLOCALEID={1}) FLR 
            ON FLR.FUSEORGID = BF.FSHOPID 
            AND FLR.FFLOORNO = ROOM.FLOORNO
            LEFT JOIN (SELECT K.FUSEORGID,K.FNUMBER FKINDNO,KL.FNAME FKINDNAME,K.DEPTID FDEPTID 
	                    FROM POS_FOODKIND K 
	                    LEFT JOIN POS_FOODKIND_L KL 
	                    ON K.FID=KL.FID 
	                    AND KL.FLOCALEID={1}) KIND 
            ON KIND.FUSEORGID = BF.FSHOPID 
            AND KIND.FKINDNO = BF.KINDNO
            LEFT JOIN (SELECT D.FDEPTID,D.FUSEORGID,D.FNUMBER FDEPTNO,DL.FNAME FDEPTNAME 
	                    FROM T_BD_DEPARTMENT D 
	                    LEFT JOIN T_BD_DEPARTMENT_L DL 
	                    ON D.FDEPTID = DL.FDEPTID 
	                    AND DL.FLOCALEID={1}) DEPT 
            ON DEPT.FUSEORGID = BF.FSHOPID 
            AND DEPT.FDEPTID = KIND.FDEPTID
            WHERE (PB.ISREVOKED = 0) AND (PB.CASHEMPID > 0) AND {0}";

            string filterString;
            // Cancel pairs only lines with a cancel quantity, Free pairs only lines with a free
            // quantity, and any other value takes lines that have either.
            switch (type)
            {
                case CauseType.Cancel:
                    filterString = " PC.CANCELQTY>0 ";
                    break;
                case CauseType.Free:
                    filterString = " PC.FREEQTY>0 ";
                    break;
                default:
                    filterString = " (PC.CANCELQTY>0 or PC.FREEQTY>0) ";
                    break;
            }
            // The pieces are joined with no added spacing, so the filter strings carry their own
            // leading and trailing spaces to keep the SQL tokens apart.
            return strFormat + filterString + strFormatTail;            
        }

    }
}

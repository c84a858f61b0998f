/*
 * Builds the SQL Server query for an agreement arrears balance report. Each row is one agreement
 * with its organization, type and customer, its opening balance at the start date, its charge and
 * payment counts and totals within the range, and its closing balance. The summary hooks inherited
 * from SummaryRptBase are left empty, so GetRptDataSQL is the only part that describes the rows,
 * and it only builds query text without running it. GetDataByKey reads a DynamicObject field as
 * text without throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core.Report;


namespace IxbeNo.DE.App.CRM.Report
{
    /// <summary>
    /// 签单协议欠费余额基础类
    /// </summary>
    [System.ComponentModel.Description("签单协议欠费余额基础类")]
    public class DE_CRM_AgreeBalanceComm : SummaryRptBase
    {        
        /// <summary>
        /// 列名映射规则
        /// </summary>
        /// <param name="tableName">原始表格列名数组</param>
        /// <returns>转换后的列名数组</returns>
        public override List<string> SummaryBasisMap(string tableName)
        {
            // No column mapping is provided; callers get null, not an empty list.
            return null;
        }
        /// <summary>
        /// 汇总规则
        /// </summary>
        public override KeyValuePair<string, string>[] SummaryRules
        {
            get
            {
                // No summary rules; the property yields null, not an empty array.
                return null;
            }
        }

        /// <summary>
        /// 视图表名
        /// </summary>
        protected override string ViewTable
        {
            // The view name is empty, so this class names no view, and its rows are described only
            // by the query in GetRptDataSQL.
            get { return ""; }
        }
        
        #region 取数方法
        /// <summary>
        /// 取数
        /// </summary>
        /// <param name="dateBegin"></param>
        /// <param name="dateEnd"></param>
        /// <param name="cultrueLocale"></param>
        /// <returns></returns>
        protected string GetRptDataSQL(DateTime dateBegin, DateTime dateEnd, int cultrueLocale)
        {
            // Placeholders are filled at the end by string.Format: {0} is the range start, {1} the
            // exclusive range end, and {2} the locale ID that picks the localized name rows. Any
            // literal brace added to this SQL must be doubled or the format call throws.
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("  SELECT ");
            sql.AppendLine("      TCA.FUSEORGID AS FOrgId,                    --协议组织ID");
            sql.AppendLine("      TORGL.FNAME AS FAgreeOrgName,                    --协议组织名称");
            sql.AppendLine("      TCA.FID AS FAgree,                         --协议ID ");
            sql.AppendLine("      TCA.FNUMBER AS FAgreeID,                         --协议编码 ");
            sql.AppendLine("      TCAL.FNAME AS FAgreeName,                       --协议名称");
            sql.AppendLine("      TBA.FNUMBER AS FAgreeTypeID,                     --协议类型ID");
            sql.AppendLine("      TBALA.FDATAVALUE AS FAgreeTypeName,                   --协议类型");
            sql.AppendLine("      TCA.FGuestID,                         --客户id");
            sql.AppendLine("      TCG.FNUMBER AS FGuestNo,                         --客户编码");
            sql.AppendLine("      TCGL.FNAME AS FGuestName,                       --客户名称 ");
            sql.AppendLine("      --'' AS FOnAccountOrgID,                    --挂账组织ID");
            sql.AppendLine("      --'' AS FOnAccountOrgName,                    --挂账组织名称");
            sql.AppendLine(" ");
            // ISNULL turns a missing joined row into 0, so an agreement with no history or no
            // activity in the range still appears with zero amounts.
            sql.AppendLine("      ISNULL(FBEGIN.FBALANCE,0) AS FBeginBalanceAmt,                  --期初余额");
            sql.AppendLine("      ISNULL(CREDITBILL.FBILLCOUNT,0) AS FAOnAccountCnt,                      --挂账笔数");
            sql.AppendLine("      ISNULL(CREDITBILL.FCREDITAMOUNT,0) AS FAOnAccountAmt,                   --挂账总额");
            sql.AppendLine("      ISNULL(RECEIVABLENOTE.FBILLCOUNT,0) AS FCReceivedCnt,                      --回款笔数");
            sql.AppendLine("      ISNULL(RECEIVABLENOTE.FSUMRECEIVEDAMT,0) AS FCReceivedAmt,                    --回款总额");
            // Closing balance = opening + charges in range − payments in range; for example 500 +
            // 300 − 200 gives 600.
            sql.AppendLine("      ISNULL(FBEGIN.FBALANCE,0)+ISNULL(CREDITBILL.FCREDITAMOUNT,0)-ISNULL(RECEIVABLENOTE.FSUMRECEIVEDAMT,0) AS FEndBalanceAmt,                   --期末余额");
            sql.AppendLine(" ");
            // Fixed display settings: two decimal places for amounts and quantities, and every row
            // from this query gets order 0.
            sql.AppendLine("      2 AS FAmountDecimal,--金额精度控制字段 ");
            sql.AppendLine("      2 AS FQtyDecimal, --数量精度控制字段");
            sql.AppendLine("      0 AS FORDER, --排序");
            sql.AppendLine("      0 AS FSUMSORT --0：明细行，100:小计 101：合计，");
            // Every agreement is a row source and all other tables are left-joined, so agreements
            // with no customer, type or activity still appear.
            sql.AppendLine(" FROM T_CRM_AGREEMANAGE TCA");
            sql.AppendLine(" LEFT JOIN T_CRM_AGREEMANAGE_L TCAL ON TCA.FID = TCAL.FID AND TCAL.FLOCALEID = {2}");
           
            sql.AppendLine(" --组织");
            sql.AppendLine(" LEFT JOIN T_ORG_Organizations_L TORGL ON TCA.FUSEORGID = TORGL.FORGID AND TORGL.FLOCALEID = {2}");
            

            sql.AppendLine(" --协议类型");
            // The type code and its localized text both come from the assistant data entry that
            // the agreement's FAGREETYPEID points to.
            sql.AppendLine(" LEFT JOIN T_BAS_ASSISTANTDATAENTRY TBA ON TBA.FENTRYID=TCA.FAGREETYPEID");
            sql.AppendLine(" LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L TBALA ON TBALA.FENTRYID = TCA.FAGREETYPEID AND TBALA.FLOCALEID = {2}");

            sql.AppendLine(" --客户(餐饮)");
            sql.AppendLine(" LEFT JOIN T_CRM_GUEST TCG ON TCA.FGuestID = TCG.FID");
            sql.AppendLine(" LEFT JOIN T_CRM_GUEST_L TCGL ON TCG.FID = TCGL.FID AND TCGL.FLOCALEID = {2}");
            sql.AppendLine(" ");
            sql.AppendLine(" --期初余额");
            // The opening balance is computed separately for charges (CREDIT) and payments
            // (RECEIVED). Each is grouped by agreement, so exactly one row per agreement joins
            // back.
            sql.AppendLine(" LEFT JOIN (");
            sql.AppendLine(" 	    SELECT CREDIT.FID,");
            sql.AppendLine("          ISNULL(CREDIT.FBALANCE,0)");
            // When a carry row before the start date has a balance, that balance plus the later
            // charges is used. When there is no such row, or its balance is NULL, the sum of all
            // charges before the start date is used instead. Example: carried 1000, later charges
            // 200, later payments 150 gives 1050; with no carry, charges 900 and payments 400 give
            // 500.
            sql.AppendLine(" 		    + CASE WHEN CREDIT.FBALANCE IS NULL THEN ISNULL(CREDIT.FCREDITAMOUNTA,0) ELSE ISNULL(CREDIT.FCREDITAMOUNT,0) END");
            // Payments follow the same switch, using the carry balance seen by the RECEIVED
            // branch, which is found by the same lookup as the CREDIT branch.
            sql.AppendLine(" 		    - CASE WHEN RECEIVED.FBALANCE IS NULL THEN ISNULL(RECEIVED.FSUMRECEIVEDAMTA,0) ELSE ISNULL(RECEIVED.FSUMRECEIVEDAMT,0) END FBALANCE");
            sql.AppendLine(" 	    FROM (");
            sql.AppendLine(" 		    SELECT TCA.FID,MAX(TAC.FBALANCE) FBALANCE");
            sql.AppendLine(" 			    ,SUM(TCCA.FCREDITAMOUNT) FCREDITAMOUNTA");
            sql.AppendLine(" 			    ,SUM(TCC.FCREDITAMOUNT) FCREDITAMOUNT");
            sql.AppendLine(" 		    FROM T_CRM_AGREEMANAGE TCA");
            // Finds each agreement's latest carry date strictly before the start date; a carry
            // dated on the start date itself is ignored.
            sql.AppendLine(" 		    LEFT JOIN (SELECT TAC.FAGREEMENTID,MAX(TAC.FCARRYDATE)  FCARRYDATE");
            sql.AppendLine(" 					FROM T_CRM_AGREEMENTCARRY TAC");         
            sql.AppendLine(" 					WHERE TAC.FCARRYDATE<'{0}'");
            sql.AppendLine(" 					GROUP BY TAC.FAGREEMENTID) CARRY ");
            sql.AppendLine(" 		    ON TCA.FID=CARRY.FAGREEMENTID");
            // Joins back to the carry row on that date to read its carried balance, and MAX in the
            // grouping keeps one value per agreement.
            sql.AppendLine(" 		    LEFT JOIN T_CRM_AGREEMENTCARRY TAC ");
            sql.AppendLine(" 		    ON CARRY.FAGREEMENTID=TAC.FAGREEMENTID AND CARRY.FCARRYDATE=TAC.FCARRYDATE");
            sql.AppendLine(" 		    LEFT JOIN T_CRM_CREDITBILL TCC");
            // Charges count toward the opening balance only if dated on or after the day following the
            // last carry date and before the range start; they are added on top of that carried
            // balance.
            sql.AppendLine(" 		    ON TCC.FAGREEMENTID=CARRY.FAGREEMENTID AND TCC.FDOCUMENTSTATUS = 'C' AND TCC.FDATE>=CARRY.FCARRYDATE+1 AND TCC.FDATE<'{0}' AND TAC.FBALANCE IS NOT NULL");
            // Credit bills named as the source of a change bill with status 'C' are left out, both
            // here and in the range totals below.
            sql.AppendLine("          AND TCC.FBILLNO NOT IN (SELECT DISTINCT FSOURCEBILLNO FROM T_CRM_CreditBillChangeBill WHERE FDOCUMENTSTATUS='C')");
            sql.AppendLine(" 		    LEFT JOIN T_CRM_CREDITBILL TCCA");
            // TCCA is the no-carry branch: it joins every status 'C' charge before the start date,
            // but only when no carried balance was found.
            sql.AppendLine(" 		    ON TCA.FID=TCCA.FAGREEMENTID AND TCCA.FDOCUMENTSTATUS = 'C' AND TCCA.FDATE<'{0}' AND TAC.FBALANCE IS NULL");
            sql.AppendLine("          AND TCCA.FBILLNO NOT IN (SELECT DISTINCT FSOURCEBILLNO FROM T_CRM_CreditBillChangeBill WHERE FDOCUMENTSTATUS='C')");
            sql.AppendLine(" 		    GROUP BY TCA.FID");
            // Both branches start from all agreements, so the left join on FID pairs every CREDIT
            // row with its RECEIVED row.
            sql.AppendLine(" 		) CREDIT LEFT JOIN (");
            sql.AppendLine(" 		    SELECT TCA.FID,MAX(TAC.FBALANCE) FBALANCE");
            sql.AppendLine(" 			    ,SUM(TCRA.FSUMRECEIVEDAMT) FSUMRECEIVEDAMTA");
            sql.AppendLine(" 			    ,SUM(TCR.FSUMRECEIVEDAMT) FSUMRECEIVEDAMT");
            sql.AppendLine(" 		    FROM T_CRM_AGREEMANAGE TCA");
            sql.AppendLine(" 		    LEFT JOIN (SELECT TAC.FAGREEMENTID,MAX(TAC.FCARRYDATE)  FCARRYDATE");
            sql.AppendLine(" 					FROM T_CRM_AGREEMENTCARRY TAC");            
            sql.AppendLine(" 					WHERE TAC.FCARRYDATE<'{0}'");
            sql.AppendLine(" 					GROUP BY TAC.FAGREEMENTID) CARRY ");
            sql.AppendLine(" 		    ON TCA.FID=CARRY.FAGREEMENTID");
            sql.AppendLine(" 		    LEFT JOIN T_CRM_AGREEMENTCARRY TAC ");
            sql.AppendLine(" 		    ON CARRY.FAGREEMENTID=TAC.FAGREEMENTID AND CARRY.FCARRYDATE=TAC.FCARRYDATE");
            // Payments are read per entry, using the entry's receivable date and received amount,
            // while the status filter uses the header. TCR here is the after-carry window; TCRA
            // below is the no-carry branch.
            sql.AppendLine(" 		    LEFT JOIN (SELECT TCR.FAGREEID,TCR.FDOCUMENTSTATUS,TCRE.FRECEIVABLEDATE FDATE,TCRE.FRECEIVEDAMOUNT FSUMRECEIVEDAMT");
            sql.AppendLine(" 			  FROM T_CRM_RECEIVABLENOTEENTRY TCRE ");
            sql.AppendLine(" 			  INNER JOIN T_CRM_RECEIVABLENOTE TCR ON TCRE.FID=TCR.FID) TCR");
            sql.AppendLine(" 		    ON TCR.FAGREEID=CARRY.FAGREEMENTID AND TCR.FDOCUMENTSTATUS='C' AND TCR.FDATE>=CARRY.FCARRYDATE+1 AND TCR.FDATE<'{0}' AND TAC.FBALANCE IS NOT NULL");
            sql.AppendLine(" 		    LEFT JOIN (SELECT TCR.FAGREEID,TCR.FDOCUMENTSTATUS,TCRE.FRECEIVABLEDATE FDATE,TCRE.FRECEIVEDAMOUNT FSUMRECEIVEDAMT");
            sql.AppendLine(" 			  FROM T_CRM_RECEIVABLENOTEENTRY TCRE ");
            sql.AppendLine(" 			  INNER JOIN T_CRM_RECEIVABLENOTE TCR ON TCRE.FID=TCR.FID) TCRA");
            sql.AppendLine(" 		    ON TCA.FID=TCRA.FAGREEID AND TCRA.FDOCUMENTSTATUS='C' AND TCRA.FDATE<'{0}' AND TAC.FBALANCE IS NULL");
            sql.AppendLine(" 		    GROUP BY TCA.FID");
            sql.AppendLine(" 	    ) RECEIVED ON CREDIT.FID=RECEIVED.FID");
            sql.AppendLine(" ) FBEGIN ON TCA.FID=FBEGIN.FID");
            sql.AppendLine(" ");
            sql.AppendLine(" --挂账账单");
            // Charges in the range are status 'C' credit bills dated from the start date up to,
            // but not including, the end date. The count is of distinct POS bill numbers, so
            // several credit bills for one POS bill count once.
            sql.AppendLine(" LEFT JOIN (SELECT FAGREEMENTID,COUNT(DISTINCT FPOSBILLNO) AS FBILLCOUNT,SUM(FCREDITAMOUNT) AS FCREDITAMOUNT");
            sql.AppendLine(" 			FROM T_CRM_CREDITBILL ");
            sql.AppendLine(" 			WHERE FDOCUMENTSTATUS = 'C' AND FDATE >= '{0}' AND FDATE < '{1}' ");
            sql.AppendLine("          AND FBILLNO NOT IN (SELECT DISTINCT FSOURCEBILLNO FROM T_CRM_CreditBillChangeBill WHERE FDOCUMENTSTATUS='C')");
            sql.AppendLine(" 			GROUP BY FAGREEMENTID) CREDITBILL");
            sql.AppendLine(" ON TCA.FID = CREDITBILL.FAGREEMENTID");
            sql.AppendLine(" ");
            sql.AppendLine(" --回款账单");
            // Payments in the range use the entry receivable date with the same half-open range,
            // and they are counted by distinct FSOURCEBILLNO.
            sql.AppendLine(" LEFT JOIN (SELECT TCR.FAGREEID,COUNT(DISTINCT FSOURCEBILLNO) AS FBILLCOUNT,SUM(TCRE.FRECEIVEDAMOUNT) AS FSUMRECEIVEDAMT ");
            sql.AppendLine("          FROM T_CRM_RECEIVABLENOTEENTRY TCRE");
            sql.AppendLine("          INNER JOIN T_CRM_RECEIVABLENOTE TCR ON TCRE.FID=TCR.FID");
            sql.AppendLine("          WHERE TCR.FDOCUMENTSTATUS = 'C' AND TCRE.FRECEIVABLEDATE >= '{0}' AND TCRE.FRECEIVABLEDATE < '{1}'");
            sql.AppendLine("          GROUP BY TCR.FAGREEID) RECEIVABLENOTE");
            sql.AppendLine(" ON TCA.FID=RECEIVABLENOTE.FAGREEID");

            // The dates are inserted in their default string form, so the SQL text follows the
            // current culture's date format. The end date is exclusive, so a range meant to
            // include its last day must end at the following midnight.
            return string.Format(sql.ToString(), dateBegin, dateEnd, cultrueLocale.ToString());
        }
        #endregion

        /// <summary>
        /// 获得动态对象值
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Returns an empty string, never null, when the object is null, the value is null or
            // whitespace, or reading the key throws.
            string value = string.Empty;
            try
            {
                // Whitespace-only values are treated like missing ones; other values are returned
                // as their ToString text, untrimmed.
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                {
                    value = dy[key].ToString();
                }
            }
            catch
            {
                // Any exception thrown while reading the key ends in the empty string rather than
                // propagating.
                value = string.Empty;
            }
            return value;
        }
    }
}

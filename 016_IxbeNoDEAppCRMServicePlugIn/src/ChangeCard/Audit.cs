/*
 * On audit of card-change bills, records the change in the card journal and moves the member card
 * to its new number, type and name. For each bill it clears the old card's network-control lock,
 * takes a new journal id from a sequence, and builds one script. The script is an INSERT…SELECT
 * that copies the bill and card balances into T_CRM_CARDJOURNALACCOUNT, followed by updates to
 * T_CRM_GUESTCARD and its localized name row. All scripts run in one batch after the loop, and
 * OnPreparePropertys loads the fields these steps read.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;

using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.App.CRM.ServicePlugIn.Validators;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;


namespace IxbeNo.DE.App.CRM.ServicePlugIn.ChangeCard
{
    /// <summary>
    /// 换卡审核时操作插件
    /// </summary>
    [Description("换卡审核时操作插件")]
    public class Audit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// Id of the network-control entry for the member form; DeleteNetworkCtrl removes records
        /// that have this id and the card's id.
        /// </summary>
        string netCtrlCode = "44dde5a4-9555-4063-a294-52b87ee1f0e5";//网络锁（会员表）

        /// <summary>
        /// 换卡审核时，记录交易记录账
        /// </summary>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            List<String> sqlList = new List<string>();
            // Reassigned for each bill, so each script holds only that bill's statements.
            StringBuilder sbSQL = null;
            e.DataEntitys.ToList().ForEach(h =>
            {
                sbSQL = new StringBuilder();
                // One sequence value per bill becomes the FID of that bill's journal row.
                long JournalID = new SequenceReader(this.Context).GetSequence<long>("CRM_CARDJOURNALACCOUNT", 1).ToArray()[0];
                int Fid = Convert.ToInt32(h["Id"]);
                // GuestCardId is a reference object; its Id is the key of the old card row, used
                // for the lock delete and both updates.
                int cardId = Convert.ToInt32((h["GuestCardId"] as DynamicObject)["Id"]);

                //删除会员表单网络锁
                DeleteNetworkCtrl(cardId, netCtrlCode);
                string newCardID = (h["NewGuestCardId"]).ToString();
                string newCardName = (h["NewSerialNo"]).ToString();
                string newCardType = Convert.ToString(h["CardTypeId_Id"]);
                string costWay = (h["CostWay"]).ToString();
                decimal amount = new decimal(0);
                // Only CostWay "1" deducts the bill amount; otherwise the amount stays 0 and the
                // subtractions below leave balances unchanged. With CostWay "1" and Amount 50, a
                // principal of 200 is journaled as 150 and the card row is set to 150.
                if (costWay == "1") { amount = Convert.ToDecimal(h["Amount"]); }
                sbSQL.AppendLine("INSERT INTO T_CRM_CARDJOURNALACCOUNT( ");
                sbSQL.AppendLine("FID,FGUESTID,FBILLTYPEID,FBILLNO,FDOCUMENTSTATUS,FORGID,FDATE,FNOTE,FBUSINESSSTATUS,FUSERID, ");
                sbSQL.AppendLine("FGUESTCARDID,FREALFILLINGAMOUNT,FSTOREAMOUNT,FPRESENTRATE,FPOINTRATE,FRECEIPTID,FRECEIPTAMOUNT, ");
                sbSQL.AppendLine("FFINDREDEEMAMOUNT,FRECEIPTTIME,FPRESENTAMOUNT,FPOINTDECIMAL,FDEDUCTIONDECIMAL,FWORKSPACEID, ");
                sbSQL.AppendLine("FRECEIPTUSERID,FDIRECTIONID,FRELATEDAMOUNT,FRECEIPTBILLAMOUNT,FCREATORID,FCREATEDATE,FMODIFIERID, ");
                sbSQL.AppendLine("FMODIFYDATE,FAPPROVERID,FAPPROVEDATE,FCONSUMEAMOUNT,FPRESENTCONSUMEAMOUNT,FOPTYPE, ");
                sbSQL.AppendLine("FRELCONSUMEAMOUNT,FSETTLECURRID,FEXCHANGETYPEID,FPRINCIPALBALANCE,FPRESENTBALANCE,FMODUPRINCIPALAMT, ");
                sbSQL.AppendLine("FCURRENTBALANCE,FCOUPONAMOUNT,FTOTALSCORE,FACCUMULATIVETOTALSCORE, ");
                sbSQL.AppendLine("FUSABLETOTALSCORE,FREFUNDAMOUNT,FACTUALREFUNDAMOUNT, ");
                sbSQL.AppendLine("FPROCEDUREFEEAMOUNT,FLASTCURRENTBALANCE,FLASTPRINCIPALBALANCE,FLASTPRESENTBALANCE, ");
                sbSQL.AppendLine("FLASTACCUMULATIVETOTALSCORE,FLASTTOTALSCORE,FLASTUSABLETOTALSCORE,FCARDNUMBER,FSERIALNO ");
                sbSQL.AppendLine(") ");
                sbSQL.AppendLine("SELECT  ");
                // JournalID is written into the SQL text directly as the new row's key.
                sbSQL.AppendLine(string.Format("{0} AS FID, TCC.FGUESTID, TCC.FBILLTYPEID, TCC.FBILLNO, TCC.FDOCUMENTSTATUS, TCC.FORGID, ", JournalID));
                sbSQL.AppendLine("NOW() AS FDATE, TCC.FNOTE, '' AS FBUSINESSSTATUS, TCC.FUSERID, ");
                sbSQL.AppendLine("TCC.FGUESTCARDID, 0 AS FREALFILLINGAMOUNT, 0 AS FSTOREAMOUNT, 0 AS FPRESENTRATE, ");
                sbSQL.AppendLine("0 AS FPOINTRATE, 0 AS FRECEIPTID, 0 AS FRECEIPTAMOUNT, ");
                sbSQL.AppendLine("0 AS FFINDREDEEMAMOUNT, NOW() AS FRECEIPTTIME, 0 AS FPRESENTAMOUNT, ");
                sbSQL.AppendLine("0 AS FPOINTDECIMAL, 0 AS FDEDUCTIONDECIMAL, 0 AS FWORKSPACEID, ");
                sbSQL.AppendLine("0 AS FRECEIPTUSERID, 0 AS FDIRECTIONID, 0 AS FRELATEDAMOUNT, 0 AS FRECEIPTBILLAMOUNT, ");
                sbSQL.AppendLine("TCC.FCREATORID, TCC.FCREATEDATE, TCC.FMODIFIERID, TCC.FMODIFYDATE, TCC.FAPPROVERID, TCC.FAPPROVEDATE, ");
                // The journal row gets operation type 'F', with consume amounts set to zero.
                sbSQL.AppendLine("0 AS FCONSUMEAMOUNT, 0 AS FPRESENTCONSUMEAMOUNT, 'F' AS FOPTYPE, 0 AS FRELCONSUMEAMOUNT, ");
                // FMODUPRINCIPALAMT holds the negated amount, for example -50, while the present
                // balance is copied unchanged.
                sbSQL.AppendLine(string.Format("TGC.FSETTLECURRID, TGC.FEXCHANGETYPEID, TGC.FPRINCIPALBALANCE-{0} AS FPRINCIPALBALANCE, TGC.FPRESENTBALANCE,-{0} AS FMODUPRINCIPALAMT, ", amount));
                sbSQL.AppendLine(string.Format("TGC.FCURRENTBALANCE-{0} AS FCURRENTBALANCE, 0 AS FCOUPONAMOUNT, TGC.FTOTALSCORE, TGC.FACCUMULATIVETOTALSCORE, ", amount));
                sbSQL.AppendLine("TGC.FUSABLETOTALSCORE, 0 AS FREFUNDAMOUNT, 0 AS FACTUALREFUNDAMOUNT, 0 AS FPROCEDUREFEEAMOUNT, ");
                // The FLAST columns keep the card's balances and scores from before the change.
                // They read the values before deduction because the INSERT comes before the card
                // UPDATE in the same script.
                sbSQL.AppendLine("TGC.FCURRENTBALANCE AS FLASTCURRENTBALANCE, TGC.FPRINCIPALBALANCE AS FLASTPRINCIPALBALANCE, ");
                sbSQL.AppendLine("TGC.FPRESENTBALANCE AS FLASTPRESENTBALANCE, TGC.FACCUMULATIVETOTALSCORE AS FLASTACCUMULATIVETOTALSCORE, ");
                sbSQL.AppendLine("TGC.FTOTALSCORE AS FLASTTOTALSCORE, TGC.FUSABLETOTALSCORE AS FLASTUSABLETOTALSCORE, ");
                // Joins the old and new card ids, and the old and new serial numbers, with an
                // arrow: an old A1 and a new B2 give "A1-->B2".
                sbSQL.AppendLine("FOLDGUESTCARDID||'-->'||FNEWGUESTCARDID AS FCARDNUMBER, ");
                sbSQL.AppendLine("FOLDSERIALNO||'-->'||FNEWSERIALNO AS FSERIALNO ");
                sbSQL.AppendLine("FROM T_CRM_CHANGECARD TCC ");
                // Because of the left join, the change bill row is still copied when no card row
                // matches, and the card columns are then null.
                sbSQL.AppendLine("LEFT JOIN T_CRM_GuestCard TGC ON TCC.FGUESTCARDID = TGC.FID ");
                sbSQL.AppendLine(string.Format("WHERE TCC.FID = {0} ", Fid));
                // Sets the new number and card type and deducts the amount from the principal and
                // current balance. Quotes in the text values are doubled so they stay inside the
                // SQL literals.
                sbSQL.AppendLine(string.Format("UPDATE T_CRM_GUESTCARD SET FNUMBER='{0}', FPRINCIPALBALANCE=FPRINCIPALBALANCE-{3},FCURRENTBALANCE=FCURRENTBALANCE-{3},FCARDTYPEID='{1}'  WHERE FID={2}", newCardID.Replace("'", "''"), newCardType.Replace("'", "''"), cardId, amount));
                // Renames only the name row for the current user's locale id.
                sbSQL.AppendLine(string.Format("UPDATE T_CRM_GUESTCARD_L SET FNAME = '{0}' WHERE FID={1} AND FLOCALEID = {2}", newCardName.Replace("'", "''"), cardId, this.Context.UserLocale.LCID.ToString()));
                sqlList.Add(sbSQL.ToString());
            });
            // The batch size equals the number of scripts, one per audited bill.
            DBUtils.ExecuteBatch(this.Context, sqlList, sqlList.Count);

        }

        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);
            e.FieldKeys.Add("FGuestCardId");
            e.FieldKeys.Add("FNewGuestCardId");
            e.FieldKeys.Add("FNewSerialNo");
            e.FieldKeys.Add("FCardTypeId");
            e.FieldKeys.Add("FCostWay");
            e.FieldKeys.Add("FAmount");
        }

        /// <summary>
        /// Inserts one row into Z_CRM_CARDJOURNALACCOUNT through sp_executesql and returns its
        /// identity value, read back from the table variable; 0 is passed as the default result.
        /// </summary>
        private int GetFid()
        {
            StringBuilder sbsql = new StringBuilder();
            sbsql.AppendLine("exec sp_executesql N'  ");
            sbsql.AppendLine("SET FMTONLY OFF; SET NO_BROWSETABLE ON;  ");
            sbsql.AppendLine("	DECLARE @icount INT ");
            sbsql.AppendLine("    SET NOCOUNT ON ");
            sbsql.AppendLine("    SET @icount=0 ");
            sbsql.AppendLine("    DECLARE @OutIdTable TABLE (Id INT) ");
            sbsql.AppendLine("    DECLARE @lastValue INT ");
            // The loop runs @count times; @count is passed as 1, so it produces exactly one id.
            sbsql.AppendLine("    WHILE @icount<@count ");
            sbsql.AppendLine("    BEGIN ");
            sbsql.AppendLine("        INSERT INTO Z_CRM_CARDJOURNALACCOUNT ");
            sbsql.AppendLine("                ( Column1 ) ");
            sbsql.AppendLine("        VALUES  ( 0 ); ");
            sbsql.AppendLine("        INSERT INTO @OutIdTable ");
            sbsql.AppendLine("                ( Id ) ");
            sbsql.AppendLine("        VALUES  (SCOPE_IDENTITY()); ");
            sbsql.AppendLine("        SET @icount=@icount + 1 ");
            sbsql.AppendLine("    END ");
            sbsql.AppendLine("    SELECT id FROM @OutIdTable ");
            sbsql.AppendLine("',N'@count int',@count=1 ");
            return DBUtils.ExecuteScalar<int>(Context, sbsql.ToString(), 0);

        }

        /// <summary>
        /// Deletes the lock records matching the control id and card id. Any exception is caught
        /// and reported as false; otherwise the method returns true.
        /// </summary>
        private bool DeleteNetworkCtrl(int cardId, string netCtrlId)
        {
            var tmpStr = string.Format(@" DELETE FROM T_BAS_NETWORKCTRLRECORDS
                                            WHERE FNETCTRLID = '{0}' AND FINTERID={1}"
                , netCtrlId, cardId);
            try
            {
                DBUtils.Execute(Context, tmpStr);
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}

/*
 * When a card-transfer bill is audited, moves its principal, gift amount and points from the
 * source card to the destination card and records both sides in the card journal. For each bill,
 * EndOperationTransaction takes two journal ids from the sequence. It builds a debit update, a
 * credit update and an insert of two journal rows, then runs every statement in one batch.
 * OnPreparePropertys adds the destination card field so that its id can be read from the bill.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.App.Data;


namespace IxbeNo.DE.App.CRM.ServicePlugIn.AmtTransfer
{
    /// <summary>
    /// 卡转账审核时操作插件
    /// </summary>
    [Description("卡转账审核时操作插件")]
    public class Audit : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractOperationServicePlugIn
    {
        /// <summary>
        /// Placeholders: {0} principal, {1} gift amount, {2} points, {3} card id. The current
        /// balance drops by both amounts: principal 100 and gift 20 take 120 off it and leave
        /// points down by the score.
        /// </summary>
        private const string OUTAMT = "update T_CRM_GUESTCARD  set FPRINCIPALBALANCE = FPRINCIPALBALANCE-{0} ,FPRESENTBALANCE=FPRESENTBALANCE-{1},FCURRENTBALANCE=FCURRENTBALANCE-{0}-{1},FUSABLETOTALSCORE=FUSABLETOTALSCORE-{2} where fid={3};";
        /// <summary>
        /// Mirror of the debit statement for the destination card: the same three amounts are
        /// added, and the current balance rises by principal plus gift.
        /// </summary>
        private const string INAMT = "update T_CRM_GUESTCARD  set FPRINCIPALBALANCE = FPRINCIPALBALANCE+{0} ,FPRESENTBALANCE=FPRESENTBALANCE+{1},FCURRENTBALANCE=FCURRENTBALANCE+{0}+{1},FUSABLETOTALSCORE=FUSABLETOTALSCORE+{2} where fid={3};";

        /// <summary>
        /// {0} locale id for the card-name join, {1} transfer bill id, {2} and {3} the ids of the
        /// outgoing and incoming journal rows. The FLAST columns rebuild pre-transfer balances from
        /// current ones, adding the amounts back for the source card and subtracting them for the
        /// destination card. They are right only if the balance updates run before this insert, as
        /// the list order places them. The inner join on the name table drops the row for a card
        /// with no name in that locale.
        /// </summary>
        private const string CARDJOURNAL = @"INSERT INTO T_CRM_CARDJOURNALACCOUNT( 
FID,FGUESTID,FBILLTYPEID,FBILLNO,FDOCUMENTSTATUS,FORGID,FDATE,FNOTE,FUSERID, 
FGUESTCARDID,FREALFILLINGAMOUNT,FSTOREAMOUNT,FPRESENTRATE,FPOINTRATE,FRECEIPTID,FRECEIPTAMOUNT, 
FFINDREDEEMAMOUNT,FRECEIPTTIME,FPRESENTAMOUNT,FPOINTDECIMAL,FDEDUCTIONDECIMAL,FWORKSPACEID, 
FRECEIPTUSERID,FDIRECTIONID,FRELATEDAMOUNT,FRECEIPTBILLAMOUNT
,FCREATORID,FCREATEDATE,FMODIFIERID,FMODIFYDATE,FAPPROVERID,FAPPROVEDATE
,FCONSUMEAMOUNT,FPRESENTCONSUMEAMOUNT,FOPTYPE, FRELCONSUMEAMOUNT
,FSETTLECURRID,FEXCHANGETYPEID
,FPRINCIPALBALANCE,FPRESENTBALANCE,FCURRENTBALANCE,FCOUPONAMOUNT,FTOTALSCORE,FACCUMULATIVETOTALSCORE
,FUSABLETOTALSCORE,FREFUNDAMOUNT,FACTUALREFUNDAMOUNT, FPROCEDUREFEEAMOUNT
,FLASTCURRENTBALANCE,FLASTPRINCIPALBALANCE,FLASTPRESENTBALANCE, 
FLASTACCUMULATIVETOTALSCORE,FLASTTOTALSCORE,FLASTUSABLETOTALSCORE,FCARDNUMBER,FSERIALNO)
select * from (
	select {2} as FID,m.FGUESTID,m.FBILLTYPEID,m.FBILLNO,m.FDOCUMENTSTATUS,m.FORGID,m.FDATE,m.FNOTE,m.FUSERID,
		m.FGUESTCARDID,0 AS FREALFILLINGAMOUNT, 0 AS FSTOREAMOUNT, 0 AS FPRESENTRATE, 
		0 AS FPOINTRATE, 0 AS FRECEIPTID, 0 AS FRECEIPTAMOUNT,
		0 AS FFINDREDEEMAMOUNT, m.FDATE AS FRECEIPTTIME, 0 AS FPRESENTAMOUNT,
		0 AS FPOINTDECIMAL, m.FOUTSCORE AS FDEDUCTIONDECIMAL, 0 AS FWORKSPACEID, 
		0 AS FRECEIPTUSERID, 0 AS FDIRECTIONID, 0 AS FRELATEDAMOUNT, 0 AS FRECEIPTBILLAMOUNT
		,m.FCREATORID,m.FCREATEDATE,m.FMODIFIERID,m.FMODIFYDATE,m.FAPPROVERID,m.FAPPROVEDATE
		,0 AS FCONSUMEAMOUNT, m.FOUTPRESENTAMT AS FPRESENTCONSUMEAMOUNT, 'O' AS FOPTYPE, m.FOUTPRINCIPALAMT AS FRELCONSUMEAMOUNT
		,m.FSETTLECURRID,m.FEXCHANGETYPEID
		,n.FPRINCIPALBALANCE AS FPRINCIPALBALANCE,n.FPRESENTBALANCE AS FPRESENTBALANCE,n.FCURRENTBALANCE AS FCURRENTBALANCE
		,0 AS FCOUPONAMOUNT,n.FTOTALSCORE,n.FACCUMULATIVETOTALSCORE
		,n.FUSABLETOTALSCORE AS FUSABLETOTALSCORE,0 as FREFUNDAMOUNT,0 AS FACTUALREFUNDAMOUNT,0 as FPROCEDUREFEEAMOUNT
		,n.FCURRENTBALANCE+m.FOUTPRESENTAMT+m.FOUTPRINCIPALAMT as FLASTCURRENTBALANCE
		,n.FPRINCIPALBALANCE+m.FOUTPRINCIPALAMT as FLASTPRINCIPALBALANCE
		,n.FPRESENTBALANCE+m.FOUTPRESENTAMT AS FLASTPRESENTBALANCE
		,n.FACCUMULATIVETOTALSCORE AS FLASTACCUMULATIVETOTALSCORE,n.FTOTALSCORE AS FLASTTOTALSCORE,n.FUSABLETOTALSCORE+m.FOUTSCORE AS FLASTUSABLETOTALSCORE
		,m.FID AS FCARDNUMBER,nl.FNAME
	from t_CRM_AmtTransfer m left join T_CRM_GUESTCARD n on m.FGUESTCARDID = n.FID
	inner join T_CRM_GUESTCARD_L nl on n.FID=nl.FID and nl.FLOCALEID={0}
	where m.fid={1} 
	union
	select {3},m.FDESTGUESTID,m.FBILLTYPEID,m.FBILLNO,m.FDOCUMENTSTATUS,m.FORGID,m.FDATE,m.FNOTE,m.FUSERID,
		m.FDESTGUESTCARDID,m.FOUTPRINCIPALAMT AS FREALFILLINGAMOUNT, 0 AS FSTOREAMOUNT, 0 AS FPRESENTRATE, 
		0 AS FPOINTRATE, 0 AS FRECEIPTID, 0 AS FRECEIPTAMOUNT,
		0 AS FFINDREDEEMAMOUNT, m.FDATE AS FRECEIPTTIME, m.FOUTPRESENTAMT AS FPRESENTAMOUNT,
		m.FOUTSCORE AS FPOINTDECIMAL, 0 AS FDEDUCTIONDECIMAL, 0 AS FWORKSPACEID, 
		0 AS FRECEIPTUSERID, 0 AS FDIRECTIONID, 0 AS FRELATEDAMOUNT, 0 AS FRECEIPTBILLAMOUNT
		,m.FCREATORID,m.FCREATEDATE,m.FMODIFIERID,m.FMODIFYDATE,m.FAPPROVERID,m.FAPPROVEDATE
		,0 AS FCONSUMEAMOUNT, 0 AS FPRESENTCONSUMEAMOUNT, 'O' AS FOPTYPE, 0 AS FRELCONSUMEAMOUNT
		,m.FSETTLECURRID,m.FEXCHANGETYPEID
		,n.FPRINCIPALBALANCE AS FPRINCIPALBALANCE,n.FPRESENTBALANCE AS FPRESENTBALANCE,n.FCURRENTBALANCE AS FCURRENTBALANCE
		,0 AS FCOUPONAMOUNT,n.FTOTALSCORE,n.FACCUMULATIVETOTALSCORE
		,n.FUSABLETOTALSCORE AS FUSABLETOTALSCORE,0 as FREFUNDAMOUNT,0 AS FACTUALREFUNDAMOUNT,0 as FPROCEDUREFEEAMOUNT
		,n.FCURRENTBALANCE-m.FOUTPRESENTAMT-m.FOUTPRINCIPALAMT as FLASTCURRENTBALANCE,n.FPRINCIPALBALANCE-m.FOUTPRINCIPALAMT as FLASTPRINCIPALBALANCE,n.FPRESENTBALANCE-m.FOUTPRESENTAMT AS FLASTPRESENTBALANCE
		,n.FACCUMULATIVETOTALSCORE AS FLASTACCUMULATIVETOTALSCORE,n.FTOTALSCORE AS FLASTTOTALSCORE,n.FUSABLETOTALSCORE-m.FOUTSCORE AS FLASTUSABLETOTALSCORE
		,m.FID,nl.FNAME
	from t_CRM_AmtTransfer m left join T_CRM_GUESTCARD n on m.FDESTGUESTCARDID = n.FID
	inner join T_CRM_GUESTCARD_L nl on n.FID=nl.FID and nl.FLOCALEID={0}
	where m.fid={1} 
) tmp";

        /// <summary>
        /// 单据审核以后，更新转出卡和转入卡余额并写入卡流水
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {

            // The base step runs first; the card updates then join the operation's transaction
            // through this event.
            base.EndOperationTransaction(e);

            List<string> sqlList = new List<string>();
            List<long> JournalID=null;
            e.DataEntitys.ToList().ForEach(item =>
            {

                int amttransferid = Convert.ToInt32(item["Id"]);
                decimal outprincipalamt = Convert.ToDecimal(item["FOutPrincipalAmt"]);
                decimal outpresentamt = Convert.ToDecimal(item["FOutPresentAmt"]);
                decimal outscore = Convert.ToDecimal(item["FOutScore"]);
                int guestcardid = Convert.ToInt32(item["GUESTCARDID_ID"]);
                int destguestcardid = Convert.ToInt32(item["FDESTGUESTCARDID_ID"]);
                // Two ids per bill: the first goes to the source-card journal row and the second
                // to the destination-card row.
                JournalID = new SequenceReader(base.Context).GetSequence<long>("CRM_CARDJOURNALACCOUNT", 2).ToList();
                // The values are formatted straight into the SQL text, debit first and credit
                // second, before the journal insert for this bill.
                string outsql = string.Format(OUTAMT, outprincipalamt, outpresentamt, outscore, guestcardid);
                string insql = string.Format(INAMT, outprincipalamt, outpresentamt, outscore, destguestcardid);
                string cardjournal = string.Format(CARDJOURNAL, base.Context.UserLocale.LCID, amttransferid, JournalID[0], JournalID[1]);
                sqlList.Add(outsql);
                sqlList.Add(insql);
                sqlList.Add(cardjournal);
            });
            // Statements from every audited bill run as one batch in the order added; with no
            // bills the list is empty.
            DBUtils.ExecuteBatch(base.Context, sqlList, sqlList.Count);
        }

        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);
            // Loads the destination card field so that the FDESTGUESTCARDID_ID value read during
            // the transaction is filled.
            e.FieldKeys.Add("FDESTGUESTCARDID");
        }
    }
}

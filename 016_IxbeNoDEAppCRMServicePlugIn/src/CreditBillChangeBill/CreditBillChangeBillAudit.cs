/*
 * Applies an approved credit-bill change bill to the credit bills and agreement balances, once the
 * operation transaction ends. For each change bill it reserves one new credit bill number. It then
 * copies the open source credit bill with the new customer, agreement and amount, closes the
 * source, and writes the new number and customer back onto the change bill. A second SQL batch
 * moves the amounts: the old amount is released from the old agreement and customer entry, and the
 * new amount is charged to the new ones. Both batches run in one call that shares one parameter
 * list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.App.Core;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.CreditBillChangeBill
{
    [Description("挂账账单变更单据审核时操作插件")]
    public class CreditBillChangeBillAudit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// A single static CommonService instance is shared by every instance of this plug-in.
        /// </summary>
        private static CommonService common = new CommonService();

        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);
        }

        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            // The base handler runs before any of the SQL below.
            base.EndOperationTransaction(e);

            // Each selected change bill of a batch approval is processed in turn.
            foreach (DynamicObject dataEntity in e.DataEntitys)
            {
            // FSRCBILLID holds the source credit bill's number, which is matched against FBILLNO
            // through @SrcBillNo.
            string SrcBillNo = dataEntity["FSRCBILLID"].ToString();
            // The current user is written as the copy's modifier and as the closer of the source
            // bill.
            string UserID = this.Context.UserId.ToString();
            // Reserves one new credit bill number; when none comes back this change bill is skipped
            // before any SQL runs, so nothing is copied, closed or moved for it.
            List<BillNoInfo> billNoInfo = common.GetBillNo(this.Context, "DE_CRM_CreditBill", 1, null);
            // The FAGREEGUESTID of this new-customer reference supplies the customer ID in both
            // SQL batches.
            var NewGuestEntryObj = dataEntity["FNewGuestId"] as DynamicObject;
            var NewAgreementIDEntryObj = dataEntity["FOldAgreementID"] as DynamicObject;
            var NewCreditAmountEntryObj = dataEntity["FNewAgreementID"] as DynamicObject;
            if (billNoInfo.Count < 1) continue;
            #region 1、复制原挂账账单并更新新的协议、新的客户、新的挂账金额
            // The copy takes MAX(FID)+1 under UPDLOCK, HOLDLOCK, starting at 100001 on an empty
            // table. It recomputes the unpaid amount as FRECEIVABLEAMOUNT-FCREDITAMOUNT+new; e.g.
            // 800-1000+1200 gives 1000. The copy must come before the close, because both filter
            // on FCLOSESTATUS = 'A'; closing first would leave nothing to copy.
            string strSql = @"insert into T_CRM_CREDITBILL(FID
	                          ,FBILLTYPEID
	                          ,FPOSBILLNO
                              ,FBILLNO 
                              ,FBUSINESSSTATUS 
                              ,FDATE 
                              ,FGUESTID 
                              ,FSTOREORGID 
                              ,FISWRITEOFF 
                              ,FCURRENCYID 
                              ,FEXCHANGETYPEID 
                              ,FAGREEMENTID 
                              ,FSIGNERID 
                              ,FCREDITAMOUNT 
                              ,FRECEIVABLEAMOUNT 
                              ,FJNREDEIVEDAMOUNT 
                              ,FREDEIVEDAMOUNT 
                              ,FDOCUMENTSTATUS 
                              ,FLIMITDATE 
                              ,FNOTE 
                              ,FCREATORID 
                              ,FCREATEDATE 
                              ,FMODIFIERID 
                              ,FMODIFYDATE 
                              ,FAPPROVERID 
                              ,FAPPROVEDATE 
                              ,FCLOSERID 
                              ,FCLOSEDATE 
                              ,FCLOSESTATUS 
                              ,FPOSFLOWID 
                              ,FPOSBILLID 
                              ,FPOSBILLAMT 
                              ,FMORECOUNT 
                              ,FSHOPDAY 
                              ,FRECEIPTID )
                         SELECT ISNULL((SELECT MAX(FID) FROM T_CRM_CREDITBILL WITH (UPDLOCK, HOLDLOCK)),100000)+1  --最大FID
	                          ,FBILLTYPEID
	                          ,FPOSBILLNO
                              ,'{0}' --新单据编号
                              ,FBUSINESSSTATUS 
                              ,FDATE 
                              ,{2}  --客户ID
                              ,FSTOREORGID 
                              ,FISWRITEOFF 
                              ,FCURRENCYID 
                              ,FEXCHANGETYPEID 
                              ,{3}  --协议ID
                              ,FSIGNERID 
                              ,{4}  --挂账金额
                              ,FRECEIVABLEAMOUNT-FCREDITAMOUNT+{4}    --未回款金额
                              ,FJNREDEIVEDAMOUNT   --回款关联金额
                              ,FREDEIVEDAMOUNT     --回款金额
                              ,FDOCUMENTSTATUS 
                              ,FLIMITDATE 
                              ,'来自挂账账单变更单' 
                              ,FCREATORID 
                              ,FCREATEDATE 
                              ,{1}  --修改人 
                              ,GETDATE() 
                              ,FAPPROVERID 
                              ,FAPPROVEDATE 
                              ,FCLOSERID 
                              ,FCLOSEDATE
                              ,FCLOSESTATUS
                              ,FPOSFLOWID 
                              ,FPOSBILLID 
                              ,FPOSBILLAMT 
                              ,FMORECOUNT 
                              ,FSHOPDAY 
                              ,FRECEIPTID 
                         FROM T_CRM_CREDITBILL WHERE FBILLNO = @SrcBillNo AND FCLOSESTATUS = 'A'  
                        and FBILLTYPEID in (select FBILLTYPEID from T_BAS_BILLTYPE where FBILLFORMID = 'DE_CRM_CreditBill')

                        UPDATE T_CRM_CREDITBILL 
                        SET FCLOSERID = {1},
                        FCLOSEDATE = GETDATE(), 
                        FCLOSESTATUS = 'B'
                        WHERE FBILLNO = @SrcBillNo AND FCLOSESTATUS = 'A'  
                        and FBILLTYPEID in (select FBILLTYPEID from T_BAS_BILLTYPE where FBILLFORMID = 'DE_CRM_CreditBill')  
                        
                        UPDATE T_CRM_CreditBillChangeBill
                        SET FNEWBILLID = '{0}',
                        FAGREEGUESTID = '{2}'   --更新客户ID，FNEWGUESTID保存的是V_CRM_AGREEMANAGEDETAIL视图的FEntryID
                        WHERE FBILLNO = @BillNo  ";

            // The placeholders are {0} new bill number, {1} user ID, {2} new customer ID, {3} new
            // agreement ID and {4} new credit amount. They are formatted into the SQL text, while
            // bill numbers go in as parameters.
            var rSql = string.Format(strSql,
                billNoInfo[0].BillNo, //新单据编号
                UserID, //操作人
                NewGuestEntryObj["FAGREEGUESTID"],  //新客户ID
                dataEntity["FNewAgreementID_Id"], //新协议ID
                Convert.ToDecimal(dataEntity["FNewCreditAmount"]) //新挂账金额
                );
            #endregion

            #region 2、反写新旧协议+新旧账单对应客户的总额度
            // With an old amount of 500 and a new one of 700, the old agreement's available credit
            // rises by 500 and its used, accumulated and unpaid amounts fall by 500, while the new
            // agreement moves the opposite way by 700. The agreement rows must match both FID and
            // the number parameter.
            var sSql = @"

                            --反写原协议下的总额度
                            UPDATE T_CRM_AGREEMANAGE 
                            SET FAOnAccountAmt = FAONACCOUNTAMT-{4} --累计挂账金额
                            , FCRECEIVABLEAMT = FCRECEIVABLEAMT-{4} --未还款金额
                            , FCredibilityAmount = FCREDIBILITYAMOUNT+{4} --可用额度
                            , FUsedCreditAmount = FUSEDCREDITAMOUNT-{4}   --已用额度
                            where FID = '{6}' AND FNUMBER = @OldAgreementNo

                            --反写原客户下的总额度
                            UPDATE T_CRM_AGREEMANAGEENTRY 
                            SET FAGREECREDIBILIEDAMOUNT = FAGREECREDIBILIEDAMOUNT-{4} --已用额度
                            , FAGREECREDIBILITYAMOUNT = FAGREECREDIBILITYAMOUNT+{4}   --可用额度
                            where FAGREEGUESTID = {0} and  FID = {6} 

                            --反写新协议下的总额度
                            UPDATE T_CRM_AGREEMANAGE 
                            SET FAOnAccountAmt = FAONACCOUNTAMT+{5} --累计挂账金额
                            , FCRECEIVABLEAMT = FCRECEIVABLEAMT+{5} --未还款金额
                            , FCredibilityAmount = FCREDIBILITYAMOUNT-{5} --可用额度
                            , FUsedCreditAmount = FUSEDCREDITAMOUNT+{5}   --已用额度
                            where FID = '{7}' AND FNUMBER = @NewAgreementNo

                            --反写新客户下的总额度
                            UPDATE T_CRM_AGREEMANAGEENTRY 
                            SET FAGREECREDIBILIEDAMOUNT = FAGREECREDIBILIEDAMOUNT+{5} --已用额度
                            , FAGREECREDIBILITYAMOUNT = FAGREECREDIBILITYAMOUNT-{5}   --可用额度
                            where FAGREEGUESTID = {2} and  FENTRYID = {1} ";
            // The placeholder order differs from the first batch: {0} is the old customer, {1} the
            // new customer's entry ID, {2} the new customer ID, {3} the new agreement ID, {6} and
            // {7} the old and new agreement IDs; the old customer's row is the one under {6}.
            var guestSwapSql = string.Format(sSql,
                dataEntity["FOldGuestId_Id"], //原客户ID
                dataEntity["FNewGuestId_Id"], //新客户ID
                NewGuestEntryObj["FAGREEGUESTID"], //新客户ENTRYID   
                dataEntity["FNewAgreementID_Id"],//新协议ID

                Convert.ToDecimal(dataEntity["FOldCreditAmount"]) //原挂账金额
                , Convert.ToDecimal(dataEntity["FNewCreditAmount"]) //新挂账金额
                , dataEntity["FOldAgreementID_Id"]  //原协议ID
                , dataEntity["FNewAgreementID_Id"]  //新协议ID
        );

            // Both batches are concatenated into one command, so this single list serves the
            // placeholders of both; the agreement numbers come from each referenced agreement's
            // NUMBER.
            List<SqlParam> paramList = new List<SqlParam>
            {
                new SqlParam("@SrcBillNo", KDDbType.String, SrcBillNo), //原挂账账单编号
                new SqlParam("@BillNo", KDDbType.String, Convert.ToString(dataEntity["BillNo"])), //挂账账单变更单编号
                new SqlParam("@OldAgreementNo", KDDbType.String, Convert.ToString(((DynamicObject)dataEntity["FOldAgreementID"])["NUMBER"])), //原协议编码
                new SqlParam("@NewAgreementNo", KDDbType.String, Convert.ToString(((DynamicObject)dataEntity["FNewAgreementID"])["NUMBER"])) //新协议编码
            };

            // The second batch starts with a line break, so joining the two strings keeps the
            // statements apart.
            DBUtils.Execute(this.Context, rSql + guestSwapSql, paramList);
            #endregion
            }
        }

        /// <summary>
        /// Loads the change-bill fields read by EndOperationTransaction.
        /// </summary>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            e.FieldKeys.Add("FOldAgreementID");
            e.FieldKeys.Add("FNewAgreementID");
            e.FieldKeys.Add("FOldGuestId");
            e.FieldKeys.Add("FNewGuestId");
            e.FieldKeys.Add("FOldCreditAmount");
            e.FieldKeys.Add("FNewCreditAmount");
            e.FieldKeys.Add("FCURRENCYID");
            e.FieldKeys.Add("FSRCBILLID");

        }
    }
}

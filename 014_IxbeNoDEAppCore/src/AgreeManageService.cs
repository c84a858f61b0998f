/*
 * Serves credit-agreement data. One query lists the customers usable on an agreement for a given
 * organization. Two builders return parameterized SqlObject statements that move the agreement's
 * credit figures during audit and unaudit; the caller executes them. The header statement shifts
 * amounts between used credit, remaining credibility, received, receivable and on-account totals.
 * The entry statement spreads a customer's usage to every entry that shares that customer's master
 * record, then caps each entry's available amount by the header's remaining credibility.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using System;
using System.Collections.Generic;
using System.Data;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 信用协议服务端方法
    /// </summary>
    public class AgreeManageService : IAgreeManageService
    {
        #region Method

        /// <summary>
        /// 获取使用客户信息
        /// </summary>
        /// <param name="orgId">使用组织</param>
        /// <param name="agreeId">协议ID</param>
        public DynamicObjectCollection GetAgreeGuestInfo(Context ctx, long orgId, long agreeId)
        {
            // Keeps entry rows whose row audit status is 'A' and whose row forbid status is not
            // 'B', on an audited, enabled agreement that the organization either uses or is issued
            // to. Because the issue table is left-joined, an agreement with no issue rows can
            // still match through FUseOrgID. Customers must be audited and enabled. The localized
            // name is also a left join, so a missing translation gives a null name instead of
            // dropping the row.
            var strSql = string.Format(@"SELECT A.FID,C.FGuestID,C.FGuestNo,C.FGuestName,C.FCertNO,A.FAgreeCreditAmount,A.FAgreeCredibilityAmount 
FROM (SELECT FID,FAgreeGuestId,FAgreeCreditAmount,FAgreeCredibilityAmount FROM T_CRM_AGREEMANAGEENTRY WHERE FRowAuditStatus='A' AND FRowForbidStatus<>'B' AND FID=@FID) A
INNER JOIN (SELECT O.FID,O.FUseOrgID,OL.FIssueOrgID FROM T_Crm_AgreeManage O LEFT JOIN T_CRM_AGREEMANAGE_Issue OL ON O.FID=OL.FID  WHERE FDocumentStatus='C' AND FForbidStatus='A' AND (FUseOrgID=@FOrgId OR FIssueOrgID=@FOrgId)) B ON A.FID=B.FID
INNER JOIN (SELECT A.FID FGuestID,FMasterID,FUSEORGID,FNumber FGuestNo,FName FGuestName,FCertNO FROM T_CRM_GUEST A LEFT JOIN T_CRM_GUEST_L AL ON A.FID=AL.FID AND AL.FLocaleID=2052 WHERE FDocumentStatus='C' AND FForbidStatus='A') C ON A.FAgreeGuestId=C.FGuestID  
WHERE EXISTS (SELECT 1 FROM T_CRM_GUEST chk WHERE C.FMasterID = chk.FMasterID AND chk.FDocumentStatus='C' AND chk.FForbidStatus='A') --AND chk.FUSEORGID=@FOrgId
", ctx.UserLocale.LCID);
            var parameter = new List<SqlParam>
            {
                new SqlParam("@FOrgId",DbType.Int64,orgId),
                new SqlParam("@FID",DbType.Int64,agreeId)
            };
            return DBUtils.ExecuteDynamicObject(ctx, strSql, null, null, CommandType.Text, parameter.ToArray());
        }

        #region 审核
        /// <summary>
        /// Example with usedAmt 100 and receivedAmt 30: used credit and receivable each rise by 70,
        /// credibility falls by 70, received rises by 30, and on-account rises by the full 100.
        /// Omitted amounts default to 0 and change nothing.
        /// </summary>
        private const string AGREESQL = @"UPDATE T_CRM_AGREEMANAGE 
SET FUsedCreditAmount = FUsedCreditAmount+(@FUsedAmt)-(@FReceivedAmt)
,FCredibilityAmount=FCredibilityAmount-(@FUsedAmt)+(@FReceivedAmt)
,FCReceivedAmt = FCReceivedAmt+(@FReceivedAmt)
,FCReceivableAmt = FCReceivableAmt+(@FUsedAmt)-(@FReceivedAmt)
,FAOnAccountAmt=FAOnAccountAmt+(@FUsedAmt)
WHERE FID=@FAgreementID;";

        /// <summary>
        /// 增加协议的使用额度
        /// </summary>
        /// <param name="agreementID">协议ID</param>
        /// <param name="usedAmt">使用金额</param>
        /// <param name="receivedAmt">已收协议额度的金额</param>
        public SqlObject GetAgreementSqlObject(long agreementID, decimal usedAmt = 0, decimal receivedAmt = 0)
        {
            var parameter = new List<SqlParam>
            {
                new SqlParam("@FAgreementID",DbType.Int64,agreementID),
                new SqlParam("@FUsedAmt",DbType.Decimal,usedAmt),
                new SqlParam("@FReceivedAmt",DbType.Decimal,receivedAmt)
            };
            return new SqlObject(AGREESQL, parameter);
        }
        #endregion

        #region 反审核

        /// <summary>
        /// The first statement raises the credited amount on every entry of this agreement whose
        /// customer shares the given customer's master ID. The second resets each entry's
        /// credibility to the smaller of (entry credit minus credited amount) and the header
        /// FCredibilityAmount, so it depends on the first having run. Example: credit 500 and
        /// credited 200 leave 300; with a header value of 250 the entry gets 250.
        /// </summary>
        private const string AGREEDETAILSQL = @"
UPDATE T_CRM_AGREEMANAGEENTRY SET FAgreeCredibiliedAmount=FAgreeCredibiliedAmount+(@FUsedAmt)-(@FReceivedAmt) WHERE FAgreeGuestID IN (SELECT FID FROM T_CRM_GUEST WHERE FMASTERID = (SELECT FMASTERID FROM T_CRM_GUEST WHERE FID=@FAgreeGuestID)) And FID=@FAgreementID;
UPDATE T_CRM_AGREEMANAGEENTRY as T SET FAgreeCredibilityAmount=
      (Select FAgreeCredibilityAmount FROM (SELECT A.FID,AE.FAGREEGUESTID,(CASE WHEN AE.FAgreeCreditAmount-AE.FAgreeCredibiliedAmount<A.FCredibilityAmount then AE.FAgreeCreditAmount-AE.FAgreeCredibiliedAmount ELSE A.FCredibilityAmount END) FAgreeCredibilityAmount FROM T_CRM_AGREEMANAGE A INNER JOIN T_CRM_AGREEMANAGEENTRY AE ON A.FID=AE.FID) src
where src.FID=T.FID AND src.FAGREEGUESTID = T.FAGREEGUESTID) Where T.FID=@FAgreementID;";

        /// <summary>
        /// 反审核-协议服务对象
        /// </summary>
        /// <param name="agreementID">协议ID</param>
        public SqlObject GetAgreementItemSqlObject(long agreementID,long agreeGuestID,decimal usedAmt=0,decimal receivedAmt=0)
        {
            var parameter = new List<SqlParam>
            {
                new SqlParam("@FAgreementID",DbType.Int64,agreementID),
                new SqlParam("@FAgreeGuestID",DbType.Int64,agreeGuestID),
                new SqlParam("@FUsedAmt",DbType.Decimal,usedAmt),
                new SqlParam("@FReceivedAmt",DbType.Decimal,receivedAmt)
            };
            return new SqlObject(AGREEDETAILSQL, parameter);
        }
        #endregion

        #endregion

    }
}

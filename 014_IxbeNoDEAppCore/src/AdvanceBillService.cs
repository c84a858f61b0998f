/*
 * Reads and adjusts the temporary advance-receipt figures kept on a credit agreement row in
 * T_CRM_AGREEMANAGE. GetAdvanceInfo queries the three figures directly. The other three methods
 * run nothing: they build parameterized SqlObject updates for the caller to execute, so they can
 * be batched with other statements. The balance column is derived as FADVAMOUNTLEFT =
 * FADVAMOUNTSUM - FUSEDAMOUNTSUM, and it changes only when the AgreementSqlObject statement runs.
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
    /// 收款单相关方法
    /// </summary>
    public class AdvanceBillService : IAdvanceBillService
    {
        #region Method

        /// <summary>
        /// 获取临时预收余额信息
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="agreeId">协议ID</param>
        public DynamicObjectCollection GetAdvanceInfo(Context ctx, long agreeId)
        {
            // Rows come back only for an audited ('C') and enabled ('A') agreement. Any other
            // status, or an unknown ID, yields no rows rather than an error.
            string strSql = string.Format(@"SELECT FADVAMOUNTSUM,FUSEDAMOUNTSUM,FADVAMOUNTLEFT FROM T_CRM_AGREEMANAGE
WHERE FDocumentStatus='C' AND FForbidStatus='A' AND FID=@FID");
            var parameter = new List<SqlParam>
            {
                new SqlParam("@FID",DbType.Int64,agreeId)
            };
            return DBUtils.ExecuteDynamicObject(ctx, strSql, null, null, CommandType.Text, parameter.ToArray());
        }

        #region 收款审核

        /// <summary>
        /// Adds the amount to the used total. The parentheses keep a negative argument a
        /// subtraction, so passing -50 lowers the total by 50. The balance column is not touched
        /// here.
        /// </summary>
        private const string RTAGREESQL = @"UPDATE T_CRM_AGREEMANAGE 
SET FUSEDAMOUNTSUM = FUSEDAMOUNTSUM+(@FReceivedAmt)
WHERE FID=@FAgreementID;";

        /// <summary>
        /// 增加协议收款协议的扣减金额
        /// </summary>
        /// <param name="agreementID">协议ID</param>
        /// <param name="receivedAmt">使用预收金额</param>
        public SqlObject ReceivableToAgreementSqlObject(long agreementID, decimal receivedAmt = 0)
        {
            var parameter = new List<SqlParam>
            {
                new SqlParam("@FAgreementID",DbType.Int64,agreementID),
                new SqlParam("@FReceivedAmt",DbType.Decimal,receivedAmt)
            };
            return new SqlObject(RTAGREESQL, parameter);
        }
        #endregion

        #region 反审核
        /// <summary>
        /// Adds to the advance total, not the used total. As with the used-amount update, the
        /// stored balance stays stale until the recalculation statement runs.
        /// </summary>
        private const string ATAGREESQL = @"UPDATE T_CRM_AGREEMANAGE 
SET FADVAMOUNTSUM = FADVAMOUNTSUM+(@FReceivedAmt)
WHERE FID=@FAgreementID;";

        /// <summary>
        /// 减少协议的临时预收金额
        /// </summary>
        /// <param name="agreementID">协议ID</param>
        /// <param name="receivedAmt">使用预收金额</param>
        public SqlObject AdvanceToAgreementSqlObject(long agreementID, decimal receivedAmt = 0)
        {
            var parameter = new List<SqlParam>
            {
                new SqlParam("@FAgreementID",DbType.Int64,agreementID),
                new SqlParam("@FReceivedAmt",DbType.Decimal,receivedAmt)
            };
            return new SqlObject(ATAGREESQL, parameter);
        }

        #endregion

        #region 预收余额重新计算
        /// <summary>
        /// Example: a total of 1000 and a used amount of 300 give a balance of 700. The statement
        /// reads the stored totals, so it reflects only the updates that run before it.
        /// </summary>
        private const string AGREESQL = @"UPDATE T_CRM_AGREEMANAGE 
SET FADVAMOUNTLEFT=FADVAMOUNTSUM-FUSEDAMOUNTSUM
WHERE FID=@FAgreementID;";

        /// <summary>
        /// 重新计算临时预收余额
        /// </summary>
        /// <param name="agreementID">协议ID</param>
        public SqlObject AgreementSqlObject(long agreementID )
        {
            var parameter = new List<SqlParam>
            {
                new SqlParam("@FAgreementID",DbType.Int64,agreementID)
            };
            return new SqlObject(AGREESQL, parameter);
        }

        #endregion

        #endregion
    }
}

/*
 * Computes the loyalty points earned by a purchase. It looks up the consumption scheme attached to
 * the scheme calendar for the given organization and day, then applies, in SQL, the rule that
 * matches customer level, card kind and settle type. The result is a single number, which is 0
 * when no rule matches.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;


namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 客户消费积分优先方案
    /// </summary>
    class ConsPrefSchemeService 
    {
        /// <summary>
        /// 根据消费金额获取消费积分数(算法是：(客户消费金额/FMULTIPLE) * FSCORE)
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="orgId">组织</param>
        /// <param name="datetime">交易日期</param>
        /// <param name="guestLevelID">客户等级</param>
        /// <param name="cardTypeID">卡类型</param>
        /// <param name="amt">消费金额</param>
        /// <returns>积分数</returns>
        public static decimal GetConsumeScore(Context ctx, long orgId, DateTime datetime, string guestLevelID, string cardTypeID, decimal amt, Int32 settleTypeId,decimal birthday)
        {
            StringBuilder sb = new StringBuilder();
            // Points are FLOOR(amount / FMULTIPLE) * FScore, multiplied by FBirthdayMultiple when
            // today's month and day on the database server equal those of @birthday, and by 1
            // otherwise. Example: amount 250, FMULTIPLE 100 and FScore 2 give FLOOR(2.5)*2 = 4, or
            // 12 with a birthday multiple of 3. The birthday test reads getdate(), not @date.
            sb.AppendLine("SELECT FLOOR(@amt/TCPSR.FMULTIPLE)*FScore*(case when month(getdate())=month(to_date(@birthday)) and dayofmonth(getdate())=dayofmonth(to_date(@birthday)) then FBirthdayMultiple else 1 end) score,TCPSR.FLOWERAMT,TCPSR.FUPPERAMT,TCPSR.FMULTIPLE");
            sb.AppendLine(" FROM T_CRM_SchemeCalendarEntry TSAE ");
            // The WHERE clause tests columns of both joined tables, so rows without a matching
            // scheme or rule drop out, as they would with an inner join.
            sb.AppendLine(" LEFT JOIN T_CRM_ConsPrefScheme TCPS ON TSAE.FCONSUMESCHEME = TCPS.FID");
            sb.AppendLine(" LEFT JOIN T_CRM_ConsPrefSchemeRule TCPSR ON TSAE.FCONSUMESCHEME = TCPSR.FID");
            sb.AppendLine(" WHERE TCPS.FUSEORGID=@FOrgId AND TSAE.FDATE=TOCHAR(@date, 'YYYY-MM-DD') AND TCPS.FDOCUMENTSTATUS = 'C' ");
            sb.AppendLine(" AND TCPSR.FCUSTLEVEL=@guestLevelID");
            sb.AppendLine(" AND TCPSR.FCARDKIND=@cardTypeID");
            sb.AppendLine(" AND TCPSR.FPREFKIND=1 AND TCPS.FFORBIDSTATUS = 'A' And TSAE.FISENABLE='1'");
            sb.AppendLine(" AND FSETTLETYPE=@settleType");
            // The calendar header itself must also have document status 'C', forbid status 'A' and
            // the same organization.
            sb.AppendLine(" AND EXISTS (SELECT 1 FROM T_CRM_SCHEMECALENDAR O WHERE O.FDOCUMENTSTATUS='C' AND O.FFORBIDSTATUS='A' AND O.FUSEORGID=@FOrgId  AND O.FID=TSAE.FID )");
            List<SqlParam> parms = new List<SqlParam>
            {
                new SqlParam("@FOrgId",DbType.Int64, orgId),
                new SqlParam("@date",DbType.DateTime, datetime),
                new SqlParam("@guestLevelID",DbType.String, guestLevelID),
                new SqlParam("@cardTypeID",DbType.String, cardTypeID),
                new SqlParam("@settleType", DbType.Int32, settleTypeId),
                new SqlParam("@amt", DbType.Decimal, amt),
                new SqlParam("@birthday", DbType.Decimal, birthday)
            };
            DynamicObjectCollection dyCol = DBUtils.ExecuteDynamicObject(ctx, sb.ToString(), null, null, CommandType.Text, parms.ToArray());
            decimal v = 0;
            // Only the first returned row is read, and the query sets no order; with no row the
            // result stays 0.
            if (dyCol.Count > 0)
            {
                // Convert.ToInt32 rounds the score to a whole number with midpoints going to even,
                // so 4.5 becomes 4 before it is widened back to decimal.
                v = Convert.ToInt32(dyCol[0]["score"]);
            }
            return v;
        }
    }
}

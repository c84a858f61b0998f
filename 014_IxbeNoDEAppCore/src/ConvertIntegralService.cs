/*
 * Looks up point-redemption settings from the conversion scheme on the scheme calendar for an
 * organization and day. GetCashAmount turns a number of points into cash using the cash-conversion
 * entries for a customer level and card type, while GetConvertIntegral reads how many points a
 * given material costs. The short GetCashAmount overload fills in the current organization and
 * time and passes them to the full overload. GetConvertIntegral always uses the current
 * organization and time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using System.Data;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.App.Core
{
    public class ConvertIntegralService : IConvertIntegralService
    {
        /// <summary>
        /// 获取兑换的金额
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="IntegralQty">兑换的积分数量</param>
        /// <returns>客户兑换金额</returns>
        public DynamicObjectCollection GetCashAmount(Context ctx, Int32 IntegralQty, string guestLevelID, string cardTypeID)
        {
            // The organization comes from the context and the time from the clock, so the lookup
            // uses today's calendar entry for the user's current organization.
            long FOrgId = ctx.CurrentOrganizationInfo.ID;
            DateTime date = DateTime.Now;
            return this.GetCashAmount(ctx, FOrgId, IntegralQty, guestLevelID, cardTypeID, date);
        }

        /// <summary>
		/// 获取兑换的金额
		/// </summary>
		/// <param name="ctx">上下文</param>
		/// <param name="IntegralQty">兑换的积分数量</param>
		/// <param name="orgId">组织</param>
		/// <param name="datetime">交易日期</param>
		/// <param name="guestLevelID">客户等级</param>
		/// <param name="cardTypeID">卡类型</param>
		/// <returns>客户兑换金额,key名字为FCASHAMOUNT、FEXCHANGEINTEGRALQTY、FCONVERTAMOUNT、FCASHCONVERTINTEGRAL</returns>
        public DynamicObjectCollection GetCashAmount(Context ctx,long orgId, Int32 IntegralQty, string guestLevelID, string cardTypeID, DateTime datetime)
        {
            StringBuilder sb = new StringBuilder();
            // Only whole blocks of FCASHCONVERTINTEGRAL points are exchanged. Example: 250 points,
            // at 100 points per block and 10 per block, give FLOOR(2.5) = 2 blocks, so FCASHAMOUNT
            // is 20 and FEXCHANGEINTEGRALQTY is 200, and the remaining 50 points are not used.
            // Fewer points than one block give 0 for both.
            sb.AppendLine(" SELECT FLOOR(@IntegralQty / TSCCE.FCASHCONVERTINTEGRAL) * TSCCE.FCONVERTAMOUNT AS FCASHAMOUNT, ");
            sb.AppendLine(" FLOOR(@IntegralQty / TSCCE.FCASHCONVERTINTEGRAL) * TSCCE.FCASHCONVERTINTEGRAL AS FEXCHANGEINTEGRALQTY, ");
            sb.AppendLine(" TSCCE.FConvertAmount ,TSCCE.FCashConvertIntegral ");
            sb.AppendLine(" FROM T_CRM_SchemeCalendarEntry TSAE ");
            // Rows that lack a conversion scheme or a cash entry are removed by the WHERE tests on
            // those tables, as they would be with an inner join.
            sb.AppendLine(" LEFT JOIN T_CRM_SetConvertIntegral TSC ON TSAE.FCONVERTINTEGRALSCHEME = TSC.FID ");
            sb.AppendLine(" LEFT JOIN T_CRM_SetConvertCashEntry TSCCE ON TSAE.FCONVERTINTEGRALSCHEME = TSCCE.FID ");
            sb.AppendLine(" WHERE TSC.FUSEORGID=@FOrgId AND TSC.FFORBIDSTATUS = 'A' And TSAE.FISENABLE='1' AND TSAE.FDATE = TOCHAR(@date, 'YYYY-MM-DD') AND TSC.FDOCUMENTSTATUS = 'C' ");
            sb.AppendLine(" AND TSCCE.FCASHGUESTLEVELID = @guestLevelID AND TSCCE.FCASHCARDTYPEID = @cardTypeID");
            // The calendar header must also have document status 'C', forbid status 'A' and the
            // same organization.
            sb.AppendLine("  AND EXISTS (SELECT 1 FROM T_CRM_SCHEMECALENDAR O WHERE O.FDOCUMENTSTATUS='C' AND O.FFORBIDSTATUS='A' AND O.FUSEORGID=@FOrgId  AND O.FID=TSAE.FID )");
            List<SqlParam> parms = new List<SqlParam>
            {
                new SqlParam("@FOrgId",DbType.Int64, orgId),
                new SqlParam("@IntegralQty", DbType.Int32, IntegralQty),
                new SqlParam("@guestLevelID", DbType.String, guestLevelID),
                new SqlParam("@cardTypeID", DbType.String, cardTypeID),
                new SqlParam("@date", DbType.DateTime, datetime)
            };
            // Every matching row is returned unchanged; an empty collection means no
            // cash-conversion rule applies for that level, card type and day.
            return DBUtils.ExecuteDynamicObject(ctx, sb.ToString(), null, null, CommandType.Text, parms.ToArray());
        }

        /// <summary>
        /// 获取兑换积分
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="materialID">物料ID</param>
        /// <param name="guestLevelID">客户等级</param>
        /// <param name="cardTypeID">卡类型</param>
        /// <returns></returns>
        public decimal GetConvertIntegral(Context ctx, int materialID, string guestLevelID, string cardTypeID)
        {
            // Unlike GetCashAmount, this lookup takes no organization or date from the caller and
            // always uses the context's organization and DateTime.Now.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" SELECT TSCE.FCONVERTINTEGRAL ");
            sb.AppendLine(" FROM T_CRM_SchemeCalendarEntry TSAE ");
            sb.AppendLine(" LEFT JOIN T_CRM_SetConvertIntegral TSC ON TSAE.FCONVERTINTEGRALSCHEME = TSC.FID ");
            // Point prices come from the per-material entries of the same conversion scheme that
            // cash exchange uses.
            sb.AppendLine(" LEFT JOIN T_CRM_SetConvertIntegralEntry TSCE ON TSAE.FCONVERTINTEGRALSCHEME = TSCE.FID  ");
            sb.AppendLine(" WHERE TSC.FUSEORGID=@FOrgId AND TSC.FFORBIDSTATUS = 'A' And TSAE.FISENABLE='1' AND TSAE.FDATE = TOCHAR(@date, 'YYYY-MM-DD') AND TSC.FDOCUMENTSTATUS = 'C' ");
            // A row must match customer level, card type and material all at once; none of these
            // filters allows a wildcard.
            sb.AppendLine(" AND TSCE.FGUESTLEVELID = @guestLevelID AND TSCE.FCARDTYPEID = @cardTypeID AND TSCE.FMATERIALID = @materialID");
            sb.AppendLine("  AND EXISTS (SELECT 1 FROM T_CRM_SCHEMECALENDAR O WHERE O.FDOCUMENTSTATUS='C' AND O.FFORBIDSTATUS='A' AND O.FUSEORGID=@FOrgId  AND O.FID=TSAE.FID )");
            List<SqlParam> parms = new List<SqlParam>
            {
                new SqlParam("@FOrgId",DbType.Int64,ctx.CurrentOrganizationInfo.ID),
                new SqlParam("@materialID",DbType.Int32, materialID),
                new SqlParam("@guestLevelID", DbType.String, guestLevelID),
                new SqlParam("@cardTypeID", DbType.String, cardTypeID),
                new SqlParam("@date",DbType.DateTime,DateTime.Now)
            };
            // The first column of the first row is read as an int and then widened to decimal.
            decimal iConvertIntegral = DBUtils.ExecuteScalar<int>(ctx, sb.ToString(), 0, parms.ToArray());
            return iConvertIntegral;
        }
    }
}

/*
 * Looks up finance period data for the caller's context, with no state kept between calls. The
 * static IsCurrentPeriodOfDefault resolves the default accounting system, the main organization of
 * the given organization and that pair's default policy. It then reports whether a date falls in
 * the current period of the started "HS" system. GetPeriodDate returns the start and end dates of
 * one calendar period for an accounting policy. GetDimensionByAcctgId returns, for one record ID,
 * the accounting system, organization, policy, year and period of its dimension.
 */
using System;
using System.Text;

using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.FIN.App.Core;
using System.Data;
using IxbeNo.DE.FIN.Contracts;

namespace IxbeNo.DE.FIN.App.Core
{
    public class CommonService : ICommonService
    {
        /// <summary>
        /// 判断业务日期是否是所在单据组织的当前期间
        /// </summary>
        public static bool IsCurrentPeriodOfDefault(Context ctx, Int64 orgId, DateTime date)
        {

            // Each ID feeds the next lookup: the policy needs both the system ID and the main
            // organization, so this order is required.
            var acctSystemId = CommonFunction.GetDefaultAccountSystemID(ctx);
            var mainOrgId = CommonFunction.GetMainOrgIDBySubOrgID(ctx, orgId);
            var acctPolicyId = CommonFunction.GetDefaultAccountPolicyID(ctx, mainOrgId, acctSystemId);

            // A system that has not started has no current period to read, so the date is rejected
            // before any period lookup.
            if (!CommonFunction.IsSystemStarted(ctx, acctSystemId, mainOrgId, acctPolicyId, "HS"))
            {
                return false;
            }

            var curPeriod = CommonFunction.GetSystemCurrYearPeriod(ctx, acctSystemId, mainOrgId, acctPolicyId, "HS");
            var curYear = curPeriod.Item1;
            var curMonth = curPeriod.Item2;

            // Only the year and the period number are compared, so day and time are ignored; a
            // current period of year N and period 5 accepts every date in month 5 of year N.
            return curYear == date.Year && curMonth == date.Month;
        }

        /// <summary>
        /// 根据账簿ID及会计期间查询开始-结束会计期间
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="acctPolicyId">核算体系</param>
        /// <param name="curYear">当前年</param>
        /// <param name="curPeriod">当前期间</param>
        /// <returns></returns>
        public DynamicObjectCollection GetPeriodDate(Context ctx, Int64 acctPolicyId, int curYear, int curPeriod)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SELECT  TACE.FPERIODSTARTDATE ,");
            sb.AppendLine("        TACE.FPERIODENDDATE");
            sb.AppendLine("FROM    T_FA_ACCTPOLICY TFAP");
            // Calendars that fail either status filter are dropped by the inner join, which then
            // yields an empty collection instead of an error.
            sb.AppendLine("INNER JOIN T_BD_ACCOUNTCALENDAR TAC ON TFAP.FACCTCALENDARID = TAC.FID AND TAC.FDOCUMENTSTATUS = 'C' AND TAC.FFORBIDSTATUS = 'A'");
            sb.AppendLine("INNER JOIN T_BD_ACCOUNTPERIOD TACE ON TACE.FID = TAC.FID");
            // The three values are formatted straight into the SQL text, so no SQL parameters are
            // needed.
            sb.AppendFormat("WHERE   TFAP.FACCTPOLICYID = {0} AND TACE.FYEAR = {1} AND TACE.FPERIOD ={2}",acctPolicyId,curYear,curPeriod);

            // Each matching period row has one start and one end date; no match gives an empty
            // collection.
            return DBUtils.ExecuteDynamicObject(ctx, sb.ToString(), null);
        }
        /// <summary>
        /// 根据核算项目Id查询核算项目不为空的记录
        /// </summary>
        /// <param name="acctgId"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetDimensionByAcctgId(Context ctx, int acctgId)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SELECT  ft.FID fid ,");
            sb.AppendLine("        dim.FACCTSYSTEMID  ,");
            // The organization column is aliased so callers read it as FACCTORGID.
            sb.AppendLine("        dim.FFINORGID FACCTORGID  ,");
            sb.AppendLine("        dim.FACCTPOLICYID , ");
            sb.AppendLine("        ft.FYEAR , ");
            sb.AppendLine("        ft.FPERIOD  ");
            sb.AppendLine("FROM    T_HS_CALDIMENSIONS dim");
            // The inner join keeps only records whose dimension has a row in T_HS_CALDIMENSIONS,
            // which is what excludes records without a dimension.
            sb.AppendLine("INNER JOIN T_DEHS_FOODACCTG ft ON ft.FDIMENSIONID = dim.FDIMENSIONID ");
            sb.AppendLine("WHERE ft.FID=@FID");
            // Unlike GetPeriodDate, the ID here is bound as an Int32 parameter rather than
            // formatted into the text.
            SqlParam param = new SqlParam("@FID", KDDbType.Int32, acctgId);
            DynamicObjectCollection rst = DBUtils.ExecuteDynamicObject(ctx, sb.ToString(), null, null,
                 CommandType.Text,param);
             
            return rst;
        }
    }
}

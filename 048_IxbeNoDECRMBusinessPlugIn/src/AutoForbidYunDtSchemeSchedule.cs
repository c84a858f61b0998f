/*
 * Scheduled job that, in one SQL batch, sets FFORBIDSTATUS to 'B' on rows of three scheme tables.
 * It affects only rows whose FDOCUMENTSTATUS is 'C', FFORBIDSTATUS is 'A', FCBYUNDT is '1' and end
 * date lies before the current day.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 适用云店通方案自动失效执行计划
    /// </summary>
    [System.ComponentModel.Description("适用云店通方案自动失效执行计划")]
    public class AutoForbidYunDtSchemeSchedule : Kingdee.BOS.Contracts.IScheduleService
    {
        public void Run(Context ctx, Schedule schedule)
        {
            ExecuteSchedule(ctx);
        }

        private void ExecuteSchedule(Context ctx)
        {
            string strSql = "/*dialect*/declare @curDate varchar(10);\r\n";
            // Style 120 cut to ten characters gives the date as yyyy-mm-dd without a time part, so
            // a scheme whose end date is today stays unchanged in this run.
            strSql += "set @curDate=CONVERT(varchar(10), getdate(), 120 );\r\n";
            strSql += "update T_CRM_GiftFoodScheme set FFORBIDSTATUS='B' where FDOCUMENTSTATUS='C' and FFORBIDSTATUS='A' and FCBYUNDT='1' and FENDDATE<  @curDate;\r\n";
            strSql += "update T_CRM_BuySendScheme set FFORBIDSTATUS='B' where FDOCUMENTSTATUS='C' and FFORBIDSTATUS='A' and FCBYUNDT='1' and FENDDATE<  @curDate;\r\n";
            strSql += "update T_CRM_Normal_DiscPrefScheme set FFORBIDSTATUS='B' where FDOCUMENTSTATUS='C' and FFORBIDSTATUS='A' and FCBYUNDT='1' and FENDDATE<  @curDate;";
            DBUtils.Execute(ctx, strSql);
        }
    }
}

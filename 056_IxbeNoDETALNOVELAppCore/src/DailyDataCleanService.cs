/*
 * Runs as a scheduled job that calls the stored procedure pd_POS_BILL_CLEANDAILYDATA over the
 * previous calendar day.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using System.Collections.Generic;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// 每天执行日结数据清理存储过程，处理前一天的业务数据
    /// </summary>
    public class DailyDataCleanService:IScheduleService
    {
        public void Run(Context ctx, Kingdee.BOS.Core.Schedule schedule)
        {

            List<SqlParam> pars=new List<SqlParam>();
            // Both dates come from DateTime.Now.Date, so a run at any hour of day D passes
            // midnight of D-1 as the begin date and midnight of D as the end date.
            pars.Add(new SqlParam("@BeginDate",KDDbType.Date,System.DateTime.Now.Date  .AddDays(-1)));
            pars.Add(new SqlParam("@EndDate", KDDbType.Date, System.DateTime.Now.Date ));
            pars.Add(new SqlParam("DBName", KDDbType.String,""));
            DBUtils.ExecuteStoreProcedure(ctx, "pd_POS_BILL_CLEANDAILYDATA",pars);
        }
    }
}

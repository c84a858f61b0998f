// Stand-in for the host platform: the scheduler's schedules as its tables hold them:
// T_BAS_SCHEDULEINFO (FID the schedule, FSCHEDULETYPEID its type, FSTATUS) under T_BAS_SCHEDULETYPE
// (FID, FSCHEDULECLASS the "Namespace.Class,Assembly" of the task).
using System;
using System.Data;
using System.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;

namespace Kingdee.BOS.ServiceHelper
{
    public static class ScheduleBusinessServiceHelper
    {
        /// <summary>The schedule of a schedule type, or null when the type has none.</summary>
        public static Schedule GetScheduleByTypeId(Context ctx, string scheduleTypeId)
        {
            var row = DBUtils.ExecuteDynamicObject(ctx, "SELECT FID, FSCHEDULETYPEID FROM T_BAS_SCHEDULEINFO WHERE FSCHEDULETYPEID = @type",
                null, null, CommandType.Text, new SqlParam("@type", KDDbType.String, scheduleTypeId)).FirstOrDefault();
            return row == null ? null : new Schedule { ScheduleId = Convert.ToString(row["FID"]), ScheduleTypeId = Convert.ToString(row["FSCHEDULETYPEID"]) };
        }
    }
}

// Stand-in for the host platform: runs a schedule now, in this process: its type's task class
// (T_BAS_SCHEDULETYPE.FSCHEDULECLASS) is loaded and its Run called; the schedule is held by the
// scheduler (PlatformScheduleService) while it runs.
using System;
using System.Data;
using System.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Host;

namespace Kingdee.BOS.ServiceHelper
{
    public static class PaaSScheduleServiceHelper
    {
        public static void RunSchedule(Context ctx, Schedule schedule)
        {
            string className = DBUtils.ExecuteDynamicObject(ctx, "SELECT FSCHEDULECLASS FROM T_BAS_SCHEDULETYPE WHERE FID = @type",
                null, null, CommandType.Text, new SqlParam("@type", KDDbType.String, schedule.ScheduleTypeId)).Select(r => Convert.ToString(r["FSCHEDULECLASS"])).FirstOrDefault();
            Type type = string.IsNullOrEmpty(className) ? null : ServicesContainer.ResolveType(className);
            if (type == null) throw new KDException("PaaSScheduleService", "schedule type " + schedule.ScheduleTypeId + " names no task class that loads: " + className);
            PlatformScheduleService.Schedules[schedule.ScheduleId] = schedule;
            ((IScheduleService)Activator.CreateInstance(type)).Run(ctx, schedule);
        }
    }
}

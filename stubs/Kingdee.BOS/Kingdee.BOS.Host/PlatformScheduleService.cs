// Stand-in for the host platform: the scheduler's schedules, held by this host process (a schedule
// the host runs is added to Schedules); one it does not hold is null.
using System.Collections.Generic;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;

namespace Kingdee.BOS.Host
{
    public class PlatformScheduleService : IScheduleBusinessService
    {
        public static readonly Dictionary<string, Schedule> Schedules = new Dictionary<string, Schedule>();

        public Schedule GetSchedule(Context ctx, string scheduleId)
        {
            Schedule schedule;
            return scheduleId != null && Schedules.TryGetValue(scheduleId, out schedule) ? schedule : null;
        }
    }
}

// Stand-in for the host platform: the scheduler's own service: the schedules it holds.
using Kingdee.BOS.Core;

namespace Kingdee.BOS.Contracts
{
    public interface IScheduleBusinessService
    {
        Schedule GetSchedule(Context ctx, string scheduleId);
    }
}

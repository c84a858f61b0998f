// Stand-in for the host platform: the contract of a scheduled task; the host's scheduler calls Run
// with the schedule that fired.
using Kingdee.BOS.Core;

namespace Kingdee.BOS.Contracts
{
    public interface IScheduleService
    {
        void Run(Context ctx, Schedule schedule);
    }
}

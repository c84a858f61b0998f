// Stand-in for the host platform: the states of a scheduled task (T_BAS_SCHEDULEINFO.FSTATUS holds
// the number). Ready/READY/Enable/Enabled and Halt/Pause/STOP are the spellings callers use for one state;
// Submitted and Pending are a new task's states before the scheduler first takes it.
namespace Kingdee.BOS.Core
{
    public enum ScheduleStatus
    {
        NoStart = 0,
        Ready = 1,
        READY = 1,
        Enable = 1,
        Enabled = 1,
        Halt = 2,
        Pause = 2,
        STOP = 2,
        Submitted = 3,
        Pending = 4
    }
}

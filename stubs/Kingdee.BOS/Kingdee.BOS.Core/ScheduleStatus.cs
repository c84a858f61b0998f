// Stand-in for the host platform: the states of a scheduled task (T_BAS_SCHEDULEINFO.FSTATUS holds
// the number). Enable and Enabled, Halt and Pause are the two spellings callers use for one state.
namespace Kingdee.BOS.Core
{
    public enum ScheduleStatus
    {
        NoStart = 0,
        Ready = 1,
        Enable = 1,
        Enabled = 1,
        Halt = 2,
        Pause = 2
    }
}

// Stand-in for the host platform: one scheduled task's settings, handed to its service's Run.
namespace Kingdee.BOS.Core
{
    public class Schedule
    {
        public ExecuteIntervalUnit ExecuteIntervalUnit { get; set; }
    }

    public enum ExecuteIntervalUnit
    {
        Minute, Day, Week, Month, Year
    }
}

// Stand-in for the host platform: one scheduled task's settings, handed to its service's Run.
namespace Kingdee.BOS.Core
{
    public class Schedule
    {
        public string ScheduleId { get; set; }
        public string ScheduleTypeId { get; set; }
        /// <summary>The task's own parameter text, as its settings hold it.</summary>
        public string Parameters { get; set; }
        public int ExecuteInterval { get; set; }
        public ExecuteIntervalUnit ExecuteIntervalUnit { get; set; }
    }

    public enum ExecuteIntervalUnit
    {
        Minute, Day, Week, Month, Year
    }
}

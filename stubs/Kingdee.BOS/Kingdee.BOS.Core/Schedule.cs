// Stand-in for the host platform: one scheduled task's settings, handed to its service's Run.
namespace Kingdee.BOS.Core
{
    public class Schedule
    {
        public string ScheduleId { get; set; }
        /// <summary>The scheduled task's type (its settings' key).</summary>
        public string ScheduleTypeId { get; set; }
        /// <summary>The task's own parameter text, as its settings hold it.</summary>
        public string Parameters { get; set; }
        public ExecuteIntervalUnit ExecuteIntervalUnit { get; set; }
        /// <summary>How many units of ExecuteIntervalUnit lie between two runs.</summary>
        public int ExecuteInterval { get; set; }
        /// <summary>A run asked by hand (a test run), not by the timer.</summary>
        public bool IsDebug { get; set; }
    }

    public enum ExecuteIntervalUnit
    {
        Minute, Day, Week, Month, Year
    }
}

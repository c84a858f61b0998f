/*
 * Checks the schedule rule built from a task's time settings: fixed daily points, a repeating
 * window, and rejection of malformed schedule strings. Each test builds the rule through Rule,
 * then calls CheckTime with chosen clock values and reads back the flags, strings and wait times
 * the rule exposes.
 */
using System;
using IxbeNo.DE.BossReport.DataClear.Model;
using Xunit;

namespace BossReportDataClear.Tests
{
    public class TaskTimingTests
    {
        /// <summary>
        /// Wraps the three schedule fields in a task record, so the rule is built the same way for
        /// every test; the tests use type 0 for fixed points and 1 for the window.
        /// </summary>
        static TranTime Rule(byte timeType, string specTime, string intervalTime)
        {
            return new TranTime(new TaskInfo { Task_TimeType = timeType, TaskSpecTime = specTime, TaskIntervalTime = intervalTime });
        }

        [Fact]
        public void FixedTimes_MissedPointsRunOnce_NewDayResetsAndWritesBack()
        {
            TranTime rule = Rule(0, "08:00-0|12:00-0|20:00-0|", "00:00-24:00-1");
            int actions = 0;
            DateTime day = new DateTime(2026, 3, 2);

            // First check of the day at 13:00: the day's reset, then one run for 08:00 and 12:00 together.
            Assert.True(rule.CheckTime(day.AddHours(13), () => actions++));
            Assert.Equal(2, actions);
            // Each point is a time and a done flag, joined by '-' and closed by '|'. Both passed
            // points flip to 1, and the 20:00 point stays 0 until its own check.
            Assert.Equal("08:00-1|12:00-1|20:00-0|", rule.SpecTimeStr);
            Assert.False(rule.CheckTime(day.AddHours(13).AddMinutes(5), () => actions++));
            Assert.True(rule.CheckTime(day.AddHours(20), () => actions++));
            // In fixed-point mode the wait is expected to read 30, even though the interval string
            // ends in 1.
            Assert.Equal(30, rule.WaitTime);

            // Next day, before the first point: flags cleared and written back, nothing due.
            Assert.False(rule.CheckTime(day.AddDays(1).AddHours(7), () => actions++));
            // The cleared flags must also reach the task record itself, not only SpecTimeStr.
            Assert.Equal("08:00-0|12:00-0|20:00-0|", rule.m_TaskInfo.TaskSpecTime);
        }

        [Fact]
        public void Interval_IsDueInsideTheHalfOpenWindow()
        {
            TranTime rule = Rule(1, "08:00-0|", "08:00-18:00-5");
            DateTime day = new DateTime(2026, 3, 2);
            // The window includes its start and excludes its end: 07:59 and 18:00 are not due, but
            // 08:00 is.
            Assert.False(rule.CheckTime(day.AddHours(8).AddMinutes(-1), () => { }));
            Assert.True(rule.CheckTime(day.AddHours(8), () => { }));
            Assert.False(rule.CheckTime(day.AddHours(18), () => { }));
            Assert.Equal(5, rule.WaitTime);

            // A trailing wait of 0 is expected to be raised to 1.
            rule.SetTranTime(1, "08:00-18:00-0");
            Assert.Equal(1, rule.WaitTime);
        }

        [Fact]
        public void BadScheduleStrings_AreRejected()
        {
            // Points need two-digit hours, and the window needs its third part, the wait. Both bad
            // strings fail with a plain Exception.
            Assert.Throws<Exception>(() => Rule(0, "8:00-0|", "08:00-18:00-5"));
            Assert.Throws<Exception>(() => Rule(1, "08:00-0|", "08:00-18:00"));
            TranTime rule = Rule(0, "08:00-0|", "08:00-18:00-5");
            // Only types 0 and 1 are accepted, and a non-numeric wait raises FormatException.
            // After that failed call the earlier interval string is expected to remain.
            Assert.Throws<Exception>(() => rule.SetTranTime(2, "08:00-0|"));
            Assert.Throws<FormatException>(() => rule.SetTranTime(1, "08:00-18:00-x"));
            Assert.Equal("08:00-18:00-5", rule.IntervalTimeStr);
        }
    }
}

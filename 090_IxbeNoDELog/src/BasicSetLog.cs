/*
 * Names each daily file after the sender instead of the log name, as <sender>_yyyy_MM_dd.log in
 * the monthly folder.
 */
using System;

namespace IxbeNo.DE.Log
{
    public class BasicSetLog : LogBase
    {
        public BasicSetLog(string logPath, string logName) : base(logPath, logName)
        {

        }
        public override string GetFileName(string sender, DateTime curTime)
        {
            return string.Format("{0}_{1}.log", sender, curTime.ToString("yyyy_MM_dd"));
        }
    }
}

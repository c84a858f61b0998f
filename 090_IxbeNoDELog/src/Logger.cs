using System;

namespace IxbeNo.DE.Log
{
    /// <summary>
    /// One named log, handed out by LogFactory; each level writes a timestamped line into the
    /// sender's daily file through LogMotion's queue.
    /// </summary>
    public class Logger : LogBase
    {
        public Logger(string sender) : base(sender)
        {
        }

        public void Error(string content) { this.Write("ERROR", content); }

        public void Info(string content) { this.Write("INFO", content); }

        public void Debug(string content) { this.Write("DEBUG", content); }

        public void Warn(string content) { this.Write("WARN", content); }

        public void Fatal(string content) { this.Write("FATAL", content); }

        private void Write(string level, string content)
        {
            this.WriteLog(this.LogName, string.Format("{0} [{1}] {2}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), level, content));
        }
    }
}

// Stand-in for the host platform: the host's log. Writes each entry to standard error and keeps
// it in Entries, so BosHost and tests can show what a plug-in logged.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Log
{
    public static class Logger
    {
        private static readonly List<string> entries = new List<string>();

        public static IList<string> Entries { get { lock (entries) return entries.ToArray(); } }

        public static void Info(string system, string message)
        {
            Write("INFO", system, message, null);
        }

        public static void Debug(string system, string message)
        {
            Write("DEBUG", system, message, null);
        }

        public static void Error(string system, string message, Exception ex)
        {
            Write("ERROR", system, message, ex);
        }

        public static void Error(string system, string message)
        {
            Write("ERROR", system, message, null);
        }

        private static void Write(string level, string system, string message, Exception ex)
        {
            string line = string.Format("[{0}] {1}: {2}{3}", level, system, message, ex == null ? string.Empty : " | " + ex.Message);
            lock (entries) entries.Add(line);
            Console.Error.WriteLine(line);
        }
    }
}

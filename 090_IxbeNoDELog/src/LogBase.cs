/*
 * Maps a log name and a timestamp to a daily file path under a per-month folder and passes each
 * message to LogMotion's write queue. A constructor fixes the root folder once. The virtual
 * GetLogPath and GetFileName then only add the month folder and file name, and subclasses override
 * them to change the layout.
 */
using System;
using System.IO;

namespace IxbeNo.DE.Log
{
    public class LogBase
    {
        /// <summary>
        /// Holds the last directory checked, so the existence check and creation run only when the
        /// target folder changes, such as at a month change.
        /// </summary>
        protected string m_OldFileDirPath = string.Empty;
        protected string m_LogName = string.Empty;
        protected string m_logPath = string.Empty;
        public string LogPath { get { return m_logPath; } }
        public string LogName { get { return m_LogName; } }
        public LogBase()
        {
            this.m_LogName = "LogBase";
            this.m_logPath = Path.Combine(LogMotion.LogDirectory, "LogBase");
        }
        public LogBase(string logName)
        {
            if (string.IsNullOrEmpty(logName))
            {
                throw new Exception("logName cannot be empty  ");
            }
            this.m_LogName = logName;
            this.m_logPath = Path.Combine(LogMotion.LogDirectory, logName);
        }
        /// <summary>
        /// An empty logPath falls back to LogMotion.LogDirectory as it reads at construction, so a
        /// directory given later to LogMotion.Start does not move an existing log.
        /// </summary>
        public LogBase(string logPath, string logName)
        {
            if (string.IsNullOrEmpty(logName))
            {
                throw new Exception("logName cannot be empty  ");
            }
            if (!string.IsNullOrEmpty(logPath))
            {
                this.m_logPath = Path.Combine(logPath, logName);
            }
            else
            {
                this.m_logPath = Path.Combine(LogMotion.LogDirectory, logName);
            }
            this.m_LogName = logName;
        }
        /// <summary>
        /// 获取日志路径   
        /// 可以按用途建立多个LogPath,重写GetLogPath和GetFileName
        /// </summary>
        /// <param name="curTime"></param>
        /// <returns></returns>
        public virtual string GetLogPath(string sender, DateTime curTime)
        {
            // For example, LogName Food gives <LogPath>/yyyy_MM/Food_yyyy_MM_dd.log, which is a
            // new file each day and a new folder each month.
            string FilePath = Path.Combine(this.LogPath, curTime.ToString("yyyy_MM"), this.GetFileName(sender, curTime));
            string curFileDir = Path.GetDirectoryName(FilePath);
            if (m_OldFileDirPath != curFileDir)
            {
                if (!Directory.Exists(curFileDir))
                {
                    Directory.CreateDirectory(curFileDir);
                }
                m_OldFileDirPath = curFileDir;
            }
            return FilePath;
        }
        /// <summary>
        /// 获取文件名称 
        /// 可以重载，换一个 命名方式
        /// </summary>
        /// <param name="curTime"></param>
        /// <returns></returns>
        public virtual string GetFileName(string sender, DateTime curTime)
        {
            return string.Format("{0}_{1}.log", LogName, curTime.ToString("yyyy_MM_dd"));
        }
        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="content"></param>
        public void WriteLog(object sender, string content)
        {
            // The file is picked by the current time at enqueue. A null sender throws here, and
            // the text is queued only while LogMotion is running.
            string filePath = GetLogPath(sender.ToString(), DateTime.Now);
            LogMotion.WriteLog(filePath, content);
        }
        /// <summary>
        /// 获得一段时间内的所有日志
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        public string GetLog(string sender, DateTime startTime, DateTime endTime)
        {
            return string.Empty;
        }
    }
}

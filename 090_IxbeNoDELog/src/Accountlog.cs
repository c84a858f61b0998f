/*
 * Financial-data log that keeps LogBase's default folder and daily file naming.
 */
namespace IxbeNo.DE.Log
{
    /// <summary>
    /// 财务数据日志
    /// </summary>
    public class Accountlog : LogBase
    {
        public Accountlog(string logPath, string logName) : base(logPath, logName)
        {

        }
    }
}

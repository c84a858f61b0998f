/*
 * Log type that uses LogBase's default path and daily file naming unchanged.
 */
namespace IxbeNo.DE.Log
{
    public class ExchangeStateLog : LogBase
    {
        public ExchangeStateLog(string logPath, string logName) : base(logPath, logName)
        {

        }
    }
}

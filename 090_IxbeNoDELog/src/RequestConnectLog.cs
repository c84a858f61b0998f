/*
 * Request-connection log using LogBase's default folder and daily file naming.
 */
namespace IxbeNo.DE.Log
{
    public class RequestConnectLog : LogBase
    {
        public RequestConnectLog(string logPath, string logName) : base(logPath, logName)
        {

        }
    }
}

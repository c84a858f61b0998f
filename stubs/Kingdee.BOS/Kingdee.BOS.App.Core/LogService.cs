// Stand-in for the host platform: the operation log service; an entry goes where
// LogServiceHelper.WriteLog sends it (the host's log).
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Log;

namespace Kingdee.BOS.App.Core
{
    public class LogService : ILogService
    {
        public void WriteLog(Context ctx, LogObject logObject)
        {
            Kingdee.BOS.ServiceHelper.LogServiceHelper.WriteLog(ctx, logObject);
        }
    }
}

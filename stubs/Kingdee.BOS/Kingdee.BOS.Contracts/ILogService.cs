// Stand-in for the host platform: the operation log service.
using Kingdee.BOS.Core.Log;

namespace Kingdee.BOS.Contracts
{
    public interface ILogService
    {
        void WriteLog(Context ctx, LogObject logObject);
    }
}

// Stand-in for the host platform: the operation log; an entry goes to the host's log
// (Kingdee.BOS.Log.Logger), as a form model's WriteLog does.
using Kingdee.BOS.Core.Log;

namespace Kingdee.BOS.ServiceHelper
{
    public static class LogServiceHelper
    {
        public static void WriteLog(Context ctx, LogObject log)
        {
            Kingdee.BOS.Log.Logger.Info("OperateLog", string.Format("{0} {1}: {2}", log.ObjectTypeId, log.OperateName, log.Description));
        }
    }
}

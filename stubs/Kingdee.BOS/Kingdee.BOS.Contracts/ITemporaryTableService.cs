// Stand-in for the host platform: the work table service contract (served by Kingdee.BOS.Host.PlatformTemporaryTableService).
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Contracts
{
    public interface ITemporaryTableService
    {
        void DropTable(Context ctx, HashSet<string> tableNames);
    }
}

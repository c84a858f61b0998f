// Stand-in for the host platform: the work table service: drops the named work tables.
using System;
using System.Collections.Generic;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;

namespace Kingdee.BOS.Host
{
    public class PlatformTemporaryTableService : ITemporaryTableService
    {
        public void DropTable(Context ctx, HashSet<string> tableNames)
        {
            foreach (string t in tableNames) DBUtils.DropSessionTemplateTable(ctx, t);
        }
    }
}

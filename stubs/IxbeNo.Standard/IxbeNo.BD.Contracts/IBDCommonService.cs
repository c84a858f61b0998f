// Stand-in for the platform maker's standard modules: the base data module's common service (the
// base data a user may see in a report, as a condition).
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Core.Permission.Objects;

namespace IxbeNo.BD.Contracts
{
    public interface IBDCommonService
    {
        string GetBaseDataIsolationSql(Context ctx, string configTable, string formId, List<BaseDataTempTable> baseDataTempTables);
    }
}

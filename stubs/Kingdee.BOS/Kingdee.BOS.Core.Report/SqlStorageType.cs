// Stand-in for the host platform: the storage type of a report column (callers write some names in
// two spellings).
using System;

namespace Kingdee.BOS.Core.Report
{
    public enum SqlStorageType
    {
        Sqlvarchar = 0,
        SqlVarchar = 0,
        SqlDecimal = 1,
        SqlDatetime = 4,
        SqlDateTime = 4
    }
}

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
        Sqldecimal = 1,
        SqlInt = 2,
        Sqlint = 2,
        SqlBigInt = 3,
        SqlDatetime = 4,
        SqlDateTime = 4,
        SqlSmalldatetime = 5,
        SqlBoolean = 6,
        SqlMoney = 7,
        Sqlmoney = 7,
        SqlNvarchar = 8
    }
}

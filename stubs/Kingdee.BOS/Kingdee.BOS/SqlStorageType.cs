// Stand-in for the host platform: the storage type of a report column (callers write some names in
// two spellings).
using System;

namespace Kingdee.BOS
{
    public enum SqlStorageType
    {
        Sqlvarchar = 0,
        SqlVarchar = 0,
        Sqlnvarchar = 0,
        SqlChar = 0,
        SqlDecimal = 1,
        Sqldecimal = 1,
        Decimal = 1,
        Sqlserver_Decimal = 1,
        Sqlo_new_decimalN = 1,
        SqlInt = 2,
        Sqlint = 2,
        Sqlserver_Int = 2,
        SqlMoney = 3,
        Sqlmoney = 3,
        Sqlserver_Money = 3,
        SqlBigInt = 6,
        SqlDatetime = 4,
        SqlDateTime = 4,
        Sqldatetime = 4,
        SqlSmalldatetime = 5,
        Sqlsmalldatetime = 5,
        SqlTimestamp = 7
    }
}

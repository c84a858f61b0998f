// Stand-in for the host platform: small enums of the Kingdee.BOS namespace.
namespace Kingdee.BOS
{
    public enum DatabaseType
    {
        MS_SQL_Server = 0,
        MsSqlServer = 0,
        Oracle = 1,
        MySql = 2
    }

    public enum KDDbType
    {
        AnsiString, Binary, Byte, Boolean, Currency, Date, DateTime, Decimal, Double, Guid,
        Int16, Int32, Int64, SByte, Single, String, UInt16, UInt32, UInt64, NVarChar,
        Int = Int32,
        udt, udttStringList, udt_inttable
    }
}

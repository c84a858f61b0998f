// Stand-in for the host platform: small enums of the Kingdee.BOS namespace.
namespace Kingdee.BOS
{
    public enum DatabaseType
    {
        MS_SQL_Server = 0,
        MSSqlServer = 0,
        MsSqlServer = 0,
        Sqlserver = 0,
        MsSql = 0,
        Oracle = 1,
        MySql = 2,
        Pg = 3,
        MySql_5_6_Plus = 4
    }

    /// <summary>The kinds of client a form is shown in.</summary>
    public enum ClientType
    {
        Html = 0,
        Mobile = 4,
        WebApi = 8
    }

    public enum KDDbType
    {
        Int32, Int64, String, AnsiString, udt_inttable, udttStringList, udt_nvarchartable,
        Int, Int16, Boolean, Byte, Currency, DateTime, Decimal, Double, Guid, SByte, Single, UInt16, UInt32, UInt64,
        Date, NVarChar, Binary,
        /// <summary>A list of 64-bit ids (a table-valued parameter on the host).</summary>
        Int64_2,
        /// <summary>A list of strings (a table-valued parameter on the host).</summary>
        String_2
    }
}

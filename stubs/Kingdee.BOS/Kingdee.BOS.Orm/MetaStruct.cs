// Stand-in for the host platform: the storage shape a generated entity view gives each field when
// it registers it (the values its callers pass: dates, keys, short and long text, integers, amounts).
namespace Kingdee.BOS.Orm
{
    public enum MetaStruct
    {
        DateTime = 1,
        Int64 = 2,
        String = 3,
        Text = 4,
        Int32 = 5,
        Decimal = 6
    }
}

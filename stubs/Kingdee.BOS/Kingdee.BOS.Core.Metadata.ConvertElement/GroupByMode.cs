// Stand-in for the host platform: how a conversion groups source rows into target bills (All: every
// selected row grouped by the header group key, as the stand-in host's push does; OnlyOutDataObject:
// the rows only handed out, not grouped into bills).
namespace Kingdee.BOS.Core.Metadata.ConvertElement
{
    public enum GroupByMode
    {
        All,
        OnlyOutDataObject
    }
}

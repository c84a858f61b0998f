// Stand-in for the host platform: a row of a filter form's advanced filter (callers only count them).
using System;

namespace Kingdee.BOS.Core.CommonFilter
{
    [Serializable]
    public class FilterRow
    {
    }
}

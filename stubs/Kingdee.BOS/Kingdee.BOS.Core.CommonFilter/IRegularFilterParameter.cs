// Stand-in for the host platform: a list's filter as SQL text.
using System;

namespace Kingdee.BOS.Core.CommonFilter
{
    public interface IRegularFilterParameter
    {
        string Filter { get; set; }
    }
}

// Stand-in for the host platform: a list's filter as SQL text.
using System;

namespace Kingdee.BOS.Core.List
{
    public interface IRegularFilterParameter
    {
        string Filter { get; set; }
    }
}

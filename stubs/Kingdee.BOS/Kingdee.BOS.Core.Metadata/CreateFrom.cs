// Stand-in for the host platform: how a bill came to be opened.
using System;

namespace Kingdee.BOS.Core.Metadata
{
    public enum CreateFrom
    {
        Default = 0,
        Copy = 1,
        CopyData = Copy,
        CopyCreate = Copy,
        Push = 2,
        /// <summary>Made by converting another bill.</summary>
        Turnover = Push,
        Draw = 3
    }
}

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
        Draw = 3,
        DefaultAddNew = Default,
        CreateBill = 4,
        CopyBill = 5,
        CopyAndAddNew = 6,
        CopyAdd = 7,
        FromList = 8,
        Rule = 9,
        ConvertOpenFormBySelected = 10,
        /// <summary>A new bill opened on a saved one's values (the saved bill's key as the open key).</summary>
        ShareToOpenNewBill = 11
    }
}

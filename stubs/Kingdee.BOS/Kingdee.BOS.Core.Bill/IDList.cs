// Stand-in for the host platform: the ids of the rows of the list a bill was opened from (the bill
// pages through them).
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.Bill
{
    [Serializable]
    public class IDList : List<object>
    {
    }
}

// Stand-in for the host platform: the filter a list's group tree adds to the list.
using System;

namespace Kingdee.BOS.Core.List
{
    [Serializable]
    public class TreeViewFilterParameter
    {
        public string FilterString { get; set; }
        public bool IgnoreSelectedGroupIds { get; set; }
    }
}

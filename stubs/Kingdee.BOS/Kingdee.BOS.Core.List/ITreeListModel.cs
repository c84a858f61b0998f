// Stand-in for the host platform: a list whose rows are filtered by the group chosen in its tree.
using System;

namespace Kingdee.BOS.Core.List
{
    public interface ITreeListModel
    {
        object TreeViewFilterParameter { get; }
    }
}

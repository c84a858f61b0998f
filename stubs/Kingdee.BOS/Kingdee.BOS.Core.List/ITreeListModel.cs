// Stand-in for the host platform: a list whose rows are filtered by the group chosen in its tree.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.List
{
    public interface ITreeListModel
    {
        object TreeViewFilterParameter { get; }
        /// <summary>The form group the tree shows (its id).</summary>
        string CurrGroupId { get; }
        /// <summary>The chosen group node's id; null for the root or none.</summary>
        object CurrSelectIds { get; }
        /// <summary>The group whose rows the list shows: the chosen node's id.</summary>
        object CurrGroupParentId { get; }
        /// <summary>The group nodes loaded into the tree, and each one's place among its siblings.</summary>
        List<Kingdee.BOS.Core.Metadata.TreeNode> LoadedGroupNodes { get; }
        Dictionary<string, int> GroupNodePosition { get; }
    }
}

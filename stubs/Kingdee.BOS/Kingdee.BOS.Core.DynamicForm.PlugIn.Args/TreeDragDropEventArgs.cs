// Stand-in for the host platform: raised when a tree node is dragged.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    /// <summary>
    /// Holds the tree's key and the ids of the dragged and target nodes.
    /// </summary>
    public class TreeDragDropEventArgs : CancelEventArgs
    {
        public TreeDragDropEventArgs(string key, string sourceId, string targetId)
        {
            Key = key;
            SourceId = sourceId;
            TargetId = targetId;
        }

        public string Key { get; set; }
        public string SourceId { get; set; }
        public string TargetId { get; set; }
    }
}

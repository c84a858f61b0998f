// Stand-in for the host platform: raised when a tree node is clicked.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class TreeNodeArgs : EventArgs
    {
        public TreeNodeArgs(string key, string nodeId)
        {
            Key = key;
            NodeId = nodeId;
            SelectNodeIds = new List<string> { nodeId };
        }

        public string Key { get; set; }
        public string NodeId { get; set; }
        /// <summary>The nodes selected: the one clicked.</summary>
        public List<string> SelectNodeIds { get; set; }
    }
}

// Stand-in for the host platform: raised when a tree loads its data.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class TreeLoadDataArgs : CancelEventArgs
    {
        public TreeLoadDataArgs(string key, string nodeId)
        {
            Key = key;
            NodeId = nodeId;
        }

        public string Key { get; set; }
        public string NodeId { get; set; }
    }
}

// Stand-in for the host platform: a tree control: the root node it shows, whether it is expanded
// and the node selected, kept for the caller to read.
using System;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel
{
    public class TreeView : Control
    {
        public TreeView(string key) : base(key) { }

        public TreeNode RootNode { get; private set; }

        public void SetRootNode(TreeNode node)
        {
            RootNode = node;
            CustomProperties["root"] = node == null ? null : node.text;
        }

        /// <summary>The node shown selected.</summary>
        public void Select(string nodeId)
        {
            CustomProperties["selected"] = nodeId;
        }

        public void SetExpanded(bool expanded)
        {
            CustomProperties["expanded"] = expanded;
        }
    }
}

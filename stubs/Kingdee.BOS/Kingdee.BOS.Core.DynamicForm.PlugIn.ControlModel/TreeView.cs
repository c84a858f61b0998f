// Stand-in for the host platform: a tree control: the root node it shows, whether it is expanded
// and the node selected, kept for the caller to read.
using System;
using System.Collections.Generic;
using System.Linq;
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

        /// <summary>Whether several nodes can be ticked.</summary>
        public void SetMutliSelect(bool multi)
        {
            CustomProperties["multiselect"] = multi;
        }

        /// <summary>Adds nodes under the node of the given id (kept as that node's children).</summary>
        public void AddNodes(string parentId, List<TreeNode> nodes)
        {
            AddedNodes[parentId] = new List<TreeNode>(nodes);
            CustomProperties["nodes[" + parentId + "]"] = string.Join(",", nodes.Select(n => n.id));
        }

        /// <summary>Takes the node of the id off the tree (from the nodes added; kept as removed).</summary>
        public void RemoveNode(string nodeId)
        {
            foreach (var nodes in AddedNodes.Values) nodes.RemoveAll(n => n.id == nodeId);
            CustomProperties["removed"] = nodeId;
        }

        public Dictionary<string, List<TreeNode>> AddedNodes { get; } = new Dictionary<string, List<TreeNode>>();
    }
}

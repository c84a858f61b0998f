// Stand-in for the host platform: a node of a tree control.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.Metadata
{
    [Serializable]
    public class TreeNode
    {
        public TreeNode()
        {
            children = new List<TreeNode>();
        }

        public string id { get; set; }
        public string parentid { get; set; }
        public string text { get; set; }
        public List<TreeNode> children { get; set; }
        /// <summary>The node's style class (e.g. parentnode).</summary>
        public string cls { get; set; }
        /// <summary>The node's kind, as its tree's owner names it.</summary>
        public string xtype { get; set; }
    }
}

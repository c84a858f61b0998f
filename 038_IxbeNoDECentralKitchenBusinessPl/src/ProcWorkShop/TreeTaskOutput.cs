/*
 * A task-tree node that adds a key, a BOM type and child nodes of its own type, so output nodes
 * nest into a tree.
 */
using System.Collections.Generic;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn.ProcWorkShop
{
    public class TreeTaskOutput : TreeTask
    {
        public TreeTaskOutput() { }
        /// <summary>
        /// 任务标识
        /// </summary>
        public long key { get; set; }
        /// <summary>
        /// BOM类型
        /// </summary>
        public string bomType { get; set; }
        public List<TreeTaskOutput> child { get; set; }
        /// <summary>
        /// The child list is created on the first add, so a node that never receives a child keeps
        /// child as null.
        /// </summary>
        public void AddChildNode(TreeTaskOutput node) {
            if (child == null) {
                child = new List<TreeTaskOutput>();
            }
            child.Add(node);
        }
    }
}

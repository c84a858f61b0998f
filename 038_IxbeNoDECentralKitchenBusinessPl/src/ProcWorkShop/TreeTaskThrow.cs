/*
 * A task-tree node that adds a BOM child entry id and nests children of its own type; the child
 * list is created on the first add, otherwise it stays null.
 */
using System.Collections.Generic;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn.ProcWorkShop
{
    public class TreeTaskThrow : TreeTask
    {
        /// <summary>
        /// BOM子项Id，可用于下投标识
        /// </summary>
        public int bomChildEntryID { get; set; }
        public List<TreeTaskThrow> child { get; set; }
        public void AddChildNode(TreeTaskThrow node)
        {
            if (child == null)
            {
                child = new List<TreeTaskThrow>();
            }
            child.Add(node); 
        }
    }
}

// Stand-in for the host platform: a business flow instance: the rows of one document trail, each
// linked to the source row it was made from.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kingdee.BOS.BusinessEntity.BusinessFlow
{
    [Serializable]
    public class BusinessFlowInstance
    {
        public BusinessFlowInstance()
        {
            Nodes = new List<RouteTreeNode>();
        }

        public List<RouteTreeNode> Nodes { get; private set; }

        /// <summary>The instance's rows of the given table.</summary>
        public List<RouteTreeNode> SerarchTargetFormNodes(string tableNumber)
        {
            return Nodes.Where(n => string.Equals(n.Id.Tbl, tableNumber, StringComparison.OrdinalIgnoreCase)).ToList();
        }
    }

    [Serializable]
    public class BusinessFlowInstanceCollection : List<BusinessFlowInstance>
    {
    }
}

// Stand-in for the host platform: one row of a business flow (document link) tree: an entry row of
// a table, and the source row it was made from.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.BusinessEntity.BusinessFlow
{
    [Serializable]
    public class RouteTreeNode
    {
        public RouteTreeNode(string table, long entityId)
        {
            Id = new RouteTreeNodeId { Tbl = table, EId = entityId };
        }

        public RouteTreeNodeId Id { get; private set; }
        public RouteTreeNode ParentNode { get; set; }
    }

    /// <summary>A row of a business flow: its table number and entry id.</summary>
    [Serializable]
    public class RouteTreeNodeId
    {
        public string Tbl { get; set; }
        public long EId { get; set; }
    }
}

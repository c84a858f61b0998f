// Stand-in for the host platform: an item of a menu bar.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.Metadata.BarElement
{
    [Serializable]
    public class BarItem
    {
        public BarItem()
        {
            Children = new List<BarItem>();
        }

        public string Key { get; set; }
        public string ParentKey { get; set; }
        /// <summary>The permission item the item's operation is checked against.</summary>
        public string PermissionItemId { get; set; }
        public List<BarItem> Children { get; private set; }

        public List<BarItem> GetChildren()
        {
            return Children;
        }
    }
}

// Stand-in for the host platform: an item of a menu bar: its key, caption and where it shows.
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
        public LocaleValue Caption { get; set; }
        /// <summary>Where the item shows: flags, one a place (0: nowhere).</summary>
        public int Visible { get; set; } = -1;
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

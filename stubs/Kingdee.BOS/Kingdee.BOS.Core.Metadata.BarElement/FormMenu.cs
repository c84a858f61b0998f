// Stand-in for the host platform: a menu bar of a form: top-level bar items by key.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.Metadata.BarElement
{
    [Serializable]
    public class FormMenu : BarDataManager
    {
        public Dictionary<string, BarItem> GetTopLevelBarItems()
        {
            var d = new Dictionary<string, BarItem>();
            foreach (BarItem b in BarItems) if (string.IsNullOrEmpty(b.ParentKey)) d[b.Key] = b;
            return d;
        }
    }
}

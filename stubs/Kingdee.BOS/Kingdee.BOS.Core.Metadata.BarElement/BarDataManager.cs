// Stand-in for the host platform: the bar items of a menu or tool bar.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.Metadata.BarElement
{
    [Serializable]
    public class BarDataManager
    {
        public List<BarItem> BarItems { get; private set; } = new List<BarItem>();
    }
}

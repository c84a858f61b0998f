// Stand-in for the host platform: the fixed filter a list is opened with.
using System;

namespace Kingdee.BOS.Core.CommonFilter
{
    [Serializable]
    public class ListRegularFilterParameter : IRegularFilterParameter
    {
        public string Filter { get; set; }
        public bool FilterChanged { get; set; }
            public string OrderBy { get; set; }
        /// <summary>The entities whose rows the list shows (the header's when none).</summary>
        public System.Collections.Generic.List<string> SelectEntitys { get; set; }
    }
}

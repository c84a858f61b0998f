// Stand-in for the host platform: how a shown form is laid out.
using System;

namespace Kingdee.BOS.Core.DynamicForm
{
    [Serializable]
    public class OpenStyle
    {
        public ShowType ShowType { get; set; }
        public string TagetKey { get; set; }
        /// <summary>The page the shown form is kept under (shown again, not made anew).</summary>
        public string CacheId { get; set; }
    }
}

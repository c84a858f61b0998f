// Stand-in for the host platform: a saved filter scheme: the form it belongs to.
using System;

namespace Kingdee.BOS.Core.CommonFilter
{
    [Serializable]
    public class FilterSchemeEntity
    {
        public string FormID { get; set; }
    }
}

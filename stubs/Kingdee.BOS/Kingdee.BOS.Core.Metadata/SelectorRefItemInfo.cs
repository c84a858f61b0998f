// Stand-in for the host platform: a field of a referenced base data object to read in a query
// ("FOrgId.FName"), under the property name the caller gives.
using System;

namespace Kingdee.BOS.Core.Metadata
{
    [Serializable]
    public class SelectorRefItemInfo : SelectorItemInfo
    {
        public SelectorRefItemInfo(string key) : base(key)
        {
        }
    }
}

// Stand-in for the host platform: an entity a list can show, and whether the filter ticked it.
using System;
using Kingdee.BOS.Core.Enums;

namespace Kingdee.BOS.Core.CommonFilter
{
    [Serializable]
    public class FilterEntity
    {
        public string Key { get; set; }
        public bool Selected { get; set; }
        public BOSEnums.Enum_EntityType EntityType { get; set; }
    }
}

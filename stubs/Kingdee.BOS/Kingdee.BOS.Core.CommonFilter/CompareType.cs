// Stand-in for the host platform: a way a filter row compares its field (Id is the SQL operator).
using System;

namespace Kingdee.BOS.Core.CommonFilter
{
    [Serializable]
    public class CompareType
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}

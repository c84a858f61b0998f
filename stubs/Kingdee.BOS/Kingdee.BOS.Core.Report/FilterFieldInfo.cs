// Stand-in for the host platform: the filter form's fields a report shows (its shown columns).
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.CommonFilter;

namespace Kingdee.BOS.Core.Report
{
    [Serializable]
    public class FilterFieldInfo
    {
        public List<DspInstance> DspColumnFieldList { get; } = new List<DspInstance>();
    }
}

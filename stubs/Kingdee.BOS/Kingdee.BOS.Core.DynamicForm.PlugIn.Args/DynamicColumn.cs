// Stand-in for the host platform: a column a print data source adds at print time.
using System;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    [Serializable]
    public class DynamicColumn
    {
        public string Caption { get; set; }
        public string FieldKey { get; set; }
        public bool IsStatistic { get; set; }
        public int StatisticScope { get; set; }
        public int StatisticType { get; set; }
    }
}

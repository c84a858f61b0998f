// Stand-in for the host platform: the data of a mobile chart: captions and one value per category.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Mobile.Metadata.ControlDataEntity
{
    [Serializable]
    public class ChartDataEntity
    {
        public string caption { get; set; }
        public string xAxisName { get; set; }
        public string yAxisName { get; set; }
        public List<ChartDataDetail> objectData { get; set; } = new List<ChartDataDetail>();
    }
}

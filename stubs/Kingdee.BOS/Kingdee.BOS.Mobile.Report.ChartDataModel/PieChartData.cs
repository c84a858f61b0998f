// Stand-in for the host platform: a pie chart's description as the mobile client draws it: its
// title and series.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Mobile.Report.ChartDataModel
{
    [Serializable]
    public class PieChartData
    {
        public ChartTitle title { get; set; } = new ChartTitle();
        public List<PieChartSeries> series { get; set; } = new List<PieChartSeries>();

        /// <summary>The slices, as "name=value, ..." per series.</summary>
        public override string ToString()
        {
            return "pie: " + string.Join("; ", series.ConvertAll(s => string.Join(", ", s.data)));
        }
    }

    [Serializable]
    public class ChartTitle
    {
        public bool show { get; set; } = true;
    }
}

// Stand-in for the host platform: one slice of a pie chart.
using System;

namespace Kingdee.BOS.Mobile.Report.ChartDataModel
{
    [Serializable]
    public class PieChartSeriesItem
    {
        public string name { get; set; }
        public decimal value { get; set; }

        public override string ToString()
        {
            return name + "=" + value;
        }
    }
}

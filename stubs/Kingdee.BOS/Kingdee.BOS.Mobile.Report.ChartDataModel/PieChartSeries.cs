// Stand-in for the host platform: a series of a pie chart: its slices and how they are drawn.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Mobile.Report.ChartDataModel
{
    [Serializable]
    public class PieChartSeries
    {
        public string[] radius { get; set; }
        public bool clickable { get; set; }
        public List<PieChartSeriesItem> data { get; set; } = new List<PieChartSeriesItem>();
        public PieItemStyle itemStyle { get; set; } = new PieItemStyle();
    }

    [Serializable]
    public class PieItemStyle
    {
        public PieItemStyleNormal normal { get; set; } = new PieItemStyleNormal();
    }

    [Serializable]
    public class PieItemStyleNormal
    {
        public List<string> color { get; set; }
        public PieLabel label { get; set; } = new PieLabel();
    }

    [Serializable]
    public class PieLabel
    {
        public bool show { get; set; } = true;
        public string position { get; set; }
        public PieTextStyle textStyle { get; set; } = new PieTextStyle();
    }

    [Serializable]
    public class PieTextStyle
    {
        public int fontSize { get; set; }
    }
}

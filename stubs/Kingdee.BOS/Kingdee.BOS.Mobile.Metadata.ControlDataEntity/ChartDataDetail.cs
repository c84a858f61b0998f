// Stand-in for the host platform: one category of a mobile chart and its value.
using System;

namespace Kingdee.BOS.Mobile.Metadata.ControlDataEntity
{
    [Serializable]
    public class ChartDataDetail
    {
        public string categoryName { get; set; }
        public decimal categoryvalue { get; set; }
    }
}

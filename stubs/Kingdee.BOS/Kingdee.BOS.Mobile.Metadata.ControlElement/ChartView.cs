// Stand-in for the host platform: a chart control of a mobile form; the data it was given is kept
// (as "caption: category=value, ...") for the caller to read.
using System;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Mobile.Metadata.ControlDataEntity;

namespace Kingdee.BOS.Mobile.Metadata.ControlElement
{
    public class ChartView : Control
    {
        public ChartView(string key) : base(key) { }

        public ChartDataEntity Items { get; private set; }

        /// <summary>Whether the chart shows its button that clears the selection.</summary>
        public void SetClearButtonVisible(bool visible)
        {
            SetCustomPropertyValue("clearButton", visible);
        }

        public void SetItems(ChartDataEntity data)
        {
            Items = data;
            SetCustomPropertyValue("items", data.caption + ": " + string.Join(", ", data.objectData.Select(d => d.categoryName + "=" + d.categoryvalue)));
        }
    }
}

using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// Classifies each row's date as a weekend or a weekday whenever the date changes.
    /// </summary>
    [Description("促销方案预测增量表单插件")]
    public class PromSchemeIncEdit : AbstractBillPlugIn
    {
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FDATE":
                    DateTime time = Convert.ToDateTime(e.NewValue);
                    // DayOfWeek is 0 for Sunday and 6 for Saturday, so weekends get FDateType 2
                    // and all other days get 1. A null value converts to DateTime.MinValue, a
                    // Monday, which gives 1.
                    int week = (int)time.DayOfWeek;
                    if (week == 0 || week == 6)
                    {
                        this.Model.SetValue("FDateType", 2, e.Row);
                    }
                    else
                    {
                        this.Model.SetValue("FDateType", 1, e.Row);
                    }
                    break;
            }
        }
    }
}

/*
 * A mobile gross-profit report drawn as a bar chart with one bar per store. OnInitialize takes the
 * FILTER dictionary from the open parameters and also sets the progress text field. AfterBindData
 * queries the profit service with that filter and fills the chart. The TOP and LAST buttons
 * rewrite FOrder in the same dictionary, mirror the choice in two checkboxes and re-query. The
 * filter button opens the shared filter form with this report's id.
 */
using System;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Mobile;
using Kingdee.BOS.Mobile.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Mobile.Metadata.ControlDataEntity;
using Kingdee.BOS.Mobile.Metadata.ControlElement;
using IxbeNo.DE.Mobile.ServiceHelper;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Mobile.Business.PlugIn.Order;

namespace IxbeNo.DE.Mobile.Business.PlugIn.BOSS
{
    public class MobileProfitRPT : AbstractMobilePlugin
    {
        /// <summary>
        /// This is replaced in OnInitialize. It holds null if FILTER is missing or has another
        /// type.
        /// </summary>
        Dictionary<string, string> filter = new Dictionary<string, string>();

        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            filter = this.View.OpenParameter.GetCustomParameter("FILTER") as Dictionary<string, string>;
            // This runs during initialization, before data binding, so the progress field is set
            // before the chart is drawn.
            test();
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            bindHistogramData(MobileProfitRptServiceHelper.GetProfitRptInfo(this.Context, filter));
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);

            switch (e.Key.ToString())
            {
                case "FBTNFILTER":
                    var reShowForm = new MobileShowParameter();
                    reShowForm.FormId = "DE_TALNOVEL_BossRPTFilter";
                    reShowForm.PKey = "01";
                    reShowForm.Status = OperationStatus.ADDNEW;
                    // This form id tells the filter form which report to reopen after a date
                    // button is pressed.
                    reShowForm.CustomParams.Add("FORMKEY", "DE_MOBILE_ProfitRPT");
                    this.View.ShowForm(reShowForm);
                    break;
                case "FBTNTOP":
                    // Only FOrder changes. The dates and organization from the filter form are
                    // kept.
                    filter["FOrder"] = "TOP";

                    // Both checkboxes are set each time, so exactly one is checked after either
                    // button.
                    this.View.Model.SetValue("FCbxTop", true);
                    this.View.Model.SetValue("FCbxLast", false);
                    bindHistogramData(MobileProfitRptServiceHelper.GetProfitRptInfo(this.Context, filter));
                    break;
                case "FBTNLAST":
                    filter["FOrder"] = "LAST";

                    this.View.Model.SetValue("FCbxTop", false);
                    this.View.Model.SetValue("FCbxLast", true);
                    bindHistogramData(MobileProfitRptServiceHelper.GetProfitRptInfo(this.Context, filter));
                    break;
            }
        }

        /// <summary>
        /// Each row adds a category named by FORGNAME with FPROFIT as a decimal value. The chart
        /// gets the whole entity at the end.
        /// </summary>
        private void bindHistogramData(DynamicObjectCollection rptData)
        {
            ChartView cv_Histogram = this.View.GetControl<ChartView>("FHistogram");

            ChartDataEntity chartDataEntity = new ChartDataEntity();
            chartDataEntity.caption = ResManager.LoadKDString("毛利润报表", "016100000000744", SubSystemType.MFG);
            chartDataEntity.xAxisName = ResManager.LoadKDString("门店", "016100000000742", SubSystemType.MFG);
            chartDataEntity.yAxisName = ResManager.LoadKDString("毛利", "016100000000745", SubSystemType.MFG);

            foreach (var item in rptData)
            {
                chartDataEntity.objectData.Add(new ChartDataDetail()
                {
                    categoryName = item["FORGNAME"].ToString(),
                    categoryvalue = Convert.ToDecimal(item["FPROFIT"])
                });
            }

            cv_Histogram.SetItems(chartDataEntity);
        }

        /// <summary>
        /// Writes the fixed value 90 into FProgressText and calls UpdateView so the client shows
        /// it.
        /// </summary>
        private void test() 
        {
            this.View.Model.SetValue("FProgressText", 90);
            this.View.UpdateView("FProgressText");
        }
    }
}

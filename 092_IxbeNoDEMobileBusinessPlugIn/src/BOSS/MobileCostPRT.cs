/*
 * A mobile cost report shown as a bar chart with one bar per store. The filter dictionary received
 * on open is kept in a field. It is used for the first query after data binding and for each
 * TOP/LAST re-query. The filter button opens the shared filter form and passes this report's form
 * id, so the filter reopens this report.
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
using IxbeNo.DE.Mobile.ServiceHelper;
using Kingdee.BOS.Mobile.Metadata.ControlElement;
using Kingdee.BOS.Mobile.Metadata.ControlDataEntity;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Mobile.Business.PlugIn.Order;

namespace IxbeNo.DE.Mobile.Business.PlugIn.BOSS
{
    public class MobileCostPRT : AbstractMobilePlugin
    {
        /// <summary>
        /// This starts empty but is replaced in OnInitialize. Because of the `as` cast, it becomes
        /// null if FILTER is absent or is not a string dictionary.
        /// </summary>
        Dictionary<string, string> filter = new Dictionary<string, string>();

        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            filter = this.View.OpenParameter.GetCustomParameter("FILTER") as Dictionary<string, string>;
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // The chart is first drawn with the filter exactly as the filter form built it, so the
            // order is TOP.
            bindHistogramData(MobileCostRptServiceHelper.GetCostRptInfo(this.Context, filter));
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
                    // The filter form reopens the form named here. It must match this report's
                    // form id.
                    reShowForm.CustomParams.Add("FORMKEY", "DE_MOBILE_CostRPT");
                    this.View.ShowForm(reShowForm);
                    break;
                case "FBTNTOP":
                    // This changes the shared dictionary, so the chosen order stays in effect for
                    // later queries until it is toggled again.
                    filter["FOrder"] = "TOP";

                    this.View.Model.SetValue("FCbxTop", true);
                    this.View.Model.SetValue("FCbxLast", false);
                    bindHistogramData(MobileCostRptServiceHelper.GetCostRptInfo(this.Context, filter));
                    break;
                case "FBTNLAST":
                    filter["FOrder"] = "LAST";

                    this.View.Model.SetValue("FCbxTop", false);
                    this.View.Model.SetValue("FCbxLast", true);
                    bindHistogramData(MobileCostRptServiceHelper.GetCostRptInfo(this.Context, filter));
                    break;
            }
        }

        /// <summary>
        /// Each returned row becomes one category, labelled with FORGNAME and valued by FCOST
        /// converted to decimal, in the order the service returns them.
        /// </summary>
        private void bindHistogramData(DynamicObjectCollection rptData)
        {
            ChartView cv_Histogram = this.View.GetControl<ChartView>("FHistogram");
            // Of the three report plugins, this is the only one that shows the chart's clear
            // button.
            cv_Histogram.SetClearButtonVisible(true);

            ChartDataEntity chartDataEntity = new ChartDataEntity();
            chartDataEntity.caption = ResManager.LoadKDString("成本报表", "016100000000741", SubSystemType.MFG);
            chartDataEntity.xAxisName = ResManager.LoadKDString("门店", "016100000000742", SubSystemType.MFG);
            chartDataEntity.yAxisName = ResManager.LoadKDString("成本", "016100000000743", SubSystemType.MFG);

            foreach (var item in rptData)
            {
                chartDataEntity.objectData.Add(new ChartDataDetail()
                {
                    categoryName = item["FORGNAME"].ToString(),
                    categoryvalue = Convert.ToDecimal(item["FCOST"])
                });
            }

            // The built entity is handed to the chart in one call after all rows are added.
            cv_Histogram.SetItems(chartDataEntity);
        }

    }
}

/*
 * A mobile turnover report drawn as a bar chart of stores against turnover. The filter dictionary
 * passed in by the filter form is stored in OnInitialize. It drives the query made after data
 * binding. The TOP and LAST buttons change its FOrder entry and re-query. The two order checkboxes
 * are disabled, so only the buttons change them.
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
using IxbeNo.DE.Mobile.Business.PlugIn.Order;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.Mobile.Business.PlugIn.BOSS
{
    public class MobileTurnoverRPT : AbstractMobilePlugin
    {
        /// <summary>
        /// This is replaced in OnInitialize by the FILTER parameter. The cast gives null for a
        /// missing or differently typed value.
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
            // Disabling the checkboxes leaves them as indicators only. Their values are set solely
            // by the TOP and LAST buttons below.
            this.View.GetControl("FCbxTop").Enabled = false;
            this.View.GetControl("FCbxLast").Enabled = false;
            bindHistogramData(MobileTurnoverRptServiceHelper.GetTurnoverRptInfo(this.Context, filter));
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
                    // This is the form id the filter form reopens, so it must equal this report's
                    // own form id.
                    reShowForm.CustomParams.Add("FORMKEY", "DE_MOBILE_TurnoverRPT");
                    this.View.ShowForm(reShowForm);
                    break;
                case "FBTNTOP":
                    // The shared dictionary is changed in place, so later re-queries keep this
                    // order.
                    filter["FOrder"] = "TOP";

                    this.View.Model.SetValue("FCbxTop", true);
                    this.View.Model.SetValue("FCbxLast", false);
                    bindHistogramData(MobileTurnoverRptServiceHelper.GetTurnoverRptInfo(this.Context, filter));
                    break;
                case "FBTNLAST":
                    filter["FOrder"] = "LAST";

                    this.View.Model.SetValue("FCbxTop", false);
                    this.View.Model.SetValue("FCbxLast", true);
                    bindHistogramData(MobileTurnoverRptServiceHelper.GetTurnoverRptInfo(this.Context, filter));
                    break;
            }
        }

        /// <summary>
        /// Each row becomes a chart category, with FORGNAME as its label and FTURNOVER converted to
        /// decimal as its value.
        /// </summary>
        private void bindHistogramData(DynamicObjectCollection rptData)
        {
            ChartView cv_Histogram = this.View.GetControl<ChartView>("FHistogram");

            ChartDataEntity chartDataEntity = new ChartDataEntity();
            chartDataEntity.caption = ResManager.LoadKDString("营业额报表", "016100000000746", SubSystemType.MFG);
            chartDataEntity.xAxisName = ResManager.LoadKDString("门店", "016100000000742", SubSystemType.MFG);
            chartDataEntity.yAxisName = ResManager.LoadKDString("营业额", "016100000000747", SubSystemType.MFG);

            foreach (var item in rptData)
            {
                chartDataEntity.objectData.Add(new ChartDataDetail()
                {
                    categoryName = item["FORGNAME"].ToString(),
                    categoryvalue = Convert.ToDecimal(item["FTURNOVER"])
                });
            }

            cv_Histogram.SetItems(chartDataEntity);
        }
    }
}

/*
 * Drives a mobile summary page that shows turnover, cost and profit totals for a filter held in a
 * string dictionary. The filter is set once during initialization. It takes either defaults (no
 * organization, today to tomorrow) or a dictionary passed in by the form that opened this one.
 * After data binding the filter is sent to the service helper, and the first returned row fills
 * three text fields. Buttons open a filter form or one of three detail reports, handing on the
 * same dictionary so the detail page works on this page's filter.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Mobile;
using Kingdee.BOS.Mobile.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Mobile.ServiceHelper;
using System;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.CommonFilter;
using IxbeNo.Core.SCM.Args;
using System.Data;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.App.Data;



namespace IxbeNo.DE.Mobile.Business.PlugIn.BOSS
{
    /// <summary>
    /// Mobile report plug-in; OnInitialize must fill filter before AfterBindData reads it to load
    /// totals.
    /// </summary>
    public class MobileBossRptList : AbstractMobilePlugin
    {
        /// <summary>
        /// 分组列表项
        /// </summary>
        private List<ListViewGroupItem> listItem = new List<ListViewGroupItem>();
        /// <summary>
        /// 筛选数据
        /// </summary>
        private Dictionary<string, string> filter = new Dictionary<string, string>();

        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            // When ISFROMFILTER is present the caller's FILTER dictionary replaces the defaults,
            // so the caller must pass a Dictionary<string,string>; the as-cast yields null for any
            // other type.
            if (View.OpenParameter.GetCustomParameter("ISFROMFILTER") == null)    //从损益表弹出来的不设置为初始化参数
            {
                // 设置默认筛选条件
                this.filter.Add("FOrgID", "");
                // Dates are stored through DateTime.ToString, so their text follows the current
                // culture; the range runs from today's midnight to tomorrow's midnight, e.g.
                // opening on the 5th gives the 5th 00:00 to the 6th 00:00.
                this.filter.Add("FBDate", DateTime.Today.ToString());
                this.filter.Add("FEDate", DateTime.Today.AddDays(1).ToString());
            }
            else   //筛选器弹出的赋值
                this.filter = View.OpenParameter.GetCustomParameter("FILTER") as Dictionary<string, string>;
        }

        /// <summary>
        /// Reloads the totals each time the view binds data, using whatever filter is current at
        /// that moment.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            SetData(MobileBossServiceHelper.GetBossRptInfo(this.Context, filter));
        }

        /// <summary>
        /// Every handled button prepares one view-mode form opened with primary key 01, and the
        /// single ShowForm at the end displays it.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            MobileShowParameter showParameter = new MobileShowParameter();
            switch (e.Key.ToUpper())
            {
                // The filter form receives this report's form id under FORMKEY.
                case "FBTNFILTER":    //筛选
                    showParameter.FormId = "DE_TALNOVEL_BossRPTFilter";
                    showParameter.PKey = "01";
                    showParameter.Status = OperationStatus.VIEW;
                    showParameter.CustomParams.Add("FORMKEY", "DE_MOBILE_BossRPT");
                    break;
                // Each detail report receives this page's filter under FILTER together with the
                // ISFROMFILTER flag, the same pair that this class's OnInitialize reads.
                case "FBTNTURNOVERDETAIL":    //营业额详情
                    showParameter.FormId = "DE_MOBILE_TurnoverRPT";
                    showParameter.PKey = "01";
                    showParameter.Status = OperationStatus.VIEW;
                    showParameter.CustomComplexParams.Add("FILTER", filter);
                    showParameter.CustomComplexParams.Add("ISFROMFILTER", true);
                    break;
                case "FBTNCOSTDETAIL":    //成本详情
                    showParameter.FormId = "DE_MOBILE_CostRPT";
                    showParameter.PKey = "01";
                    showParameter.Status = OperationStatus.VIEW;
                    showParameter.CustomComplexParams.Add("FILTER", filter);
                    showParameter.CustomComplexParams.Add("ISFROMFILTER", true);
                    break;
                case "FBTNPROFITDETAIL":    //损益详情
                    showParameter.FormId = "DE_MOBILE_ProfitRPT";
                    showParameter.PKey = "01";
                    showParameter.Status = OperationStatus.VIEW;
                    showParameter.CustomComplexParams.Add("FILTER", filter);
                    showParameter.CustomComplexParams.Add("ISFROMFILTER", true);
                    break;
            }

            // Shows whichever form the switch prepared.
            View.ShowForm(showParameter);
        }

        /// <summary>
        /// Double-clicking any row opens the turnover detail with the current filter under FILTER;
        /// no ISFROMFILTER flag is added here.
        /// </summary>
        public override void EntityRowDoubleClick(EntityRowClickEventArgs e)
        {
            MobileShowParameter showParameter = new MobileShowParameter();
            showParameter.FormId = "DE_MOBILE_TurnoverRPT";   //双击营业额详情
            showParameter.PKey = "01";
            showParameter.Status = OperationStatus.VIEW;
            showParameter.CustomComplexParams.Add("FILTER", filter);

            View.ShowForm(showParameter);
        }

        private Dictionary<string, string> buildTurnoverFilter()
        {
            Dictionary<string, string> filter = new Dictionary<string, string>()
           {
                {"FOrgID",(View.Model.GetValue("FOrgID") as DynamicObject)["ID"].ToString()},
                {"FBDate",View.Model.GetValue("FDate").ToString()},
                {"FEDate",View.Model.GetValue("FDate").ToString()},
                {"FTimeInterval",View.Model.GetValue("FTimeInterval").ToString()}
           };
            return filter;
        }


        /// <summary>
        /// 赋值
        /// </summary>
        void SetData(DynamicObjectCollection rptData)
        {
            // Totals start at zero so an empty result shows 0 in all three fields; when rows exist
            // only the first one is read and any further rows are ignored.
            double sumTurnover = 0;
            double sumCost = 0;
            double sumProfit = 0;
            if (rptData.Count != 0)
            {
                sumTurnover = Convert.ToDouble(rptData[0]["FTURNOVER"]);
                sumCost = Convert.ToDouble(rptData[0]["FCOST"]);
                sumProfit = Convert.ToDouble(rptData[0]["FPROFIT"]);
            }
            // The model values are set first, and UpdateView then pushes each of the three fields
            // to the mobile client.
            View.Model.SetValue("FtxtTurnover", sumTurnover);
            View.Model.SetValue("FtxtCost", sumCost);
            View.Model.SetValue("FtxtProfit", sumProfit);

            View.UpdateView("FtxtTurnover");
            View.UpdateView("FtxtCost");
            View.UpdateView("FtxtProfit");
        }
    }
}

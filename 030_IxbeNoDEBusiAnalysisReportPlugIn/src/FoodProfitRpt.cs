/*
 * Provides the filter form and the client plug-in for a food profit analysis report.
 * FoodProfitFilter hides two tab pages on load. It fills the year and period combo boxes from the
 * accounting system's current year and period. When OK is clicked it checks that the begin date is
 * not after the end date, and cancels the click with a message if it is. FoodProfitRpt waits until
 * data is bound, then hands the report grid FList a fixed list of column keys to use as its
 * simplified column set.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Resource;
using IxbeNo.FIN.HS.Business.PlugIn;
using IxbeNo.FIN.HS.Business.PlugIn.Filter;
using IxbeNo.FIN.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("食品利润分析报表过滤界面插件"), DisplayName("食品利润分析报表过滤界面")]
    public class FoodProfitFilter : AbstractHSFilter
    {
        private int divideBasic;

        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Tab pages FTab_P11 and FTab_P21 are hidden after base.OnLoad has finished setting up
            // the inherited HS filter form.
            base.View.StyleManager.SetVisible("FTab_P11", null, false);
            base.View.StyleManager.SetVisible("FTab_P21", null, false);
        }

        private bool OkValidate(out string errMsg)
        {
            bool isValid = true;
            StringBuilder strMsg = new StringBuilder();

            // A missing or blank date falls back to today's date at midnight. So if the begin date
            // is left blank and the end date is set to yesterday, the begin date becomes today and
            // the check fails.
            DateTime beginDate = DateTime.Today;
            if (base.View.Model.GetValue("FBeginDate") != null && base.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0)
            {
                beginDate = Convert.ToDateTime(base.View.Model.GetValue("FBeginDate"));
            }
            DateTime endDate = DateTime.Today;
            if (base.View.Model.GetValue("FEndDate") != null && base.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0)
            {
                endDate = Convert.ToDateTime(base.View.Model.GetValue("FEndDate"));
            }

            // DateTime.Compare is positive only when beginDate is later than endDate. Equal dates
            // pass, so a one-day range is valid.
            int intResult = DateTime.Compare(beginDate, endDate);
            if (intResult > 0)
            {
                // The localized format string receives the end date as {0} and the begin date as
                // {1}, both in short date form.
                strMsg.AppendLine(string.Format(ResManager.LoadKDString("截止日期{0}必须大于等于起始日期{1}。", "016054000000434", SubSystemType.HS, new object[0]),
                        endDate.ToShortDateString(),
                        beginDate.ToShortDateString()
                    ));
                isValid = false;
            }

            // The message is empty unless the check failed. AppendLine leaves a trailing line
            // break in it.
            errMsg = strMsg.ToString();

            return isValid;
        }

        #region 设置默认年度、期间
        protected override void SetYearNPeriod(string yearKey, string periodKey)
        {
            int year = 0;
            int period = 0;
            // year and period start at 0 and are filled by reference. If either is still 0
            // afterwards, the combo boxes are left untouched.
            CommonBusinessUtils.GetSystemCurYearPeriod(base.Context, base.AcctSysID, this.AcctOrgID, this.AcctPolicyID, ref year, ref period);
            // The year list is fetched before the zero check, so it is loaded even when no current
            // period is found.
            List<string> curYear = CommonServiceHelper.GetAcctYear(base.Context, this.AcctSysID, this.AcctOrgID, this.AcctPolicyID, true, "HS");
            if (year != 0 && period != 0)
            {
                // Periods are listed only for the current year returned above.
                List<string> curPeriod = CommonServiceHelper.GetAccountPeriod(base.Context, this.AcctSysID, this.AcctOrgID, this.AcctPolicyID, year, true, "HS");
                // The combos are rebound and set only when both fields already hold a value in the
                // model; otherwise nothing changes.
                if (base.View.Model.GetValue(yearKey) != null && base.View.Model.GetValue(periodKey) != null)
                {
                    base.BindComboxByKey(curYear, yearKey);
                    base.BindComboxByKey(curPeriod, periodKey);
                    // Items are bound first, then the current year and period are selected in the
                    // lists just loaded.
                    base.View.Model.SetValue(yearKey, year);
                    base.View.Model.SetValue(periodKey, period);
                }
            }
        }
        #endregion
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            string key;
            switch (key = e.Key.ToUpperInvariant())
            {
                // Only the OK button is validated. A failing date check shows an advisory message
                // titled with the report name and cancels the click.
                case "FBTNOK":
                    {
                        string errMsgStr = string.Empty;
                        if (!this.OkValidate(out errMsgStr))
                        {
                            View.ShowMessage(errMsgStr, MessageBoxOptions.OK, ResManager.LoadKDString("食品利润分析报表", "016054000000503", SubSystemType.HS, new object[0]), MessageBoxType.Advise);
                            e.Cancel = true;
                            return;
                        }
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Report-side plug-in whose only added behavior is choosing the simplified columns once the
    /// data is bound.
    /// </summary>
    [Description("食品利润分析报表客户端插件"), DisplayName("食品利润分析报表")]
    public class FoodProfitRpt : AbstractSysReportPlugIn
    {
        //1、初始化简化格式
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Runs after base.AfterBindData has completed.
            SetSimpleCols(); //精简显示列
        }

        //精简格式
        private void SetSimpleCols()
        {                  
            // Column keys are upper case. Descriptive columns come first, followed by four groups
            // of seven: opening, receipts, issues and closing. Each group holds quantity and unit
            // price in base, stock and secondary units, plus an amount.
            List<string> simpleColsList = new List<string>();
            simpleColsList.Add("FMATERIALTYPENAME"); //物料类别 
            simpleColsList.Add("FSTOCKNAME"); //仓库 
            simpleColsList.Add("FMATERIALNUMBER"); //物料编码 
            simpleColsList.Add("FMATERIALNAME"); //物料名称 
            simpleColsList.Add("FMATERIALMODEL"); //物料型号 
            simpleColsList.Add("FAUXPROP"); //辅助属性 
            simpleColsList.Add("FLOTNO"); //生产批号 
            simpleColsList.Add("FDATE"); //业务日期 
            simpleColsList.Add("FBILLTYPENAME"); //单据类型 
            simpleColsList.Add("FBILLNO"); //业务单号 
            simpleColsList.Add("FBILLNAME"); //业务名称 
            simpleColsList.Add("FBASEUNITNAME"); //基本库存单位 
            simpleColsList.Add("FSTOCKUNITNAME"); //保管库存单位 
            simpleColsList.Add("FSECUNITNAME"); //辅助库存单位
            #region 简化期初            
            simpleColsList.Add("FBASEQCQTY"); //期初基本数量 
            simpleColsList.Add("FBASEQCPRICE"); //期初基本单价 
            simpleColsList.Add("FSTOCKQCQTY"); //期初库存数量 
            simpleColsList.Add("FSTOCKQCPRICE"); //期初库存单价 
            simpleColsList.Add("FSECQCQTY"); //期初辅助数量 
            simpleColsList.Add("FSECQCPRICE"); //期初辅助单价 
            simpleColsList.Add("FQCAMOUNT"); //期初金额
            #endregion
            #region 简化本期收入            
            simpleColsList.Add("FBASEINQTY"); //本期收入基本数量 
            simpleColsList.Add("FBASEINPRICE"); //本期收入基本单价 
            simpleColsList.Add("FSTOCKINQTY"); //本期收入库存数量 
            simpleColsList.Add("FSTOCKINPRICE"); //本期收入库存单价 
            simpleColsList.Add("FSECINQTY"); //本期收入辅助数量 
            simpleColsList.Add("FSECINPRICE"); //本期收入辅助单价 
            simpleColsList.Add("FINAMOUNT"); //本期收入金额
            #endregion
            #region 简化本期发出            
            simpleColsList.Add("FBASEOUTQTY"); //本期发出基本数量 
            simpleColsList.Add("FBASEOUTPRICE"); //本期发出基本单价 
            simpleColsList.Add("FSTOCKOUTQTY"); //本期发出库存数量 
            simpleColsList.Add("FSTOCKOUTPRICE"); //本期发出库存单价 
            simpleColsList.Add("FSECOUTQTY"); //本期发出辅助数量 
            simpleColsList.Add("FSECOUTPRICE"); //本期发出辅助单价 
            simpleColsList.Add("FOUTAMOUNT"); //本期发出金额
            #endregion
            #region 简化期末         
            simpleColsList.Add("FBASEJCQTY"); //期末基本数量 
            simpleColsList.Add("FBASEJCPRICE"); //期末基本单价 
            simpleColsList.Add("FSTOCKJCQTY"); //期末库存数量 
            simpleColsList.Add("FSTOCKJCPRICE"); //期末库存单价 
            simpleColsList.Add("FSECJCQTY"); //期末辅助数量 
            simpleColsList.Add("FSECJCPRICE"); //期末辅助单价 
            simpleColsList.Add("FJCAMOUNT"); //期末金额
            #endregion
            // The whole list is passed to the FList grid in a single SetSimplizationColumns call.
            EntryGrid entryGrid = this.View.GetControl<EntryGrid>("FList");
            entryGrid.SetSimplizationColumns(simpleColsList);
        }
        //背景色更新
        private void SetSumRowBackcolor(int row = -1)
        {
            #region 背景色区分： 
            //序号FORDERBY小于100：灰色#CCCCCC
            //序号FORDERBY大于等于100：无颜色
            #endregion
            EntryGrid entryGrid = this.View.GetControl<EntryGrid>("FList");
            bool IsHML = false; //是否为100以下序号
            int beginRow = row, endRow = beginRow + 1;
            List<KeyValuePair<int, string>> cellBgColor = new List<KeyValuePair<int, string>>();
            if (row == -1)
            {
                beginRow = 0;
                endRow = this.View.Model.GetEntryRowCount("FList");
            }
            for (int i = beginRow; i < endRow; i++)
            {
                IsHML = (Convert.ToInt32(this.View.Model.GetValue("FORDERBY", i)) < 100) ? true : false;
                cellBgColor.Add(new KeyValuePair<int, string>(i, IsHML ? "#CCCCCC" : ""));
            }
            entryGrid.SetRowBackcolor(cellBgColor);
        }
    }
}

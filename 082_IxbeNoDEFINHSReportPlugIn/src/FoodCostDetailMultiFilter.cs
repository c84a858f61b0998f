/*
 * Hides tab FTab_P21 on load and keeps the begin and end year/period dropdowns in step with the
 * chosen policy, for a form where organizations are multi-selected. A policy change rebinds both
 * year/period pairs through SetYearNPeriod, and a year change rebinds only that side's period
 * list. Year and period lists come from CommonServiceHelper for AcctSysID, AcctOrgID and
 * AcctPolicyID under module "HS".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Util;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.DynamicForm;
using IxbeNo.FIN.Core;
using IxbeNo.FIN.Business.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.FIN.ServiceHelper;
using IxbeNo.FIN.HS.Business.PlugIn.Filter;
using IxbeNo.FIN.HS.Business.PlugIn;
namespace IxbeNo.DE.FIN.HS.Report.PlugIn
{
    /// <summary>
    /// 食品成本核算明细报告过滤界面插件-多选核算组织
    /// </summary>
    [Description("食品成本核算明细报告过滤界面插件-多选核算组织")]
    [DisplayName("食品成本核算明细报告过滤界面-多选核算组织")]
    public class FoodCostDetailMultiFilter : AbstractFoodCostFilter
    {
        #region 生命周期
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.View.StyleManager.SetVisible("FTab_P21", null, false); //过滤界面不显示项目、项目ABC列，只有核算到项目时过滤界面才会显示
        }

        #endregion

        #region 事件

        /// <summary>
        /// 数据项发生改变
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            // Runs first, so the organization and policy handling in AbstractFoodCostFilter
            // (clearing organizations, resetting policies, rewriting name fields) happens before
            // the year/period updates below.
            base.DataChanged(e);
            switch (e.Field.Key.ToUpperInvariant())
            {
                case AbstractFoodCostFilter.FACCTPOLICYID:   //会计政策发生改变
                    ///设置年度会计期间
                    SetYearNPeriod("FBeginYear", "FBeginPeriod");
                    // Both pairs use the calendar of the first selected organization and policy
                    // only; with organizations 101 and 102 chosen, the years and periods come from
                    // 101.
                    SetYearNPeriod("FEndYear", "FEndPeriod");

                    break;

                case "FBEGINYEAR":  //开始会计年发生改变
                    // The chosen year is read as text and converted to int to request that year's
                    // period list.
                    string beginYear = this.View.Model.GetValue("FBeginYear").ToString();
                    var beginComboPeriod = CommonServiceHelper.GetAccountPeriod(Context, AcctSysID,
                AcctOrgID, AcctPolicyID, Convert.ToInt32(beginYear), true, "HS");
                    // Only the period choices are rebound; the selected period value is not
                    // changed here.
                    this.BindComboxByKey(beginComboPeriod, "FBeginPeriod");

                    break;

                case "FENDYEAR":  //结束会计年发生改变
                    string endYear = this.View.Model.GetValue("FEndYear").ToString();
                    var endComboPeriod = CommonServiceHelper.GetAccountPeriod(Context, AcctSysID,
                AcctOrgID, AcctPolicyID, Convert.ToInt32(endYear), true, "HS");
                    this.BindComboxByKey(endComboPeriod, "FEndPeriod");
                    break;
            }
        }

        #endregion
         
        /// <summary>
        /// 初始设置年度会计期间
        /// </summary>
        /// <param name="yearKey"></param>
        /// <param name="periodKey"></param>
        protected override void SetYearNPeriod(string yearKey, string periodKey)
        {
            // Both values stay 0 unless GetSystemCurYearPeriod fills them through ref.
            int curAcctYear = 0;
            int curAcctPeriod = 0;
            CommonBusinessUtils.GetSystemCurYearPeriod(Context, AcctSysID,
                AcctOrgID, AcctPolicyID, ref curAcctYear, ref curAcctPeriod);
             
            List<string> yearLst = CommonServiceHelper.GetAcctYear(Context, AcctSysID,
                AcctOrgID, AcctPolicyID, true, "HS");

            // Without a current year and period, nothing is bound, so the dropdowns keep their
            // earlier lists and values.
            if (curAcctYear == 0 || curAcctPeriod == 0)
            {
                return;
            }

            List<string> periLst = CommonServiceHelper.GetAccountPeriod(Context, AcctSysID,
                AcctOrgID, AcctPolicyID, curAcctYear, true, "HS");

            // Lists are bound and values set only when both fields already hold a value; an empty
            // year or period field is left as it is.
            if (this.View.Model.GetValue(yearKey) == null || this.View.Model.GetValue(periodKey) == null)
            {
                return;
            }
            //绑定下拉列表数据
            BindComboxByKey(yearLst, yearKey);

            BindComboxByKey(periLst, periodKey);
             
            // The current year and period are set after both lists are bound, so the selection is
            // made against the new choices.
            this.View.Model.SetValue(yearKey, curAcctYear);

            this.View.Model.SetValue(periodKey, curAcctPeriod);

        }

    }
}

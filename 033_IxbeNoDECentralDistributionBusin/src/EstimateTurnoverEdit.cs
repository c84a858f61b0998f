/*
 * Bill plugin for the estimated-turnover form. A new bill gets today's date, a name built from
 * that date, and one entry row for each day of the month for the chosen organization. Changing
 * FDate rebuilds those rows only when the month or year changes. The approve, split approve and
 * uncancel buttons first check for a matching estimate of the same organization in the same month
 * and cancel the click if one exists. New bills created from something other than the default
 * source also get currency and exchange-type defaults.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using IxbeNo.Core.SCM.Args;
using IxbeNo.SCM.Business;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 描述：预估营业额单据插件
    /// </summary>
    [Description("预估营业额单据插件")]
    public class EstimateTurnoverEdit : IxbeNo.DE.Core.PlugIn.AbstractCYBillPlugIn
    {
        public override void AfterCreateModelData(EventArgs e)
        {
            // Defaults are set only for a new bill that was not created the default way.
            if (View.OpenParameter.Status == OperationStatus.ADDNEW && View.OpenParameter.CreateFrom != Kingdee.BOS.Core.Metadata.CreateFrom.Default)
            {
                SetDefault();
            }
        }
        public override void AfterCreateNewData(EventArgs e)
        {
            base.AfterCreateNewData(e);
            DateTime nowDate = DateTime.Now;
            // Converting through ToShortDateString drops the time part, so FDate holds only the
            // date.
            View.Model.SetValue("FDate", Convert.ToDateTime(nowDate.ToShortDateString()));
            // The name is made of the year, month and day numbers with the characters 年, 月 and 日,
            // followed by 预估营业额.
            View.Model.SetValue("FName", nowDate.Year + "年" + nowDate.Month + "月" + nowDate.Day + "日预估营业额");
            SetMaterialByNumber(nowDate);
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key)
            {
                case "FDate":
                    //月份不同才重新生成预估营业额
                    DateTime oldDate = Convert.ToDateTime(e.OldValue);
                    DateTime newDate = Convert.ToDateTime(e.NewValue);
                    // Changing only the day within the same month keeps the existing daily rows
                    // and any values typed into them.
                    if (oldDate.Year != newDate.Year || oldDate.Month != newDate.Month)
                    {
                        SetMaterialByNumber(newDate);
                    }
                    break;
            }
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            switch (e.BarItemKey)
            {
                case "tbSplitApprove":  //拆单审核
                case "tbApprove":   //审核
                case "tbUnCancela":   //反作废
                    {
                        // doInfoVerify checks the bill on screen, so the cancel depends on the
                        // current FOrgId and FDate.
                        if (doInfoVerify())
                        {
                            View.ShowErrMessage("已存在当前组织对应月份有效预估营业额数据！", "", MessageBoxType.Error);
                            e.Cancel = true;
                        }
                    }
                    break;
            }
            base.BarItemClick(e);
        }
        /// <summary>
        /// 信息校验
        /// </summary>
        /// <returns></returns>
        private bool doInfoVerify()
        {
            long orgId = Convert.ToInt64((View.Model.GetValue("FOrgId") as Kingdee.BOS.Orm.DataEntity.DynamicObject)["id"]);
            var selDate = Convert.ToDateTime(View.Model.GetValue("FDate", 0));
            var monthStart = new DateTime(selDate.Year, selDate.Month, 1);
            // It counts rows with FDATASOURCE 2, bill status 'C' and cancel status 'A' for the
            // organization. The date range is the month that contains FDate, from its first day up
            // to but not including the first day of the next month.
            string sql = " SELECT COUNT(1) FROM T_DE_EstimateTurnover WHERE FDATASOURCE = 2 AND fbillstatus = 'C' AND fcancelstatus = 'A' AND FOrgId = @FOrgId AND FDate >= @FStart AND FDate < @FEnd  ";
            int count = DBUtils.ExecuteScalar<int>(Context, sql, 0, new SqlParam("@FOrgId", KDDbType.Int64, orgId), new SqlParam("@FStart", KDDbType.DateTime, monthStart), new SqlParam("@FEnd", KDDbType.DateTime, monthStart.AddMonths(1)));
            if (count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 根据窗口时间生成对应月份的预估营业额数据
        /// </summary>
        /// <param name="selDate"></param>
        private void SetMaterialByNumber(DateTime selDate)
        {
            // The grid is cleared before the organization check, so a bill with no organization
            // ends up with no daily rows.
            this.Model.DeleteEntryData("FEstimateEntity");
            var orgData = this.Model.GetValue("FOrgId");
            if (orgData == null)
            {
                return;
            }
            long orgId = Convert.ToInt64((orgData as Kingdee.BOS.Orm.DataEntity.DynamicObject)["id"]);

            // For example, February in a leap year gives 29 days and therefore 29 rows.
            int days = DateTime.DaysInMonth(selDate.Year, selDate.Month);
            int index = 0;
            //按照一个月天数生成预估营业额，默认按照0
            for (int i = 0; i < days; i++)
            {
                // This steps back to day 1 of the month and then forward i days. For a date on the
                // 15th, i = 0 gives the 1st and i = days - 1 gives the last day.
                var newDate = selDate.AddDays(i + 1 - selDate.Day);
                this.Model.CreateNewEntryRow("FEstimateEntity");
                // The row index counts up from 0, which matches the rows only because the grid was
                // emptied first.
                this.View.Model.SetValue("FEstimateDate", Convert.ToDateTime(newDate.ToShortDateString()), index);
                this.View.Model.SetValue("FUseOrgId", orgId, index);
                index++;
            }
            // The grid is refreshed once after all rows are filled, not after each row.
            View.UpdateView("FEstimateEntity");
        }

        /// <summary>
        /// 平台预估营业额 新增时带出核算组织 币别 本位币 汇率类型 本位币汇率
        /// </summary>
        private void SetDefault()
        {

            IxbeNo.Core.SCM.Args.GetLocalCurrencyArgs param2 = new IxbeNo.Core.SCM.Args.GetLocalCurrencyArgs("1", "FOrgId", "FExchangeTypeId", "FCurrencyIdBase", "FCurrencyId", "", "");
            // SCMCommon fills the currency and exchange-type fields on this form from the field
            // keys passed in.
            SCMCommon.SetDefCurrencyAndExchangeType(this, param2);            
        }
    }
}

/*
 * Runs the filter dialog for the revenue-finance reconciliation report. After binding, it puts the
 * login organisation into an empty organisation field and resets the difference-state combo to its
 * second option. Two buttons fill the business-date range with the previous week or the current
 * week, counted Monday to Sunday. OK is blocked until an organisation and both dates are present.
 * Only requests that pass these checks reach the base class's ButtonClick.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using IxbeNo.DE.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Report.PlugIn;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using System.Data;

namespace IxbeNo.DE.Dining.Report.PlugIn
{
    /// <summary>
    /// 营收-财务对账报表过滤框表单插件
    /// </summary>
    [Description("营收-财务对账报表过滤框表单插件")]
    public class ReventeFinanceRecRptFilter : NewReportControlFilter
    {
        public override void AfterBindData(EventArgs e)
        {
            // The login organisation is filled in only when nothing is selected, so an
            // organisation already loaded into the field is kept.
            DynamicObjectCollection orgsCol = View.Model.GetValue("FOrgid") as DynamicObjectCollection;
            if (orgsCol == null || orgsCol.Count == 0)
            {
                InitOrgId();
            }
            ComboFieldEditor fdifferState = this.View.GetControl<ComboFieldEditor>("FdifferState");
            List<EnumItem> blncTypeList = new List<EnumItem>();
            // The three options use Value "1", "2" and "3". Setting "2" on every bind means the
            // dialog always opens on the second option, whatever was selected before.
            blncTypeList.Add(new EnumItem() { EnumId = "1", Value = "1", Caption = new LocaleValue("全部") });
            blncTypeList.Add(new EnumItem() { EnumId = "2", Value = "2", Caption = new LocaleValue("有差异") });
            blncTypeList.Add(new EnumItem() { EnumId = "3", Value = "3", Caption = new LocaleValue("无差异") });
            fdifferState.SetComboItems(blncTypeList);
            this.View.Model.SetValue("FdifferState", "2");
            this.View.UpdateView("FdifferState");
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {

            try
            {
                var now = System.DateTime.Now;
                DateTime today = now.Date;
                DateTime firstDayOfThisMonth = new DateTime(today.Year, today.Month, 1);
                // Both variables hold a week's bounds: firstDayOfThisMonth is the Monday and
                // firstDayOfLastMonth is the Sunday six days later.
                DateTime firstDayOfLastMonth = new DateTime(today.Year, today.Month, 1);
                // DayOfWeek counts Sunday as 0, so Sunday needs its own branch to be treated as
                // the last day of a Monday-based week.
                int dayofweek = (int)today.DayOfWeek;

                switch (e.Key.ToUpperInvariant())
                {
                    case "FBTNLASTWEEK"://上周
                        {
                            if (today.DayOfWeek.ToString() != "Sunday")
                            {
                                // On a Wednesday (3), this goes back 9 days to the previous
                                // Monday, and the range ends 6 days later, on the Sunday just
                                // past.
                                firstDayOfThisMonth = today.AddDays(-dayofweek - 6).Date;
                            }
                            else
                            {
                                // On a Sunday (0), the current week's Monday is 6 days back, so
                                // the previous Monday is 13 days back.
                                firstDayOfThisMonth = today.AddDays(-dayofweek - 13).Date;
                            }
                            firstDayOfLastMonth = firstDayOfThisMonth.AddDays(6);
                            SetShopDate(firstDayOfThisMonth, firstDayOfLastMonth);
                            break;
                        }

                    case "FBTNCURRENTWEEK"://本周
                        {
                            if (today.DayOfWeek.ToString() != "Sunday")
                            {
                                // On a Wednesday (3), 1 - 3 = -2 gives this week's Monday; on a
                                // Sunday, the other branch goes 6 days back.
                                firstDayOfThisMonth = today.AddDays(1 - dayofweek).Date;
                            }
                            else
                            {
                                firstDayOfThisMonth = today.AddDays(-6 - dayofweek).Date;
                            }
                            firstDayOfLastMonth = firstDayOfThisMonth.AddDays(6);
                            SetShopDate(firstDayOfThisMonth, firstDayOfLastMonth);
                            break;
                        }

                    case "FBTNOK":
                        DynamicObjectCollection dyListOrge = View.Model.GetValue("FOrgid") as DynamicObjectCollection;
                        // The cancellation paths return before base.ButtonClick, so a rejected OK
                        // never reaches the base handler.
                        if (dyListOrge.Count == 0)
                        {
                            this.View.ShowMessage("组织过滤条件不能为空!");
                            e.Cancel = true;
                            return;
                        }
                        if (this.View.Model.GetValue("FBeginDate") == null || this.View.Model.GetValue("FEndDate") == null)
                        {
                            this.View.ShowMessage("营业日期起始、结束不能为空!");
                            e.Cancel = true;
                            return;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception in the date or check logic is shown, and the button action is
                // cancelled instead of being thrown.
                this.View.ShowErrMessage(ex.Message);
                e.Cancel = true;
                return;
            }
            base.ButtonClick(e);
        }

        /// <summary>
        /// 设置营业开始、结束日期
        /// </summary>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        protected void SetShopDate(DateTime beginDate, DateTime endDate)
        {
            // The date range is written under the field keys FStartDateKey and FEndDateKey, which
            // come from the base class.
            this.View.Model.SetValue(FStartDateKey, beginDate);
            this.View.Model.SetValue(FEndDateKey, endDate);
        }

        /// <summary>
        ///初始化组织ID
        /// </summary>
        private void InitOrgId()
        {
            try
            {
                //登陆组织赋值
                object[] galleryId = new object[]
                                  {
                                      Context.CurrentOrganizationInfo.ID
                                  };
                // The login organisation's id is set as the first item of the multi-select field
                // FOrgid. A failure is reported to the user and does not stop binding.
                View.Model.SetItemValueByID("FOrgid", galleryId, 0);

            }
            catch (Exception exception)
            {
                this.View.ShowErrMessage(string.Format("默认组织赋值出错,详情：{0}", exception.Message));
            }
        }
    }
}

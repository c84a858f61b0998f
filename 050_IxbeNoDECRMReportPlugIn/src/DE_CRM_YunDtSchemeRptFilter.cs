/*
 * Fills the FBeginDate and FEndDate fields of the marketing scheme query filter from preset
 * buttons: today, tomorrow, this week, next week, this month and next month. Each button computes
 * its range from DateTime.Now and writes both fields as "yyyy-MM-dd" strings through
 * View.Model.SetValue. Weeks run Monday to Sunday, and months run from the first to the last day.
 * A tree node click calls InitOrgId on FApplyOrgId after the base handling.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.CRM.Report.PlugIn
{
    /// <summary>
    ///云店通营销方案生效查询
    /// </summary>
    [Description("云店通营销方案生效查询报表过滤框插件"), HotUpdate]
    public class DE_CRM_YunDtSchemeRptFilter : AbstractCommonFilterPlugIn
    {

        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);

            // Uses FApplyOrgId, unlike the other report filters here, which use FDoneOrgId or
            // FCreatorOrgId.
            this.InitOrgId("FApplyOrgId");
        }

        /// <summary>
        /// 自定义按钮单击事件
        /// </summary>
        /// <param name="e">事件参数</param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            string beginDate = string.Empty;
            string endDate = string.Empty;
            string btnName;
            // Upper-casing lets the button keys match the upper-case labels whatever case the form
            // uses.
            btnName = e.Key.ToUpper();

            switch (btnName)
            {
                //今天
                case "F_JALMEREN_BUTTONA":
                    // Both ends are the same day string, so the range covers a single day.
                    beginDate = DateTime.Now.ToString("yyyy-MM-dd");
                    endDate = DateTime.Now.ToString("yyyy-MM-dd");
                    this.View.Model.SetValue("FBeginDate", beginDate);
                    this.View.Model.SetValue("FEndDate", endDate);
                    break;
                //明天
                case "F_JALMEREN_BUTTONB":
                    beginDate = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
                    endDate = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
                    this.View.Model.SetValue("FBeginDate", beginDate);
                    this.View.Model.SetValue("FEndDate", endDate);
                    break;
                //本周
                case "F_JALMEREN_BUTTONC":
                    var time = DateTime.Now;
                    int weekday = Convert.ToInt32(time.DayOfWeek);
                    // DayOfWeek counts Sunday as 0, so it is shifted to days since Monday: Sunday
                    // 0 becomes 6, Wednesday 3 becomes 2, Monday 1 becomes 0.
                    if (weekday == 0)
                        weekday = weekday + 6;
                    else
                        weekday = weekday - 1;
                    int day = weekday;
                    int s = -1 * day;
                    // Going back by that offset lands on this week's Monday; on a Sunday it moves
                    // back 6 days to the Monday before.
                    var mondayTime = time.AddDays(s);
                    beginDate = mondayTime.ToString("yyyy-MM-dd");
                    // Monday plus 6 days is Sunday, closing a seven-day week.
                    var sundayTime = mondayTime.AddDays(6);
                    endDate = sundayTime.ToString("yyyy-MM-dd");
                    this.View.Model.SetValue("FBeginDate", beginDate);
                    this.View.Model.SetValue("FEndDate", endDate);
                    break;
                //下周
                case "F_JALMEREN_BUTTOND":
                    var time2 = DateTime.Now;
                    int weekday2 = Convert.ToInt32(time2.DayOfWeek);
                    if (weekday2 == 0)
                        weekday2 = weekday2 + 6;
                    else
                        weekday2 = weekday2 - 1;
                    int day2 = weekday2;
                    int s2 = -1 * day2;
                    var mondayTime2 = time2.AddDays(s2);
                    // The Monday found above plus 7 days is next Monday, and plus 13 days is next
                    // Sunday.
                    var beginTime = mondayTime2.AddDays(7);
                    beginDate = beginTime.ToString("yyyy-MM-dd");
                    var endTime = mondayTime2.AddDays(13);
                    endDate = endTime.ToString("yyyy-MM-dd");
                    this.View.Model.SetValue("FBeginDate", beginDate);
                    this.View.Model.SetValue("FEndDate", endDate);
                    break;
                //本月
                case "F_JALMEREN_BUTTONE":
                    // Subtracting Day minus 1 gives the first of the month; on day 15 the shift is
                    // -14, which lands on day 1.
                    beginDate = DateTime.Now.AddDays(1 - DateTime.Now.Day).ToString("yyyy-MM-dd");
                    // The first of the month at midnight, plus one month, minus one second, gives
                    // 23:59:59 on the last day. Only the date part is kept, so a 31-day month ends
                    // on 31 and February ends on 28 or 29.
                    endDate = DateTime.Now.AddDays(1 - DateTime.Now.Day).Date.AddMonths(1).AddSeconds(-1).ToString("yyyy-MM-dd");
                    this.View.Model.SetValue("FBeginDate", beginDate);
                    this.View.Model.SetValue("FEndDate", endDate);
                    break;
                //下月
                case "F_JALMEREN_BUTTONF":
                    // The same first-of-month base plus one month gives the first of next month;
                    // the end uses two months minus one second to reach the last day of next
                    // month.
                    beginDate = DateTime.Now.AddDays(1 - DateTime.Now.Day).Date.AddMonths(1).ToString("yyyy-MM-dd");
                    endDate = DateTime.Now.AddDays(1 - DateTime.Now.Day).Date.AddMonths(2).AddSeconds(-1).ToString("yyyy-MM-dd");
                    this.View.Model.SetValue("FBeginDate", beginDate);
                    this.View.Model.SetValue("FEndDate", endDate);
                    break;
                // Other buttons leave both date fields unchanged.
                default:
                    break;
            }
        }

    }

}

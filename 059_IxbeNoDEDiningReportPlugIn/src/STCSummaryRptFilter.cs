/*
 * Checks and presets the two date ranges of a this-period versus last-period comparison filter,
 * and mirrors a multi-select organization field into one comma-joined value. ButtonClick cancels
 * OK unless all four dates are filled and each range runs forward. Two shortcut buttons fill both
 * ranges from the current month. DataChanged copies the selected organization IDs into FOrgId, and
 * BeforeF7Select limits the organization lookup to the IDs from GetOrganizationID.
 */
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.Dining.Report.PlugIn
{
    public class STCSummaryRptFilter : AbstractCommonFilterPlugIn
    {
        [Description("同期对比分析—查询窗体插件")]
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // Runs InitMulOrgId on FOrgIdMul after the base handling of every tree node click.
            this.InitMulOrgId("FOrgIdMul");
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            // Date drops the time part. m is the first day of the current month, d is the first
            // day of the next month, and n is the day before d. So for any day in March, m is 1
            // March and n is 31 March.
            DateTime now = DateTime.Now;
            now = now.Date;
            DateTime m = new DateTime(now.Year, now.Month, 1);
            DateTime d = m.AddMonths(1);
            DateTime n = d.AddDays(-1);

            switch (e.Key.ToUpper())
            {
                case "FBTNOK":
                    // All four values are checked for null first, because the casts below unbox
                    // them to DateTime and would throw on an empty field.
                    if (this.View.Model.GetValue("FThisBeginDate") == null || this.View.Model.GetValue("FThisEndDate") == null
                        || this.View.Model.GetValue("FLastBeginDate") == null || this.View.Model.GetValue("FLastEndDate") == null)
                    {
                        this.View.ShowErrMessage("营业日期不能为空\n", "", MessageBoxType.Error);
                        e.Cancel = true;
                        return;
                    }
                    DateTime FThisBeginDate = (DateTime)this.View.Model.GetValue("FThisBeginDate");
                    DateTime FThisEndDate = (DateTime)this.View.Model.GetValue("FThisEndDate");
                    DateTime FLastBeginDate = (DateTime)this.View.Model.GetValue("FLastBeginDate");
                    DateTime FLastEndDate = (DateTime)this.View.Model.GetValue("FLastEndDate");

                    // Both range errors are gathered into one message, so the user sees every
                    // problem at once.
                    string errortMsg = string.Empty;
                    if (FLastBeginDate> FLastEndDate)
                    {
                        errortMsg += "上期营业起始日期不能大于截止日期\n";
                    }
                    if (FThisBeginDate > FThisEndDate)
                    {
                        errortMsg += "本期营业起始日期不能大于截止日期\n";
                    }
                    if (!string.IsNullOrEmpty(errortMsg))
                    {
                        this.View.ShowErrMessage(errortMsg, "", MessageBoxType.Error);
                        e.Cancel = true;
                        return ;
                    }
                    break;
                case "FBTNLASTYEARMONTH":
                    this.View.Model.SetValue("FThisBeginDate", m);
                    this.View.Model.SetValue("FThisEndDate", n);
                    this.View.Model.SetValue("FLastBeginDate", m.AddYears(-1));
                    // The last period covers the same month one year back. Its end is derived from
                    // its own first day so the month length is right, e.g. February ends on the
                    // 28th or 29th of that year.
                    this.View.Model.SetValue("FLastEndDate", m.AddYears(-1).AddMonths(1).AddDays(-1));
                    break;
                case "FBTNLASTMONTH":
                    this.View.Model.SetValue("FThisBeginDate", m);
                    this.View.Model.SetValue("FThisEndDate", n);
                    // The last period is the whole preceding month: it starts at m minus one month
                    // and ends the day before m, e.g. for March it runs from 1 February to the
                    // last day of February.
                    this.View.Model.SetValue("FLastBeginDate", m.AddMonths(-1));
                    this.View.Model.SetValue("FLastEndDate", m.AddDays(-1));
                    break;
                default:
                    break;
            }
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    DynamicObjectCollection OrgMulListData = (DynamicObjectCollection)this.View.Model.GetValue("FOrgIdMul");

                    // Each selected row contributes its FOrgIdMul_Id, so rows with IDs 100 and 101
                    // give "100,101" in FOrgId.
                    this.View.Model.SetValue("FOrgId", string.Join(",", (from x in OrgMulListData select x["FOrgIdMul_Id"])));
                    break;

                default:
                    break;
            }
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGIDMUL":

                    // AND is added only when a filter already exists, so the IN clause joins it
                    // without producing a leading AND.
                    if (!string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter += " AND ";
                    }
                    e.ListFilterParameter.Filter += string.Format(" FORGID IN ({0})", string.Join(",", this.GetOrganizationID()));
                    break;

                default:
                    break;
            }
        }
    }
}

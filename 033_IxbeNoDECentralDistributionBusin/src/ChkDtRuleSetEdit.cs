/*
 * Keeps the shelf-life rule rows of an expiry-rule form consistent while they are edited. When a
 * row's shelf-life unit, shelf life or remaining-shelf rate changes, the remaining shelf days are
 * recomputed from all three. When the determine direction changes, it is checked against the row's
 * determine value, and an error message appears if the two disagree. The check only warns and
 * leaves the entered value in place. Base handling runs before either step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("效期规则设置表单插件")]
    public class ChkDtRuleSetEdit : AbstractBillPlugIn
    {
        #region Overrides of BillEdit

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
        }

        public override void EntityRowClick(EntityRowClickEventArgs e)
        {
            base.EntityRowClick(e);
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);

            // Field keys are upper-cased, so the case labels must be in upper case.
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FDETERMINEDIRECTION":
                    this.SetFDetermineDirectionValue(e.Row, e.OldValue);
                    break;
                case "FSHELFLIFEUNIT":
                case "FGOODSSHELFLIFE":
                case "FREMAINSHELFRATE":
                    this.SetRemainShelfDaysValue(e);
                    break;
            }
        }
        #endregion

        private void SetRemainShelfDaysValue(DataChangedEventArgs e)
        {
            int unit = 0;
            // The unit code maps to days per unit: 1 is a day, 2 a 30-day month and 3 a 365-day
            // year. Any other code leaves 0, which makes the result 0.
            switch (Convert.ToString(this.Model.GetValue("FSHELFLIFEUNIT", e.Row)))
            {
                case "1":
                    unit = 1;
                    break;
                case "2":
                    unit = 30;
                    break;
                case "3":
                    unit = 365;
                    break;
            }
            int shellDays = Convert.ToInt32(this.Model.GetValue("FGoodsShelfLife", e.Row));
            decimal dtRemain = Convert.ToDecimal(this.Model.GetValue("FRemainShelfRate", e.Row));
            // Days = unit × shelf life × rate / 100, rounded to a whole number with Math.Round's
            // default to-even rule. For example, unit 2, shelf life 6 and rate 50 give 30 × 6 × 50
            // / 100 = 90, while 2.5 would round to 2.
            this.View.Model.SetValue("FRemainShelfDays", int.Parse(Math.Round((decimal)unit * (decimal)shellDays * (dtRemain) / 100.0m,0).ToString()), e.Row);
            this.View.UpdateView("FRemainShelfDays", e.Row);
        }

        private void SetFDetermineDirectionValue(int row, object oldvalue)
        {
            // An empty direction needs no check.
            if (this.Model.GetValue("FDetermineDirection", row) == null||string.IsNullOrWhiteSpace((this.Model.GetValue("FDetermineDirection", row)).ToString()))
            {
                return;
            }
            // A direction chosen before the determine value shows an error and stops here.
            if (this.Model.GetValue("FDetermine", row) == null || string.IsNullOrWhiteSpace((this.Model.GetValue("FDetermine", row)).ToString()))
            {
                this.View.ShowErrMessage("请先输入‘判定’条件！");
                return;
            }
            string FDetermineDirection = (this.Model.GetValue("FDetermineDirection", row)).ToString();
            string FDetermine = (this.Model.GetValue("FDetermine", row)).ToString();

            // Determine 1 allows only the greater-than directions, codes 1 and 2. Contains is a
            // substring test on the text "3,4", so a direction of 3 or 4 triggers the message.
            if (FDetermine == "1") // 可收货
            {
                if ("3,4".Contains(FDetermineDirection))
                {
                    this.View.ShowErrMessage("当‘判定’条件为‘可收货’时，‘判定方向’只能选择大于或者大于等于！");
                }
            }
            else if (FDetermine == "2")
            {
                // Determine 2, like every other value in the branch below, allows only the
                // less-than directions 3 and 4, so 1 or 2 triggers the message.
                if ("1,2".Contains(FDetermineDirection))
                {
                    this.View.ShowErrMessage("当‘判定’条件为‘临期预警’或时，‘判定方向’只能选择小于或者小于等于！");
                }
            }
            else
            {
                if ("1,2".Contains(FDetermineDirection))
                {
                    this.View.ShowErrMessage("当‘判定’条件为‘到期下架’或时，‘判定方向’只能选择小于或者小于等于！");
                }
            }
        }

        /// <summary>
        /// Rebuilds the direction combo for one row. Type 1 offers codes 1 (greater or equal) and 2
        /// (greater); any other type offers codes 3 (less or equal) and 4 (less). The field is then
        /// refreshed so the new items appear.
        /// </summary>
        private void SetDetermineDirectionComb(int determineType, int row)
        {
            ComboFieldEditor detDirection = this.View.GetFieldEditor<ComboFieldEditor>("FDetermineDirection", row);
            List<EnumItem> lstOption = new List<EnumItem>();
            if (determineType == 1)
            {
                lstOption.Add(new EnumItem
                {
                    EnumId = "1",
                    Value = "大于等于",
                    Caption = new LocaleValue("大于等于")
                });
                lstOption.Add(new EnumItem
                {
                    EnumId = "2",
                    Value = "大于",
                    Caption = new LocaleValue("大于")
                });
            }
            else {
                lstOption.Add(new EnumItem
                {
                    EnumId = "3",
                    Value = "小于等于",
                    Caption = new LocaleValue("小于等于")
                });
                lstOption.Add(new EnumItem
                {
                    EnumId = "4",
                    Value = "小于",
                    Caption = new LocaleValue("小于")
                });
            }
            detDirection.SetComboItems(lstOption);
            this.View.UpdateView("FDetermineDirection", row);
        }
    }


}

/*
 * Adds navigation to a shop cashier reconciliation report list. The form button F_DE_BTN_ADD and
 * the toolbar item BTN_ADD both open a modal creation form, and the report is refreshed when that
 * form closes. Double-clicking a row opens the reconciliation bill form in a new main tab, passing
 * that row's bill code and business date. FBusDate cells are shown as year/month/day.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Core.Report.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.Dining.Report.PlugIn
{
    [Description("门店收银对账单列表操作")]
    public class ShopIncomeCheckBillRptEdit : AbstractSysReportPlugIn
    {
        /// <summary>
        /// The add form opens before base.ButtonClick runs; other keys get only the base handling.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            string buttonKey = e.Key.ToUpper();
            if (buttonKey != null && buttonKey == "F_DE_BTN_ADD")
            {
                OpenCreateCheckingBillForm();
            }
            base.ButtonClick(e);
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            string barItemKey = e.BarItemKey.ToUpper();
            if (barItemKey != null)
            {
                // Any toolbar item other than BTN_ADD returns after the base handling.
                if (!(barItemKey == "BTN_ADD"))
                {
                    return;
                }
                OpenCreateCheckingBillForm();
            }
        }

        public override void CellDbClick(CellEventArgs e)
        {
            base.CellDbClick(e);
            // Both row values are passed on as strings, so the opened form receives FBusDate in
            // its text form, not as a DateTime.
            String billCode = (this.View as ISysReportViewService).GetCurrentRowValue("FBillCode").ToString();
            String fbusdate = (this.View as ISysReportViewService).GetCurrentRowValue("FBusDate").ToString();
            OpenCreateCheckingBillWithBillId(billCode, fbusdate);
        }

        private void OpenCreateCheckingBillForm()
        {
            DynamicFormShowParameter dynamicFormShowParameter = new DynamicFormShowParameter();
            dynamicFormShowParameter.FormId = "JALMEREN_CreateShopIncomeCheckBill";
            dynamicFormShowParameter.OpenStyle.ShowType = ShowType.Modal;
            base.View.ShowForm(dynamicFormShowParameter, delegate (FormResult result)
            {
                // Refreshes the report whatever result the modal form returns, so the list
                // reflects anything created there.
                base.View.Refresh();
            });
        }

        private void OpenCreateCheckingBillWithBillId(string FBillCode, string fbusdate)
        {
            DynamicFormShowParameter dynamicFormShowParameter = new DynamicFormShowParameter();
            dynamicFormShowParameter.FormId = "JALMEREN_ShopIncomeCheckBill";
            dynamicFormShowParameter.CustomParams["FBillCode"] = FBillCode;//门店名称
            dynamicFormShowParameter.CustomParams["FBusDate"] = fbusdate;//营业日期
            dynamicFormShowParameter.OpenStyle.ShowType = ShowType.MainNewTabPage;
            base.View.ShowForm(dynamicFormShowParameter);
        }

        public override void FormatCellValue(FormatCellValueArgs args)
        {
            base.FormatCellValue(args);
            if (args.Header.Key == "FBusDate")
            {
                // The value is converted to DateTime and its time part is dropped, so a 5 March
                // 10:20 value shows as year/03/05, with month and day zero-padded.
                System.DateTime dateTime = System.Convert.ToDateTime(args.Value);
                args.FormateValue = dateTime.ToString("yyyy/MM/dd");
            }
        }
    }
}

/*
 * Report plug-in for the card-operation journal that opens the source bill behind the current row.
 * After the ReportConnBill operation, matched case-insensitively, it reads the row's bill number,
 * form id and bill type. GetBillKey turns the bill number into the bill's FID through the query
 * service, and the bill is then shown read-only as a child of the report page.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.CRM.Report.PlugIn
{
    [Description("卡操作流水报表插件")]
    public class CardOptJournalRptEdit : AbstractCYSysReportPlugIn
    {
        #region AfterDoOperation
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            if (e.Operation.Operation.Equals("ReportConnBill", StringComparison.CurrentCultureIgnoreCase))
            {
                ISysReportViewService _viewService = this.View as ISysReportViewService;
                // Each value is converted with ToString, so the current row must carry FBillNo,
                // FFormId and FBillTypeId; together they drive both the key lookup and the form
                // that is shown.
                string billNo = _viewService.GetCurrentRowValue("FBillNo").ToString();
                string formId = _viewService.GetCurrentRowValue("FFormId").ToString();
                string billTypeId = _viewService.GetCurrentRowValue("FBillTypeId").ToString();

                // Opened in VIEW status, with the row's bill type as the default bill type.
                BillShowParameter parameter = new BillShowParameter
                {
                    FormId = formId,
                    ParentPageId = this.View.PageId,
                    Status = OperationStatus.VIEW,
                    PKey = GetBillKey(billNo, formId),
                    DefaultBillTypeId = billTypeId
                };

                this.View.ShowForm(parameter);
            }
        }
        #endregion

        #region GetBillKey
        /// <summary>
        /// 根据关联的单号查询内码
        /// </summary>
        /// <param name="billNo">单号</param>
        /// <param name="formId">表单标识</param>
        /// <returns></returns>
        private string GetBillKey(string billNo, string formId)
        {
            // Single quotes in the bill number are doubled so it stays inside one SQL literal; for
            // example, A'1 becomes 'A''1'.
            QueryBuilderParemeter parameter = new QueryBuilderParemeter()
            {
                FormId = formId,
                SelectItems = SelectorItemInfo.CreateItems("FID"),
                FilterClauseWihtKey = string.Format("FBillNo in ('{0}')", billNo.Replace("'", "''"))
            };

            DynamicObjectCollection dycResult = ServiceFactory.GetService<IQueryService>(this.Context).GetDynamicObjectCollection(this.Context, parameter, null);

            // With several matches only the first FID is used; with none, "0" is returned and used
            // as the key.
            if (dycResult.Count > 0)
            {
                return dycResult[0][0].ToString();
            }

            return "0";
        }
        #endregion
    }
}

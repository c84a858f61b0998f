/*
 * Opens the bill behind the current report row in view mode when the report's connect-bill
 * operation runs. BeforeDoOperation reads the bill number and form id from that row. GetBillKey
 * looks up the bill's FID by number through the query service, and the result becomes the key of
 * the form that is shown.
 */
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System.ComponentModel;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Contracts;

namespace IxbeNo.DE.CRM.Report.PlugIn
{
    [Description("云店通营销方案生效查询报表表单插件")]
    [HotUpdate]//表示此插件需要热更新的功能，如果未在returm true；提交后才可用
    public class DE_CRM_YunDtSchemeRptEdit : AbstractSysReportPlugIn
    {
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            // Other operations get only the base handling.
            if ("ReportConnBill" == e.Operation.FormOperation.Operation)
            {
                ISysReportViewService sysReportService = this.View as ISysReportViewService;
                string billNo = sysReportService.GetCurrentRowValue("FNumber").ToString();

                //获取对应单据的PKId
                string formId= sysReportService.GetCurrentRowValue("FFormId").ToString();
                BillShowParameter billPara = new BillShowParameter
                {
                    FormId = formId,
                    ParentPageId = View.PageId,
                    Status = OperationStatus.VIEW,
                    PKey = GetBillKey(billNo, formId)
                };
                View.ShowForm(billPara);
            }
        }

        private string GetBillKey(string billNo, string formId)
        {
            QueryBuilderParemeter paramQuery = new QueryBuilderParemeter();
            paramQuery.FormId = formId;
            paramQuery.SelectItems = SelectorItemInfo.CreateItems("FID");
            // Single quotes in the number are doubled, so a number containing one stays inside a
            // single quoted string in the filter.
            paramQuery.FilterClauseWihtKey =string.Format("FNumber in ('{0}')" , billNo.Replace("'", "''"));

            DynamicObjectCollection dyCollection = ServiceFactory.GetService<IQueryService>(this.Context).GetDynamicObjectCollection(this.Context, paramQuery);

            // If several bills share the number, the first row's FID is used. If none match, "0"
            // is returned and the form opens with that key.
            if (dyCollection.Count > 0)
            {
                return  dyCollection[0][0].ToString();
            }

            return "0";
        }
    }
}

// Stand-in for the platform maker's standard modules: the stock detail report's form plug-in. Whether
// the user may see its amounts (IsCanViewAmount) is a function permission on the report form it names.
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.SCM.Stock.Report.PlugIn
{
    public class StockDetailRpt : AbstractSysReportPlugIn
    {
        /// <summary>The function permission item that lets a user see a stock report's prices and amounts.</summary>
        public const string ViewAmountItem = "STK_ViewAmount";

        protected bool IsCanViewAmount(string formId)
        {
            return PermissionServiceHelper.FuncPermissionAuth(this.Context, new BusinessObject { Id = formId }, ViewAmountItem).Passed;
        }
    }
}

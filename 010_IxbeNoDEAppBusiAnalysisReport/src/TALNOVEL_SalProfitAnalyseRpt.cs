/*
 * Declares a report class, labeled by its attributes as a sales gross profit table, holding one
 * string field.
 */
using System.ComponentModel;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    [Description("销售毛利润表")]
    [DisplayName("销售毛利润表")]
    public class TALNOVEL_SalProfitAnalyseRpt

    {        
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string ORM_BusinessType_DE = string.Empty;
    }
}

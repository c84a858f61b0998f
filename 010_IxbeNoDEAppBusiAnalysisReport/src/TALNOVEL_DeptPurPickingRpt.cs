using System.ComponentModel;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// Concrete report registered under this description; all behaviour comes from
    /// TALNOVEL_DeptPurPickingRptCommon.
    /// </summary>
    [Description("部门直拨及领料报表")]
    [DisplayName("部门直拨及领料报表")]
    public class TALNOVEL_DeptPurPickingRpt : TALNOVEL_DeptPurPickingRptCommon
    {
    }
}

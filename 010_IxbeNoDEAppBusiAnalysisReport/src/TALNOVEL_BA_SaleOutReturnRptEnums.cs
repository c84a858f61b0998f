/*
 * Declares a report enum class whose nested Enu_SummaryBasis lists two summary bases, valued 1 and
 * 2.
 */
using Kingdee.BOS.Core.Enums;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary> 
    /// 销售出库报表枚举类
    /// </summary>
    public class TALNOVEL_BA_SaleOutReturnRptEnums : BOSEnums
    {
        public TALNOVEL_BA_SaleOutReturnRptEnums() : base() { }

        public enum Enu_SummaryBasis
        {
            KdMtrlType = 1,

            KdSaleOrg = 2
        }
    }
}

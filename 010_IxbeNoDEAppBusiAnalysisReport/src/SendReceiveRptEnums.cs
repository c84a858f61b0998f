/*
 * Holds the option enums of a report class that derives from BOSEnums: a price source for received
 * goods, a price source for returned goods, and a summary basis, each with values numbered from 1.
 */
using Kingdee.BOS.Core.Enums;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 进销存分析表(上下级组织)
    /// </summary>
    public class SendReceiveRptEnums : BOSEnums
    {
        /// <summary>
        /// 收货的单价取价来源
        /// </summary>
        public enum Enu_ShSrcPrice
        {
            KdAvgPrice = 1,  //来自商品的移动平均价,
            KdNewInPrice = 2,
        }
        /// <summary>
        /// 退货的单价来源
        /// </summary>
        public enum Enu_ThSrcPrice
        {
            KdAvgPrice = 1,  //来自商品的移动平均价,
            KdNewOutPrice = 2,
        }
        /// <summary>
        /// Summary basis options, valued 1 to 3.
        /// </summary>
        public enum Enu_SummaryBasis
        {
            KdMtrlType = 1,
            KdStockAndDept = 2,
            KdStkAndDeptAndMt = 3,
        }
    }
}

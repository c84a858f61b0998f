using System.ComponentModel;
using Kingdee.BOS.Core.Enums;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 报表枚举类
    /// </summary>
    [DisplayName("报表枚举类"), Description("报表枚举类")]
    public class RptEnums : BOSEnums
    {
        /// <summary>
        /// 【进：期初单价来源】
        /// </summary>
        public enum Enu_IoSrcPrice
        {
            /// <summary>
            /// 业务类型：单据单价
            /// </summary>
            KdStkBillPrice = 1,

            /// <summary>
            /// 业务类型：期初单价
            /// </summary>
            KdQcPrice = 2
        }
        /// <summary>
        /// 【期初：单价来源】(如获取不到以下价格，需取期初最大单价：进出时期初=新增进出数量)
        /// </summary>
        public enum Enu_QcSrcPrice
        {
            /// <summary>
            /// 进：存货移动加权入库单价(进出已经产生业务)
            /// </summary>
            KdNewInPrice = 1,

            /// <summary>
            /// 出：存货移动加权入库单价(进出已经产生业务)
            /// </summary>
            KdNewOutPrice = 2,

            /// <summary>
            /// 期初加权：
            /// Max(本期进出移动加权价*移动平均数量,期初加权价(期初库存日期中单价最大的那条记录)*(进出数-进出移动数量合计))/进出数
            /// </summary>
            KdQcAvgPrice = 3
        }

        /// <summary>
        /// 【汇总依据】
        /// </summary>
        public enum Enu_SummaryBasis
        {
            /// <summary>
            /// 物料类型
            /// </summary>
            KdMtrlType = 1,
            /// <summary>
            /// 仓库
            /// </summary>
            KdStock = 2,
            /// <summary>
            /// 仓库+物料
            /// </summary>
            KdStkAndMt = 3,
            /// <summary>
            /// 物料+批号：物料维度=是（启用批号管理）
            /// </summary>
            KdMtrlAndLot = 4,
            /// <summary>
            /// 物料+辅助属性：物料维度=是（启用辅助属性管理）
            /// </summary>
            KdMtrlAndAux = 5,
            /// <summary>
            /// 物料+辅助属性+批号：物料维度=是（启用批号管理或者启用辅助属性管理）
            /// </summary>
            KdMtrlAndAuxAndLot = 6,
            /// <summary>
            /// 物料+仓库
            /// </summary>
            KdMtrlAndStk = 7
        }
        /// <summary>
        /// 【汇总依据-毛利详情表】
        /// </summary>
        public enum Enu_SummaryBasis_GrossProfit
        {
            /// <summary>
            /// 物料，申请库存组织
            /// </summary>
            KdApplyOrgAndMtrl = 1,
            /// <summary>
            /// 物料类型,申请库存组织
            /// </summary>
            KdApplyOrgAndMtrlType = 2
        }

        /// <summary>
        /// 【汇总依据-供价分析表】
        /// </summary>
        public enum Enu_SummaryBasis_SupplyPriceAnalysis
        {
            Enu_SummaryBasis_SupplyPriceAnalysis_0 = 0,
            /// <summary>
            /// 物料+申请部门
            /// </summary>
            KdMtrlAndApply = 1
        }
    }
}

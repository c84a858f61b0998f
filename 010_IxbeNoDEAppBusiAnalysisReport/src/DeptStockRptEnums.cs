/*
 * Defines the option values for a department material usage report, plus a small holder for the
 * organization and owner it runs against. The three nested enums cover the summary basis, the
 * default price source when opening cost is produced, and the order for picking unit prices on
 * summarized bills. Every member has an explicit value starting at 1, so a default enum value of 0
 * matches no named option. DeptStockRptPager stores one stock organization id, owner type and
 * owner id and exposes them through read-only properties.
 */
using Kingdee.BOS.Core.Enums;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 科室物料使用报表枚举信息
    /// </summary>
    public class DeptStockRptEnums : BOSEnums
    {
        /// <summary>
        /// Does no setup of its own and only runs the BOSEnums base constructor.
        /// </summary>
        public DeptStockRptEnums()
            : base()
        {

        }
        #region 汇总依据
        /// <summary>
        /// 汇总依据
        /// </summary>
        public enum Enu_SummaryBasis
        {
            /// <summary>
            /// 物料类别
            /// </summary>
            KdMtrlType = 1,
            /// <summary>
            /// 仓库
            /// </summary>
            KdStock = 2,
            /// <summary>
            /// 仓库和物料
            /// </summary>
            KdStkAndMt = 3,
            /// <summary>
            /// 物料和批号
            /// </summary>
            KdMtrlAndLot = 4,
            /// <summary>
            /// 物料和辅助属性
            /// </summary>
            KdMtrlAndAux = 5,
            /// <summary>
            /// 物料/辅助属性/批号
            /// </summary>
            KdMtrlAndAuxAndLot = 6,
            /// <summary>
            /// 物料和仓库
            /// </summary>
            KdMtrlAndStk = 7,
        }



        #endregion

        #region 产生期初成本时默认取价来源
        /// <summary>
        /// 产生期初成本时默认取价来源
        /// </summary>
        public enum Enu_QcSrcPrice
        {
            /// <summary>
            /// 新入库价
            /// </summary>
            KdNewInPrice = 1,
            /// <summary>
            /// 新出库价
            /// </summary>
            KdNewOutPrice = 2,
            /// <summary>
            /// 取库存平均价
            /// </summary>
            KdQcAvgPrice = 3
        }

        #endregion

        #region 汇总单据带出单价取价顺序
        /// <summary>
        /// 汇总单据带出单价取价顺序
        /// </summary>
        public enum Enu_IoSrcPrice
        {
            /// <summary>
            /// 取出入库单上记录的成本价
            /// </summary>
            KdStkBillPrice = 1,
            /// <summary>
            /// 取期初成本价
            /// </summary>
            KdQcPrice = 2
        }
        #endregion
    }

    /// <summary>
    /// Nothing in the class writes these fields after the constructor, so an instance keeps the
    /// values it was created with.
    /// </summary>
    public class DeptStockRptPager
    {
        long _stockOrgId;
        string _ownerType;
        long _ownerId;

        /// <summary>
        /// Stores the arguments exactly as passed, with no checks, so a null owner type or zero ids
        /// come back unchanged from the properties.
        /// </summary>
        public DeptStockRptPager(long stockOrgId,string ownerType,long ownerId)
        {
            _stockOrgId = stockOrgId;
            _ownerType = ownerType;
            _ownerId = ownerId;

        }

        public long StockOrgId { 
            get{ 
                return _stockOrgId;
            }
        }

        public string OwnerType {
            get{ 
                return _ownerType;
            }
        }

        public long OwnerId { 
            get{ 
                return _ownerId;
            }
        }

        
    }
}

using System.Collections.Generic;

namespace IxbeNo.DE.App.Core.Entry
{
    /// <summary>
    /// Revenue posting for one checkout bill, with payment, dish and POS-stream detail lists.
    /// </summary>
    public class RevenueFinancial
    {
        /// <summary>
        /// TDBContext 中的 FID 与OrgId 这个门店ID是一样的
        /// FID
        /// </summary>
        public int OrgId { get; set; }
        /// <summary>
        /// TSYSContext 中的 userid
        /// </summary>
        public int UserId { get; set; }
        ///<summary>
        ///FPOSBillFID 
        /// 结账单ID
        /// </summary>
        public long FPosBillID { get; set; }
        ///<summary>
        /// TPOSBillFID 时间
        /// </summary>
        public string FDate { get; set; }
        /// <summary>
        /// FTotalBillTax 全单加价金额
        /// </summary>
        public decimal FTotalBillTax { get; set; }
        /// <summary>
        /// FTotalServiceFeeTax 全单服务费
        /// </summary>
        public decimal FTotalServiceFeeTax { get; set; }
        /// <summary>
        /// FBillTax 单笔加价金额小计
        /// </summary>
        public decimal FBillTax { get; set; }
        /// <summary>
        /// FServiceFeeTax 服务费小计
        /// </summary>
        public decimal FServiceFeeTax { get; set; }
        /// <summary>
        /// TDBContext 中的 FRemark
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// Payment lines, one per settlement method.
        /// </summary>
        public List<RevenueFinancialSettlementEntity>  SettlementEntity { get; set; }

        /// <summary>
        /// Dish lines.
        /// </summary>
        public List<RevenueFinancialFoodEntity> FoodEntity { get; set; }

        /// <summary>
        /// POSbillfid
        /// </summary>
        public string Posbillfid { get; set; }

        /// <summary>
        /// Linked POS stream numbers with their amounts.
        /// </summary>
        public List<RevenueFinancialPosEntity> PosEntity { get; set; }

        /// <summary>
        /// All three lists start empty, so code can add to them without checking for null, and
        /// serialization writes empty arrays instead of null.
        /// </summary>
        public RevenueFinancial()
        {
            SettlementEntity = new List<RevenueFinancialSettlementEntity>();
            FoodEntity = new List<RevenueFinancialFoodEntity>();
            PosEntity = new List<RevenueFinancialPosEntity>();
        }
    }
    /// <summary>
    /// T_FIN_SETTLEMENT 支付方式
    /// </summary>
    public class RevenueFinancialSettlementEntity
    {
        /// <summary>
        /// FSETTLEMENTENCODING 
        /// 财务收款支付方式
        /// </summary>
        public int FSettlementEncoding { get; set; }
        /// <summary>
        /// FSETTLEMENTAMOUNT 支付金额
        /// </summary>
        public decimal FSettlementAmount { get; set; }
        /// <summary>
        /// FMEMBERPRINCIPAL报表实收-归属会员本金
        ///   </summary>
        public decimal FMemberPrincipal { get; set; }
        /// <summary>
        /// FMEMBERSHIPGRANTS报表实收-归属会员赠送
        /// </summary>
        public decimal FMembershipGrants { get; set; }
        /// <summary>
        /// FTAXAMOUNT 入账金额
        /// </summary>
        public decimal FTAXAMOUNT { get; set; }
    }
    /// <summary>
    /// T_FIN_FOODENTEY  菜品
    /// </summary>
    public class RevenueFinancialFoodEntity
    {
        /// <summary>
        /// FOODID
        /// </summary>
        public int FoodId { get; set; }
        /// <summary>
        /// FDEPTID
        /// </summary>
        public int FdeptId { get; set; }
        /// <summary>
        /// FSALES菜品金额（收款、未收款等等最终财务计算到的菜品总金额）
        /// </summary>
        public decimal FSales { get; set; }
        /// <summary>
        /// FLEVIEDTOTAL菜品计价金额
        /// </summary>
        public decimal FLeviedTotal { get; set; }
        /// <summary>
        /// FNONTAXAMOUNT菜品计税金额
        /// </summary>
        public decimal FNonTaxAmount { get; set; }
        /// <summary>
        /// FTAXAMOUNT菜品税额
        /// </summary>
        public decimal FTax { get; set; }
    }
    /// <summary>
    /// T_FIN_POSENTITY 关联pos流水
    /// </summary>
    public class RevenueFinancialPosEntity
    {
        /// <summary>
        /// FPOSSTREAMNO
        /// </summary>
        public string FPosStreamNo { get; set; }
        /// <summary>
        /// FTAXAMOUNT
        /// </summary>
        public decimal FBillAmt { get; set; }
    }
}

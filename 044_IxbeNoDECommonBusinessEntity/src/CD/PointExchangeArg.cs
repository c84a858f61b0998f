namespace IxbeNo.DE.Common.BusinessEntity.CD
{
    /// <summary>
    /// Request to exchange points for an amount for one store of one organization.
    /// </summary>
    public class PointExchangeArg
    {
        /// <summary>
        /// 组织编号
        /// </summary>
        public int FOrgId { get; set; }
        /// <summary>
        /// 门店编号
        /// </summary>
        public int FDeptId { get; set; }
         /// <summary>
        /// 兑换金额
        /// </summary>
        public decimal FAmount { get; set; }
    }
    /// <summary>
    /// Exchange outcome; points are int and amounts decimal.
    /// </summary>
    public class PointExchangeResult
    {
        /// <summary>
        /// 组织编号
        /// </summary>
        public int FOrgId { get; set; }
        /// <summary>
        /// 门店编号
        /// </summary>
        public int FDeptId { get; set; }
         /// <summary>
         /// 员工可兑换积分
         /// </summary>
        public int FTotalPoint { get; set; }
        /// <summary>
        /// 兑换积分
        /// </summary>
        public int FExchangePoint { get; set; }
         /// <summary>
         /// 剩余积分
         /// </summary>
        public int FUnExchangePoint { get; set; }
        /// <summary>
        /// 兑换金额
        /// </summary>
        public decimal FExchangeAmount { get; set; }
        /// <summary>
        /// 剩余金额
        /// </summary>
        public decimal FUnExchangeAmount { get; set; }
    }

    /// <summary>
    /// Point balance of one store in one organization.
    /// </summary>
    public class AccountPoint
    { 
       
        /// <summary>
        /// 组织编号
        /// </summary>
        public int FOrgId { get; set; }
        /// <summary>
        /// 门店编号
        /// </summary>
        public int FDeptId { get; set; }
        /// <summary>
        /// 积分
        /// </summary>
        public int FPoint { get; set; }
    }
}

namespace IxbeNo.DE.Core.TALNOVEL
{
    /// <summary>
    /// 替代联查下游单据信息
    /// </summary>
    public class LinkInfo
    {
        /// <summary>
        /// 单据主键
        /// </summary>
        public long FID { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillNo { get; set; }
        /// <summary>
        /// 下游单据Id
        /// </summary>
        public long SBillId { get; set; }
        /// <summary>
        /// 下游单据表单
        /// </summary>
        public string STableName { get; set; }

        /// <summary>
        /// Assigns the arguments in parameter order with no checks. A null billNo or sTableName is
        /// stored as given.
        /// </summary>
        public LinkInfo(long fid, string billNo, long sBillId,  string sTableName)
        {
            FID = fid;
            BillNo = billNo;
            SBillId = sBillId;
            STableName = sTableName;
        }
    }
}

/*
 * Describes a receipt-account transaction: account identity strings, a settlement type id and
 * name, a success flag, execute and business DateTime values and a remark, all settable properties
 * with no logic.
 */
using System;

namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    [System.ComponentModel.Description("收款账户交易实体")]
    public class AccountTransInfo
    {
        public Int32 FAccountID { get; set; }
        public String FACCOUNTNAME { get; set; }
        public String FACCOUNTKEY { get; set; }
        public String FACCOUNTIDENTIFICATION { get; set; }
        public int FSETTLETYPEID { get; set; }
        public string FSETTLETYPENAME { get; set; }

        public bool SuccessStatus { get; set; }
        public DateTime FExecuteTime { get; set; }
        public DateTime FDate { get; set; }
        public string FRemark { get; set; }
    }
}

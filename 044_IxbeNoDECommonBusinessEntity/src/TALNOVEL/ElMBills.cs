/*
 * Holds a count and the order lines; nothing ties count to orders.Count.
 */
using System.Collections.Generic;

namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    [System.ComponentModel.Description("饿了么账单列表信息")]
    public class ELMBills
    {
        public int count { get; set; }
        public List<ELMBillEntity> orders { get; set; }
    }
}

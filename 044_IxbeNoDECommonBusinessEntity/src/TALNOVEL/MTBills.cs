/*
 * Reply wrapper holding the data lines, a message and a TakeAWayBillError, with no count field.
 */
using System.Collections.Generic;

namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    [System.ComponentModel.Description("美团账单列表信息")]
    public class MTBills
    {
      public List<MTBillEntity> data { get; set; }

      public string msg { get; set; }

      public TakeAWayBillError error { get; set; }
    }
}

/*
 * Carries one organisation id together with a list of department ids.
 */
using System.Collections.Generic;

namespace IxbeNo.DE.Common.BusinessEntity.CD
{
   public class DepInitEditEntity
    {
       public long FOrgId { get; set; }
       public List<long> FDeptIds { get; set; }
    }
}

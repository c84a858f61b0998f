/*
 * Plain data holder for one account flow entry. The records classes fill it with org, account
 * type, flow type, amount, resulting balance and source bill, then pass it to
 * FlowRecordsService.Save.
 */
using System;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.FlowRecords
{
    public class FlowRecords
    {
        public long Id { get; set; }

        public int OrgId { get; set; }

        public int DeptId { get; set; }

        public string BillTypeId { get; set; }

        public string BillNO { get; set; }

        public long FormOperationTypeId { get; set; }

        public int CurrencyId { get; set; }

        public decimal PayAmount { get; set; }

        public decimal AvailableAmount { get; set; }

        public DateTime Date { get; set; }

        public FlowRecordsType FlowRecordsType { get; set; }

        public AccountType AccountType { get; set; }
    }
}

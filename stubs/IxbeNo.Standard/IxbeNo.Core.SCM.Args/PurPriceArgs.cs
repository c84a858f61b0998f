// Stand-in for the platform maker's standard modules: one row of a purchase price lookup (the bill,
// its row, the organisations, the material, unit and quantity, the supplier, the date).
using System;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.Core.SCM.Args
{
    [Serializable]
    public class PurPriceArgs
    {
        public string CurrentBill { get; set; }
        public int Row { get; set; }
        public long PurchaseOrgId { get; set; }
        public long RequireOrgId { get; set; }
        public long CurrencyId { get; set; }
        public DateTime Date { get; set; }
        public long MaterialId { get; set; }
        public long MaterialMasterId { get; set; }
        public long UnitId { get; set; }
        public decimal Qty { get; set; }
        public long SupplierMasterId { get; set; }
        public bool IsPriceExcludeTax { get; set; }
        public long DefBaseDataOId { get; set; }
        public long DefBaseDataTId { get; set; }
        public string DefAssistantOId { get; set; }
        public string DefAssistantTId { get; set; }
        public string DefTextO { get; set; }
        public string DefTextT { get; set; }
        public long AuxPropId { get; set; }
        public DynamicObject AuxProp { get; set; }
    }
}

// Stand-in for the host platform: the conditions a tax rule is looked up by (organisation, tax rule
// kind, bill, bill type, supplier or customer and its tax category, material and its tax category).
using System;

namespace Kingdee.BOS.Business.Bill.Service.Tax
{
    public class TaxRuleConditionParam
    {
        public int MainBusinessOrg { get; set; }
        public TaxType TaxType { get; set; }
        public string Bill { get; set; }
        public string BillType { get; set; }
        public PartnerType PartnerType { get; set; }
        public string SupplierOrCustomer { get; set; }
        public string TaxCategoryForSupplierOrCustomer { get; set; }
        public string Material { get; set; }
        public string TaxCategoryForMaterial { get; set; }
    }
}

// Stand-in for the host platform: the conditions a tax rule is looked up by (organisation, tax rule
// kind, bill, bill type, material and its tax category).
using System;

namespace Kingdee.BOS.Business.Bill.Service.Tax
{
    public class TaxRuleConditionParam
    {
        public int MainBusinessOrg { get; set; }
        public TaxType TaxType { get; set; }
        public string Bill { get; set; }
        public string BillType { get; set; }
        public string Material { get; set; }
        public string TaxCategoryForMaterial { get; set; }
    }
}
